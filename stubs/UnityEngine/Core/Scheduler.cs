// Stand-in for the game engine's coroutine and Invoke scheduling (not an engine API): steps coroutines at the
// engine's points of the frame and calls delayed invokes by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each coroutine keeps a stack of enumerators. Start steps it at once, a yielded IEnumerator
    /// is pushed and run within the same step, and any other yielded value is held as the wait.
    /// RunPhase, called for the update phase or with endOfFrame true at frame end, resumes
    /// coroutines whose wait IsReady accepts and finishes those whose owner is destroyed or
    /// inactive; a coroutine that ends wakes its waiters at once. Invokes carry an absolute due
    /// time, and RunInvokes fires each due one once, removing fired and cancelled entries.
    /// </summary>
    internal static class Scheduler
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Name;
            public float Time;
            public bool Cancelled;
        }

        private static readonly List<Coroutine> _running = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner._destroyed || (object)owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", owner);
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            _running.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine until its innermost enumerator yields something to wait for.</summary>
        private static void Step(Coroutine co)
        {
            while (!co._done)
            {
                if (co._stack.Count == 0)
                {
                    Finish(co);
                    // As in the engine, a coroutine waiting for this one goes on at once.
                    foreach (Coroutine waiter in _running.Where(c => !c._done && c._wait == (object)co).ToArray())
                    {
                        waiter._wait = null;
                        Step(waiter);
                    }
                    return;
                }
                IEnumerator top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co._owner);
                    Finish(co);
                    return;
                }
                if (co._done)
                {
                    return;
                }
                if (!moved)
                {
                    co._stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co._stack.Push(nested);
                    continue;
                }
                co._wait = current;
                co._yieldFrame = Time.frameCount;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    co._resumeAt = Time.time + seconds.m_Seconds;
                }
                return;
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object wait = co._wait;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait is Coroutine other)
            {
                return other._done;
            }
            if (wait is AsyncOperation operation)
            {
                return operation.isDone;
            }
            if (co._yieldFrame >= Time.frameCount)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= co._resumeAt;
            }
            return true;
        }

        /// <summary>Resumes the coroutines whose wait is over (the update phase, or the end of the frame).</summary>
        internal static void RunPhase(bool endOfFrame)
        {
            foreach (Coroutine co in _running.ToArray())
            {
                if (co._done)
                {
                    continue;
                }
                if (co._owner._destroyed || !co._owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (IsReady(co, endOfFrame))
                {
                    co._wait = null;
                    Step(co);
                }
            }
            _running.RemoveAll(c => c._done);
        }

        private static void Finish(Coroutine co)
        {
            co._done = true;
            co._stack.Clear();
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in _running.Where(c => c._owner == (object)owner && c._root == routine).ToArray())
            {
                Finish(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && (object)routine._owner == owner)
            {
                Finish(routine);
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in _running.Where(c => c._owner == (object)owner && c._methodName == methodName).ToArray())
            {
                Finish(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in _running.Where(c => c._owner == (object)owner).ToArray())
            {
                Finish(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Name = methodName, Time = UnityEngine.Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry e in _invokes)
            {
                if ((object)e.Owner == owner && (methodName == null || e.Name == methodName))
                {
                    e.Cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return _invokes.Any(e => !e.Cancelled && (object)e.Owner == owner && (methodName == null || e.Name == methodName));
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (e.Cancelled || e.Time > UnityEngine.Time.time)
                {
                    continue;
                }
                e.Cancelled = true;
                if (!e.Owner._destroyed)
                {
                    EngineState.InvokeMethod(e.Owner, e.Name, null, false);
                }
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        internal static void ResetAll()
        {
            foreach (Coroutine co in _running)
            {
                Finish(co);
            }
            _running.Clear();
            _invokes.Clear();
        }
    }
}
