/*
 * Holds the shared, mutable state of one experiment run: the selected target and maestro, the
 * experiment model, progress tracking, the current and resume steps, target power lists, and the
 * experiment data file writer. Callers read and write it through the IExperimentRuntimeModel
 * contract. Two lock objects are exposed so separate callers can serialize error handling and data
 * file access on the same instance. GetState derives the run state from the experiment model.
 */
using System.Collections.Generic;
using SyreLio.Target.Model;
using System.IO;
using System.Threading;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ExperimentBaseTool.Model.ExperimentProcess
{
    public class ExperimentRuntimeModel : IExperimentRuntimeModel
    {
        private bool _isExperimentDataOpen;
        private object _errorHandlingLocker = new object();
        private TargetModel selectedTarget;
        private object _experimentDataFileLocker = new object();
        private ExperimentBaseModel experimentModel;

        public ExperimentRuntimeModel()
        {
            // Both power lists start empty so callers can add targets without null checks, while
            // AvailableTargets and the other reference properties start null until assigned.
            TargetsPoweredDuringExperiment = new List<ITargetModel>();
            TargetsPoweredOffFailed = new List<ITargetModel>();
        }
        public TargetModel SelectedTarget
        {
            get
            {
                return selectedTarget;
            }
            set
            {
                if (selectedTarget != value)
                {
                    selectedTarget = value;
                }
            }
        }

        public MaestroTargetModel SelectedMaestro
        {
            get; set;
        }


        public ExperimentBaseModel ExperimentModel
        {
            get
            {
                return experimentModel;
            }
            set
            {
                if (experimentModel != value)
                {
                    experimentModel = value;
                }
            }
        }


        public ProcessProgressRuntimeModel ProcessProgressRuntimeModel
        {
            get;
            set;
        }



        public ExpStepResultModel CurrentExperimentStep
        {
            get;
            set;
        }

        public ExpStepResultModel FirstExperimentStepOnResume
        {
            get;
            set;
        }


        public ManualResetEvent ResetEvent
        {
            get; set;
        }

        public IList<ITargetModel> AvailableTargets
        {
            get; set;
        }

        public ExperimentAxesPositions ExperimentAxesPositions { get; set; }
        public IList<ITargetModel> TargetsPoweredDuringExperiment { get; set; }

        public IList<ITargetModel> TargetsPoweredOffFailed { get; set; }

        /// <summary>
        /// Getter-only and backed by an object created once per instance, so every caller locking
        /// on it shares one monitor for the lifetime of this runtime model.
        /// </summary>
        public object ErrorHandlingLocker
        {
            get
            {
                return _errorHandlingLocker;
            }
        }

        public string ExperimentName { get; set; }

        public TextWriter ExperimentDataWriter {get; set;}

        public bool IsExperimentDataOpen 
        {
            get
            {
                return _isExperimentDataOpen;
            }
            set
            {
                _isExperimentDataOpen=value;
            }
        }

        public bool IsExperimentDataCreated { get; set; }

        public string ExperimentDataFilePath { get; set; }

        /// <summary>
        /// A distinct object from ErrorHandlingLocker, so holding the data file lock never blocks
        /// error handling and the reverse.
        /// </summary>
        public object ExperimentDataFileLocker
        {
            get
            {
                return _experimentDataFileLocker;
            }
        }

        /// <summary>
        /// Returns ExperimentState.None when no experiment model or no ExperimentProcess is set;
        /// otherwise it returns the process's current state.
        /// </summary>
        public ExperimentState GetState()
        {
            ExperimentState state = ExperimentState.None;
            if (experimentModel != null && experimentModel.ExperimentProcess != null)
            {
                state = experimentModel.ExperimentProcess.ExperimentState;
            }
            return state;
        }
    }
}
