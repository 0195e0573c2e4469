// Stand-in for the game's own HTTP server (clans, users, clan wars, status requests, time): an HttpListener on 127.0.0.1 that keeps its state in gameserver.json in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ServiceStandIns;

namespace GameServerStandIn
{
    public class GameServer : IDisposable
    {
        private const int MaxClanMembers = 3;
        private const string GameTitle = "maze";

        private readonly string _cryptoKey;
        private readonly int _requestedPort;
        private const string FileName = "gameserver.json";
        private readonly object _lock = new object();
        private GameServerState _state;
        private HttpListener _listener;
        private Task _loop;

        public GameServer(string cryptoKey, int port = 0)
        {
            _cryptoKey = cryptoKey ?? "";
            _requestedPort = port;
        }

        public int Port { get; private set; }

        // Server.serverURL: every request path is appended to it, e.g. BaseUrl + "createclanRequest".
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        // InternetTime.timeURL
        public string TimeUrl
        {
            get { return BaseUrl + "time"; }
        }

        public void Start()
        {
            if (_listener != null) return;
            Port = _requestedPort != 0 ? _requestedPort : FreePort();
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            HttpListener listener = _listener;
            _loop = Task.Run(() => Serve(listener));
        }

        public void Stop()
        {
            HttpListener listener = _listener;
            _listener = null;
            if (listener == null) return;
            listener.Stop();
            listener.Close();
            try
            {
                _loop.Wait(2000);
            }
            catch (AggregateException)
            {
            }
        }

        public void Dispose()
        {
            Stop();
        }

