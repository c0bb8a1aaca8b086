/*
 * Records how long named jobs take and groups them into frames, keeping a rolling history for
 * display. AddJobProfilerData routes each job's start and end times into the current FrameData. It
 * also adds the job's length to the current frame's summed time and refreshes the frame's wall
 * span. Update opens a new frame and, once 500 are held, drops the oldest. Three lists (frames,
 * summed times, spans) grow and shrink together, so one index names the same frame in each. Each
 * job gets a colour from a fixed 64-entry palette, picked by hashing its name.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using MT;

namespace MT {
	public class MultithreadProfiler {
		#region Garbage
		#region Colors
		static Color[] _colors = null;
		static private Color[] colors {
			get {
				if(_colors == null) {
					_colors = new Color[64];
					
					// Each index is read as three base-4 digits (red, green, blue); for example,
					// 27 gives blue 3, green (24/4)%4 = 2 and red 22/16 = 1, so the colour is
					// (0.333, 0.666, 0.999).
					for(int i = 0; i < 64; ++i) {
						int blue = i % 4;
						int green = ((i - blue) / 4) % 4;
						int red = ((i - blue - green) / 16);
						
						_colors[i] = new Color(red * .333f, green * .333f, blue * .333f);
					}
				}
				
				return _colors;
			}
		}
		
		static private Color GetColor(string text) {
			// Equal names hash to the same slot, so a job keeps one colour in every frame.
			return colors[Mathf.Abs(text.GetHashCode()) % colors.Length];
		}
		#endregion
		#endregion
		
		#region JobProfilerData
		public struct JobProfilerData {
			public int jobID;
			public string jobName;
			public double duration;
			public double startTime;
			public double endTime;
			public Color color;
			public bool IsValid;
			
			public JobProfilerData(int jobID, string jobName, double startTime, double endTime) {
				this.jobID = jobID;
				this.jobName = jobName;
				this.duration = endTime - startTime;
				this.startTime = startTime;
				this.endTime = endTime;
				
				color = MultithreadProfiler.GetColor(jobName);
				
				IsValid = true;
			}
		}
		#endregion
		
		#region FrameData
		public class FrameData {
			List<JobProfilerData> jobs;
			private JobProfilerData[] cachedJobs;
			private bool isDirty;
			
			public JobProfilerData[] Jobs {
				get {
					// The array is rebuilt only after an add, so repeated reads between adds
					// return the same array object.
					if (isDirty) {
						cachedJobs = jobs.ToArray();
						isDirty = false;
					}
					return cachedJobs;
				}
			}
			
			public double StartTime { get; private set; }
			public double EndTime { get; private set; }
			public double RealDuration { get; private set; }
			
			public FrameData() {
				jobs = new List<JobProfilerData>();
				cachedJobs = null;
				isDirty = true;
				
				// Starting with a huge start and a zero end lets the first job set both bounds.
				// RealDuration is the span from the earliest start to the latest end: jobs [1,3]
				// and [2,5] give 4, while their summed time is 5.
				StartTime = 9.999999999e9;
				EndTime = 0;
			}
			
			public void AddJobProfilerData(JobProfilerData jobProfilerData) {
				jobs.Add(jobProfilerData);
				
				if(jobProfilerData.startTime < StartTime) {
					StartTime = jobProfilerData.startTime;
					RealDuration = EndTime - StartTime;
				}
				
				if(jobProfilerData.endTime > EndTime) {
					EndTime = jobProfilerData.endTime;
					RealDuration = EndTime - StartTime;
				}
				
				isDirty = true;
			}
		}
		#endregion
		
		#region FrameDataManager
		public class FrameDataManager {
			public const int MaxFramesStored = 500;
			ConcurrentObject<List<FrameData>> frameData = new ConcurrentObject<List<FrameData>>(new List<FrameData>(MaxFramesStored));
			ConcurrentObject<List<float>> frameCumulatedTimes = new ConcurrentObject<List<float>>(new List<float>(MaxFramesStored));
			ConcurrentObject<List<float>> frameRealTimes = new ConcurrentObject<List<float>>(new List<float>(MaxFramesStored));
			FrameData currentFrame;
			
			public void AddJobProfilerData(int jobID, string jobName, double startTime, double endTime) {
						
				// A job reported before any Update would have no frame, so one is opened here.
				if(currentFrame == null) {
					Update();
				}
				
				frameData.LockedApply((list) => {
					currentFrame.AddJobProfilerData(new JobProfilerData(jobID, jobName, startTime, endTime));
				});
				
				frameCumulatedTimes.LockedApply((times) => {
					// The last entry belongs to currentFrame because Update appends to all three
					// lists in step.
					if(times.Count > 0) {
						times[times.Count - 1] += (float)(endTime - startTime);
					}
				});
				
				frameRealTimes.LockedApply((times) => {
					if(times.Count > 0) {
						times[times.Count - 1] = (float)currentFrame.RealDuration;
					}
				});
			}
			
			public JobProfilerData[] GetFrameData(int frame) {
				JobProfilerData[] result = null;
				
				frameData.LockedApply((list) => {
					// An index out of range yields an empty array rather than null.
					if(frame > -1 && frame < list.Count) {
						result = list[frame].Jobs;
					} else {
						result = new JobProfilerData[0];
					}
				});
				
				return result;
			}
			
			public List<float> GetAllFrameCumulatedTimes() {
				List<float> times = null;
				frameCumulatedTimes.LockedApply((list) => {
					// The list the manager keeps is handed out itself, so later frames change what
					// the caller holds.
					times = list;
				});
				
				return times;
			}
			
			public List<float> GetAllFrameRealTimes() {
				List<float> times = null;
				frameRealTimes.LockedApply((list) => {
					times = list;
				});
				
				return times;
			}
			
			public float GetFrameCumulatedTime(int frame) {
				float time = 0;
				
				frameCumulatedTimes.LockedApply((list) => {
					// An index out of range reads as zero, the same as an empty frame.
					if(frame > -1 && frame < list.Count) {
						time = list[frame];
					}
				});
				
				return time;
			}
			
			public float GetFrameRealTime(int frame) {
				float time = 0;
				
				frameRealTimes.LockedApply((list) => {
					if(frame > -1 && frame < list.Count) {
						time = list[frame];
					}
				});
				
				return time;
			}
			
			public void Update() {
				frameData.LockedApply((list) => {
					// At the cap the oldest frame is removed before a new one is appended, so
					// index 0 is always the oldest frame and every index moves down by one.
					if(list.Count == MaxFramesStored) {
						list.RemoveAt(0);
					}
					
					currentFrame = new FrameData();
					
					list.Add(currentFrame);
				});
				
				frameCumulatedTimes.LockedApply((times) => {
					if(times.Count == MaxFramesStored) {
						times.RemoveAt(0);
					}
					
					times.Add(0);
				});
				
				frameRealTimes.LockedApply((times) => {
					if(times.Count == MaxFramesStored) {
						times.RemoveAt(0);
					}
					
					times.Add(0);
				});
			}
		}
		#endregion
		
		#region Public Interface
		private static float lastUpdateTime = -1f;
		public static void Update(float time) {
			// Repeated calls with the same time value open only one new frame.
			if(time == lastUpdateTime) return;
			lastUpdateTime = time;
			
			frameDataManager.Update();
		}
		
		static MultithreadProfiler.FrameDataManager frameDataManager = new FrameDataManager();
		static DateTime StartTime = DateTime.Now;
		
		public static JobProfilerData[] GetFrameData(int frame) {
			return frameDataManager.GetFrameData(frame);
		}
		
		public static List<float> GetAllFrameCumulatedTimes() {
			return frameDataManager.GetAllFrameCumulatedTimes();
		}
		
		public static List<float> GetAllFrameRealTimes() {
			return frameDataManager.GetAllFrameRealTimes();
		}
		
		public static float GetFrameCumulatedTime(int frame) {
			return frameDataManager.GetFrameCumulatedTime(frame);
		}
		
		public static float GetFrameRealTime(int frame) {
			return frameDataManager.GetFrameRealTime(frame);
		}
		
		internal static void AddJobProfilerData(int jobID, string jobName, double startTime, double endTime) {
			frameDataManager.AddJobProfilerData(jobID, jobName, startTime, endTime);
		}
		#endregion
	}
}
