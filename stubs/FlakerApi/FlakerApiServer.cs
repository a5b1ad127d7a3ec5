// Stand-in for the unreachable microblogging service: answers the API routes that FlakerService
// calls, from an in-memory state seeded from data.json and changed by the calls. Requests reach it
// through the proxy setting: it answers the proxy's CONNECT to the API host, takes the TLS session
// with a self-signed certificate made for that host at start, and hands the requests inside on to
// its HttpListener.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FlakerApi
{
    public sealed class FlakerApiServer : IDisposable
    {
        private const string Keys = "type|login|source|tag|avatars|comments|limit|start|entry_id|story|action|url";
        private static readonly Regex Parameter = new Regex("/(" + Keys + "):(.*?)(?=/(?:" + Keys + "):|$)");
        private static readonly Regex Tag = new Regex(@"#(\w+)");
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private const string ApiHost = "api.flaker.pl";

        private readonly JObject state;
        private readonly HttpListener listener = new HttpListener();
        private readonly TcpListener proxy;
        private readonly int listenerPort;

        public FlakerApiServer(string dataPath, int port)
        {
            state = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(dataPath),
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            Certificate = CreateCertificate();
            proxy = new TcpListener(IPAddress.Loopback, port);
            proxy.Start();
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            listenerPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(string.Format(CultureInfo.InvariantCulture, "http://*:{0}/", listenerPort));
            listener.Start();
            Task.Run(Serve);
            Task.Run(Accept);
        }

        /// <summary>The proxy port, also when it was started on port 0.</summary>
        public int Port => ((IPEndPoint)proxy.LocalEndpoint).Port;

        /// <summary>The certificate it shows for the API host; a client must trust it.</summary>
        public X509Certificate2 Certificate { get; }

        public void Dispose()
        {
            proxy.Stop();
            listener.Close();
        }

        private static X509Certificate2 CreateCertificate()
        {
            CertificateRequest request = new CertificateRequest("CN=" + ApiHost, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(ApiHost);
            request.CertificateExtensions.Add(names.Build());
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        }

        private void Accept()
        {
            while (true) {
                TcpClient client;
                try {
                    client = proxy.AcceptTcpClient();
                } catch (Exception) {
                    return; // the proxy port was closed
                }
                Task.Run(() => Tunnel(client));
            }
        }

        /// <summary>Answers a CONNECT to the API host (any other request with 502), then pipes the TLS session's plain text to and from the HttpListener.</summary>
        private async Task Tunnel(TcpClient client)
        {
            try {
                using (client)
                using (TcpClient inner = new TcpClient()) {
                    NetworkStream stream = client.GetStream();
                    string head = string.Empty;
                    while (!head.EndsWith("\r\n\r\n", StringComparison.Ordinal)) {
                        int b = stream.ReadByte();
                        if (b < 0) {
                            return;
                        }
                        head += (char)b;
                    }
                    if (!head.StartsWith("CONNECT " + ApiHost + ":443 ", StringComparison.Ordinal)) {
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                        return;
                    }
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                    using (SslStream tls = new SslStream(stream)) {
                        await tls.AuthenticateAsServerAsync(Certificate);
                        await inner.ConnectAsync(IPAddress.Loopback, listenerPort);
                        NetworkStream plain = inner.GetStream();
                        _ = tls.CopyToAsync(plain);
                        await plain.CopyToAsync(tls);
                    }
                }
            } catch (Exception) {
                // the client or the listener dropped the connection
            }
        }

        private void Serve()
        {
            while (true) {
                HttpListenerContext context;
                try {
                    context = listener.GetContext();
                } catch (Exception) {
                    return; // the listener was closed
                }

                JObject answer;
                try {
                    answer = Answer(context.Request);
                } catch (Exception e) {
                    answer = Status(500, "Internal Server Error", e.Message);
                }

                byte[] body = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private JObject Answer(HttpListenerRequest request)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            foreach (Match match in Parameter.Matches(request.RawUrl)) {
                p[match.Groups[1].Value] = Uri.UnescapeDataString(match.Groups[2].Value);
            }

            Dictionary<string, string> form = new Dictionary<string, string>();
            bool photo = request.HasEntityBody && ReadForm(request, form);
            JObject caller = Authorized(request.Headers["Authorization"]);
            string login = Get(p, "login");

            switch (Get(p, "type")) {
                case "auth":
                    return caller != null ? Status(200) : Status(401);
                case "submit":
                    return caller != null ? Submit((string)caller["login"], form, photo) : Status(401);
                case "show":
                    return EntriesAnswer(p, Entries().Where(e => (string)e["id"] == p["entry_id"]));
                case "user":
                    if (User(login) == null) {
                        return Status(404);
                    }
                    JObject answer = EntriesAnswer(p, Entries().Where(e => (string)e["login"] == login));
                    answer.AddFirst(new JProperty("user", UserJson(login, p)));
                    return answer;
                case "tags":
                    string[] tags = TagsOf(login);
                    return EntriesAnswer(p, Entries().Where(e => TagsOf(e).Intersect(tags).Any()));
                case "friends":
                    string[] following = Following(login);
                    return EntriesAnswer(p, Entries().Where(e => following.Contains((string)e["login"])));
                case "flakosfera":
                    return EntriesAnswer(p, Entries());
                case "story":
                    return EntriesAnswer(p, Entries().Where(e => (string)e["story"] == p["story"]));
                case "search":
                    string query = Get(form, "query") ?? string.Empty;
                    return EntriesAnswer(p, Entries().Where(e => ((string)e["text"]).Contains(query, StringComparison.OrdinalIgnoreCase)));
                case "list":
                    return List(p["source"], login);
                case "bookmark":
                    return caller != null ? Bookmark((string)caller["login"], int.Parse(p["entry_id"], CultureInfo.InvariantCulture), p["action"] == "set") : Status(401);
                case "traker":
                    return Tracker(p);
                default:
                    return Status(404);
            }
        }

        #region Routes

        private JObject Submit(string login, Dictionary<string, string> form, bool photo)
        {
            JObject entry = new JObject {
                ["id"] = Entries().Max(e => (int)e["id"]) + 1,
                ["login"] = login,
                ["text"] = Get(form, "text") ?? string.Empty,
                ["datetime"] = DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture),
                ["source"] = null,
                ["has_photo"] = photo
            };
            if (!string.IsNullOrEmpty(Get(form, "link"))) {
                entry["link"] = form["link"];
            }
            ((JArray)state["entries"]).Add(entry);
            return Status(200);
        }

        private JObject List(string source, string login)
        {
            JToken list;
            switch (source) {
                case "following":
                    list = new JArray(Following(login));
                    break;
                case "followedby":
                    list = new JArray(((JObject)state["following"]).Properties().Where(f => f.Value.Values<string>().Contains(login)).Select(f => f.Name));
                    break;
                case "tags":
                    list = new JArray(TagsOf(login));
                    break;
                case "bookmarks":
                    list = Bookmarks(login);
                    break;
                default:
                    return Status(404);
            }
            return new JObject { [source] = list };
        }

        private JObject Bookmark(string login, int entryId, bool set)
        {
            if (!Entries().Any(e => (int)e["id"] == entryId)) {
                return Status(404);
            }
            JArray bookmarks = Bookmarks(login);
            foreach (JToken bookmark in bookmarks.Where(b => (int)b == entryId).ToList()) {
                bookmark.Remove();
            }
            if (set) {
                bookmarks.Add(entryId);
            }
            return Status(200);
        }

        private JObject Tracker(Dictionary<string, string> p)
        {
            JObject site = state["sites"].Children<JObject>()
                .FirstOrDefault(s => p["url"].StartsWith((string)s["site_url"], StringComparison.Ordinal));
            if (site == null) {
                return Status(404);
            }

            JObject siteJson = (JObject)site.DeepClone();
            siteJson.Remove("users");
            IEnumerable<JProperty> users = ((JObject)site["users"]).Properties();
            if (p.ContainsKey("limit")) {
                users = users.Take(int.Parse(p["limit"], CultureInfo.InvariantCulture));
            }

            JObject usersJson = new JObject();
            foreach (JProperty user in users) {
                JObject userJson = UserJson(user.Name, p);
                userJson["action"] = user.Value;
                usersJson[user.Name] = userJson;
            }
            return new JObject { ["site"] = siteJson, ["users"] = usersJson };
        }

        #endregion

        #region Answers

        private JObject EntriesAnswer(Dictionary<string, string> p, IEnumerable<JObject> entries)
        {
            string source = Get(p, "source");
            string tag = Get(p, "tag");
            entries = entries
                .Where(e => MatchesSource(e, source) && (tag == null || tag == "all" || TagsOf(e).Contains(tag.ToLowerInvariant())))
                .OrderByDescending(e => (int)e["id"]);
            if (p.ContainsKey("start")) {
                entries = entries.Skip(int.Parse(p["start"], CultureInfo.InvariantCulture));
            }
            if (p.ContainsKey("limit")) {
                entries = entries.Take(int.Parse(p["limit"], CultureInfo.InvariantCulture));
            }
            return new JObject { ["entries"] = new JArray(entries.Select(e => EntryJson(e, p))) };
        }

        private JObject EntryJson(JObject entry, Dictionary<string, string> p)
        {
            string permalink = "http://flaker.pl/f/" + entry["id"];
            JObject json = new JObject {
                ["id"] = entry["id"],
                ["text"] = entry["text"],
                ["source"] = entry["source"],
                ["datetime"] = entry["datetime"],
                ["timestamp"] = Timestamp(entry),
                ["permalink"] = permalink,
                ["link"] = entry["link"],
                ["has_photo"] = Flag(entry, "has_photo") ? "1" : "0",
                ["has_link"] = entry["link"] != null ? "1" : "0",
                ["has_video"] = Flag(entry, "has_video") ? "1" : "0",
                ["user"] = UserJson((string)entry["login"], p)
            };
            if (Get(p, "comments") == "true") {
                json["comments"] = new JArray((entry["comments"] ?? new JArray()).Select((c, i) => new JObject {
                    ["text"] = c["text"],
                    ["datetime"] = c["datetime"],
                    ["timestamp"] = Timestamp(c),
                    ["permalink"] = permalink + "#comment-" + (i + 1),
                    ["user"] = UserJson((string)c["login"], p)
                }));
            }
            return json;
        }

        private JObject UserJson(string login, Dictionary<string, string> p)
        {
            JObject user = User(login);
            JObject json = new JObject { ["login"] = login };
            if (user["avatar"] != null) {
                json["avatar"] = user["avatar"] + "_" + (Get(p, "avatars") ?? "medium") + ".jpg";
            }
            json["url"] = user["url"];
            json["sex"] = user["sex"];
            return json;
        }

        private static JObject Status(int code, string text = null, string info = "")
        {
            text = text ?? (code == 200 ? "OK" : code == 401 ? "Unauthorized" : "Not Found");
            return new JObject { ["status"] = new JObject { ["code"] = code, ["text"] = text, ["info"] = info } };
        }

        #endregion

        #region State

        private IEnumerable<JObject> Entries()
        {
            return state["entries"].Children<JObject>();
        }

        private JObject User(string login)
        {
            return state["users"].Children<JObject>().FirstOrDefault(u => (string)u["login"] == login);
        }

        private JObject Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.Ordinal)) {
                return null;
            }
            string[] credentials = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2);
            JObject user = User(credentials[0]);
            return user != null && credentials.Length == 2 && (string)user["password"] == credentials[1] ? user : null;
        }

        private string[] Following(string login)
        {
            return state["following"][login]?.Values<string>().ToArray() ?? new string[0];
        }

        private JArray Bookmarks(string login)
        {
            JObject bookmarks = (JObject)state["bookmarks"];
            if (bookmarks[login] == null) {
                bookmarks[login] = new JArray();
            }
            return (JArray)bookmarks[login];
        }

        private string[] TagsOf(string login)
        {
            return Entries().Where(e => (string)e["login"] == login).SelectMany(TagsOf).Distinct().ToArray();
        }

        private static IEnumerable<string> TagsOf(JObject entry)
        {
            return Tag.Matches((string)entry["text"]).Select(m => m.Groups[1].Value.ToLowerInvariant());
        }

        private bool MatchesSource(JObject entry, string source)
        {
            switch (source) {
                case "favorites":
                    return ((JObject)state["bookmarks"]).Properties().Any(b => b.Value.Values<int>().Contains((int)entry["id"]));
                case "commented":
                    return entry["comments"] != null && entry["comments"].HasValues;
                case "photos":
                    return Flag(entry, "has_photo");
                case "videos":
                    return Flag(entry, "has_video");
                case "links":
                    return entry["link"] != null;
                default:
                    return true;
            }
        }

        private static bool Flag(JObject entry, string name)
        {
            return (bool?)entry[name] == true;
        }

        private static long Timestamp(JToken item)
        {
            DateTime dateTime = DateTime.ParseExact((string)item["datetime"], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        }

        private static string Get(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Reads a form-encoded or multipart body into form; true when a file part came.</summary>
        private static bool ReadForm(HttpListenerRequest request, Dictionary<string, string> form)
        {
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            string text = Encoding.Latin1.GetString(body.ToArray());
            Match boundary = Regex.Match(request.ContentType ?? string.Empty, "boundary=(.+)");
            if (!boundary.Success) {
                foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
                    string[] nameValue = pair.Split('=', 2);
                    form[WebUtility.UrlDecode(nameValue[0])] = nameValue.Length > 1 ? WebUtility.UrlDecode(nameValue[1]) : string.Empty;
                }
                return false;
            }

            bool file = false;
            foreach (string part in text.Split("--" + boundary.Groups[1].Value)) {
                int headersEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headersEnd < 0) {
                    continue;
                }
                string headers = part.Substring(0, headersEnd);
                if (headers.Contains("filename=", StringComparison.Ordinal)) {
                    file = true;
                    continue;
                }
                string value = part.Substring(headersEnd + 4);
                value = value.EndsWith("\r\n", StringComparison.Ordinal) ? value.Substring(0, value.Length - 2) : value;
                form[Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
            }
            return file;
        }

        #endregion
    }
}
