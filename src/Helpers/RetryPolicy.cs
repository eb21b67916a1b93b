/*
 * Runs an async action again after transient failures, with a fixed five-second pause between
 * tries. A failure counts as transient when its message contains 1205, or when it is a
 * RequestException with status 408, 502, 503 or 504. Cancellation is checked before each attempt,
 * and OperationCanceledException is always rethrown. Once RetryCount retries are used up, the last
 * exception is rethrown.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Ixriren.HumanResources.GotoPayroll.Helpers
{
    /// <summary>
    /// The JSON shape RequestException uses to read the message field of error bodies.
    /// </summary>
    internal class Message
    {
        public string message { get; set; }
    }

    internal class RetryPolicy
    {
        private readonly HttpStatusCode[] acceptedStatusCodes = new HttpStatusCode[] { HttpStatusCode.RequestTimeout, HttpStatusCode.BadGateway, HttpStatusCode.ServiceUnavailable, HttpStatusCode.GatewayTimeout };
        private bool IsTransient(Exception ex)
        {
            if (ex != null)
            {
                var httpException = ex as RequestException;
                if (httpException != null)
                {
                    // For a RequestException, Message may be the parsed response body; a 1205
                    // match there wins before the status code is looked at.
                    if (httpException?.Message?.ToLower()?.Contains("1205") == true)
                    {
                        ConsoleHelper.WriteWarning("RequestException.IsTransient:1205");
                        return true;
                    }
                    else
                    {
                        return acceptedStatusCodes.Any(c => c == httpException.StatusCode);
                    }
                }
                else if (ex.Message.ToLower().Contains("1205"))
                {
                    ConsoleHelper.WriteWarning("Exception.IsTransient:1205");
                    return true;
                }
            }

            return false;
        }
        public RetryPolicy(int retryCount)
        {
            RetryCount = retryCount;
        }

        public int RetryCount { get; set; }

        public Task ExecuteAsync(Func<Task> action, CancellationToken cancellationToken = default)
        {
            // Wraps the action so that it returns null, letting one retry loop serve both
            // overloads.
            return ExecuteAsync<object>(async () => { await action.Invoke(); return null; }, cancellationToken);
        }


        public async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> action, CancellationToken cancellationToken = default)
        {
            var currentRetry = 0;
            while (true)
            {
                try
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }

                    return await action.Invoke();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    currentRetry++;
                    // With RetryCount 2 there are three attempts in all; with 0 the first failure
                    // is rethrown.
                    if (currentRetry > RetryCount)
                    {
                        ConsoleHelper.WriteWarning("RetryPolicy: Exceed retryies.");
                        throw;
                    }
                    // A non-transient failure is rethrown at once, without waiting.
                    if (!IsTransient(ex))
                    {
                        throw;
                    }
                    var delay = TimeSpan.FromSeconds(5);
                    ConsoleHelper.WriteWarning($"RetryPolicy: Action raised transient exception. Retrying in {delay} sec...");

                    // The wait blocks the thread and ignores the token, so a cancellation is
                    // noticed only at the next attempt.
                    Task.Delay(delay).Wait();
                }
            }
        }
    }
}
