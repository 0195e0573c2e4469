// Stand-in for Facebook's Graph API service: the paths the game calls, answered from facebook.json (user, friends, app requests, scores).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceStandIns;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// FacebookState holds the whole Facebook world kept in facebook.json, and FacebookGraph reads
    /// and changes it inside the ServiceState.Update calls that FB makes. Answer splits a query
    /// into a node, an edge and query-string arguments. It handles only a GET of a user, a DELETE
    /// of an app request, and the scores and picture edges; any other path fails. SendRequest
    /// stores one FacebookAppRequest per recipient, all sharing one request id. GraphJson turns
    /// each answer's JSON into the nested dictionaries that results carry.
    /// </summary>
    internal class FacebookUser
    {
        public string id;
        public string name;
        public string token;
        public string pictureUrl = "";
    }

    internal class FacebookAppRequest
    {
        public string id;
        public string fromId;
        public string fromName;
        public string toId;
        public string toName;
        public string message;
        public string data;
        public string title;
        public string createdTime;
    }

    internal class FacebookState
    {
        public const string FileName = "facebook.json";

        public FacebookUser user;
        public bool loggedIn;
        public List<string> permissions = new List<string>();
        public bool offline = false;
        public bool cancelLogin = false;
        public int appActivations;
        public List<FacebookUser> friends = new List<FacebookUser>();
        public List<FacebookUser> invitableFriends = new List<FacebookUser>();
        public List<FacebookAppRequest> appRequests = new List<FacebookAppRequest>();
        public Dictionary<string, long> scores = new Dictionary<string, long>();

        public static FacebookState Load()
        {
            return ServiceState.Load<FacebookState>(FileName);
        }

        public void EnsureUser()
        {
            if (user == null)
            {
                string id = ServiceState.NewId(15);
                user = new FacebookUser { id = id, name = "Player " + id.Substring(id.Length - 4) };
            }
            if (string.IsNullOrEmpty(user.token))
            {
                user.token = "EAA" + Guid.NewGuid().ToString("N");
            }
        }

        public FacebookUser Find(string id)
        {
            if (user != null && user.id == id) return user;
            return friends.Concat(invitableFriends).FirstOrDefault(f => f.id == id);
        }
    }

    internal static class FacebookGraph
    {
        public static FacebookResult Answer(FacebookState s, string query, HttpMethod method, Dictionary<string, string> form)
        {
            if (s.offline) return FacebookResult.Failed("Network error: could not reach graph.facebook.com");
            if (!s.loggedIn || s.user == null) return FacebookResult.Failed("An active access token must be used to query information about the current user.");

            string path = query.TrimStart('/');
            Dictionary<string, string> args = new Dictionary<string, string>();
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (string pair in path.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) args[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
                path = path.Substring(0, q);
            }
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string node = parts.Length > 0 ? parts[0] : "";
            string edge = parts.Length > 1 ? parts[1] : null;
            string nodeId = node == "me" ? s.user.id : node;

            if (edge == "scores")
            {
                return Scores(s, node, method, form);
            }
            if (edge == "picture")
            {
                // The real SDK downloads the profile image, but here the texture is a new blank
                // one of the asked size (50 by 50 when width or height is missing), and the
                // dictionary is empty.
                int width = args.ContainsKey("width") ? int.Parse(args["width"], CultureInfo.InvariantCulture) : 50;
                int height = args.ContainsKey("height") ? int.Parse(args["height"], CultureInfo.InvariantCulture) : 50;
                FacebookResult picture = FacebookResult.FromJson("{}");
                picture.Texture = new Texture2D(width, height);
                return picture;
            }
            if (edge == null && method == HttpMethod.DELETE)
            {
                int removed = s.appRequests.RemoveAll(r => r.id == node && (r.toId == s.user.id || r.fromId == s.user.id));
                return removed > 0 ? FacebookResult.FromJson("{\"success\":true}") : FacebookResult.Failed("Unsupported delete request. Object with ID '" + node + "' does not exist");
            }
            if (edge == null && method == HttpMethod.GET)
            {
                FacebookUser who = s.Find(nodeId);
                if (who == null) return FacebookResult.Failed("Unsupported get request. Object with ID '" + nodeId + "' does not exist");
                Dictionary<string, object> answer = new Dictionary<string, object>();
                foreach (string field in TopLevelFields(args.ContainsKey("fields") ? args["fields"] : "id,name"))
                {
                    object value = Field(s, who, field);
                    if (value != null) answer[field] = value;
                }
                answer["id"] = who.id;
                return FacebookResult.FromJson(JsonConvert.SerializeObject(answer));
            }
            return FacebookResult.Failed("Unknown path components: /" + path);
        }

        public static FacebookResult SendRequest(FacebookState s, string message, List<string> recipients, string data, string title)
        {
            if (s.offline) return FacebookResult.Failed("Network error: could not reach Facebook");
            if (!s.loggedIn || s.user == null) return FacebookResult.Failed("The user is not logged in");
            if (recipients.Count == 0)
            {
                FacebookResult cancelled = FacebookResult.FromJson("{\"cancelled\":true}");
                cancelled.To = new List<string>();
                return cancelled;
            }
            string requestId = ServiceState.NewId(16);
            foreach (string to in recipients)
            {
                FacebookUser toUser = s.Find(to);
                s.appRequests.Add(new FacebookAppRequest
                {
                    id = requestId + "_" + to,
                    fromId = s.user.id,
                    fromName = s.user.name,
                    toId = to,
                    toName = toUser == null ? null : toUser.name,
                    message = message,
                    data = data,
                    title = title,
                    createdTime = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000", CultureInfo.InvariantCulture)
                });
            }
            FacebookResult result = FacebookResult.FromJson(JsonConvert.SerializeObject(new Dictionary<string, object> { { "request", requestId }, { "to", string.Join(",", recipients) } }));
            result.RequestID = requestId;
            result.To = recipients;
            return result;
        }

        private static FacebookResult Scores(FacebookState s, string node, HttpMethod method, Dictionary<string, string> form)
        {
            if (node == "me" && method == HttpMethod.POST)
            {
                if (!s.permissions.Contains("publish_actions")) return FacebookResult.Failed("(#200) Requires extended permission: publish_actions");
                long score;
                if (!form.ContainsKey("score") || !long.TryParse(form["score"], out score)) return FacebookResult.Failed("(#100) The parameter score is required");
                s.scores[s.user.id] = score;
                return FacebookResult.FromJson("{\"success\":true}");
            }
            List<FacebookUser> players = node == "me" ? new List<FacebookUser> { s.user } : new List<FacebookUser> { s.user }.Concat(s.friends).ToList();
            List<object> data = players.Where(p => s.scores.ContainsKey(p.id))
                .OrderByDescending(p => s.scores[p.id])
                .Select(p => (object)new Dictionary<string, object>
                {
                    { "score", s.scores[p.id] },
                    { "user", new Dictionary<string, object> { { "id", p.id }, { "name", p.name } } }
                }).ToList();
            return FacebookResult.FromJson(JsonConvert.SerializeObject(new Dictionary<string, object> { { "data", data } }));
        }

        private static object Field(FacebookState s, FacebookUser who, string field)
        {
            switch (field)
            {
                case "id":
                    return who.id;
                case "name":
                    return who.name;
                case "picture":
                    return Picture(who);
                case "friends":
                    if (who != s.user) return null;
                    // Unlike the Graph API, which pages long lists, every friend comes back in one
                    // page with empty cursors.
                    return new Dictionary<string, object>
                    {
                        { "data", s.friends.Select(f => (object)new Dictionary<string, object> { { "id", f.id }, { "name", f.name } }).ToList() },
                        { "paging", new Dictionary<string, object> { { "cursors", new Dictionary<string, object> { { "before", "" }, { "after", "" } } } } },
                        { "summary", new Dictionary<string, object> { { "total_count", s.friends.Count } } }
                    };
                case "invitable_friends":
                    if (who != s.user) return null;
                    return new Dictionary<string, object>
                    {
                        { "data", s.invitableFriends.Select(f => (object)new Dictionary<string, object> { { "id", f.id }, { "name", f.name }, { "picture", Picture(f) } }).ToList() },
                        { "paging", new Dictionary<string, object> { { "cursors", new Dictionary<string, object> { { "before", "" }, { "after", "" } } } } }
                    };
                case "apprequests":
                    List<FacebookAppRequest> inbox = s.appRequests.Where(r => r.toId == who.id).ToList();
                    if (who != s.user || inbox.Count == 0) return null;
                    return new Dictionary<string, object>
                    {
                        { "data", inbox.Select(r => (object)new Dictionary<string, object>
                            {
                                { "application", new Dictionary<string, object> { { "category", "Games" }, { "link", "" }, { "name", r.title }, { "id", "0" } } },
                                { "created_time", r.createdTime },
                                { "from", new Dictionary<string, object> { { "name", r.fromName }, { "id", r.fromId } } },
                                { "message", r.message },
                                { "data", r.data },
                                { "to", new Dictionary<string, object> { { "name", r.toName ?? who.name }, { "id", r.toId } } },
                                { "id", r.id }
                            }).ToList() },
                        { "paging", new Dictionary<string, object> { { "cursors", new Dictionary<string, object> { { "before", "" }, { "after", "" } } } } }
                    };
                default:
                    return null;
            }
        }

        private static Dictionary<string, object> Picture(FacebookUser who)
        {
            return new Dictionary<string, object>
            {
                { "data", new Dictionary<string, object> { { "is_silhouette", string.IsNullOrEmpty(who.pictureUrl) }, { "url", who.pictureUrl ?? "" } } }
            };
        }

        // "id,name,picture.fields(url).height(256)" -> id, name, picture
        private static IEnumerable<string> TopLevelFields(string fields)
        {
            int depth = 0;
            int start = 0;
            List<string> names = new List<string>();
            for (int i = 0; i <= fields.Length; i++)
            {
                char c = i < fields.Length ? fields[i] : ',';
                if (c == '(' || c == '{') depth++;
                else if (c == ')' || c == '}') depth--;
                else if (c == ',' && depth == 0)
                {
                    string part = fields.Substring(start, i - start).Trim();
                    // Field options such as .fields(...) or .height(...) are cut off, so, unlike
                    // the Graph API, nested field selections and picture sizes are not applied.
                    int cut = part.IndexOfAny(new[] { '.', '(', '{' });
                    if (cut >= 0) part = part.Substring(0, cut);
                    if (part.Length > 0) names.Add(part);
                    start = i + 1;
                }
            }
            return names;
        }
    }

    // The SDK hands results over as nested Dictionary<string, object> / List<object> with long, double, string and bool leaves.
    internal static class GraphJson
    {
        public static IDictionary<string, object> ToDictionary(string json)
        {
            JToken parsed = JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            Dictionary<string, object> result = Convert(parsed) as Dictionary<string, object>;
            return result ?? new Dictionary<string, object>();
        }

        private static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JTokenType.Array:
                    return token.Select(Convert).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
