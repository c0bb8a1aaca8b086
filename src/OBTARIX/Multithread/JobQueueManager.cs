/*
 * Runs jobs on dedicated threads and caps how many run at once. Each JobData wraps one job in its
 * own Thread, which runs the job and then, on success or on a caught exception, queues a callback
 * with the job ID and result into the manager's deferred list. JobQueueManager starts a job at
 * once when a slot is free and queues it otherwise; its Update reclaims the slots of finished
 * threads and starts queued jobs. AddJob and Update have no lock of their own, whereas the
 * deferred list does, because worker threads add to it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MT;

namespace OBTARIX.Multithread
{
    internal class JobData
    {
        private int jobID;
        Action job;
        Action<int, Multithread.JobResult> callback;
        Thread thread;

        static int _nextJobID;
        /// <summary>
        /// IDs run from 0 to 99999 and then wrap to 0, so an ID is unique only among the last
        /// 100000 jobs; the counter itself has no lock.
        /// </summary>
        static int nextJobID { get { _nextJobID %= 100000; return _nextJobID++; } }

        public JobData(JobQueueManager manager, Action job, Action<int, Multithread.JobResult> callback)
        {
            this.jobID = JobData.nextJobID;

            this.job = job;
            this.callback = callback;

            ThreadStart threadStart = () =>
            {
                try
                {
                    if (job != null)
                    {
						job();
                    }

                    // The callback is queued before the thread body returns, so by the time Update
                    // sees the thread as dead, its result is already waiting in DeferredCallbacks.
                    manager.AddDeferredCallback(() => { if (callback != null) callback(jobID, Multithread.JobResult.Success); });
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Multithread error: " + e.Message + "\n" + e.StackTrace);
                    manager.AddDeferredCallback(() => { if (callback != null) callback(jobID, Multithread.JobResult.Failure); });
                }
            };

			// Each job gets a new Thread rather than a thread-pool thread; the thread is only
			// created here and runs once Start is called.
			thread = new Thread(threadStart);
        }

        public int JobID { get { return jobID; } }
        public Action<int, Multithread.JobResult> Callback { get { return this.callback; } }
        public bool IsAlive { get { return this.thread.IsAlive; } }
        public void Start() { thread.Start(); }
    }

    internal class JobQueueManager
    {
        public JobQueueManager(int threadCount)
        {
            this.ThreadCount = threadCount;
            this.availableThreads = this.ThreadCount;
        }

        public int ThreadCount { get; private set; }
        int availableThreads;

        Queue<JobData> jobQueue = new Queue<JobData>();
        List<JobData> busyThreads = new List<JobData>();

        // Jobs that requested a callback. The main thread must call the
        // callback.
        List<Action> deferredCallbacks = new List<Action>();

        /// <summary>
        /// Reading this property drains the list: a snapshot is taken and the list is cleared under
        /// the same lock, so each callback is handed out once even while workers keep adding.
        /// </summary>
        public Action[] DeferredCallbacks
        {
            get
            {
                lock (deferredCallbacks)
                {
                    Action[] actions = deferredCallbacks.ToArray();
                    deferredCallbacks.Clear();
                    return actions;
                }
            }
        }

        public void AddJob(JobData jobData)
        {
            // With ThreadCount 2 and two jobs running, a third job is queued here and starts only
            // from a later Update.
            if (this.availableThreads == 0)
            {
                jobQueue.Enqueue(jobData);
                return;
            }

            this.availableThreads--;
            busyThreads.Add(jobData);
            jobData.Start();
        }

        private void dequeueJob()
        {
            if (jobQueue.Count > 0)
            {
                AddJob(jobQueue.Dequeue());
            }
        }

        public void AddDeferredCallback(Action callback)
        {
            if (callback != null)
            {
                lock (deferredCallbacks)
                    deferredCallbacks.Add(callback);
            }
        }

        /// <summary>
        /// Reused across Update calls and cleared at the start of each one.
        /// </summary>
        List<JobData> toRemove = new List<JobData>();

        public void Update()
        {
            toRemove.Clear();

            // Move finished threads back to available queue
            for (int i = 0; i < busyThreads.Count; i++)
            {
                if (!busyThreads[i].IsAlive)
                {
                    toRemove.Add(busyThreads[i]);
                }
            }

            // For example, if one of two running threads has finished, its slot is returned here
            // and availableThreads becomes 1, so the loop below starts one queued job and leaves
            // the rest waiting.
            for (int i = 0; i < toRemove.Count; i++)
            {
                busyThreads.Remove(toRemove[i]);
                this.availableThreads++;
            }

            // Initialize jobs for available threads (counted down, as each start takes a slot)
            for (int i = this.availableThreads; i > 0; i--)
            {
                dequeueJob();
            }
        }
    }
}
