// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, login of the user held in facebook.json, Graph calls and app requests answered from that file.
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStandIns;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Callback calls (Init, login, Graph calls and app requests) post their work to
    /// ServiceCallbackRunner and answer from there, while ActivateApp and LogOut change the stored
    /// state at once. Login and Graph work runs inside ServiceState.Update on the FacebookState
    /// kept in facebook.json, with FacebookGraph building the answers, so no network is reached.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    internal class FacebookResult : IGraphResult, ILoginResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }

        public static FacebookResult Failed(string error)
        {
            return new FacebookResult { Error = error, ResultDictionary = new Dictionary<string, object>(), RawResult = "{\"error\":{\"message\":" + Newtonsoft.Json.JsonConvert.ToString(error) + "}}" };
        }

        public static FacebookResult FromJson(string json)
        {
            return new FacebookResult { RawResult = json, ResultDictionary = GraphJson.ToDictionary(json) };
        }
    }

    public class AccessToken
    {
        public string UserId { get; private set; }
        public string TokenString { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        public static AccessToken CurrentAccessToken
        {
            get
            {
                FacebookState state = FacebookState.Load();
                if (!state.loggedIn || state.user == null)
                {
                    return null;
                }
                return new AccessToken { UserId = state.user.id, TokenString = state.user.token, Permissions = new List<string>(state.permissions) };
            }
        }
    }

    public static class FB
    {
        private static bool _initialized;

        public static bool IsInitialized
        {
            get { return _initialized; }
        }

        public static bool IsLoggedIn
        {
            get { return FacebookState.Load().loggedIn; }
        }

        /// <summary>
        /// onHideUnity and authResponse are never read here, whereas the real SDK calls onHideUnity
        /// when its dialogs cover or uncover the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            ServiceCallbackRunner.Post(() =>
            {
                _initialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            ServiceState.Update<FacebookState>(FacebookState.FileName, s => s.appActivations++);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            List<string> asked = permissions == null ? new List<string>() : permissions.ToList();
            ServiceCallbackRunner.Post(() =>
            {
                FacebookResult result = ServiceState.Update<FacebookState, FacebookResult>(FacebookState.FileName, s =>
                {
                    if (!_initialized) return FacebookResult.Failed("You must call FB.Init before logging in");
                    if (s.offline) return FacebookResult.Failed("Network error: could not reach Facebook");
                    if (s.cancelLogin) return FacebookResult.FromJson("{\"cancelled\":true}");
                    s.EnsureUser();
                    s.loggedIn = true;
                    foreach (string p in asked)
                    {
                        if (!s.permissions.Contains(p)) s.permissions.Add(p);
                    }
                    FacebookResult ok = FacebookResult.FromJson(Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>
                    {
                        { "user_id", s.user.id },
                        { "access_token", s.user.token },
                        { "granted_permissions", string.Join(",", s.permissions) }
                    }));
                    return ok;
                });
                if (result.Error == null && !result.ResultDictionary.ContainsKey("cancelled"))
                {
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
                if (callback != null) callback(result);
            });
        }

        public static void LogOut()
        {
            ServiceState.Update<FacebookState>(FacebookState.FileName, s =>
            {
                s.loggedIn = false;
                s.permissions.Clear();
            });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Dictionary<string, string> form = formData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(formData);
            ServiceCallbackRunner.Post(() =>
            {
                FacebookResult result = ServiceState.Update<FacebookState, FacebookResult>(FacebookState.FileName, s => FacebookGraph.Answer(s, query, method, form));
                if (callback != null) callback(result);
            });
        }

        /// <summary>
        /// No request dialog opens and filters is never read, unlike the real SDK; recipients come
        /// only from to, trimmed by excludeIds and maxRecipients.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            List<string> recipients = to == null ? new List<string>() : to.Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
            if (excludeIds != null) recipients.RemoveAll(id => excludeIds.Contains(id));
            if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value) recipients = recipients.Take(maxRecipients.Value).ToList();
            ServiceCallbackRunner.Post(() =>
            {
                FacebookResult result = ServiceState.Update<FacebookState, FacebookResult>(FacebookState.FileName, s => FacebookGraph.SendRequest(s, message, recipients, data, title));
                if (callback != null) callback(result);
            });
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
