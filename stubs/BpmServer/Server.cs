// Stands in for the company's BPM server (OData v2 entity data service): login, entity collections, files, password restore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BpmServer
{
    /// <summary>
    /// The server on http://127.0.0.1:PORT/, its data in memory, seeded from seed.json: collection name →
    /// entities, "$users" the service logins, "$nav" navigation name → collection (X/Field follows XId).
    /// </summary>
    public class Server
    {
        private const string EntityPath = "/0/ServiceModel/EntityDataService.svc/";
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private static readonly Regex EntityUrl = new Regex(@"^(\w+)(?:\(guid'([0-9a-fA-F-]{36})'\))?(?:/(\w+))?/?$");
        private static readonly Regex IsoDate = new Regex(@"^\d{4}-\d\d-\d\dT\d\d:\d\d");

        private readonly object gate = new object();
        private readonly HashSet<string> sessions = new HashSet<string>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly Random random = new Random();
        private Dictionary<string, string> users;
        private Dictionary<string, string> navigation;
        private HttpListener listener;

        /// <summary>The data: collection name → its entities (Id and the XId references as strings).</summary>
        public Dictionary<string, List<JObject>> Collections { get; private set; }

        public void Start(int port = 5080, string seedPath = null)
        {
            var seed = JObject.Parse(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
            users = seed["$users"].ToDictionary(u => (string)u["UserName"], u => (string)u["UserPassword"]);
            navigation = seed["$nav"].ToObject<Dictionary<string, string>>();
            Collections = seed.Properties().Where(p => !p.Name.StartsWith("$")).ToDictionary(p => p.Name, p => p.Value.Children<JObject>().ToList());
            foreach (var collection in Collections)
            {
                foreach (var entity in collection.Value.Where(e => e["Data"]?.Type == JTokenType.String))
                {
                    files[FileKey(collection.Key, Id(entity), "Data")] = Convert.FromBase64String((string)entity["Data"]);
                    entity.Remove("Data");
                }
            }
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener?.Close();
        }

        public JObject Find(string collection, Guid id)
        {
            lock (gate)
            {
                return Collections.TryGetValue(collection, out var list) ? list.Find(e => Id(e) == id) : null;
            }
        }

        /// <summary>The bytes stored in a binary column (e.g. SxRequestFileCollection's Data), or null.</summary>
        public byte[] FileData(string collection, Guid id, string column = "Data")
        {
            lock (gate)
            {
                return files.TryGetValue(FileKey(collection, id, column), out var data) ? data : null;
            }
        }

        #region Requests

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Process(context));
            }
        }

        private void Process(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var raw = request.RawUrl;
                var q = raw.IndexOf('?');
                var path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
                var options = Options(q < 0 ? "" : Uri.UnescapeDataString(raw.Substring(q + 1)));
                byte[] body;
                using (var ms = new MemoryStream())
                {
                    request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                lock (gate)
                {
                    if (path == "/ServiceModel/AuthService.svc/Login" && request.HttpMethod == "POST")
                    {
                        Login(body, response);
                    }
                    else if (path == "/0/ServiceModel/ProcessEngineService.svc/SxRestorePassword/Execute")
                    {
                        RestorePassword(options, response);
                    }
                    else if (!path.StartsWith(EntityPath))
                    {
                        Error(response, 404, "Not found");
                    }
                    else if (request.Cookies[".ASPXAUTH"] == null || !sessions.Contains(request.Cookies[".ASPXAUTH"].Value))
                    {
                        Error(response, 401, "Unauthorized");
                    }
                    else
                    {
                        var atom = (request.ContentType ?? "").Contains("atom") || (request.Headers["Accept"] ?? "").StartsWith("application/atom");
                        Entity(request.HttpMethod, path.Substring(EntityPath.Length), options, body, atom, response);
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Error(response, ex is FormatException || ex is JsonException || ex is System.Text.Json.JsonException || ex is System.Xml.XmlException ? 400 : 500, ex.Message);
                }
                catch (Exception)
                {
                }
            }
            try
            {
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The body must be strict JSON (no trailing comma), as the real service reads it.</summary>
        private void Login(byte[] body, HttpListenerResponse response)
        {
            System.Text.Json.JsonDocument.Parse(body).Dispose();
            var credentials = ParseJson(body);
            var name = (string)credentials["UserName"] ?? "";
            if (!users.TryGetValue(name, out var password) || password != (string)credentials["UserPassword"])
            {
                Json(response, 401, new JObject { ["Code"] = 1, ["Message"] = "Invalid username or password" });
                return;
            }
            var token = Guid.NewGuid().ToString("N");
            sessions.Add(token);
            response.Headers.Add("Set-Cookie", $".ASPXAUTH={token}; Path=/; HttpOnly");
            response.Headers.Add("Set-Cookie", $"BPMCSRF={Guid.NewGuid():N}; Path=/");
            response.Headers.Add("Set-Cookie", $"BPMLOADER={Guid.NewGuid():N}; Path=/; HttpOnly");
            response.Headers.Add("Set-Cookie", $"UserName={Uri.EscapeDataString(name)}; Path=/");
            Json(response, 200, new JObject { ["Code"] = 0, ["Message"] = "" });
        }

        private void RestorePassword(Dictionary<string, string> options, HttpListenerResponse response)
        {
            options.TryGetValue("Code", out var code);
            options.TryGetValue("Phone", out var phone);
            var account = Collections["AccountCollection"].Find(a => (string)a["Code"] == code && (string)a["Phone"] == phone);
            if (account == null)
            {
                Error(response, 404, "Account not found");
                return;
            }
            var sms = random.Next(1000, 1000000).ToString(CultureInfo.InvariantCulture);
            account["SxKey"] = sms;
            Console.WriteLine($"SMS to {phone}: {sms}");
            Json(response, 200, new JObject());
        }

        private void Entity(string method, string path, Dictionary<string, string> options, byte[] body, bool atom, HttpListenerResponse response)
        {
            var match = EntityUrl.Match(path);
            if (!match.Success || !Collections.TryGetValue(match.Groups[1].Value, out var list))
            {
                Error(response, 404, "Resource not found for the segment '" + path + "'");
                return;
            }
            var name = match.Groups[1].Value;
            options.TryGetValue("$expand", out var expandOption);
            var expand = (expandOption ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
            if (!match.Groups[2].Success)
            {
                if (method == "GET")
                {
                    Json(response, 200, new JObject { ["d"] = new JObject { ["results"] = new JArray(Query(list, options).Select(e => Output(e, expand))) } });
                }
                else if (method == "POST")
                {
                    Create(name, list, atom ? ReadAtom(body) : ParseJson(body), atom, response);
                }
                else
                {
                    Error(response, 405, "Method not allowed");
                }
                return;
            }
            var id = Guid.Parse(match.Groups[2].Value);
            var entity = list.Find(e => Id(e) == id);
            if (entity == null)
            {
                Error(response, 404, "Resource not found for the segment '" + path + "'");
            }
            else if (match.Groups[3].Success && method == "GET")
            {
                files.TryGetValue(FileKey(name, id, match.Groups[3].Value), out var data);
                Send(response, 200, "application/octet-stream", data ?? new byte[0]);
            }
            else if (method == "GET")
            {
                Json(response, 200, new JObject { ["d"] = Output(entity, expand) });
            }
            else if (method == "PUT")
            {
                // In OData v2, PUT replaces the whole entity, and properties the body leaves out
                // go back to their defaults. This stub only overwrites the properties that were
                // sent, keeps the rest, and never changes Id, which is how MERGE behaves.
                foreach (var property in (atom ? ReadAtom(body) : ParseJson(body)).Properties().Where(p => p.Name != "Id"))
                {
                    entity[property.Name] = property.Value;
                }
                Send(response, 204, null, new byte[0]);
            }
            else if (method == "DELETE")
            {
                list.Remove(entity);
                foreach (var key in files.Keys.Where(k => k.StartsWith(FileKey(name, id, ""))).ToList())
                {
                    files.Remove(key);
                }
                Send(response, 204, null, new byte[0]);
            }
            else
            {
                // MERGE, the OData v2 verb for a partial update, ends up here and gets a 405 from
                // this stub.
                Error(response, 405, "Method not allowed");
            }
        }

        /// <summary>Adds the entity with what the server assigns: Id (unless sent), CreatedOn, an account's Code, a cargo's RQ number.</summary>
        private void Create(string name, List<JObject> list, JObject entity, bool atom, HttpListenerResponse response)
        {
            if (!Guid.TryParse((string)entity["Id"], out _))
            {
                entity["Id"] = Guid.NewGuid().ToString();
            }
            entity["CreatedOn"] = DateTime.Now;
            if (name == "AccountCollection" && string.IsNullOrEmpty((string)entity["Code"]))
            {
                entity["Code"] = NextNumber(list, "Code", "");
            }
            if (name == "SxRequestCollection")
            {
                entity["SxNumber"] = NextNumber(list, "SxNumber", "RQ");
            }
            list.Add(entity);
            if (!atom)
            {
                // No Location header is sent with this 201 response, although an OData v2 service
                // includes one that points to the created entity.
                Json(response, 201, new JObject { ["d"] = Output(entity, new string[0]) });
                return;
            }
            var properties = new XElement(M + "properties", entity.Properties().Select(p => new XElement(D + p.Name, AtomValue(p.Value))));
            var entry = new XElement(Atom + "entry", new XAttribute(XNamespace.Xmlns + "d", D), new XAttribute(XNamespace.Xmlns + "m", M),
                new XElement(Atom + "id", $"{EntityPath}{name}(guid'{entity["Id"]}')"),
                new XElement(Atom + "content", new XAttribute("type", "application/xml"), properties));
            Send(response, 201, "application/atom+xml;type=entry;charset=utf-8",
                Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + entry.ToString(SaveOptions.DisableFormatting)));
        }

        #endregion

        #region Queries

        /// <summary>
        /// Only $filter, $orderby, $skip and $top are applied. $select and $inlinecount, which
        /// OData v2 defines, are ignored here, so every property of each row comes back and no
        /// count is added to the result.
        /// </summary>
        private IEnumerable<JObject> Query(List<JObject> list, Dictionary<string, string> options)
        {
            IEnumerable<JObject> rows = list;
            if (options.TryGetValue("$filter", out var filter) && filter.Length > 0)
            {
                rows = rows.Where(Filter.Parse(filter, Resolve));
            }
            if (options.TryGetValue("$orderby", out var orderBy) && orderBy.Length > 0)
            {
                var keys = orderBy.Split(',').Select(k => k.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
                rows = rows.OrderBy(e => e, Comparer<JObject>.Create((a, b) =>
                {
                    foreach (var key in keys)
                    {
                        var path = key[0].Split('/').Select(s => s.Trim()).ToArray();
                        var x = Resolve(a, path);
                        var y = Resolve(b, path);
                        var order = Filter.Compare(x, y) ?? (x == null ? -1 : y == null ? 1 : 0);
                        if (order != 0)
                        {
                            return key.Length > 1 && key[1] == "desc" ? -order : order;
                        }
                    }
                    return 0;
                }));
            }
            if (options.TryGetValue("$skip", out var skip) && skip.Length > 0)
            {
                rows = rows.Skip(int.Parse(skip, CultureInfo.InvariantCulture));
            }
            if (options.TryGetValue("$top", out var top) && top.Length > 0)
            {
                rows = rows.Take(int.Parse(top, CultureInfo.InvariantCulture));
            }
            return rows.ToList();
        }

        /// <summary>A path's value: Field, X/Id (= XId), X/Field through the collection X names.</summary>
        private object Resolve(JObject entity, string[] path)
        {
            for (var i = 0; i < path.Length - 1; i++)
            {
                if (i == path.Length - 2 && path[i + 1] == "Id")
                {
                    return Filter.Value(entity[path[i] + "Id"]);
                }
                entity = Follow(entity, path[i]);
                if (entity == null)
                {
                    return null;
                }
            }
            return Filter.Value(entity[path[path.Length - 1]]);
        }

        private JObject Follow(JObject entity, string navigationName)
        {
            return navigation.TryGetValue(navigationName, out var collection) && Collections.TryGetValue(collection, out var list)
                && Guid.TryParse((string)entity[navigationName + "Id"], out var id)
                ? list.Find(e => Id(e) == id)
                : null;
        }

        /// <summary>
        /// OData v2 verbose JSON gives each entry a __metadata object (uri, type) and __deferred
        /// links for navigation properties that are not expanded. Here the entity is written with
        /// neither. Its DateTime values, such as CreatedOn, are serialized in Json.NET's default
        /// ISO 8601 form, not OData v2's \/Date(milliseconds)\/ form.
        /// </summary>
        private JObject Output(JObject entity, string[] expand)
        {
            var result = (JObject)entity.DeepClone();
            foreach (var navigationName in expand)
            {
                result[navigationName] = Follow(entity, navigationName)?.DeepClone() ?? JValue.CreateNull();
            }
            return result;
        }

        /// <summary>Query options split at '&amp;' outside quotes (the app sends "&amp;&amp;" and "?&amp;"); a name is taken as written.</summary>
        private static Dictionary<string, string> Options(string query)
        {
            var options = new Dictionary<string, string>();
            var part = new StringBuilder();
            var quoted = false;
            for (var n = 0; n <= query.Length; n++)
            {
                var c = n < query.Length ? query[n] : '&';
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                if (n < query.Length && (c != '&' || quoted))
                {
                    part.Append(c);
                    continue;
                }
                var text = part.ToString();
                var i = text.IndexOf('=');
                if (i > 0)
                {
                    options[text.Substring(0, i)] = text.Substring(i + 1).Trim();
                }
                part.Clear();
            }
            return options;
        }

        #endregion

        #region Values

        private static string NextNumber(List<JObject> list, string field, string prefix)
        {
            var numbers = list.Select(e => (string)e[field]).Where(s => s != null && s.StartsWith(prefix) && long.TryParse(s.Substring(prefix.Length), out _));
            return prefix + (numbers.Select(s => long.Parse(s.Substring(prefix.Length))).DefaultIfEmpty(0).Max() + 1);
        }

        private static Guid Id(JObject entity)
        {
            return Guid.TryParse((string)entity["Id"], out var id) ? id : Guid.Empty;
        }

        private static string FileKey(string collection, Guid id, string column)
        {
            return $"{collection}({id})/{column}";
        }

        private static JObject ParseJson(byte[] body)
        {
            return JObject.Parse(Encoding.UTF8.GetString(body).TrimStart('\uFEFF'));
        }

        /// <summary>An Atom entry's m:properties as a JSON entity; typed (m:type) and ISO date values are converted.</summary>
        private static JObject ReadAtom(byte[] body)
        {
            var entity = new JObject();
            foreach (var property in XDocument.Load(new MemoryStream(body)).Descendants(M + "properties").Elements())
            {
                var type = (string)property.Attribute(M + "type") ?? "";
                var text = property.Value;
                entity[property.Name.LocalName] = (string)property.Attribute(M + "null") == "true" ? JValue.CreateNull()
                    : type == "Edm.Boolean" ? new JValue(text == "true" || text == "1")
                    : Regex.IsMatch(type, @"^Edm\.(Int|Decimal|Double|Single|Byte)") ? new JValue(decimal.Parse(text, CultureInfo.InvariantCulture))
                    : type == "Edm.DateTime" || IsoDate.IsMatch(text) ? new JValue(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind))
                    : new JValue(text);
            }
            return entity;
        }

        private static object AtomValue(JToken value)
        {
            switch (value.Type)
            {
                case JTokenType.Null: return new XAttribute(M + "null", "true");
                case JTokenType.Boolean: return value.Value<bool>() ? "true" : "false";
                case JTokenType.Date: return value.Value<DateTime>().ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture);
                default: return ((JValue)value).ToString(CultureInfo.InvariantCulture);
            }
        }

        private static void Json(HttpListenerResponse response, int status, JToken json)
        {
            Send(response, status, "application/json;odata=verbose;charset=utf-8", Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
        }

        /// <summary>
        /// An OData v2 JSON error body also carries error.code and message.lang. This stub writes
        /// only message.value.
        /// </summary>
        private static void Error(HttpListenerResponse response, int status, string message)
        {
            Json(response, status, new JObject { ["error"] = new JObject { ["message"] = new JObject { ["value"] = message } } });
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] data)
        {
            response.StatusCode = status;
            if (contentType != null)
            {
                response.ContentType = contentType;
            }
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }

        #endregion
    }
}
