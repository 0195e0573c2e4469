// Stand-in for Unity's PlayerPrefs: kept in a JSON file in Application.persistentDataPath (UnityEngine)
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static readonly object s_Lock = new object();
        private static Store s_Store;
        private static string s_LoadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                string path = FilePath;
                if (s_Store == null || s_LoadedFrom != path)
                {
                    s_LoadedFrom = path;
                    s_Store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                }
                return s_Store;
            }
        }

        private static T Get<T>(Dictionary<string, T> d, string key, T defaultValue)
        {
            return key != null && d.TryGetValue(key, out T v) ? v : defaultValue;
        }

        private static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            Store s = Data;
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
            d[key] = value;
            // Every Set writes the whole file at once; Unity keeps changes in memory until Save is
            // called or the application quits.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (s_Lock) return Get(Data.ints, key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (s_Lock) return Get(Data.floats, key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock) return Get(Data.strings, key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock) Set(Data.ints, key, value);
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_Lock) Set(Data.floats, key, value);
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock) Set(Data.strings, key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store s = Data;
                return key != null && (s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key));
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Store s = Data;
                if (key == null || !(s.ints.Remove(key) | s.floats.Remove(key) | s.strings.Remove(key))) return;
                Save();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Store s = Data;
                Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
                File.WriteAllText(s_LoadedFrom, JsonConvert.SerializeObject(s, Formatting.Indented));
            }
        }
    }
}
