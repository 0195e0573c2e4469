// Stand-in for Unity's MonoBehaviour: coroutines, Invoke and the message calls found by reflection (UnityEngine)
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_LiveEnabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartRoutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Lifecycle.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Lifecycle.FindMethod(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, this);
                return null;
            }
            return StartRoutine(routine, methodName);
        }

        private Coroutine StartRoutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || m_GameObject == null || m_GameObject.isAsset || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineRunner.Stop(c => c.owner == this && c.root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) CoroutineRunner.Stop(c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            CoroutineRunner.Stop(c => c.owner == this && c.methodName == methodName);
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRunner.Add(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A repeatRate of zero or less runs once here, as a plain Invoke would (see Run);
            // Unity rejects such a rate with an exception.
            InvokeRunner.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            InvokeRunner.Cancel(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            InvokeRunner.Cancel(this, methodName);
        }

        public bool IsInvoking()
        {
            return InvokeRunner.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return InvokeRunner.IsInvoking(this, methodName);
        }
    }

    internal static class Lifecycle
    {
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Methods = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            return s_Methods.GetOrAdd((type, name, paramCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == key.Item2 && mi.GetParameters().Length == key.Item3 && !mi.IsGenericMethodDefinition);
                    if (m != null) return m;
                }
                return null;
            });
        }

        internal static bool Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(b, m, args);
            return true;
        }

        internal static void CallPlain(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            if (m != null) Invoke(target, m, Array.Empty<object>());
        }

        internal static object Invoke(Object b, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, b);
                return null;
            }
        }

        internal static void Refresh(Component c)
        {
            if (!(c is MonoBehaviour b) || b.m_Destroyed || b.m_GameObject == null || b.m_GameObject.isAsset) return;
            bool active = b.m_GameObject.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                EngineLoop.s_Behaviours.Add(b);
                Call(b, "Awake");
                if (b.m_Destroyed) return;
                active = b.m_GameObject.activeInHierarchy;
            }
            bool on = active && b.m_Enabled;
            if (on != b.m_LiveEnabled)
            {
                b.m_LiveEnabled = on;
                Call(b, on ? "OnEnable" : "OnDisable");
            }
            if (!b.m_GameObject.activeInHierarchy) CoroutineRunner.Stop(co => co.owner == b);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Transform t in go.m_Transform.SelfAndDescendants().ToArray())
            {
                foreach (Component c in t.m_GameObject.components.ToArray()) Refresh(c);
            }
        }

        internal static void Disable(Component c)
        {
            if (!(c is MonoBehaviour b) || b.m_Destroyed) return;
            if (b.m_LiveEnabled)
            {
                b.m_LiveEnabled = false;
                Call(b, "OnDisable");
            }
            CoroutineRunner.Stop(co => co.owner == b);
        }

        internal static void CallDestroy(Component c)
        {
            if (!(c is MonoBehaviour b) || b.m_Destroyed) return;
            if (b.m_Awoken) Call(b, "OnDestroy");
            CoroutineRunner.Stop(co => co.owner == b);
            InvokeRunner.Cancel(b, null);
            EngineLoop.s_Behaviours.Remove(b);
        }

        internal static bool SendMessage(GameObject go, string name, object value)
        {
            bool found = false;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.m_Destroyed) continue;
                MethodInfo one = FindMethod(b.GetType(), name, 1);
                MethodInfo none = FindMethod(b.GetType(), name, 0);
                if (one != null && (value != null || none == null))
                {
                    Type p = one.GetParameters()[0].ParameterType;
                    if (value == null ? p.IsValueType : !p.IsInstanceOfType(value)) continue;
                    found = true;
                    Invoke(b, one, new[] { value });
                }
                else if (none != null)
                {
                    found = true;
                    Invoke(b, none, Array.Empty<object>());
                }
            }
            return found;
        }

        internal static void SendToAll(string name, params object[] args)
        {
            foreach (MonoBehaviour b in EngineLoop.s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed) Call(b, name, args);
            }
        }
    }

    internal static class InvokeRunner
    {
        private sealed class Entry
        {
            public MonoBehaviour owner;
            public string name;
            public double due;
            public float rate;
            public bool cancelled;
        }

        private static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string name, float time, float rate)
        {
            if (owner.m_Destroyed) return;
            s_Entries.Add(new Entry { owner = owner, name = name, due = Time.s_Time + time, rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_Entries)
            {
                if (e.owner == (object)owner && (name == null || e.name == name)) e.cancelled = true;
            }
            s_Entries.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Entries.Any(e => !e.cancelled && e.owner == (object)owner && (name == null || e.name == name));
        }

        internal static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.cancelled || Time.s_Time < e.due - 1e-6) continue;
                if (e.owner.m_Destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                // This is where a rate of zero or below turns an InvokeRepeating entry into a
                // one-shot call.
                if (e.rate > 0f) e.due += e.rate;
                else e.cancelled = true;
                MethodInfo m = Lifecycle.FindMethod(e.owner.GetType(), e.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                else Lifecycle.Invoke(e.owner, m, Array.Empty<object>());
            }
            s_Entries.RemoveAll(e => e.cancelled);
        }

        internal static void Clear()
        {
            s_Entries.Clear();
        }
    }
}
