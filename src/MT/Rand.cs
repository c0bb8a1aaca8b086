/*
 * Static random helpers over one shared System.Random, locked on each call because System.Random
 * is not thread-safe; Range(int) excludes max, and Range(float) scales NextDouble into [min, max).
 */
using System;

namespace MT
{
    public static class Rand
    {
        // Member variables
        private static System.Random s_rng = new System.Random();

        public static float Range(float min, float max) 
		{
            lock(s_rng)
                return min + (float)s_rng.NextDouble() * (max - min);
        }

        public static int Range(int min, int max) 
        {
            lock (s_rng)
                return s_rng.Next(min, max);
        }

        public static float Value
        {
            get 
            {
                lock (s_rng)
                    return (float)s_rng.NextDouble();
            }
        }
    }
}
