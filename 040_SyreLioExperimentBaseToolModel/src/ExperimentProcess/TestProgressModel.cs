/*
 * Reports the total test time as the time gathered before a pause plus the base targets' current
 * progress time. Because that progress time takes the longest parallel target, AllTime grows with
 * the slowest target. A null BaseTargetsProgress adds 0.
 */
using System;
using SyreLio.Target.Model;

namespace SyreLio.ExperimentBaseTool.Model.ExperimentProcess
{
    public class TestProgressModel
    {
        public MultiAsyncMovementProgressModel BaseTargetsProgress { get; set; }

        public DateTime? StartTime { get; set; }
        public double TimeBeforePause { get; set; }

        public virtual double AllTime
        {
            get
            {
                var time = BaseTargetsProgress != null ? BaseTargetsProgress.ProgressTime : 0;
                return TimeBeforePause + time;
            }
        }

        public TestProgressModel()
        {
            BaseTargetsProgress = new MultiAsyncMovementProgressModel();
            TimeBeforePause = 0;
        }


    }
}
