/*
 * Records the time between successive Mark calls. The stopwatch starts at construction, and each
 * Mark stores the ticks since the previous Mark (or since construction), then restarts from zero.
 * Durations_usec converts these counts to microseconds in call order.
 */
using System.Collections.Generic;
using Theta;

namespace Theta
{
    public class clsStopWatch
    {
        private List<long> durations; // In ticks
        private long frequency;
        private long nanosecPerTick;
        private bool isHighResolution;
        private List<string> names;
        private System.Diagnostics.Stopwatch stopwatch;

        public clsStopWatch()
        {
            frequency = System.Diagnostics.Stopwatch.Frequency;
            // A Frequency of 10,000,000 ticks per second gives 100 nanoseconds per tick; integer
            // division keeps whole nanoseconds only.
            nanosecPerTick = (1000 * 1000 * 1000) / frequency;
            isHighResolution = System.Diagnostics.Stopwatch.IsHighResolution;
            durations = new List<long>();
            names = new List<string>();

            stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
        }

        public double[] Durations_usec
        {
            get
            {
                double[] d_usec = new double[durations.Count];

                for (int k = 0; k < durations.Count; k++)
                {
                    // 5,000 ticks at 100 ns each give 0.001 × 5,000 × 100 = 500 µs.
                    d_usec[k] = 0.001 * ((double)durations[k]) * nanosecPerTick;
                }

                return d_usec;
            }
        }

        #region Methods
        public void Mark()
        {
            stopwatch.Stop();
            durations.Add(stopwatch.ElapsedTicks);
            // Reset zeroes the count before Start, so each entry is one interval rather than a
            // running total.
            stopwatch.Reset();
            stopwatch.Start();
        }

        public void Mark(string name)
        {
            stopwatch.Stop();
            durations.Add(stopwatch.ElapsedTicks);
            names.Add(name);
            stopwatch.Reset();
            stopwatch.Start();
        }
        #endregion
    }
}
