/*
 * A MonoBehaviour front end for JobQueueManager. AddJob hands jobs in, and Update reclaims
 * finished threads, starts queued jobs and then runs the callbacks that workers deferred, so
 * job-ended callbacks run inside Unity's Update. All access to the manager goes through one
 * ConcurrentObject lock. createFakeJobs and fakeJob keep threads busy for a random time and fail
 * about half the time, which exercises both result paths.
 */
using UnityEngine;
using System;
using MT;

namespace OBTARIX.Multithread
{
    // What it does:
    // 1. Assign and start a job: do some logic and call a callback
    // 2. Controls the amount of threads active at the same time + manages the queue
    public class Multithread : MonoBehaviour
    {
        public enum JobResult { Undefined, Success, Failure }

        ConcurrentObject<JobQueueManager> jobQueueManager;

        void Awake()
        {
            Debug.Log("Cores: " + SystemInfo.processorCount);
            // Leaves two cores free, with a floor of one thread: 8 cores give 6, and 3 or fewer
            // give 1.
            int threadCount = Mathf.Max(1, SystemInfo.processorCount - 2);

            jobQueueManager = new ConcurrentObject<JobQueueManager>(new JobQueueManager(threadCount));
        }

        /// <summary>
        /// Needs Awake to have run first, because jobQueueManager is created there.
        /// </summary>
        public int AddJob(Action job, Action<int, JobResult> jobEndedCallback = null)
        {
            JobData jobData = null;

            jobQueueManager.LockedApply((manager) =>
            {
                jobData = new JobData(manager, job, jobEndedCallback);
                manager.AddJob(jobData);
            });

            // jobData is set by this point, because LockedApply runs the lambda before it returns.
            return jobData.JobID;
        }

        void Update()
        {
            // Process completed jobs and assign new jobs to available threads
            jobQueueManager.LockedApply((manager) =>
            {
                manager.Update();

                // Execute dereferred callbacks
                Action[] callbacks = manager.DeferredCallbacks;
                // The callbacks run while the lock is still held. The lock is reentrant on the
                // same thread, so a callback that calls AddJob does not deadlock.
                for (int i = 0; i < callbacks.Length; i++)
                {
                    callbacks[i]();
                }
            });
        }

        void createFakeJobs(int fakeJobsCount)
        {
            Debug.Log("Adding " + fakeJobsCount + " jobs");
            for (int i = 0; i < fakeJobsCount; i++)
            {
                float seconds = UnityEngine.Random.Range(0.5f, 2.5f);
                // Both values are drawn here and captured by the lambda, so each worker runs with
                // fixed numbers.
                bool jobFails = UnityEngine.Random.value > 0.5f;
                int jobID = AddJob(() => { fakeJob(seconds, jobFails); }, testCallback);
                Debug.Log("Created job: " + jobID);
            }
        }

        // Does absolutely nothing but test free CPU
        void fakeJob(float seconds, bool jobFails)
        {
            bool stillRunning = true;
            DateTime targetTime = DateTime.Now.AddSeconds(seconds);
            Debug.Log("Started fake job: " + seconds + (jobFails ? " (job will fail)" : ""));
            Action emptyRefThatThrowsNullReferenceError = null;
            // Busy-waits rather than sleeping, so the thread keeps a core occupied for the whole
            // duration.
            while (stillRunning)
            {
                DateTime time = DateTime.Now;

                if (time > targetTime)
                {
                    Debug.Log("error value: " + emptyRefThatThrowsNullReferenceError);
                    // Invoking the null delegate throws a NullReferenceException, which the
                    // JobData thread catches and reports as Failure.
                    if (jobFails)
                        emptyRefThatThrowsNullReferenceError();

                    stillRunning = false;
                }
            }

            Debug.Log("DONE");
        }

        void testCallback(int JobID, JobResult result)
        {
            Debug.Log("CALLBACK " + result + ": " + JobID);
        }
    }
}
