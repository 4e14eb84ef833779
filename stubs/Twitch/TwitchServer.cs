// Stand-in for the streaming service (Twitch) that the game's Twitch code talks to, on this machine only: its login
// (the authorize page, which sends the browser back to the game with a code, and the token exchange), its API (the
// token's user, the chatters of a channel, polls) and its chat (TwitchChat.cs). Written from the game's callers
// (src/Services/TwitchAuth.cs, Services/Twitch/TwitchService.cs, TwitchChatReader.cs, Model/Twitch/*): one registered
// client (id and secret) and one broadcaster, who approves every login with the registered client. Its users and
// tokens are kept in a file, as the service keeps them, so that a token stays good for the next start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Twitch
{
    public partial class TwitchServer : IDisposable
    {
        const int TokenSeconds = 4 * 3600;

        readonly string clientId, clientSecret;
        readonly HttpListener http = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, (string login, string redirect, string scope)> codes = new Dictionary<string, (string, string, string)>();
        readonly Dictionary<string, Token> tokens = new Dictionary<string, Token>();
        readonly List<Poll> polls = new List<Poll>();
        readonly string file;

        public readonly User Broadcaster;
        public readonly int HttpPort;

        /// <summary>Listens at http://localhost:httpPort/ and for chat at 127.0.0.1:chatPort (0: any free port); keeps
        /// its users and tokens in the file.</summary>
        public TwitchServer(string clientId, string clientSecret, string broadcaster, int httpPort, int chatPort, string file)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.file = file;
            if (File.Exists(file))
            {
                var kept = JsonConvert.DeserializeObject<Kept>(File.ReadAllText(file));
                foreach (var u in kept.users) users[u.login] = u;
                foreach (var t in kept.tokens) tokens[t.access] = t;
            }
            Broadcaster = UserNamed(broadcaster);
            Broadcaster.type = "affiliate";
            HttpPort = httpPort == 0 ? FreePort() : httpPort;
            http.Prefixes.Add($"http://localhost:{HttpPort}/");
            http.Prefixes.Add($"http://127.0.0.1:{HttpPort}/");
            http.Start();
            StartChat(chatPort);
            new Thread(Serve) { IsBackground = true, Name = "Twitch stand-in" }.Start();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            http.Close();
            StopChat();
        }

        void Serve()
        {
            while (http.IsListening)
            {
                HttpListenerContext c;
                try { c = http.GetContext(); }
                catch (Exception) { return; }
                try { Answer(c); }
                catch (Exception e) { Reply(c, 500, Error(500, e.Message)); }
            }
        }

        void Answer(HttpListenerContext c)
        {
            var q = c.Request.QueryString;
            var path = c.Request.Url.AbsolutePath.TrimEnd('/');
            string body = new StreamReader(c.Request.InputStream).ReadToEnd();
            lock (gate)
            {
                if (path.EndsWith("/authorize")) { Authorize(c, q); return; }
                if (path.EndsWith("/token")) { Reply(c, TokenFor(q)); return; }
                // No scope of the token is checked on any route here, while the service refuses a
                // call whose token lacks the scope that endpoint needs.
                var token = TokenOf(c.Request);
                if (token == null) { Reply(c, 401, Error(401, "Invalid OAuth token or client id")); return; }
                // The id and login query parameters are ignored, so only the token's own user
                // comes back; the service returns the users that those parameters name.
                if (path.EndsWith("/users")) Reply(c, 200, Data(users[token.login].Json()));
                else if (path.EndsWith("/chat/chatters")) Reply(c, Chatters(token, q));
                else if (path.EndsWith("/polls") && c.Request.HttpMethod == "POST") Reply(c, CreatePoll(token, JObject.Parse(body)));
                else if (path.EndsWith("/polls")) Reply(c, PollOf(token, q["id"]));
                else Reply(c, 404, Error(404, "Not found: " + path));
            }
        }

        // the authorize page: the broadcaster approves the registered client, and the browser goes back to the client's
        // redirect (on this machine) with a one-time code, or with the error
        void Authorize(HttpListenerContext c, System.Collections.Specialized.NameValueCollection q)
        {
            var redirect = q["redirect_uri"];
            // Any absolute redirect on this machine is accepted, while the service accepts only a
            // redirect registered for the client.
            if (!Uri.TryCreate(redirect, UriKind.Absolute, out var back) || !back.IsLoopback)
            {
                Reply(c, 400, Error(400, "redirect_uri must be on this machine"));
                return;
            }
            var state = "&state=" + Uri.EscapeDataString(q["state"] ?? "");
            string query;
            if (q["client_id"] != clientId) query = "error=invalid_client&error_description=Unknown+client" + state;
            else if (q["response_type"] != "code") query = "error=unsupported_response_type" + state;
            else
            {
                // The code is issued at once for the broadcaster, with no sign-in or consent page
                // as the service shows one.
                var code = NewSecret();
                codes[code] = (Broadcaster.login, redirect, q["scope"] ?? "");
                query = "code=" + code + "&scope=" + Uri.EscapeDataString(q["scope"] ?? "") + state;
            }
            c.Response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + query);
            c.Response.Close();
        }

        // the token exchange: the registered client's id and secret, and a code (once) or a refresh token
        (int, JToken) TokenFor(System.Collections.Specialized.NameValueCollection q)
        {
            if (q["client_id"] != clientId || q["client_secret"] != clientSecret) return (403, Error(403, "invalid client secret"));
            string login, scope;
            switch (q["grant_type"])
            {
                case "authorization_code":
                    if (!codes.Remove(q["code"] ?? "", out var granted) || granted.redirect != q["redirect_uri"])
                        return (400, Error(400, "Invalid authorization code"));
                    (login, scope) = (granted.login, granted.scope);
                    break;
                case "refresh_token":
                    var old = tokens.Values.FirstOrDefault(t => t.refresh == q["refresh_token"]);
                    if (old == null) return (400, Error(400, "Invalid refresh token"));
                    tokens.Remove(old.access);
                    (login, scope) = (old.login, old.scope);
                    break;
                default:
                    return (400, Error(400, "Invalid grant type"));
            }
            var token = new Token { access = NewSecret(), refresh = NewSecret(), login = login, scope = scope, until = DateTime.UtcNow.AddSeconds(TokenSeconds) };
            tokens[token.access] = token;
            File.WriteAllText(file, JsonConvert.SerializeObject(new Kept { users = users.Values.ToList(), tokens = tokens.Values.ToList() }));
            return (200, new JObject
            {
                ["access_token"] = token.access, ["refresh_token"] = token.refresh, ["expires_in"] = TokenSeconds,
                ["token_type"] = "bearer", ["scope"] = new JArray(scope.Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries)),
            });
        }

        // the bearer token, valid and in date, sent with the registered client's id
        Token TokenOf(HttpListenerRequest request)
        {
            var auth = request.Headers["Authorization"] ?? "";
            if (request.Headers["Client-Id"] != clientId || !auth.StartsWith("Bearer ")) return null;
            return tokens.TryGetValue(auth.Substring(7), out var t) && t.until > DateTime.UtcNow ? t : null;
        }

        Token ValidToken(string access) => tokens.TryGetValue(access ?? "", out var t) && t.until > DateTime.UtcNow ? t : null;

        // who is in the broadcaster's chat now, a page at a time; the cursor is where the next page starts
        (int, JToken) Chatters(Token token, System.Collections.Specialized.NameValueCollection q)
        {
            var broadcaster = users.Values.FirstOrDefault(u => u.id == q["broadcaster_id"]);
            // This checks only that moderator_id is the token's user, not that the user is the
            // broadcaster or a moderator of that channel, as the service requires; the cursor
            // below is a plain offset, and first has no upper limit of 1000.
            if (broadcaster == null || q["moderator_id"] != users[token.login].id) return (403, Error(403, "Not a moderator of this channel"));
            var all = InChannel(broadcaster.login);
            int.TryParse(q["after"], out var from);
            if (!int.TryParse(q["first"], out var first) || first < 1) first = 100;
            var page = all.Skip(from).Take(first).Select(u => (JToken)new JObject { ["user_id"] = u.id, ["user_login"] = u.login, ["user_name"] = u.name });
            var result = Data(page.ToArray());
            result["total"] = all.Count;
            result["pagination"] = from + first < all.Count ? new JObject { ["cursor"] = (from + first).ToString() } : new JObject();
            return (200, result);
        }

        (int, JToken) CreatePoll(Token token, JObject body)
        {
            var broadcaster = users[token.login];
            if ((string)body["broadcaster_id"] != broadcaster.id) return (403, Error(403, "Not this token's channel"));
            var choices = (body["choices"] as JArray)?.Select(c => (string)c["title"]).ToArray() ?? new string[0];
            var seconds = (int?)body["duration"] ?? 0;
            // Any two or more choices and any duration of one second or more pass here; the
            // service allows at most five choices and 15 to 1800 seconds.
            if (string.IsNullOrWhiteSpace((string)body["title"]) || choices.Length < 2 || seconds < 1)
                return (400, Error(400, "A poll needs a title, two choices or more and a duration"));
            var poll = new Poll
            {
                id = Guid.NewGuid().ToString(), channel = broadcaster.login, title = (string)body["title"], start = DateTime.UtcNow,
                seconds = seconds, titles = choices, votes = new int[choices.Length],
            };
            polls.Add(poll);
            return (200, Data(poll.Json()));
        }

        (int, JToken) PollOf(Token token, string id)
        {
            // broadcaster_id is ignored, and with no id this gives 404, while the service then
            // lists the channel's polls.
            var poll = polls.FirstOrDefault(p => p.id == id && p.channel == token.login);
            return poll == null ? (404, Error(404, "No poll " + id)) : (200, Data(poll.Json()));
        }

        // a chat message in a channel is a vote in its running polls: a choice's number (from 1) or its title, one a viewer
        void Vote(string channel, string user, string text)
        {
            text = text.Trim();
            foreach (var poll in polls.Where(p => p.channel == channel && !p.Ended && !p.voters.Contains(user)))
            {
                var choice = int.TryParse(text, out var n) ? n - 1 : Array.FindIndex(poll.titles, t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase));
                if (choice < 0 || choice >= poll.titles.Length) continue;
                poll.votes[choice]++;
                poll.voters.Add(user);
            }
        }

        User UserNamed(string name)
        {
            var login = name.ToLowerInvariant();
            if (!users.TryGetValue(login, out var user))
                users[login] = user = new User { id = (users.Count + 1).ToString(), login = login, name = name, type = "" };
            return user;
        }

        static string NewSecret() => Guid.NewGuid().ToString("N");

        static JObject Data(params JToken[] items) => new JObject { ["data"] = new JArray(items) };

        static JObject Error(int status, string message) => new JObject { ["status"] = status, ["message"] = message };

        static void Reply(HttpListenerContext c, (int status, JToken body) r) => Reply(c, r.status, r.body);

        static void Reply(HttpListenerContext c, int status, JToken body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/json";
            c.Response.ContentLength64 = bytes.Length;
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }

        public class User
        {
            public string id, login, name, type;
            public JObject Json() => new JObject { ["id"] = id, ["login"] = login, ["display_name"] = name, ["broadcaster_type"] = type };
        }

        class Kept
        {
            public List<User> users;
            public List<Token> tokens;
        }

        class Token
        {
            public string access, refresh, login, scope;
            public DateTime until;
        }

        class Poll
        {
            public string id, channel, title;
            public DateTime start;
            public int seconds;
            public string[] titles;
            public int[] votes;
            public readonly HashSet<string> voters = new HashSet<string>();
            public bool Ended => DateTime.UtcNow >= start.AddSeconds(seconds);

            public JObject Json() => new JObject
            {
                ["id"] = id, ["title"] = title, ["status"] = Ended ? "COMPLETED" : "ACTIVE", ["duration"] = seconds,
                ["started_at"] = start.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                ["choices"] = new JArray(titles.Select((t, i) => new JObject
                {
                    ["id"] = id + "-" + (i + 1), ["title"] = t, ["votes"] = votes[i], ["channel_points_votes"] = 0, ["bits_votes"] = 0,
                })),
            };
        }
    }
}
