/*
 * Extends the base test progress with a recording duration and the progress of the tested target,
 * and adds the longer of the two to the base total time.
 */
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using System;

namespace SyreLio.MoveAndSettle.Model.ExperimentProcess
{
    public class MoveAndSettleTestProgressModel : TestProgressModel
    {
        public MultiRepetitionsProgressModel TestedTargetProgress { get; set; }
        public float RecordingTime { get; set; }

        public MoveAndSettleTestProgressModel()
        {
        }

        public MoveAndSettleTestProgressModel(float recordingTime)
            : this()
        {
            RecordingTime = recordingTime;
        }

        public override double AllTime
        {
            get
            {
                var allTime = base.AllTime;

                var additvieTime = 0d;
                if (TestedTargetProgress!=null)
                {
                    // Only the longer of recording and target progress counts: base 100,
                    // RecordingTime 5 and ProgressTime 8 give 108. With no target progress,
                    // RecordingTime is ignored and the base value is returned.
                    additvieTime = Math.Max(RecordingTime, TestedTargetProgress.ProgressTime);
                }

                return allTime + additvieTime;
            }
        }

    }
}
