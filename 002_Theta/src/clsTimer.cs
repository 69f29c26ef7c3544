//****************************************************************************************************
//+ clsTimer is used to monitor elapsed time in code. Method Mark() saves a timestamp
//+ that marks the interval of runtime since the previous timestamp.
//****************************************************************************************************

using System;
using System.Collections.Generic;
namespace Theta
{
    /// <summary>
    /// Keeps parallel lists of marks; Times and Names start with one "Start" entry, so Durations
    /// and CumulativeTime always hold one fewer item than Times.
    /// </summary>
    public class clsTimer
    {
        List<DateTime> times;              //+ List of DateTime objects, each is a marked time
        List<string> names;                //+ List of timepoint names
        List<TimeSpan> durations;          //+ List of durations
        List<TimeSpan> cumulativeTime;     //+ List of cumulative time from start of timer.

        public clsTimer()
        {
            times = new List<DateTime>();
            names = new List<string>();
            durations = new List<TimeSpan>();
            cumulativeTime = new List<TimeSpan>();
            // The constructor's timestamp is the zero point that every cumulative time is measured
            // from.
            times.Add(DateTime.Now);
            names.Add("Start");
        }


        //****************************************************************************************************
        //**** Public Members                                                                             ****
        //****************************************************************************************************
        public List<DateTime> Times
        {
            get { return times; }
        }
        public List<string> Names
        {
            get { return names; }
        }
        public List<TimeSpan> Durations
        {
            get { return durations; }
        }
        public List<TimeSpan> CumulativeTime
        {
            get { return cumulativeTime; }
        }

        public void Mark(string name)
        {
            times.Add(DateTime.Now);
            names.Add(name);
            // Always valid because the "Start" entry guarantees at least two times after the Add;
            // the duration is measured from the previous mark.
            durations.Add(times[times.Count - 1] - times[times.Count - 2]);
            cumulativeTime.Add(times[times.Count - 1] - times[0]);
        }
        public void Mark()
        {
            // Default names count from the new mark's position, so the first unnamed mark is
            // called "2", following "Start".
            Mark(string.Format("{0}", times.Count + 1));
        }

    }
}
