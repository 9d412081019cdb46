/*
 * Runs queued jobs on one background thread and hands work back to Unity's main thread.
 * ScheduleBackgroundWork enqueues a job and signals the worker. The worker drains the shared job
 * queue under its lock, runs each job, and passes any completion to ExecuteInMainThread, which
 * queues it because it is called from the worker. Update, called by Unity each frame, drains that
 * queue and runs the actions. Jobs scheduled before Start runs stay queued until the worker
 * begins.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Cymetec {
public class BackgroundWork : MonoBehaviour
{
    /// <summary>
    /// Read without the lock in Update as a cheap per-frame test. It is set and cleared only under
    /// the pendingMainThreadWork lock, so clearing it cannot drop an action queued at the same
    /// moment.
    /// </summary>
    private volatile bool isMainThreadWorkPending;

    private readonly Queue<Job> pendingJobs = new Queue<Job>();
    private readonly Queue<Action> pendingMainThreadWork = new Queue<Action>();
    /// <summary>
    /// Auto-reset: several Set calls before one WaitOne wake the worker once, which is harmless
    /// because each wake drains every pending job.
    /// </summary>
    private readonly AutoResetEvent workReadyEvent = new AutoResetEvent(false);
    private Thread workThread;

    private void Start()
    {
        this.workThread = new Thread(() => {
            // A local batch, reused on every pass, so jobs run outside the lock and
            // ScheduleBackgroundWork can keep enqueuing meanwhile.
            Queue<Job> queue = new Queue<Job>();

            while (true) {
                // The outer catch keeps the loop alive if something outside a single job fails.
                try {
                    this.workReadyEvent.WaitOne();

                    lock (this.pendingJobs) {
                        while (this.pendingJobs.Count > 0) {
                            queue.Enqueue(this.pendingJobs.Dequeue());
                        }
                    }

                    while (queue.Count > 0) {
                        Job work = queue.Dequeue();

                        try {
                            work.Work();
                        } catch (Exception ex) {
                            this.LogError("Exception running background job: " + ex + "\n for job " + work);
                        }

                        // The completion is posted even when Work threw.
                        if (work.Completion != null) {
                            this.ExecuteInMainThread(work.Completion);
                        }
                    }
                } catch (Exception ex) {
                    this.LogError("Exception running thread loop: " + ex);
                }
            }
        });

        // A background thread does not keep the process running on exit.
        this.workThread.IsBackground = true;
        this.workThread.Start();
    }

    private void Update()
    {
        // Execute work in main thread.

        if (this.isMainThreadWorkPending) {
            // Actions are copied out under the lock and run after it is released, so the worker is
            // not blocked while they run.
            Queue<Action> queue = new Queue<Action>();

            lock (this.pendingMainThreadWork) {
                while (this.pendingMainThreadWork.Count > 0) {
                    queue.Enqueue(this.pendingMainThreadWork.Dequeue());
                }

                this.isMainThreadWorkPending = false;
            }

            foreach (var work in queue) {
                try {
                    work();
                } catch (Exception ex) {
                    Debug.LogWarning("Exception executing work on main thread: " + ex);
                }
            }
        }
    }

    public void ScheduleBackgroundWork(Action work, Action onComplete = null)
    {
        Job job = new Job(work, onComplete);
        lock (this.pendingJobs) {
            this.pendingJobs.Enqueue(job);
        }
        // Set is called after the enqueue, so a worker that has just finished draining still finds
        // this job on its next wait.
        this.workReadyEvent.Set();
    }

    public bool IsWorkerThread
    {
        get
        {
            return Thread.CurrentThread == workThread;
        }
    }

    // Executes on the main thread. WARNING: this does not guarantee it will run on the calling thread stack, so you
    // cannot use locks or queues to wait for it in the background thread.
    public void ExecuteInMainThread(Action work)
    {
        // From any thread other than the worker, the action runs at once on that thread.
        if (!this.IsWorkerThread) {
            work();
            return;
        }

        lock (this.pendingMainThreadWork) {
            this.pendingMainThreadWork.Enqueue(work);
            this.isMainThreadWorkPending = true;
        }
    }

    private void Log(LogType logType, string msg)
    {
        // From the worker, the message gets a cost note appended and is sent through
        // ExecuteInMainThread; otherwise it goes straight to Unity's log. Assert is logged as an
        // error.
        if (this.IsWorkerThread) {
            if (msg != null) {
                msg += " - NOTE: logging from background workers is expensive and shouldn't be done in production builds";
            }

            if (logType == LogType.Error || logType == LogType.Assert) {
                ExecuteInMainThread(() => Debug.LogError(msg));
            } else if (logType == LogType.Warning) {
                ExecuteInMainThread(() => Debug.LogWarning(msg));
            } else {
                ExecuteInMainThread(() => Debug.Log(msg));
            }
        } else {
            if (logType == LogType.Error || logType == LogType.Assert) {
                Debug.LogError(msg);
            } else if (logType == LogType.Warning) {
                Debug.LogWarning(msg);
            } else {
                Debug.Log(msg);
            }
        }
    }

    public void Log(string msg)
    {
        this.Log(LogType.Log, msg);
    }

    public void LogError(string msg)
    {
        this.Log(LogType.Error, msg);
    }

    public void LogWarning(string msg)
    {
        this.Log(LogType.Warning, msg);
    }

    private class Job
    {
        public Job(Action work, Action completion)
        {
            this.Work = work;
            this.Completion = completion;
        }

        public Action Work { get; private set; }
        public Action Completion { get; private set; }
    }
}
}
