using System.Diagnostics;

namespace MT
{
    //Main Thread-owned timer. This class holds static timer information. This information
    //will be updated within the Unity Update loop. If a value needs to be fixed after, simply
    //call the Timer.Stop method and the value will not be updated after that.
    public class Time
    {
        /// <summary>
        /// Starts when the class is first used, so "from start" times are measured from that
        /// moment.
        /// </summary>
        static Stopwatch mainTimer = Stopwatch.StartNew();

        /// <summary>
        /// Written each frame by Multithread2.Update without a lock. Worker threads may read a
        /// value from the previous frame.
        /// </summary>
        public static float time;
        public static float deltaTime;

        public class Timer
        {
            Stopwatch timer;

            /// <summary>
            /// Private, so callers must choose whether the timer auto-starts.
            /// </summary>
            private Timer() { }

            public Timer(bool autoStart)
            {
                if (autoStart)
                    timer = Stopwatch.StartNew();
                else
                    timer = new Stopwatch();
            }

            public double StartTime { get; private set; }

            /// <summary>
            /// Start does not reset the stopwatch. After Stop, Start resumes the accumulated time,
            /// while StartTime is overwritten.
            /// </summary>
            public void Start() { timer.Start(); StartTime = Time.GetElapsedMillisecondsFromStart(); }
            public void Stop() { timer.Stop(); }

            public double GetMilliseconds()
            {
                return Time.GetElapsedMilliseconds(this.timer);
            }
        };

        public static double GetMillisecondsFromStart()
        {
            // Ticks are divided by Frequency to get seconds. Example: 25000 ticks at 10,000,000 Hz
            // gives 2.5 ms.
            return ((double)mainTimer.ElapsedTicks / (double)Stopwatch.Frequency) * 1000.0d;
        }

        public static double GetElapsedMilliseconds(Stopwatch watch)
        {
            return ((double)watch.ElapsedTicks / (double)Stopwatch.Frequency) * 1000.0d;
        }

        public static double GetElapsedMillisecondsFromStart()
        {
            return GetElapsedMilliseconds(mainTimer);
        }
    }

}
