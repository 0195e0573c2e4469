// Stand-in for Unity's player loop: the host and the tests step frames by hand (UnityEngine)
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, double>> s_ToDestroy = new List<KeyValuePair<Object, double>>();
        internal static long s_FixedPhases, s_EndPhases;
        internal static bool s_InFrame, s_InFixed;

        public static event Action FixedStepped;

        internal static bool InFrame => s_InFrame;

        internal static void Register(GameObject go) => s_GameObjects.Add(go);

        internal static void Unregister(GameObject go) => s_GameObjects.Remove(go);

        internal static List<GameObject> LiveGameObjects() => s_GameObjects;

        internal static void MarkForDestroy(Object obj, float delay)
        {
            s_ToDestroy.Add(new KeyValuePair<Object, double>(obj, delay > 0f ? Time.s_Time + delay : double.MinValue));
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        public static void RunSeconds(float s)
        {
            RunFrames((int)Math.Ceiling(s / FrameTime - 1e-4));
        }

        public static void Step()
        {
            if (s_InFrame) return;
            s_InFrame = true;
            try
            {
                Time.Advance();
                Input.NextFrame();
                SceneManager.RunPending();
                RunStarts();
                // Exactly one FixedUpdate pass runs per frame while timeScale is above zero; Unity
                // instead runs as many fixed steps as the elapsed scaled time calls for, which can
                // be none or several in one frame.
                if (Time.timeScale > 0f)
                {
                    s_InFixed = true;
                    Each("FixedUpdate");
                    Guard(() => FixedStepped?.Invoke());
                    s_FixedPhases++;
                    CoroutineRunner.Run(CoroutineRunner.Phase.Fixed);
                    s_InFixed = false;
                }
                RunStarts();
                Each("Update");
                CoroutineRunner.Run(CoroutineRunner.Phase.Update);
                InvokeRunner.Run();
                RunStarts();
                Each("LateUpdate");
                s_EndPhases++;
                CoroutineRunner.Run(CoroutineRunner.Phase.EndOfFrame);
                RunDestroys();
            }
            finally
            {
                s_InFrame = false;
                s_InFixed = false;
            }
            SceneManager.RunPending();
        }

        public static void Reset()
        {
            // a teardown callback may make new objects (OnDisable starting a tween): they go too
            for (int pass = 0; pass < 3; pass++)
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (go.m_Transform.m_Parent == null) Guard(() => Object.DestroyNow(go));
                }
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_ToDestroy.Clear();
            CoroutineRunner.Clear();
            InvokeRunner.Clear();
            s_FixedPhases = s_EndPhases = 0;
            SceneManager.ResetScenes();
            Resources.ResetAll();
            Time.Reset();
            Input.Reset();
        }

        internal static void SendToAll(string method, params object[] args) => Lifecycle.SendToAll(method, args);

        private static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (ReferenceEquals(b, null) || b.m_Destroyed || !b.m_LiveEnabled || b.m_Started) continue;
                b.m_Started = true;
                var m = Lifecycle.FindMethod(b.GetType(), "Start", 0);
                if (m == null) continue;
                if (Lifecycle.Invoke(b, m, Array.Empty<object>()) is System.Collections.IEnumerator routine && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
                {
                    b.StartCoroutine(routine);
                }
            }
        }

        private static void Each(string method)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (ReferenceEquals(b, null) || b.m_Destroyed || !b.m_LiveEnabled || !b.m_Started) continue;
                var m = Lifecycle.FindMethod(b.GetType(), method, 0);
                if (m != null) Lifecycle.Invoke(b, m, Array.Empty<object>());
            }
        }

        private static void RunDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = s_ToDestroy.Where(p => Time.s_Time >= p.Value - 1e-6).ToList();
                if (due.Count == 0) return;
                s_ToDestroy.RemoveAll(p => Time.s_Time >= p.Value - 1e-6);
                foreach (var p in due) Object.DestroyNow(p.Key);
            }
        }
    }
}
