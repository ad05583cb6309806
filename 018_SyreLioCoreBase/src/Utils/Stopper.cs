/*
 * Wall-clock stopwatch on DateTime.Now: Start records the start time, Stop records the end and the
 * span between, and Interval or IntervalEx read that span in whole milliseconds. Both read -1
 * until Stop has run after a Start.
 */
using System;
using System.Diagnostics;

namespace SyreLio.Core.Base.Utils
{
   public class Stopper
    {
        private DateTime start;

        private DateTime finish;

        private bool isStarted;
        private bool isStoped;

        private TimeSpan interval;

        public Stopper()
        {
            isStarted = false;
            isStoped = false;
        }

        public Stopper(bool start)
            :this()
        {
            if (start)
            {
                Start();
            }
        }

        public void Start()
        {
            isStarted = true;
            // Restarting clears isStoped, so Interval reads -1 again until the next Stop.
            isStoped = false;

            start = DateTime.Now;
        }

        public void Stop()
        {
            if (isStarted == false)
            {
                return;
            }

            finish = DateTime.Now;
            isStoped = true;
            
            interval = finish.Subtract(start);
        }


        /// <summary>
        /// Lap: returns the milliseconds since the last Start and counts again from now; gives -1
        /// if never started.
        /// </summary>
        public int Pulse()
        {
            Stop();

            int result = Interval;
            Start();

            return result;
        }

        /// <summary>
        /// Calls to these are removed unless the calling code is compiled with the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public void DebugStart()
        {
            Start();
        }

        [Conditional("DEBUG")]
        public void DebugStop()
        {
            Stop();
        }

        public int Interval
        {
            get
            {
                if (isStoped == false)
                {
                    return -1;
                }

                // Adds up hour, minute, second and millisecond parts, e.g. 1 min 2 s 345 ms gives
                // (1*60+2)*1000+345 = 62345.
                return (((((interval.Hours * 60) + interval.Minutes) * 60) + interval.Seconds) * 1000) + interval.Milliseconds;
            }
        }

        public int IntervalEx
        {
            get
            {
                int result = -1;

                if (isStoped == true)
                {
                    // Rounds ticks to the nearest millisecond: 12.6 ms is 126000 ticks, 12 whole
                    // ms and a 6000 remainder above 5000, so 13; an exact half stays down.
                    result = (int)(interval.Ticks / TimeSpan.TicksPerMillisecond);

                    if ((interval.Ticks % TimeSpan.TicksPerMillisecond) > (TimeSpan.TicksPerMillisecond/ 2))
                    {
                        result++;
                    }
                }

                return result;
            }
        }
    }
}
