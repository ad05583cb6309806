// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET.Recording): the clock of
// the in-memory controller's recorder. It calls its tick once a recorder period of real time, on a
// thread of its own; ticks missed while that thread slept are made up at once.
using System;
using System.Diagnostics;
using System.Threading;

namespace DraleLix.GMAS.MMCLibDotNET.Recording
{
    internal sealed class RecorderClock
    {
        private readonly double _periodSeconds;
        private readonly Func<bool> _tick;
        private volatile bool _stopped;

        /// <summary>tick is called once a period; the clock stops when it returns false.</summary>
        public RecorderClock(double periodSeconds, Func<bool> tick)
        {
            _periodSeconds = periodSeconds > 0 ? periodSeconds : 1e-3;
            _tick = tick;
            var thread = new Thread(Run) { IsBackground = true, Name = "Controller recorder" };
            thread.Start();
        }

        public void Stop()
        {
            _stopped = true;
        }

        private void Run()
        {
            var watch = Stopwatch.StartNew();
            long done = 0;
            while (!_stopped)
            {
                long due = (long)(watch.Elapsed.TotalSeconds / _periodSeconds) + 1;
                for (; done < due && !_stopped; done++)
                {
                    if (!_tick())
                    {
                        return;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
}
