// Stand-in plumbing shared by the service stand-ins: JSON state files in Application.persistentDataPath and a hidden runner that delivers callbacks on later frames.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace ServiceStandIns
{
    internal static class ServiceState
    {
        private static readonly object FileLock = new object();

        public static readonly object Sync = new object();

        public static string PathOf(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        public static T Load<T>(string fileName) where T : new()
        {
            lock (FileLock)
            {
                string path = PathOf(fileName);
                if (!File.Exists(path))
                {
                    return new T();
                }
                T state = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                return state == null ? new T() : state;
            }
        }

        public static void Save<T>(string fileName, T state)
        {
            lock (FileLock)
            {
                string path = PathOf(fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(state, Formatting.Indented));
            }
        }

        // Loads, lets change modify the state, saves it and returns what change returned.
        public static TResult Update<T, TResult>(string fileName, Func<T, TResult> change) where T : new()
        {
            lock (Sync)
            {
                T state = Load<T>(fileName);
                TResult result = change(state);
                Save(fileName, state);
                return result;
            }
        }

        public static void Update<T>(string fileName, Action<T> change) where T : new()
        {
            Update<T, bool>(fileName, s => { change(s); return true; });
        }

        public static string NewId(int digits)
        {
            System.Random random = new System.Random(Guid.NewGuid().GetHashCode());
            char[] chars = new char[digits];
            for (int i = 0; i < digits; i++)
            {
                chars[i] = (char)('0' + random.Next(i == 0 ? 1 : 0, 10));
            }
            return new string(chars);
        }
    }

    // Runs queued callbacks in Update, no earlier than the frame they are due (a later frame than the call).
    internal class ServiceCallbackRunner : MonoBehaviour
    {
        private static readonly List<KeyValuePair<int, Action>> Pending = new List<KeyValuePair<int, Action>>();
        private static ServiceCallbackRunner _instance;

        public static void Post(Action action, int frames = 1)
        {
            lock (Pending)
            {
                Pending.Add(new KeyValuePair<int, Action>(Time.frameCount + Math.Max(1, frames), action));
                if (_instance == null)
                {
                    if (!ReferenceEquals(_instance, null))
                    {
                        Pending.RemoveAll(queued => queued.Value != action);
                    }
                    GameObject go = new GameObject("~ServiceCallbacks");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<ServiceCallbackRunner>();
                }
            }
        }

        private void Update()
        {
            List<Action> due = new List<Action>();
            lock (Pending)
            {
                foreach (KeyValuePair<int, Action> queued in Pending)
                {
                    if (queued.Key <= Time.frameCount) due.Add(queued.Value);
                }
                Pending.RemoveAll(queued => queued.Key <= Time.frameCount);
            }
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
