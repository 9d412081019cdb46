// Stand-in for the game engine's main-thread SynchronizationContext (not an engine API): work posted from any
// thread (await continuations, callbacks) runs on the main thread inside the frame loop.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class EngineSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> _queue =
            new ConcurrentQueue<(SendOrPostCallback callback, object state)>();
        private readonly AutoResetEvent _posted = new AutoResetEvent(false);

        internal Thread MainThread;

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Enqueue((d, state));
            _posted.Set();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == MainThread)
            {
                d(state);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            {
                Exception error = null;
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>Runs what was posted before this call (work posted meanwhile waits for the next frame).</summary>
        internal void ExecutePending()
        {
            int count = _queue.Count;
            for (int i = 0; i < count && _queue.TryDequeue(out var item); i++)
            {
                try
                {
                    item.callback(item.state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Drops what was posted and not yet run (a fresh start of the frame loop).</summary>
        internal void Clear()
        {
            while (_queue.TryDequeue(out _))
            {
            }
        }

        /// <summary>Sleeps up to the given time, waking early when work is posted (it runs in the next frame).</summary>
        internal void WaitForWork(TimeSpan timeout)
        {
            _posted.WaitOne(timeout);
        }
    }
}
