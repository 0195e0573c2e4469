// Stand-in for Unity's Resources, TextAsset and ScriptableObject: data files beside the build, prefabs built in code (UnityEngine)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text => Encoding.UTF8.GetString(m_Bytes);

        public byte[] bytes => m_Bytes;

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.CallPlain(so, "Awake");
            Lifecycle.CallPlain(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static int s_Building;

        internal static bool BuildingAssets => s_Building > 0;

        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void AddPrefab(string path, Func<GameObject> build)
        {
            s_Prefabs[path] = build;
            s_Cache.Remove("prefab:" + path);
        }

        internal static void ResetAll()
        {
            s_Prefabs.Clear();
            s_Cache.Clear();
        }

        // The live objects of a type, inactive ones too (the host's look at the scenes).
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // Unlike Unity, which also returns assets and loaded prefabs, this leaves out
            // asset-side objects and returns only scene objects that are still alive.
            return EngineLoop.LiveGameObjects().ToArray().Where(go => !go.isAsset).SelectMany(go => go.components.Cast<Object>().Prepend(go))
                .Where(o => type.IsInstanceOfType(o) && o).ToArray();
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            GameObject prefab = LoadPrefab(path);
            if (prefab != null)
            {
                if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            string file = FindFile(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) || (type == typeof(Object) && file != null && file.EndsWith(".json")))
            {
                Object so = LoadScriptable(path, file, type);
                if (so != null || type != typeof(Object)) return so;
            }
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
            {
                return Cached("text:" + path, () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) });
            }
            // For an art type with no file, this returns a new empty instance named after the path
            // and caches it; Unity returns null when nothing is found at the path.
            if (IsArt(type) && prefab == null)
            {
                return Cached(type.FullName + ":" + path, () => Placeholder(type, Path.GetFileName(path)));
            }
            return null;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string prefix = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";
            var names = new List<string>(s_Prefabs.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && k.IndexOf('/', prefix.Length) < 0));
            string dir = Path.Combine(Root, path ?? "");
            if (Directory.Exists(dir))
            {
                names.AddRange(Directory.GetFiles(dir).Select(f => prefix + Path.GetFileNameWithoutExtension(f)));
            }
            return names.Distinct(StringComparer.OrdinalIgnoreCase).Select(n => Load(n, systemTypeInstance)).Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs synchronously and the request is already done when it is returned; in
            // Unity the asset arrives later.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.SetDone();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in s_Cache.Where(p => p.Value == (object)assetToUnload).Select(p => p.Key).ToList())
            {
                // Cached prefabs are kept; Unity instead rejects UnloadAsset on a GameObject or
                // component with an error.
                if (!key.StartsWith("prefab:")) s_Cache.Remove(key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed here and the operation is already done when returned; Unity unloads
            // unreferenced assets over time.
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        private static GameObject LoadPrefab(string path)
        {
            if (!s_Prefabs.TryGetValue(path, out Func<GameObject> build)) return null;
            return (GameObject)Cached("prefab:" + path, () =>
            {
                s_Building++;
                try
                {
                    return build();
                }
                finally
                {
                    s_Building--;
                }
            });
        }

        private static Object Cached(string key, Func<Object> make)
        {
            if (s_Cache.TryGetValue(key, out Object o) && o != null) return o;
            o = make();
            if (o != null) s_Cache[key] = o;
            return o;
        }

        private static string FindFile(string path)
        {
            foreach (string ext in s_TextExtensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        // A ScriptableObject asset is Resources/<path>.json; an untyped Load finds its class in the "m_Script" member.
        private static Object LoadScriptable(string path, string file, Type type)
        {
            if (file == null || !file.EndsWith(".json")) return null;
            return Cached("asset:" + path, () =>
            {
                string json = File.ReadAllText(file);
                Type soType = type;
                if (!typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    string script = (JToken.Parse(json) as JObject)?.Value<string>("m_Script");
                    soType = script == null ? null : AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes)
                        .FirstOrDefault(t => (t.FullName == script || t.Name == script) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);
                    if (soType == null) return null;
                }
                ScriptableObject so = ScriptableObject.CreateInstance(soType);
                JsonUtility.FromJsonOverwrite(json, so);
                so.name = Path.GetFileName(path);
                return so;
            });
        }

        private static IEnumerable<Type> SafeTypes(System.Reflection.Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static bool IsArt(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Object) && type != typeof(GameObject) && type != typeof(TextAsset)
                && !typeof(Component).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type);
        }

        private static Object Placeholder(Type type, string name)
        {
            Object o;
            try
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return null;
            }
            o.name = name;
            return o;
        }
    }
}
