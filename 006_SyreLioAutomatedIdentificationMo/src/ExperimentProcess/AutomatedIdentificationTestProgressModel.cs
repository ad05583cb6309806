/*
 * Adds the current experiment's progress time to the base total time.
 */
using System;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;

namespace SyreLio.AutomatedIdentification.Model.ExperimentProcess
{
    public class AutomatedIdentificationTestProgressModel : TestProgressModel
    {
        public StatisticsProgressModel ActualExperimentProgress { get; set; }

        public override Double AllTime
        {
            get
            {
                var allTime = base.AllTime;
                // ActualExperimentProgress must be assigned before AllTime is read, or this line
                // throws on null.
                allTime += ActualExperimentProgress.ProgressTime;
                return allTime;
            }
        }

    }
}
