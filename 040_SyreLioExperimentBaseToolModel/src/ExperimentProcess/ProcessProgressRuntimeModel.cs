/*
 * Tracks the timing of an experiment run: per-step test progress, the phases before and after the
 * experiment, start and pause times, and movement statistics, and combines them into one total
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.ExperimentBaseTool.Model.ExperimentProcess
{
    public class ProcessProgressRuntimeModel
    {
        public IDictionary<ExpStepResultModel, TestProgressModel> AllTestsProgress { get; set; }

        public ProgressModel BeforeExperimentProgress { get; set; }
        public ProgressModel AfterExperimentProgress { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? PausedTime { get; set; }

        public double TimeBeforePause { get; set; }

        /// <summary>
        /// Sums TimeBeforePause, every test's AllTime and the after phase, and adds the before
        /// phase only while TimeBeforePause is 0; e.g. tests 10 and 20, before 5, after 3 gives 38,
        /// but with TimeBeforePause 12 gives 45.
        /// </summary>
        public double AllTime
        {
            get
            {
                double allTime = TimeBeforePause + AllTestsProgress.Values.Sum(testProgress => testProgress.AllTime);
                if (TimeBeforePause == 0)
                {
                    if (BeforeExperimentProgress != null)
                    {
                        allTime += BeforeExperimentProgress.ProgressTime;
                    }
                }
                if (AfterExperimentProgress != null)
                {
                    allTime += AfterExperimentProgress.ProgressTime;
                }
                return allTime;
            }

        }


        public IList<MovementStatisticsModel> ProgressTimeStatistics { get; set; }

        /// <summary>
        /// Both collections start empty, so AllTime sums zero test times until steps are added.
        /// </summary>
        public ProcessProgressRuntimeModel()
        {
            AllTestsProgress = new Dictionary<ExpStepResultModel, TestProgressModel>();
            ProgressTimeStatistics = new List<MovementStatisticsModel>();
        }
    }
}
