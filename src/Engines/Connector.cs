/*
 * Sends JSON web-API requests with a bearer token for the rest of the program and turns the
 * responses into objects or yes/no answers. Each public method first awaits
 * Authentication.AuthenticationRequiredAsync, then resolves the request path against a base
 * address, optionally prefixing it with /api/{subscription key}. It then runs the request inside a
 * RetryPolicy sized by AppConfiguration.Environment.RetryCount, building a new HttpClient on every
 * attempt. A 401 response leads to a recursive call of the same method: once for exists, put, post
 * and delete, and up to five times for GET. Other failures are passed to
 * RequestException.HandleRequestException.
 */
using Ixriren.HumanResources.GotoPayroll.Auth;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Engines
{
    public class Connector
    {
        /// <summary>
        /// The parent window is used only to construct the Authentication instance, which every
        /// request of this connector then shares.
        /// </summary>
        public Connector(IWin32Window parentWindow)
        {
            Authentication = new Authentication(parentWindow);
        }

        /// <summary>
        /// Shared by all calls on this instance. Each attempt reads Token.AccessToken from it, and
        /// GetCoreAsync may clear Token, so every request made through this connector sees that
        /// change.
        /// </summary>
        private Authentication Authentication { get; set; }

        /// <summary>
        /// The path is resolved relative to the configured product base address with "api/" in
        /// front, so the base's trailing slash matters: a base path of /app/ yields /app/api/users
        /// for "users", while /app yields /api/users.
        /// </summary>
        public async Task<T> GetAsync<T>(string endpoint, CancellationToken cancellationToken)
        {
            await Authentication.AuthenticationRequiredAsync();

            var productEndpointUri = new Uri(new Uri(AppConfiguration.Environment.ProductBaseAddress), "api/" + endpoint);
            return await GetCoreAsync<T>(productEndpointUri, cancellationToken);
        }

        /// <summary>
        /// Unlike the other GetAsync overloads, no "api" segment or subscription key is added;
        /// endpoint is resolved against baseAddress as given.
        /// </summary>
        public async Task<T> GetAsync<T>(string baseAddress, string endpoint, CancellationToken cancellationToken = default)
        {
            await Authentication.AuthenticationRequiredAsync();

            var productEndpointUri = new Uri(new Uri(baseAddress), endpoint);
            return await GetCoreAsync<T>(productEndpointUri, cancellationToken);
        }

        /// <summary>
        /// With a subscription the path becomes /api/{key}/{endpoint}, which is rooted at the host
        /// and drops any path in the base address. For example, key abc and endpoint "employees"
        /// give /api/abc/employees. With a null subscription, endpoint is resolved against the base
        /// address unchanged.
        /// </summary>
        public async Task<T> GetAsync<T>(string endpoint, Subscription subscription, CancellationToken cancellationToken = default)
        {
            await Authentication.AuthenticationRequiredAsync();

            var productBaseAddress = new Uri(AppConfiguration.Environment.ProductBaseAddress);
            if (subscription != null)
            {
                endpoint = string.Format("/api/{0}/{1}", subscription.SubscriptionKey, endpoint);
            }

            var subscriptionEndpointUri = new Uri(productBaseAddress, endpoint);
            return await GetCoreAsync<T>(subscriptionEndpointUri, cancellationToken);
        }

        /// <summary>
        /// Returns true on any success status and false on 404. For other failures it returns false
        /// only if HandleRequestException returns normally.
        /// </summary>
        public async Task<bool> ExistsAsync(string endpoint, Subscription subscription, CancellationToken cancellationToken, bool retry = true)
        {
            await Authentication.AuthenticationRequiredAsync();

            var productBaseAddress = new Uri(AppConfiguration.Environment.ProductBaseAddress);
            if (subscription != null)
            {
                // The endpoint variable is overwritten here, so later uses, including the 401
                // repeat, carry the already-prefixed path.
                endpoint = string.Format("/api/{0}/{1}", subscription.SubscriptionKey, endpoint);
            }

            ConsoleHelper.WriteTrace(string.Format("EXISTS: {0}", endpoint));

            var subscriptionEndpointUri = new Uri(productBaseAddress, endpoint);
            var policy = new RetryPolicy(AppConfiguration.Environment.RetryCount);
            return await policy.ExecuteAsync(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    // The header is set inside the retried lambda, so each retry attempt sends
                    // whatever token Authentication holds at that moment.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken); // Always use fresh token.
                    client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var httpResponse = await client.GetAsync(subscriptionEndpointUri, cancellationToken))
                    {
                        if (!httpResponse.IsSuccessStatusCode)
                        {
                            // A refused token is retried once with the same request.
                            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && retry)
                            {
                                // Subscription is passed as null because endpoint already contains
                                // the /api/{key}/ prefix; passing it again would double the
                                // prefix. retry=false makes a second 401 fall through to
                                // HandleRequestException instead of recursing again. The nested
                                // call runs its own authentication check and retry policy.
                                return await ExistsAsync(endpoint, null, cancellationToken, false);
                            }

                            if (httpResponse.StatusCode == HttpStatusCode.NotFound)
                            {
                                return false;
                            }

                            RequestException.HandleRequestException(httpResponse);
                            return false;
                        }

                        return true;
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Sends value as the PUT body and returns nothing. A null value sends a request with no
        /// content.
        /// </summary>
        public async Task PutAsync<T>(string endpoint, Subscription subscription, T value, CancellationToken cancellationToken, bool retry = true)
        {
            await Authentication.AuthenticationRequiredAsync();

            var productBaseAddress = new Uri(AppConfiguration.Environment.ProductBaseAddress);
            if (subscription != null)
            {
                endpoint = string.Format("/api/{0}/{1}", subscription.SubscriptionKey, endpoint);
            }

            ConsoleHelper.WriteTrace(string.Format("PUT: {0}", endpoint));

            var requestUri = new Uri(productBaseAddress, endpoint);
            string body = null;
            if (value != null)
            {
                // The body is serialized once, outside the retry loop, using camelCase property
                // names and omitting null properties. Every attempt therefore sends the same text.
                body = JsonConvert.SerializeObject(value, Formatting.Indented, new JsonSerializerSettings()
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                });
            }

            var policy = new RetryPolicy(AppConfiguration.Environment.RetryCount);
            await policy.ExecuteAsync(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken); // Always use fresh token.
                    client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // Content is created inside the lambda because the using block disposes it
                    // after each attempt; a retry needs a new StringContent built from the same
                    // body string.
                    using (HttpContent content = (body != null) ? new StringContent(body, Encoding.UTF8, "application/json") : null)
                    using (var httpResponse = await client.PutAsync(requestUri, content, cancellationToken))
                    {
                        if (!httpResponse.IsSuccessStatusCode)
                        {
                            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && retry)
                            {
                                // As in ExistsAsync, null subscription plus retry=false keeps the
                                // prefixed path and limits the repeat to one extra request.
                                await PutAsync<T>(endpoint, null, value, cancellationToken, false);
                                return;
                            }

                            RequestException.HandleRequestException(httpResponse);
                            return;
                        }

                        // The body is traced only after a success status; failed requests are not
                        // echoed.
                        ConsoleHelper.WriteTrace(string.Format("Request: {0}", body));
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Mirrors PutAsync but sends a POST, with the same serialization, per-attempt content and
        /// single 401 repeat.
        /// </summary>
        public async Task PostAsync<T>(string endpoint, Subscription subscription, T value, CancellationToken cancellationToken, bool retry = true)
        {
            await Authentication.AuthenticationRequiredAsync();

            var productBaseAddress = new Uri(AppConfiguration.Environment.ProductBaseAddress);
            if (subscription != null)
            {
                endpoint = string.Format("/api/{0}/{1}", subscription.SubscriptionKey, endpoint);
            }

            ConsoleHelper.WriteTrace(string.Format("POST: {0}", endpoint));

            var requestUri = new Uri(productBaseAddress, endpoint);
            string body = null;
            if (value != null)
            {
                body = JsonConvert.SerializeObject(value, Formatting.Indented, new JsonSerializerSettings()
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                });
            }

            var policy = new RetryPolicy(AppConfiguration.Environment.RetryCount);
            await policy.ExecuteAsync(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken); // Always use fresh token.
                    client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (HttpContent content = (body != null) ? new StringContent(body, Encoding.UTF8, "application/json") : null)
                    using (var httpResponse = await client.PostAsync(requestUri, content, cancellationToken))
                    {
                        if (!httpResponse.IsSuccessStatusCode)
                        {
                            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && retry)
                            {
                                // Keeps the already-prefixed endpoint and stops further 401
                                // repeats, as PutAsync does.
                                await PostAsync<T>(endpoint, null, value, cancellationToken, false);
                                return;
                            }

                            RequestException.HandleRequestException(httpResponse);
                            return;
                        }

                        ConsoleHelper.WriteTrace(string.Format("Request: {0}", body));
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Returns true on success and false on 404. For any other failure, HandleRequestException
        /// is called first and false is returned if that call comes back.
        /// </summary>
        public async Task<bool> DeleteAsync(string endpoint, Subscription subscription, CancellationToken cancellationToken, bool retry = true)
        {
            await Authentication.AuthenticationRequiredAsync();

            var productBaseAddress = new Uri(AppConfiguration.Environment.ProductBaseAddress);
            if (subscription != null)
            {
                endpoint = string.Format("/api/{0}/{1}", subscription.SubscriptionKey, endpoint);
            }

            var subscriptionEndpointUri = new Uri(productBaseAddress, endpoint);
            ConsoleHelper.WriteTrace(string.Format("DELETE: {0}", endpoint));

            var policy = new RetryPolicy(AppConfiguration.Environment.RetryCount);
            return await policy.ExecuteAsync(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken); // Always use fresh token.
                    client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var httpResponse = await client.DeleteAsync(subscriptionEndpointUri, cancellationToken))
                    {
                        if (!httpResponse.IsSuccessStatusCode)
                        {
                            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && retry)
                            {
                                // Repeats once with the prefixed endpoint and no subscription, so
                                // the key is not added twice.
                                return await DeleteAsync(endpoint, null, cancellationToken, false);
                            }

                            if (httpResponse.StatusCode == HttpStatusCode.NotFound)
                            {
                                return false;
                            }

                            RequestException.HandleRequestException(httpResponse);
                            return false;
                        }

                        return true;
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Shared by all GetAsync overloads, which have already resolved the full URI. A success
        /// body is deserialized as JSON into T. recursion counts 401 repeats and starts at 0 for
        /// external callers.
        /// </summary>
        private async Task<T> GetCoreAsync<T>(Uri subscriptionEndpointUri, CancellationToken cancellationToken, int recursion = 0)
        {
            ConsoleHelper.WriteTrace(string.Format("GET: {0}", subscriptionEndpointUri.ToString()));

            var policy = new RetryPolicy(AppConfiguration.Environment.RetryCount);
            return await policy.ExecuteAsync(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken); // Always use fresh token.
                    client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var httpResponse = await client.GetAsync(subscriptionEndpointUri, cancellationToken))
                    {
                        if (!httpResponse.IsSuccessStatusCode)
                        {
                            // Trace of a server that always answers 401: calls run with recursion
                            // 0 to 4 and each recurses again, so the call at recursion 5 skips
                            // this branch and reaches HandleRequestException. That is six GETs at
                            // this level, each inside its own retry policy.
                            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && recursion < 5)
                            {
                                // Only the call at recursion 4 enters here. It sets Token to null
                                // before calling AuthenticationRequiredAsync, so that call runs
                                // with no cached token. On every other level only the
                                // unconditional call below runs.
                                if (recursion > 3)
                                {
                                    Authentication.Token = null;
                                    await Authentication.AuthenticationRequiredAsync();
                                }

                                await Authentication.AuthenticationRequiredAsync();
                                return await GetCoreAsync<T>(subscriptionEndpointUri, cancellationToken, recursion + 1);
                            }

                            // Reached for non-401 failures, and for a 401 once the repeat limit is
                            // used up. If HandleRequestException returns, the caller receives
                            // default(T), which is null for reference types.
                            RequestException.HandleRequestException(httpResponse);
                            return default(T);
                        }

                        // ConfigureAwait(false) lets the rest of the lambda continue without
                        // returning to the captured context, such as the WinForms UI thread.
                        var content = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return JsonConvert.DeserializeObject<T>(content);
                    }
                }
            }, cancellationToken);
        }
    }
}