        // The server's state as JSON, for tests and the host to read back.
        public string StateJson()
        {
            lock (_lock)
            {
                return JsonConvert.SerializeObject(ServiceState.Load<GameServerState>(FileName), Formatting.Indented);
            }
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve(HttpListener listener)
        {
            while (listener.IsListening)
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
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                Dictionary<string, string> form = ReadForm(context.Request);
                lock (_lock)
                {
                    _state = ServiceState.Load<GameServerState>(FileName);
                    body = Route(path, context.Request.HttpMethod, form, ref status);
                    ServiceState.Save(FileName, _state);
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = "fail: " + e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Route(string path, string method, Dictionary<string, string> f, ref int status)
        {
            // Requests the scripts send without fields (GETs).
            switch (path)
            {
                case "time":
                    return DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
                case "fetchAndJoin":
                    return FetchAndJoin();
                case "warMatchRequest":
                    return WarMatch();
            }
            if (!Authenticated(f))
            {
                status = 403;
                return "fail";
            }
            string me = f["uu"];
            switch (path)
            {
                case "createclanRequest":
                    return CreateClan(me, Field(f, "uid"), Field(f, "display_name"), Field(f, "iconid"));
                case "joinclanRequest":
                    return JoinClan(me, Field(f, "uid"), Field(f, "clanid"));
                case "userclanidRequest":
                    return UserOf(Field(f, "uid")).clanId ?? "null";
                case "clandataRequest":
                    return ClanOf(Field(f, "clanid")) == null ? "" : JsonConvert.SerializeObject(TopClan(ClanOf(Field(f, "clanid"))));
                case "removeclanRequest":
                    return RemoveClan(me, Field(f, "clanid"));
                case "clanrankRequest":
                    return (1 + _state.clans.Values.Count(c => c.warWin > Number(f, "clanscore"))).ToString(CultureInfo.InvariantCulture);
                case "topclansRequest":
                    return JsonConvert.SerializeObject(_state.clans.Values.OrderByDescending(c => c.warWin).ThenBy(c => c.warLoss).ThenBy(c => c.created)
                        .Take((int)Math.Max(0, Number(f, "topcounts"))).Select(TopClan).ToList());
                case "kickandleaveRequest":
                    return KickOrLeave(me, Field(f, "uid"), Field(f, "clanid"));
                case "quickjoinRequest":
                    return SetQuickJoin(me, Field(f, "uid"), true);
                case "quickjoinstopRequest":
                    return SetQuickJoin(me, Field(f, "uid"), false);
                case "quickfetchRequest":
                    return SetQuickFetch(me, Field(f, "clanid"), true);
                case "quickfetchstopRequest":
                    return SetQuickFetch(me, Field(f, "clanid"), false);
                case "startWarRequest":
                    return StartWar(me, Field(f, "clanid"));
                case "sendclantimeRequest":
                    return SendClanTime(me, Field(f, "uid"), Field(f, "timer"));
                case "updateClanScoreWinRequest":
                    return EndWar(Field(f, "clanid"), true);
                case "updateClanScoreLoseRequest":
                    return EndWar(Field(f, "clanid"), false);
                case "userrankRequest":
                    return (1 + _state.users.Values.Count(u => u.kills > Number(f, "score"))).ToString(CultureInfo.InvariantCulture);
                case "getuserdataRequest":
                    return GetUserData(me, Field(f, "uid"), Field(f, "me_token"));
                case "setuserdataRequest":
                    return SetName(me, Field(f, "uid"), Field(f, "uname"));
                case "updatedisplayname":
                    return SetName(me, Field(f, "uid"), Field(f, "displayname"));
                case "updateuserkillsRequest":
                    return Count(me, Field(f, "uid"), u => u.kills++);
                case "updateuserdeathRequest":
                    return Count(me, Field(f, "uid"), u => u.deaths++);
                case "upateuserroundwin":
                    return Count(me, Field(f, "uid"), u => u.roundWins++);
                case "topuserrequest":
                    return JsonConvert.SerializeObject(_state.users.Values.OrderByDescending(u => u.kills).Take(10).Select(TopClanMember).ToList());
                case "setuserstate":
                    return SetUserState(me, Field(f, "uid"), Field(f, "gamestate"), Field(f, "kills"));
                case "getuserstate":
                    return UserOf(Field(f, "uid")).gamestate ?? "null";
                case "DeleteRequestURL":
                    return DeleteToken(me, Field(f, "uid"), Field(f, "token"));
                case "UserStatusRequestURL":
                    return StatusRequest(me, f);
                case "UserStatusResponseURL":
                    return StatusResponse(me, f);
            }
            status = 404;
            return "fail";
        }

        private bool Authenticated(Dictionary<string, string> f)
        {
            string ah, uu, rnd;
            if (!f.TryGetValue("ah", out ah) || !f.TryGetValue("uu", out uu) || !f.TryGetValue("rnd", out rnd) || string.IsNullOrEmpty(uu))
            {
                return false;
            }
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(uu + rnd + _cryptoKey));
                string expected = string.Concat(hash.Select(b => b.ToString("x2")));
                return string.Equals(expected, ah, StringComparison.OrdinalIgnoreCase);
            }
        }

        private string CreateClan(string me, string uid, string displayName, string iconId)
        {
            if (uid != me || string.IsNullOrEmpty(displayName)) return "fail";
            User user = UserOf(uid);
            if (user.clanId != null || _state.clans.ContainsKey(uid)) return "fail";
            int icon;
            int.TryParse(iconId, NumberStyles.Integer, CultureInfo.InvariantCulture, out icon);
            _state.clans[uid] = new Clan { id = uid, displayName = displayName, iconId = icon, members = new List<string> { uid }, created = _state.nextOrder++ };
            user.clanId = uid;
            user.quickJoin = false;
            return "success";
        }

        private string JoinClan(string me, string uid, string clanId)
        {
            Clan clan = ClanOf(clanId);
            if (uid != me || clan == null) return "fail";
            User user = UserOf(uid);
            if (user.clanId != null || clan.members.Count >= MaxClanMembers) return "fail";
            AddMember(clan, user);
            return "success";
        }

        private string RemoveClan(string me, string clanId)
        {
            Clan clan = ClanOf(clanId);
            if (clan == null || clan.id != me) return "fail";
            foreach (string member in clan.members) UserOf(member).clanId = null;
            _state.clans.Remove(clan.id);
            return "success";
        }

        private string KickOrLeave(string me, string uid, string clanId)
        {
            Clan clan = ClanOf(clanId);
            if (clan == null || !clan.members.Contains(uid) || uid == clan.id || (me != uid && me != clan.id)) return "fail";
            clan.members.Remove(uid);
            UserOf(uid).clanId = null;
            return "success";
        }

        private string SetQuickJoin(string me, string uid, bool waiting)
        {
            if (uid != me) return "fail";
            User user = UserOf(uid);
            if (waiting && user.clanId != null) return "fail";
            user.quickJoin = waiting;
            user.quickJoinOrder = _state.nextOrder++;
            return "success";
        }

        private string SetQuickFetch(string me, string clanId, bool fetching)
        {
            Clan clan = ClanOf(clanId);
            if (clan == null || clan.id != me) return "fail";
            clan.quickFetch = fetching;
            return "success";
        }

        // A fetching clan with room takes the users waiting on quick join, longest waiting first.
        private string FetchAndJoin()
        {
            List<string> joined = new List<string>();
            foreach (Clan clan in _state.clans.Values.Where(c => c.quickFetch).OrderBy(c => c.created))
            {
                foreach (User user in _state.users.Values.Where(u => u.quickJoin && u.clanId == null).OrderBy(u => u.quickJoinOrder).ToList())
                {
                    if (clan.members.Count >= MaxClanMembers) break;
                    AddMember(clan, user);
                    joined.Add(user.uid);
                }
                if (clan.members.Count >= MaxClanMembers) clan.quickFetch = false;
            }
            return joined.Count == 0 ? "null" : string.Join(",", joined);
        }

        private string StartWar(string me, string clanId)
        {
            Clan clan = ClanOf(clanId);
            if (clan == null || !clan.members.Contains(me)) return "fail";
            clan.warState = "waiting";
            clan.warOpponent = null;
            clan.warStarted = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            clan.warOrder = _state.nextOrder++;
            return "success";
        }

        private string WarMatch()
        {
            List<Clan> waiting = _state.clans.Values.Where(c => c.warState == "waiting").OrderBy(c => c.warOrder).Take(2).ToList();
            if (waiting.Count < 2) return "null";
            waiting[0].warState = waiting[1].warState = "matched";
            waiting[0].warOpponent = waiting[1].id;
            waiting[1].warOpponent = waiting[0].id;
            return waiting[0].id + "," + waiting[1].id;
        }

        private string SendClanTime(string me, string uid, string timer)
        {
            if (uid != me) return "fail";
            Clan clan = ClanOf(UserOf(uid).clanId);
            if (clan == null || string.IsNullOrEmpty(timer)) return "fail";
            clan.warTimer = timer;
            return "success";
        }

        private string EndWar(string clanId, bool won)
        {
            Clan clan = ClanOf(clanId);
            if (clan == null) return "fail";
            if (won) clan.warWin++;
            else clan.warLoss++;
            clan.warState = null;
            clan.warOpponent = null;
            return "success";
        }

        private string GetUserData(string me, string uidJson, string token)
        {
            List<string> uids;
            try
            {
                uids = JsonConvert.DeserializeObject<List<string>>(uidJson ?? "") ?? new List<string>();
            }
            catch (JsonException)
            {
                return "fail";
            }
            if (!string.IsNullOrEmpty(token)) AddToken(UserOf(me), token);
            return JsonConvert.SerializeObject(uids.Where(_state.users.ContainsKey).Distinct().Select(id => TopClanMember(_state.users[id])).ToList());
        }

        private string SetName(string me, string uid, string name)
        {
            if (uid != me || string.IsNullOrEmpty(name)) return "fail";
            UserOf(uid).name = name;
            return "success";
        }

        private string Count(string me, string uid, Action<User> change)
        {
            if (uid != me) return "fail";
            change(UserOf(uid));
            return "success";
        }

        private string SetUserState(string me, string uid, string gamestate, string kills)
        {
            if (uid != me) return "fail";
            User user = UserOf(uid);
            user.gamestate = gamestate;
            long k;
            if (long.TryParse(kills, NumberStyles.Integer, CultureInfo.InvariantCulture, out k)) user.kills = k;
            return "success";
        }

        private string DeleteToken(string me, string uid, string token)
        {
            if (uid != me) return "fail";
            UserOf(uid).tokens.Remove(token);
            return "success";
        }

        // The real server forwards these to the other players' devices (push); here they are kept for the host and tests to read.
        private string StatusRequest(string me, Dictionary<string, string> f)
        {
            if (Field(f, "me_uid") != me) return "fail";
            AddToken(UserOf(me), Field(f, "me_token"));
            foreach (string uid in (Field(f, "all_uid") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                UserOf(uid.Trim()).statusRequests.Add(new StatusRequest { from = me, handshake = Field(f, "handshake") });
            }
            return "success";
        }

        private string StatusResponse(string me, Dictionary<string, string> f)
        {
            if (Field(f, "me_uid") != me) return "fail";
            User user = UserOf(me);
            user.status = new Dictionary<string, string>(f);
            user.status.Remove("ah");
            user.status.Remove("rnd");
            return "success";
        }

        private void AddMember(Clan clan, User user)
        {
            clan.members.Add(user.uid);
            user.clanId = clan.id;
            user.quickJoin = false;
        }

        private static void AddToken(User user, string token)
        {
            if (!string.IsNullOrEmpty(token) && !user.tokens.Contains(token)) user.tokens.Add(token);
        }

        private User UserOf(string uid)
        {
            if (string.IsNullOrEmpty(uid)) return new User();
            User user;
            if (!_state.users.TryGetValue(uid, out user)) _state.users[uid] = user = new User { uid = uid };
            return user;
        }

        private Clan ClanOf(string clanId)
        {
            Clan clan;
            return clanId != null && _state.clans.TryGetValue(clanId, out clan) ? clan : null;
        }

        private static string Field(Dictionary<string, string> f, string name)
        {
            string value;
            return f.TryGetValue(name, out value) ? value : null;
        }

        private static double Number(Dictionary<string, string> f, string name)
        {
            double value;
            return double.TryParse(Field(f, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static object TopClan(Clan c)
        {
            return new Dictionary<string, object>
            {
                { "member_count", N(c.members.Count) },
                { "warwin", N(c.warWin) },
                { "warloss", N(c.warLoss) },
                { "clanid", S(c.id) },
                { "members", new Dictionary<string, object> { { "L", c.members.Select(m => S(m)).ToList() } } },
                { "gametitle", S(GameTitle) },
                { "display_name", S(c.displayName) },
                { "iconid", N(c.iconId) }
            };
        }

        private static object TopClanMember(User u)
        {
            return new Dictionary<string, object>
            {
                { "gamestate", S(u.gamestate ?? "") },
                { "uid", S(u.uid) },
                { "gametitle", S(GameTitle) },
                { "kills", N(u.kills) },
                { "uname", S(u.name ?? "") },
                { "death", N(u.deaths) },
                { "roundwin", N(u.roundWins) }
            };
        }

        private static Dictionary<string, string> S(string value)
        {
            return new Dictionary<string, string> { { "S", value } };
        }

        private static Dictionary<string, string> N(long value)
        {
            return new Dictionary<string, string> { { "N", value.ToString(CultureInfo.InvariantCulture) } };
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string key in request.QueryString.AllKeys.Where(k => k != null)) form[key] = request.QueryString[key];
            if (!request.HasEntityBody) return form;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string type = request.ContentType ?? "";
            int boundaryAt = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundaryAt >= 0)
            {
                string boundary = "--" + type.Substring(boundaryAt + 9).Trim('"', ' ');
                foreach (string part in body.Split(new[] { boundary }, StringSplitOptions.None))
                {
                    int nameAt = part.IndexOf("name=\"", StringComparison.Ordinal);
                    int valueAt = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (nameAt < 0 || valueAt < 0) continue;
                    string name = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
                    string value = part.Substring(valueAt + 4);
                    form[name] = value.EndsWith("\r\n", StringComparison.Ordinal) ? value.Substring(0, value.Length - 2) : value;
                }
                return form;
            }
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
            return form;
        }
    }

    internal class GameServerState
    {
        public Dictionary<string, Clan> clans = new Dictionary<string, Clan>();
        public Dictionary<string, User> users = new Dictionary<string, User>();
        public long nextOrder;
    }

    internal class Clan
    {
        public string id;
        public string displayName;
        public int iconId;
        public List<string> members = new List<string>();
        public long warWin;
        public long warLoss;
        public long created;
        public bool quickFetch;
        public string warState;
        public string warOpponent;
        public string warStarted;
        public string warTimer;
        public long warOrder;
    }

    internal class User
    {
        public string uid;
        public string name;
        public long kills;
        public long deaths;
        public long roundWins;
        public string gamestate;
        public string clanId;
        public bool quickJoin;
        public long quickJoinOrder;
        public List<string> tokens = new List<string>();
        public List<StatusRequest> statusRequests = new List<StatusRequest>();
        public Dictionary<string, string> status;
    }

    internal class StatusRequest
    {
        public string from;
        public string handshake;
    }
}
