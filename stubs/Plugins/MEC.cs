// Stand-in for More Effective Coroutines (MEC, namespace MovementEffects): IEnumerator<float> coroutines run by a hidden DontDestroyOnLoad Timing object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    /// <summary>
    /// Only Update and LateUpdate exist here. MEC also offers FixedUpdate and SlowUpdate segments,
    /// which this stub cannot run coroutines in.
    /// </summary>
    public enum Segment
    {
        Update,
        LateUpdate
    }

    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        private readonly int _id;

        public CoroutineHandle(int id)
        {
            _id = id;
        }

        public bool IsValid { get { return _id != 0; } }

        public bool Equals(CoroutineHandle other) { return _id == other._id; }
        public override bool Equals(object obj) { return obj is CoroutineHandle && Equals((CoroutineHandle)obj); }
        public override int GetHashCode() { return _id; }
        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) { return a._id == b._id; }
        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) { return a._id != b._id; }
    }

    public class Timing : MonoBehaviour
    {
        private class Routine
        {
            public IEnumerator<float> Enumerator;
            public Segment Segment;
            public string Tag;
            public CoroutineHandle Handle;
            public float ResumeAt;
            public CoroutineHandle WaitingFor;
            public int LastFrame = -1;
            public bool Done;
        }

        private static Timing _instance;
        private static int _nextId;
        private readonly List<Routine> _routines = new List<Routine>();
        private readonly Dictionary<CoroutineHandle, Routine> _byHandle = new Dictionary<CoroutineHandle, Routine>();
        private Routine _current;

        public float localTime;

        public static Timing Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("Timing Controller");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<Timing>();
                }
                return _instance;
            }
        }

        public static float LocalTime { get { return Instance.localTime; } }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return Instance.Run(coroutine, Segment.Update, null);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            return Instance.Run(coroutine, segment, null);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            return Instance.Run(coroutine, Segment.Update, tag);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment, string tag)
        {
            return Instance.Run(coroutine, segment, tag);
        }

        // Yielded value: the local time at which the coroutine resumes.
        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return LocalTime + waitTime;
        }

        // Makes the running coroutine wait until the other one ends; yields NaN.
        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            Timing timing = Instance;
            if (timing._current != null && timing._byHandle.ContainsKey(otherCoroutine))
                timing._current.WaitingFor = otherCoroutine;
            return float.NaN;
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            Routine routine;
            if (_instance == null || !_instance._byHandle.TryGetValue(handle, out routine) || routine.Done) return 0;
            _instance.End(routine);
            return 1;
        }

        public static int KillCoroutines(string tag)
        {
            return _instance == null ? 0 : _instance.KillWhere(r => r.Tag == tag);
        }

        public static int KillCoroutines()
        {
            return _instance == null ? 0 : _instance.KillWhere(r => true);
        }

        private int KillWhere(Predicate<Routine> match)
        {
            int count = 0;
            foreach (Routine routine in _routines.ToArray())
            {
                if (!routine.Done && match(routine))
                {
                    End(routine);
                    count++;
                }
            }
            return count;
        }

        private CoroutineHandle Run(IEnumerator<float> coroutine, Segment segment, string tag)
        {
            if (coroutine == null) return new CoroutineHandle();
            Routine routine = new Routine { Enumerator = coroutine, Segment = segment, Tag = tag, Handle = new CoroutineHandle(++_nextId) };
            _routines.Add(routine);
            _byHandle[routine.Handle] = routine;
            Step(routine);
            return routine.Handle;
        }

        private void Step(Routine routine)
        {
            Routine previous = _current;
            _current = routine;
            routine.LastFrame = Time.frameCount;
            try
            {
                if (!routine.Enumerator.MoveNext())
                {
                    End(routine);
                }
                else if (!float.IsNaN(routine.Enumerator.Current))
                {
                    routine.ResumeAt = routine.Enumerator.Current;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                End(routine);
            }
            finally
            {
                _current = previous;
            }
        }

        private void End(Routine routine)
        {
            routine.Done = true;
            _byHandle.Remove(routine.Handle);
        }

        private void Tick(Segment segment)
        {
            foreach (Routine routine in _routines.ToArray())
            {
                if (routine.Done || routine.Segment != segment || routine.LastFrame == Time.frameCount) continue;
                if (routine.WaitingFor.IsValid)
                {
                    if (_byHandle.ContainsKey(routine.WaitingFor)) continue;
                    routine.WaitingFor = new CoroutineHandle();
                }
                else if (localTime < routine.ResumeAt - 1e-5f)
                {
                    continue;
                }
                Step(routine);
            }
            _routines.RemoveAll(r => r.Done);
        }

        private void Update()
        {
            localTime += Time.deltaTime;
            Tick(Segment.Update);
        }

        private void LateUpdate()
        {
            Tick(Segment.LateUpdate);
        }

        private void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }
    }
}

// Global, as MEC declares it: callers use CancelWith without `using MovementEffects`.
public static class MECExtensionMethods
{
    // Ends the coroutine once the object is destroyed or inactive.
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
    {
        while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
            yield return coroutine.Current;
    }
}
