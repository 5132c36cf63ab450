// Part of the plain stand-in of the Unity engine: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _finished;
        internal bool _running;
        internal readonly List<Coroutine> _waiters = new List<Coroutine>();

        // What the coroutine waits for.
        internal int _resumeFrame;
        internal double _resumeTime = double.NegativeInfinity;
        internal Coroutine _waitingOn;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>The scheduler: every running coroutine, resumed once a frame after Update.</summary>
    internal static class Coroutines
    {
        static List<Coroutine> _all = new List<Coroutine>();

        internal static void Reset() { _all = new List<Coroutine>(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // Start itself does not check whether the owner is active and runs the routine at
            // once; Unity refuses to start a coroutine on an inactive object and logs an error.
            Coroutine c = new Coroutine { _owner = owner };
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
                    if (y is IEnumerator nested)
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
                    // WaitForSeconds waits for scaled time; anything else waits a frame.
                    c._waitingOn = null;
                    c._resumeFrame = Engine.FrameCount + 1;
                    c._resumeTime = y is WaitForSeconds w ? Engine.ScaledTime + w.m_Seconds : double.NegativeInfinity;
                    return;
                }
                Finish(c);
            }
            finally
            {
                c._running = false;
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

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in _all.ToArray())
                if ((object)c._owner == owner) Stop(c);
        }

        /// <summary>Resumes every coroutine whose wait is over (the frame's coroutine step).</summary>
        internal static void Tick()
        {
            foreach (Coroutine c in _all.ToArray())
            {
                if (c._finished || c._running || c._waitingOn != null) continue;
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
