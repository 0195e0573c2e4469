// Stand-in for Firebase for Unity (Firebase, Firebase.Extensions, Firebase.Analytics, Firebase.RemoteConfig, Firebase.Messaging); state in firebase.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ServiceStandIns;

namespace Firebase
{
    /// <summary>
    /// The Firebase parts here read or write firebase.json through ServiceState: the dependency
    /// status, logged analytics events, remote config values, and topics with the messaging token.
    /// Remote Config keeps in-memory defaults, fetched values and active values under one lock. A
    /// value fetched by FetchAsync is seen by GetValue only after ActivateFetched. Messaging events
    /// are raised from ServiceCallbackRunner.
    /// </summary>
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    internal class FirebaseState
    {
        public const string FileName = "firebase.json";

        public DependencyStatus dependencyStatus = DependencyStatus.Available;
        public bool fetchFails = false;
        public Dictionary<string, string> remoteConfig = new Dictionary<string, string>();
        public string messagingToken;
        public List<string> topics = new List<string>();
        public List<LoggedEvent> events = new List<LoggedEvent>();

        public static FirebaseState Load()
        {
            return ServiceState.Load<FirebaseState>(FileName);
        }
    }

    internal class LoggedEvent
    {
        public string name;
        public Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string time;
    }

    public static class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            return FirebaseState.Load().dependencyStatus;
        }

        /// <summary>
        /// The stored status is returned unchanged, whereas the real call tries to fix missing
        /// dependencies before reporting.
        /// </summary>
        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(CheckDependencies());
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        // The host has one thread: a finished task's continuation runs at once on the caller's thread.
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";
        public const string EventSelectContent = "select_content";
        public const string ParameterItemName = "item_name";
        public const string ParameterValue = "value";
        public const string ParameterContent = "content";

        public static void LogEvent(string name)
        {
            Log(name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Log(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Log(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Log(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            Log(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Log(name, parameters);
        }

        private static void Log(string name, params Parameter[] parameters)
        {
            LoggedEvent logged = new LoggedEvent { name = name, time = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) };
            foreach (Parameter p in parameters ?? new Parameter[0])
            {
                logged.parameters[p.Name] = p.Value;
            }
            ServiceState.Update<FirebaseState>(FirebaseState.FileName, s => s.events.Add(logged));
        }
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public class ConfigValue
    {
        private readonly string _value;

        internal ConfigValue(string value)
        {
            _value = value;
        }

        public string StringValue
        {
            get { return _value ?? ""; }
        }

        public long LongValue
        {
            get { return long.Parse(StringValue, CultureInfo.InvariantCulture); }
        }
    }

    public static class FirebaseRemoteConfig
    {
        private static readonly object Lock = new object();
        private static Dictionary<string, string> _defaults = new Dictionary<string, string>();
        private static Dictionary<string, string> _active = new Dictionary<string, string>();
        private static Dictionary<string, string> _fetched;
        private static ConfigInfo _info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

        public static ConfigInfo Info
        {
            get { lock (Lock) return _info; }
        }

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            lock (Lock)
            {
                _defaults = defaults.ToDictionary(d => d.Key, d => Convert.ToString(d.Value, CultureInfo.InvariantCulture));
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (Lock)
            {
                string value;
                if (_active.TryGetValue(key, out value) || _defaults.TryGetValue(key, out value))
                {
                    return new ConfigValue(value);
                }
                return new ConfigValue(null);
            }
        }

        /// <summary>
        /// cacheExpiration is never read and a fetch is never throttled here, unlike the real SDK,
        /// which serves cached values until they expire. The task is already finished when it is
        /// returned.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Firebase.FirebaseState state = Firebase.FirebaseState.Load();
            lock (Lock)
            {
                if (state.fetchFails)
                {
                    _info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error, FetchTime = _info.FetchTime };
                    return Task.FromException(new Exception("Remote Config fetch failed"));
                }
                _fetched = new Dictionary<string, string>(state.remoteConfig);
                _info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success, FetchTime = DateTime.UtcNow };
                return Task.CompletedTask;
            }
        }

        public static bool ActivateFetched()
        {
            lock (Lock)
            {
                if (_fetched == null)
                {
                    return false;
                }
                _active = _fetched;
                _fetched = null;
                return true;
            }
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; private set; }

        public FirebaseMessage(IDictionary<string, string> data)
        {
            Data = data;
        }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; private set; }

        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }

        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }
    }

    public static class FirebaseMessaging
    {
        private static EventHandler<MessageReceivedEventArgs> _messageReceived;
        private static EventHandler<TokenReceivedEventArgs> _tokenReceived;
        private static bool _tokenRaised;

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add { _messageReceived += value; }
            remove { _messageReceived -= value; }
        }

        // The registration token is made once per install (kept in firebase.json) and raised once, on the frame after the first handler is added.
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                _tokenReceived += value;
                if (!_tokenRaised)
                {
                    _tokenRaised = true;
                    ServiceCallbackRunner.Post(() =>
                    {
                        string token = ServiceState.Update<Firebase.FirebaseState, string>(Firebase.FirebaseState.FileName, s =>
                        {
                            if (string.IsNullOrEmpty(s.messagingToken)) s.messagingToken = "fcm:" + Guid.NewGuid().ToString("N");
                            return s.messagingToken;
                        });
                        EventHandler<TokenReceivedEventArgs> handler = _tokenReceived;
                        if (handler != null) handler(null, new TokenReceivedEventArgs(token));
                    });
                }
            }
            remove { _tokenReceived -= value; }
        }

        public static void Subscribe(string topic)
        {
            ServiceState.Update<Firebase.FirebaseState>(Firebase.FirebaseState.FileName, s =>
            {
                if (!s.topics.Contains(topic)) s.topics.Add(topic);
            });
        }

        // Stand-in only: the host or a test delivers a data message; MessageReceived is raised on the next frame.
        public static void DeliverMessage(IDictionary<string, string> data)
        {
            FirebaseMessage message = new FirebaseMessage(new Dictionary<string, string>(data));
            ServiceCallbackRunner.Post(() =>
            {
                EventHandler<MessageReceivedEventArgs> handler = _messageReceived;
                if (handler != null) handler(null, new MessageReceivedEventArgs(message));
            });
        }
    }
}
