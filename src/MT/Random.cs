/*
 * Per-instance version of Rand: each object has its own System.Random and its own lock, so
 * different instances never wait on each other. value lies in [0, 1), Range(int) excludes max, and
 * Range(float) maps NextDouble linearly, so Range(2f, 4f) with a draw of 0.5 gives 3.
 */
using System;


namespace MT
{
    public class Random
    {
        // Member variables
        private System.Random randomGenerator = new System.Random();
        private object locker = new object();

        public Random()
        {   
            // Nothing to do here
        }

        public float value
        {
            get
            {
                lock (locker)
                {
                    return (float)this.randomGenerator.NextDouble();
                }
            }
        }

        public int Range(int min, int max)
        {
            lock (locker)
            {
                return this.randomGenerator.Next(min, max);
            }
        }

        public float Range(float min, float max) 
        {
            lock (locker)
            {
                return min + (float)this.randomGenerator.NextDouble() * (max - min);
            }
        }
    }


}
