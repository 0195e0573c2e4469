// Stand-in for Unity's coroutines, yield instructions and AsyncOperation (UnityEngine)
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double m_Until;

        /// <summary>
        /// The deadline is fixed when the instruction is built and Reset does nothing, so a reused
        /// instance does not wait again; Unity starts the timer on the first poll and restarts it
        /// after Reset.
        /// </summary>
        public WaitForSecondsRealtime(float time)
        {
            m_Until = Time.s_Unscaled + time;
        }

        public override bool keepWaiting => Time.s_Unscaled < m_Until - 1e-6;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>
    /// Only isDone is offered; Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_Done;

        public bool isDone => m_Done;

        internal void SetDone()
        {
            m_Done = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Coroutine, Async }

        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal long mark;
        internal double until;
        internal object waitOn;

        internal Coroutine()
        {
        }
    }

    internal static class CoroutineRunner
    {
        internal enum Phase { Update, Fixed, EndOfFrame }

        private static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_All)
            {
                if (!co.done && match(co)) co.done = true;
            }
        }

        internal static void Clear()
        {
            Stop(c => true);
            s_All.Clear();
        }

        internal static void Run(Phase phase)
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.done) continue;
                if (co.owner.m_Destroyed || !co.owner.m_GameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, phase)) Advance(co);
            }
            s_All.RemoveAll(c => c.done);
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.wait)
            {
                case Coroutine.Wait.EndOfFrame: return phase == Phase.EndOfFrame && EngineLoop.s_EndPhases > co.mark;
                case Coroutine.Wait.Fixed: return phase == Phase.Fixed && EngineLoop.s_FixedPhases > co.mark;
            }
            if (phase != Phase.Update) return false;
            switch (co.wait)
            {
                case Coroutine.Wait.Seconds: return Time.frameCount > co.mark && Time.s_Time >= co.until - 1e-6;
                case Coroutine.Wait.Coroutine: return ((Coroutine)co.waitOn).done;
                case Coroutine.Wait.Async: return Time.frameCount > co.mark && ((AsyncOperation)co.waitOn).isDone;
                default: return Time.frameCount > co.mark;
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                if (SetWait(co, top.Current)) return;
            }
        }

        // Returns false when the coroutine goes on at once (nested enumerator, finished coroutine).
        private static bool SetWait(Coroutine co, object y)
        {
            co.waitOn = null;
            co.mark = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w:
                    co.wait = Coroutine.Wait.Seconds;
                    co.until = Time.s_Time + w.m_Seconds;
                    return true;
                case WaitForEndOfFrame _:
                    co.wait = Coroutine.Wait.EndOfFrame;
                    co.mark = EngineLoop.s_EndPhases;
                    return true;
                case WaitForFixedUpdate _:
                    co.wait = Coroutine.Wait.Fixed;
                    co.mark = EngineLoop.s_FixedPhases;
                    return true;
                case Coroutine inner:
                    if (inner.done) return false;
                    co.wait = Coroutine.Wait.Coroutine;
                    co.waitOn = inner;
                    return true;
                case AsyncOperation op:
                    co.wait = Coroutine.Wait.Async;
                    co.waitOn = op;
                    return true;
                case CustomYieldInstruction custom:
                    co.stack.Push(custom);
                    co.wait = Coroutine.Wait.Frame;
                    return true;
                case IEnumerator nested:
                    co.stack.Push(nested);
                    return false;
                default:
                    co.wait = Coroutine.Wait.Frame;
                    return true;
            }
        }
    }
}
