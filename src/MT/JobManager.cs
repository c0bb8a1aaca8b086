using System;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using JobResult = OBTARIX.Multithread.Multithread.JobResult;

namespace MT
{
	public class JobManager
	{
		private static int _nextJobID = 0;
		private static ConcurrentObject<List<JobData>> callbacks = new ConcurrentObject<List<JobData>> (new List<JobData>());

		// Getter for next job ID value.
		private static int nextJobID
		{
			// Increment _nextJobID and set it to 0 when it is 100000.
			// Simply returns the value of _nextJobID.
			get {
				// Wraps before incrementing, so IDs run 0 to 99999 and then repeat from 0. IDs are
				// unique only among recent jobs.
				_nextJobID %= 100000;
				return _nextJobID++;
			}
		}

		/// <summary>
		/// Adds a job.
		/// </summary>
		/// <returns>The ID of the job.</returns>
		/// <param name="jobName">Name of the job.</param>
		/// <param name="job">Job that it should run.</param>
		/// <param name="jobEndedCallback">Action to be called when job completes.</param>
		public static int AddJob(string jobName, Action job, Action<int, JobResult> jobEndedCallback = null)
		{
			// Make sure that this is being called from unity thread (only unity thread can create thread).
			if (!Multithread2.IsUnityThread)
			{
				Debug.Log("AddJob can only be called from the unity thread");
				// -1 means nothing was queued. Real IDs are never negative.
				return -1;
			}

			// If the user tries to create a thread and passes a null value for job.
			if (job == null)
			{
				return -1;
			}

			// The ID is taken here on the Unity thread so the worker can capture it and the caller
			// gets it back at once.
			int jobID = nextJobID;

			// Queues the job to be run on a thread pool thread.
			ThreadPool.QueueUserWorkItem(new WaitCallback((x) =>
			{
				JobResult result = JobResult.Undefined;
				try
				{
					double startTime = Time.GetElapsedMillisecondsFromStart();

					// Runs the function that was passed as an argument.
					job();
					// Only reached when job() returns normally, so failed jobs add no profiler
					// data.
					MultithreadProfiler.AddJobProfilerData(jobID, jobName, startTime, Time.GetElapsedMillisecondsFromStart());
					result = JobResult.Success;
				}
				catch (Exception ex)
				{
					// Catching here turns the exception into a Failure result instead of letting
					// it leave the pool thread.
					Debug.LogError("Multithread error: " + ex.Message + " (" + ex.GetType() + ")\n" + ex.StackTrace);

					result = JobResult.Failure;
				}

				// If there was a callback set.
				if (jobEndedCallback != null)
				{
					// Queued rather than invoked so the callback runs on the Unity thread in
					// Update.
					callbacks.LockedApply(deferred =>
						deferred.Add(new JobData(jobID, result, jobEndedCallback))
					);
				}
			}));

			return jobID;
		}

        /// <summary>
        /// Executes all callbacks for jobs which have completed.
        /// </summary>
        public static void Update()
		{
			if (!Multithread2.IsUnityThread)
			{
				Debug.Log("Update can only be called from the unity thread");
				return;
			}

			callbacks.LockedApply(deferred =>
			{
				foreach (JobData data in deferred)
				{
					// A callback that throws is logged here, so the others still run and the list
					// is still cleared.
					try
					{
						data.Execute();
					}
					catch (Exception ex)
					{
						Debug.LogException(ex);
					}
				}
				// Cleared after the loop so each callback fires exactly once.
				deferred.Clear();
			});

			MultithreadProfiler.Update(Time.time);
		}


		private struct JobData
		{
			public JobData(int jobID, JobResult result, Action<int, JobResult> callback)
			{
				this.jobID = jobID;
				this.jobResult = result;
				this.callback = callback;
			}

			private JobResult jobResult;
			private int jobID;
			private Action<int, JobResult> callback;

			public void Execute()
			{
				if (callback != null && jobResult != JobResult.Undefined)
				{
					callback(jobID, jobResult);
				}
			}
		}	
	}
}
