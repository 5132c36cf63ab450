// Part of the plain stand-in of the Unity engine: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal string _methodName;
        internal IEnumerator _routine;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _finished;
        internal bool _running;
        internal readonly List<Coroutine> _waiters = new List<Coroutine>();

        // What the coroutine waits for.
        internal int _resumeFrame;
        internal double _resumeTime = double.NegativeInfinity;
        internal bool _realtime;
        internal bool _endOfFrame;
        internal Coroutine _waitingOn;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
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
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f) _until = Time.unscaledTime + waitTime;
                if (Time.unscaledTime < _until - 1e-5f) return true;
                _until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    /// <summary>The scheduler: every running coroutine, resumed once a frame after Update.</summary>
    internal static class Coroutines
    {
        static List<Coroutine> _all = new List<Coroutine>();

        internal static void Reset() { _all = new List<Coroutine>(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { _owner = owner, _routine = routine, _methodName = methodName };
            c._stack.Push(routine);
            _all.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        static void Advance(Coroutine c)
        {
            if (c._finished || c._running) return;
            c._running = true;
            try
            {
                while (c._stack.Count > 0)
                {
                    IEnumerator top = c._stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        c._stack.Clear();
                        break;
                    }
                    if (c._finished) return;
                    if (!moved)
                    {
                        c._stack.Pop();
                        continue;
                    }
                    object y = top.Current;
                    if (y is IEnumerator nested && !(y is CustomYieldInstruction && ReferenceEquals(y, top)))
                    {
                        c._stack.Push(nested);
                        continue;
                    }
                    if (y is Coroutine other)
                    {
                        if (other._finished) continue;
                        c._waitingOn = other;
                        other._waiters.Add(c);
                        return;
                    }
                    SetWait(c, y);
                    return;
                }
                Finish(c);
            }
            finally
            {
                c._running = false;
            }
        }

        static void SetWait(Coroutine c, object y)
        {
            c._waitingOn = null;
            c._endOfFrame = false;
            c._realtime = false;
            c._resumeTime = double.NegativeInfinity;
            c._resumeFrame = Engine.FrameCount + 1;
            if (y is WaitForSeconds w)
            {
                c._resumeTime = Engine.ScaledTime + w.m_Seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                c._endOfFrame = true;
                c._resumeFrame = Engine.InFrame ? Engine.FrameCount : Engine.FrameCount + 1;
            }
        }

        static void Finish(Coroutine c)
        {
            if (c._finished) return;
            c._finished = true;
            _all.Remove(c);
            Coroutine[] waiters = c._waiters.ToArray();
            c._waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (w._finished || w._waitingOn != c) continue;
                w._waitingOn = null;
                if (Object.IsAlive(w._owner)) Advance(w);
            }
        }

        internal static void Stop(Coroutine c)
        {
            c._stack.Clear();
            Finish(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _all.ToArray())
                if (c._owner == (object)owner && ReferenceEquals(c._routine, routine)) Stop(c);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            StopWhere(owner, n => n == methodName);
        }

        internal static void StopWhere(MonoBehaviour owner, Func<string, bool> nameTest)
        {
            foreach (Coroutine c in _all.ToArray())
                if ((object)c._owner == owner && nameTest(c._methodName)) Stop(c);
        }

        internal static bool Any(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in _all)
                if ((object)c._owner == owner && c._methodName == methodName && !c._finished) return true;
            return false;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in _all.ToArray())
                if ((object)c._owner == owner) Stop(c);
        }

        /// <summary>Resumes every coroutine whose wait is over (the frame's coroutine step).</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine c in _all.ToArray())
            {
                if (c._finished || c._running || c._waitingOn != null) continue;
                if (c._endOfFrame != endOfFrame) continue;
                if (!Object.IsAlive(c._owner) || !c._owner._gameObject.activeInHierarchy)
                {
                    Stop(c);
                    continue;
                }
                if (Engine.FrameCount < c._resumeFrame) continue;
                if (Engine.ScaledTime < c._resumeTime - 1e-6) continue;
                Advance(c);
            }
        }
    }
}
