// Stand-in for the cloud services that the wizard calls (not the real services): the identity
// server's device-code flow, the apps API's app instances and the product API under
// /api/{subscription}/, answered from an in-memory store seeded from a JSON file.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Cloud
{
    public class CloudServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JObject seed;
        private readonly Dictionary<string, List<JObject>> store = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, (string UserCode, bool Approved)> devices = new Dictionary<string, (string, bool)>();
        private readonly HashSet<string> usedRefreshTokens = new HashSet<string>();

        public string Address { get; }

        /// <summary>While above zero, each product API request is refused with 401 and counts it down.</summary>
        public int RefuseRequests { get; set; }

        /// <summary>Every product API request, as "METHOD path?query", and every token grant, as "POST connect/token grant", in order.</summary>
        public List<string> Requests { get; } = new List<string>();

        public CloudServer(string seedFile, int port)
        {
            seed = JObject.Parse(File.ReadAllText(seedFile));
            foreach (var collection in (JObject)seed["collections"])
                store[collection.Key] = collection.Value.Children<JObject>().ToList();
            Address = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Address);
            listener.Start();
            Task.Run(Listen);
        }

        public IReadOnlyList<JObject> Items(string collection)
        {
            lock (store)
                return store.TryGetValue(collection, out var items) ? items.ToList() : new List<JObject>();
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status;
            object body;
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                (status, body) = Route(context.Request, text);
            }
            catch (Exception e)
            {
                (status, body) = (500, new { message = e.Message });
            }

            var response = context.Response;
            response.StatusCode = status;
            var bytes = body is string html ? Encoding.UTF8.GetBytes(html) : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            response.ContentType = body is string ? "text/html; charset=utf-8" : "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private (int, object) Route(HttpListenerRequest request, string body)
        {
            var segments = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var query = ParseQuery(request.Url.Query);
            var path = string.Join("/", segments).ToLowerInvariant();

            if (path == "connect/deviceauthorization" && request.HttpMethod == "POST")
                return DeviceAuthorization(ParseQuery(body));
            if (path == "connect/token" && request.HttpMethod == "POST")
                return Token(ParseQuery(body));
            if (path == "device")
                return Approve(query);

            if (!Authorized(request) || path.StartsWith("api/") && RefuseRequests > 0 && RefuseRequests-- > 0)
                return (401, new { message = "Não autorizado." });

            if (path == "api/v2/appinstances/odata")
                return AppInstances(query);
            if (segments.Length >= 4 && path.StartsWith("api/"))
            {
                if (!((JArray)seed["appInstances"]).Any(i => string.Equals((string)i["Key"], segments[1], StringComparison.OrdinalIgnoreCase)))
                    return (404, new { message = $"A subscrição '{segments[1]}' não existe." });
                lock (Requests)
                    Requests.Add($"{request.HttpMethod} {string.Join("/", segments.Skip(2))}{request.Url.Query}");
                lock (store)
                    return Product(request.HttpMethod, segments.Skip(2).ToArray(), query, body);
            }

            return (404, new { message = $"O recurso '{path}' não existe." });
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split(new[] { '=' }, 2);
                result[Uri.UnescapeDataString(pair[0].Replace('+', ' '))] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : null;
            }
            return result;
        }

        #region Identity

        private bool ValidClient(Dictionary<string, string> form)
            => form.TryGetValue("client_id", out var id) && id == (string)seed["client"]["id"]
            && form.TryGetValue("client_secret", out var secret) && secret == (string)seed["client"]["secret"];

        private (int, object) DeviceAuthorization(Dictionary<string, string> form)
        {
            if (!ValidClient(form))
                return (401, new { error = "invalid_client" });

            var deviceCode = Guid.NewGuid().ToString("N");
            var userCode = new Random().Next(100000, 999999).ToString();
            lock (devices)
                devices[deviceCode] = (userCode, false);
            return (200, new Dictionary<string, object>
            {
                ["device_code"] = deviceCode,
                ["user_code"] = userCode,
                ["verification_uri"] = Address + "device",
                ["verification_uri_complete"] = $"{Address}device?user_code={userCode}",
                ["expires_in"] = 300,
                ["interval"] = 1
            });
        }

        /// <summary>What the user's browser opens: it confirms the code.</summary>
        private (int, object) Approve(Dictionary<string, string> query)
        {
            lock (devices)
            {
                var device = devices.FirstOrDefault(d => query.TryGetValue("user_code", out var code) && d.Value.UserCode == code);
                if (device.Key == null)
                    return (404, "<html><body>Código inválido.</body></html>");
                devices[device.Key] = (device.Value.UserCode, true);
            }
            return (200, "<html><body>Sessão iniciada. Pode voltar ao assistente.</body></html>");
        }

        private (int, object) Token(Dictionary<string, string> form)
        {
            if (!ValidClient(form))
                return (401, new { error = "invalid_client" });

            form.TryGetValue("grant_type", out var grant);
            lock (Requests)
                Requests.Add($"POST connect/token {grant}");
            if (grant == "urn:ietf:params:oauth:grant-type:device_code")
            {
                lock (devices)
                {
                    if (!form.TryGetValue("device_code", out var code) || !devices.TryGetValue(code, out var device))
                        return (400, new { error = "invalid_grant" });
                    if (!device.Approved)
                        return (400, new { error = "authorization_pending" });
                    devices.Remove(code);
                }
                return (200, NewToken());
            }

            if (grant == "refresh_token")
            {
                lock (usedRefreshTokens)
                    if (!form.TryGetValue("refresh_token", out var refresh) || !Valid(refresh, "refresh") || !usedRefreshTokens.Add(refresh))
                        return (400, new { error = "invalid_grant" });
                return (200, NewToken());
            }

            return (400, new { error = "unsupported_grant_type" });
        }

        private object NewToken()
        {
            var lifetime = (int?)seed["tokenLifetime"] ?? 3600;
            return new Dictionary<string, object>
            {
                ["access_token"] = Sign("access", DateTime.UtcNow.AddSeconds(lifetime)),
                ["refresh_token"] = Sign("refresh", DateTime.UtcNow.AddDays(30)),
                ["expires_in"] = lifetime,
                ["token_type"] = "Bearer"
            };
        }

        /// <summary>
        /// Tokens carry their kind and expiry, signed with the client secret, so they stay valid
        /// when the server restarts with the same seed.
        /// </summary>
        private string Sign(string kind, DateTime until)
        {
            var payload = $"{kind}.{until.Ticks}.{Guid.NewGuid():N}";
            return $"{payload}.{Signature(payload)}";
        }

        private string Signature(string payload)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes((string)seed["client"]["secret"])))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload))).Replace("-", "");
        }

        private bool Valid(string token, string kind)
        {
            var parts = token.Split('.');
            return parts.Length == 4 && parts[0] == kind && long.TryParse(parts[1], out var ticks) && ticks > DateTime.UtcNow.Ticks
                && parts[3] == Signature(string.Join(".", parts.Take(3)));
        }

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            return header.StartsWith("Bearer ") && Valid(header.Substring(7), "access");
        }

        #endregion

        #region Apps

        private (int, object) AppInstances(Dictionary<string, string> query)
        {
            var items = Filter(((JArray)seed["appInstances"]).Children<JObject>(), query);
            return (200, new Dictionary<string, object>
            {
                ["value"] = Page(items, query),
                ["@odata.count"] = items.Count
            });
        }

        #endregion

        #region Product API

        /// <summary>
        /// A collection is the first two segments (module/resource); further segments name an
        /// item by its key fields, or an action.
        /// </summary>
        private (int, object) Product(string method, string[] segments, Dictionary<string, string> query, string body)
        {
            var name = $"{segments[0]}/{segments[1]}";
            var rest = segments.Skip(2).ToArray();

            if (name.Equals("peopleCore/dataLoaders", StringComparison.OrdinalIgnoreCase) && method == "POST" && rest.Length == 3)
                return DataLoader(rest[1], rest[2], query);

            if (!store.TryGetValue(name, out var items))
                return (404, new { message = $"O recurso '{name}' não existe." });

            if (rest.Length == 1 && rest[0].Equals("odata", StringComparison.OrdinalIgnoreCase) && method == "GET")
            {
                var found = Filter(items, query);
                return (200, new { items = Page(found, query), count = found.Count });
            }

            if (method == "POST" && (rest.Length == 0 || rest.Length == 1 && rest[0].Equals("extension", StringComparison.OrdinalIgnoreCase)))
            {
                var item = JObject.Parse(body);
                var singular = segments[1].TrimEnd('s') + "Key";
                if (item.GetValue(singular, StringComparison.OrdinalIgnoreCase) == null)
                    item[char.ToLowerInvariant(singular[0]) + singular.Substring(1)] = Guid.NewGuid().ToString("N").Substring(0, 12);
                if (item["naturalKey"] == null)
                    item["naturalKey"] = item.Properties().First(p => p.Name.EndsWith("Key", StringComparison.OrdinalIgnoreCase)).Value;
                items.Add(item);
                return (201, item);
            }

            if (method == "POST" && rest.Length >= 2 && name.Equals("payrollCore/contracts", StringComparison.OrdinalIgnoreCase))
                return ContractAction(items, rest[0], rest.Skip(1).ToArray(), query);

            // An item path may end with an action on the item: {key}/balanceMinValidate (PUT) or
            // {key}/contractCumulatedValues (POST).
            if (rest.Length == 2 && (method == "PUT" || method == "POST") && !rest[1].Equals("extension", StringComparison.OrdinalIgnoreCase))
            {
                var target = Find(items, rest.Take(1));
                if (target == null)
                    return (404, new { message = $"O registo '{rest[0]}' não existe." });
                var value = JToken.Parse(body);
                var field = target.Properties().FirstOrDefault(p => p.Name.Equals(rest[1], StringComparison.OrdinalIgnoreCase));
                if (field?.Value is JArray array)
                    array.Add(value);
                else
                    target[field?.Name ?? rest[1]] = method == "POST" ? new JArray(value) : value;
                return (200, target);
            }

            var keys = rest.Where(s => !s.Equals("extension", StringComparison.OrdinalIgnoreCase)).ToArray();
            var match = keys.Length == 0 ? null : Find(items, keys);
            if (match == null)
                return (404, new { message = $"O registo '{string.Join("/", keys)}' não existe em '{name}'." });
            if (method == "DELETE")
            {
                items.Remove(match);
                return (200, match);
            }
            return method == "GET" ? (200, match) : (405, (object)new { message = "Método não suportado." });
        }

        /// <summary>
        /// An item matches when each key segment equals one of its key fields (a name ending in
        /// "Key", company, country or code).
        /// </summary>
        private static JObject Find(IEnumerable<JObject> items, IEnumerable<string> keys)
            => items.FirstOrDefault(i => keys.All(k => i.Properties().Any(p =>
                (p.Name.EndsWith("Key", StringComparison.OrdinalIgnoreCase) || p.Name == "company" || p.Name == "country" || p.Name == "code")
                && string.Equals(p.Value.ToString(), k, StringComparison.OrdinalIgnoreCase))));

        private (int, object) DataLoader(string description, string key, Dictionary<string, string> query)
        {
            var loader = (JObject)seed["dataLoaders"]?[description];
            var item = (JObject)loader?["items"].FirstOrDefault(i => string.Equals((string)i["naturalKey"], key, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                return (404, new { message = $"O item '{key}' não existe no catálogo '{description}'." });
            var copy = (JObject)item.DeepClone();
            if (query.TryGetValue("company", out var company))
                copy["company"] = company;
            store[(string)loader["collection"]].Add(copy);
            return (200, copy);
        }

        private static (int, object) ContractAction(List<JObject> contracts, string action, string[] keys, Dictionary<string, string> query)
        {
            var contract = Find(contracts, keys);
            if (contract == null)
                return (404, new { message = $"O contrato '{string.Join("/", keys)}' não existe." });
            if (action.Equals("contractActivate", StringComparison.OrdinalIgnoreCase))
            {
                contract["contractState"] = 2;
                return (200, contract);
            }
            if (contract["history"] == null)
                contract["history"] = new JArray();
            query.TryGetValue("endDate", out var endDate);
            query.TryGetValue("notes", out var notes);
            ((JArray)contract["history"]).Add(new JObject { ["action"] = action, ["endDate"] = endDate, ["notes"] = notes });
            return (200, contract);
        }

        #endregion

        #region OData

        /// <summary>
        /// $filter: "Field eq 'value'" terms joined by " and " or by " or "; names match
        /// case-insensitively.
        /// </summary>
        private static List<JObject> Filter(IEnumerable<JObject> items, Dictionary<string, string> query)
        {
            if (!query.TryGetValue("$filter", out var filter) || string.IsNullOrWhiteSpace(filter))
                return items.ToList();

            var any = filter.Contains(" or ");
            var terms = filter.Split(new[] { any ? " or " : " and " }, StringSplitOptions.None).Select(t =>
            {
                var parts = t.Split(new[] { " eq " }, 2, StringSplitOptions.None);
                return (Field: parts[0].Trim(), Value: parts[1].Trim().Trim('\''));
            }).ToList();

            bool Matches(JObject item, (string Field, string Value) term)
                => string.Equals(item.GetValue(term.Field, StringComparison.OrdinalIgnoreCase)?.ToString(), term.Value, StringComparison.OrdinalIgnoreCase);

            return items.Where(i => any ? terms.Any(t => Matches(i, t)) : terms.All(t => Matches(i, t))).ToList();
        }

        private static List<JObject> Page(List<JObject> items, Dictionary<string, string> query)
        {
            IEnumerable<JObject> page = items;
            if (query.TryGetValue("$skip", out var skip))
                page = page.Skip(int.Parse(skip));
            if (query.TryGetValue("$top", out var top))
                page = page.Take(int.Parse(top));
            return page.ToList();
        }

        #endregion

        public void Dispose() => listener.Close();

        /// <summary>Usage: Cloud.exe PORT [seed.json]</summary>
        public static void Main(string[] args)
        {
            var seedFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            using (var server = new CloudServer(seedFile, int.Parse(args[0])))
            {
                Console.WriteLine($"Cloud stand-in listening on {server.Address}");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
