// Stand-in for UnityToolbag: Dispatcher runs queued actions on the main thread in the next frame; [Reorderable] is an inspector hint.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityToolbag
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : PropertyAttribute
    {
    }

    public class Dispatcher : MonoBehaviour
    {
        private static readonly List<KeyValuePair<int, Action>> Pending = new List<KeyValuePair<int, Action>>();
        private static Dispatcher _instance;

        // Callable from any thread; the action runs in the Update of the next frame.
        public static void Invoke(Action action)
        {
            lock (Pending)
            {
                Pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
                if (_instance == null)
                {
                    GameObject go = new GameObject("~Dispatcher");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<Dispatcher>();
                }
            }
        }

        private void Update()
        {
            List<Action> actions = new List<Action>();
            lock (Pending)
            {
                foreach (KeyValuePair<int, Action> queued in Pending)
                {
                    if (queued.Key < Time.frameCount) actions.Add(queued.Value);
                }
                Pending.RemoveAll(queued => queued.Key < Time.frameCount);
            }
            foreach (Action action in actions)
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

        private void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }
    }
}
