// Stand-in for Unity's SceneManager and Scene: scenes are built in code by what the host registered (UnityEngine.SceneManagement)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle => m_Handle;

        public string name => SceneManager.Info(m_Handle)?.name;

        public int buildIndex => SceneManager.Info(m_Handle)?.buildIndex ?? -1;

        public bool isLoaded => SceneManager.Info(m_Handle)?.loaded ?? false;

        public bool IsValid() => SceneManager.Info(m_Handle) != null;

        /// <summary>
        /// A scene that is not loaded or not valid gives an empty array here, unlike Unity, which
        /// throws an ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return EngineLoop.LiveGameObjects().Where(g => g.sceneHandle == h && g.m_Transform.m_Parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;

        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;

        public bool Equals(Scene other) => m_Handle == other.m_Handle;

        public override bool Equals(object obj) => obj is Scene s && s.m_Handle == m_Handle;

        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public string name;
            public int buildIndex;
            public bool loaded = true;
        }

        private sealed class PendingLoad
        {
            public int buildIndex;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        private static readonly List<KeyValuePair<string, Action>> s_Registered = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        private static int s_NextHandle;
        private static bool s_Loading;

        internal static int ActiveHandle { get; private set; }

        internal static int DontDestroyScene { get; private set; }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        static SceneManager()
        {
            ResetScenes();
        }

        public static void AddScene(string name, Action build)
        {
            s_Registered.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static SceneInfo Info(int handle) => s_Scenes.TryGetValue(handle, out SceneInfo i) ? i : null;

        internal static void ResetScenes()
        {
            s_Registered.Clear();
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Loading = false;
            DontDestroyScene = NewScene("DontDestroyOnLoad", -1);
            ActiveHandle = NewScene("", -1);
        }

        private static int NewScene(string name, int buildIndex)
        {
            int h = ++s_NextHandle;
            s_Scenes[h] = new SceneInfo { name = name, buildIndex = buildIndex };
            return h;
        }

        private static int SceneCount => s_Scenes.Count(p => p.Key != DontDestroyScene && p.Value.loaded);

        public static Scene GetActiveScene() => new Scene(ActiveHandle);

        private static Scene GetSceneByName(string name)
        {
            return new Scene(s_Scenes.Where(p => p.Value.loaded && p.Value.name == name && p.Key != DontDestroyScene).Select(p => p.Key).FirstOrDefault());
        }

        private static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(s_Scenes.Where(p => p.Value.loaded && p.Value.buildIndex == buildIndex && buildIndex >= 0).Select(p => p.Key).FirstOrDefault());
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Request(IndexOf(sceneName), mode, null);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Request(sceneBuildIndex, mode, null);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => RequestAsync(IndexOf(sceneName), mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => RequestAsync(sceneBuildIndex, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == DontDestroyScene)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            if (SceneCount <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + scene.name + ", is not supported.");
                return null;
            }
            // The scene is unloaded at once and the operation returned is already done, unlike
            // Unity, where unloading runs over later frames.
            Unload(scene.handle);
            if (ActiveHandle == scene.handle) ActiveHandle = s_Scenes.First(p => p.Value.loaded && p.Key != DontDestroyScene).Key;
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        private static int IndexOf(string sceneName)
        {
            int i = s_Registered.FindIndex(p => p.Key == sceneName);
            if (i < 0) i = s_Registered.FindIndex(p => string.Equals(p.Key, sceneName, StringComparison.OrdinalIgnoreCase) || p.Key.EndsWith("/" + sceneName));
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return i < 0 ? int.MinValue : i;
        }

        private static AsyncOperation RequestAsync(int buildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            if (buildIndex == int.MinValue || buildIndex < 0 || buildIndex >= s_Registered.Count) return null;
            s_Pending.Add(new PendingLoad { buildIndex = buildIndex, mode = mode, op = op });
            return op;
        }

        private static void Request(int buildIndex, LoadSceneMode mode, AsyncOperation op)
        {
            if (buildIndex == int.MinValue) return;
            if (buildIndex < 0 || buildIndex >= s_Registered.Count)
            {
                Debug.LogError("Cannot load scene: Invalid scene index (" + buildIndex + ").");
                return;
            }
            s_Pending.Add(new PendingLoad { buildIndex = buildIndex, mode = mode, op = op });
            // Outside a frame the load runs at once, before LoadScene returns, unlike Unity, which
            // loads the scene only in the next frame; inside a frame it waits in the queue for
            // RunPending.
            if (!EngineLoop.InFrame) RunPending();
        }

        internal static void RunPending()
        {
            if (s_Loading) return;
            s_Loading = true;
            try
            {
                while (s_Pending.Count > 0)
                {
                    PendingLoad p = s_Pending[0];
                    s_Pending.RemoveAt(0);
                    Load(p.buildIndex, p.mode);
                    p.op?.SetDone();
                }
            }
            finally
            {
                s_Loading = false;
            }
        }

        private static void Load(int buildIndex, LoadSceneMode mode)
        {
            KeyValuePair<string, Action> entry = s_Registered[buildIndex];
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in s_Scenes.Where(p => p.Value.loaded && p.Key != DontDestroyScene).Select(p => p.Key).ToList()) Unload(h);
            }
            int handle = NewScene(entry.Key, buildIndex);
            int previous = ActiveHandle;
            ActiveHandle = handle;
            if (mode == LoadSceneMode.Single) Time.LevelLoaded();
            Raise(entry.Value);
            if (mode == LoadSceneMode.Additive) ActiveHandle = previous;
            Raise(() => sceneLoaded?.Invoke(new Scene(handle), mode));
        }

        private static void Raise(Action a)
        {
            try
            {
                a?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Unload(int handle)
        {
            foreach (GameObject go in new Scene(handle).GetRootGameObjects()) Object.DestroyNow(go);
            s_Scenes[handle].loaded = false;
            Raise(() => sceneUnloaded?.Invoke(new Scene(handle)));
        }
    }
}
