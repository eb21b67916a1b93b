/*
 * Turns a failed HTTP response into an exception whose message comes from the response body when
 * it can. The constructor records the endpoint and status and reads the request and response
 * bodies right away, blocking on each read. Message later parses the response as JSON carrying a
 * message field, or a list of such objects, and falls back to the raw body or to the constructor
 * text. HandleRequestException maps status codes to Portuguese messages, logs the exception and
 * throws it, except for three codes that it lets pass.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Ixriren.HumanResources.GotoPayroll.Helpers
{
    public class RequestException : HttpRequestException
    {
        private string message;
        private string Response { get; set; }
        private string Request { get; set; }
        public HttpResponseMessage HttpResponse { get; }
        public string Endpoint { get; }
        public HttpStatusCode StatusCode { get; }

        public RequestException(string message, HttpResponseMessage httpResponse) : base(message)
        {
            HttpResponse = httpResponse;
            // httpResponse and its RequestMessage must not be null here, or the constructor
            // throws.
            Endpoint = httpResponse.RequestMessage.RequestUri.AbsoluteUri;
            StatusCode = httpResponse.StatusCode;

            // Message and ToString use only the bodies captured here.
            LoadResponse();
        }

        public override string Message
        {
            get
            {
                // Worked out once and cached. If the body parses to an object without a message
                // field the result is null, and the constructor text is used.
                if (message == null)
                {
                    message = GetSerializedMessage() ?? base.Message;
                }
                return message;
            }
        }

        private void LoadResponse()
        {
            try
            {
                // Each read blocks, and a failure is ignored, leaving the field null.
                Request = HttpResponse?.RequestMessage.Content?.ReadAsStringAsync()?.GetAwaiter().GetResult();
            }
            catch { }
            try
            {
                Response = HttpResponse?.Content?.ReadAsStringAsync()?.GetAwaiter().GetResult();
            }
            catch { }
        }

        private string GetSerializedMessage()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Response))
                {
                    return base.Message;
                }
                try
                {
                    // A body such as {"message":"x"} gives x.
                    return JsonConvert.DeserializeObject<Message>(Response).message;
                }
                catch
                {

                    // If the body is not a single object, it is parsed as an array:
                    // [{"message":"a"},{"message":"b"}] gives a, a newline and tab, then b. If
                    // this parse also throws, the outer catch returns base.Message.
                    var serializedResults = JsonConvert.DeserializeObject<List<Message>>(Response);
                    if (serializedResults != null)
                    {

                        return string.Join($"{System.Environment.NewLine}\t", serializedResults.Select(e => e.message));
                    }
                }
                // Reached when the array parse gives null, as for the body null, and then the raw
                // body text is returned.
                if (!string.IsNullOrWhiteSpace(Response))
                {
                    return Response;
                }
                return base.Message;
            }
            catch
            {
                return base.Message;
            }
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();

            // A failure part way through returns whatever lines were already appended.
            try
            {
                stringBuilder.AppendLine(Message);
                stringBuilder.AppendLine($"Endpoint:\t{Endpoint}");
                stringBuilder.AppendLine($"StatusCode:\t{((int)StatusCode)} - {HttpResponse.ReasonPhrase}");
                // A body that is the literal text null is left out.
                if (!string.IsNullOrWhiteSpace(Request) && Request != "null")
                {
                    stringBuilder.AppendLine($"Request:\t{Request}");
                }
                if (!string.IsNullOrWhiteSpace(Response) && Response != "null")
                {
                    stringBuilder.AppendLine($"Response:\t{Response}");
                }
            }
            catch
            {
            }

            return stringBuilder.ToString();
        }


        public static void HandleRequestException(HttpResponseMessage httpResponse)
        {
            RequestException httpException = null;
            // The status is not tested for success, so any code not listed, 2xx included, gets the
            // generic message and is thrown.
            switch (httpResponse.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    httpException = new RequestException("Pedido inválido", httpResponse);
                    break;
                case HttpStatusCode.Unauthorized:
                    httpException = new RequestException("Não é possível aceder ao recurso ou entidade por falta de permissões.", httpResponse);
                    break;
                case HttpStatusCode.Forbidden:
                    httpException = new RequestException("O acesso ao recurso ou entidade foi negado.", httpResponse);
                    break;
                case HttpStatusCode.NotFound:
                    httpException = new RequestException("Ocorreu ao erro ao aceder ao recurso ou entidade e já não estará disponivel.", httpResponse);
                    break;
                case HttpStatusCode.MethodNotAllowed:
                    httpException = new RequestException("Ocorreu um erro interno ao serviço. Tente mais tarde (MethodNotAllowed).", httpResponse);
                    break;
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.InternalServerError:
                    httpException = new RequestException("Ocorreu um erro interno ao serviço. Tente mais tarde.", httpResponse);
                    break;
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                    httpException = new RequestException("O serviço não está disponivel. Tente mais tarde.", httpResponse);
                    break;
                // These three codes create no exception, so the method returns normally.
                case HttpStatusCode.PaymentRequired:
                case HttpStatusCode.ProxyAuthenticationRequired:
                case HttpStatusCode.HttpVersionNotSupported:
                    break;
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.NotImplemented:
                default:
                    httpException = new RequestException("Ocorreu um erro ao aceder ao serviço. Tente mais tarde.", httpResponse);
                    break;
            }

            if (httpException != null)
            {
                // Written to the log as the full ToString report before it is thrown.
                ConsoleHelper.WriteError(httpException.ToString());
                throw httpException;
            }
        }
    }
}
