/*
 * Holds the state of one automatic tuning run for a single-axis target: the target, a status list,
 * the ordered stages, the overall run status (starting at Idle), an aborting flag and the chosen
 * start stage. The constructor stores the target and then builds the stage list, so StagesList and
 * StartPhase are ready as soon as the object exists. The setters here only assign the field and
 * raise no change notifications, unlike StageModel.Stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents;

namespace SyreLio.Tuner.Model.AutoTuning
{
    public class AutomaticTuningForTarget
    {
        #region Fileds

        private SingleAxisTargetModel _target;
        /// <summary>
        /// Created here, so StatusList is non-null until a caller assigns null; StagesList is
        /// instead created in initStagesList.
        /// </summary>
        private BetterObservableCollection<ProgressListItemModel> _statusList = new BetterObservableCollection<ProgressListItemModel>();
        private BetterObservableCollection<StageModel> _stagesList;
        private ProcessStatusEnum _autoTuningStatus = ProcessStatusEnum.Idle;
        private bool _isAborting = false;
        private StageModel _startPhase;
        #endregion Fileds

        #region Properties

        public SingleAxisTargetModel Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public BetterObservableCollection<ProgressListItemModel> StatusList
        {
            get { return _statusList; }
            set
            {
                // Reference comparison only; assigning the same collection again does nothing, and
                // no event tells listeners of a new one.
                if (_statusList != value)
                {
                    _statusList = value;
                }
            }
        }

        public BetterObservableCollection<StageModel> StagesList
        {
            get { return _stagesList; }
            set
            {
                if (_stagesList != value)
                {
                    _stagesList = value;
                }
            }
        }

        public ProcessStatusEnum AutoTuningStatus
        {
            get { return _autoTuningStatus; }
            set
            {
                if (_autoTuningStatus != value)
                {
                    _autoTuningStatus = value;
                }
            }
        }

        public bool IsAborting
        {
            get { return _isAborting; }
            set
            {
                _isAborting = value;
            }
        }

        public StageModel StartPhase
        {
            get { return _startPhase; }
            set
            {
                if (_startPhase != value)
                {
                    _startPhase = value;
                }
            }
        }
        #endregion Properties

        #region C'tors

        /// <summary>
        /// constructor used for device automatic tuning
        /// </summary>
        /// <param name="target"></param>
        public AutomaticTuningForTarget(SingleAxisTargetModel target)
        {
            Target = target;
            // Replaces StagesList with a fresh collection and resets StartPhase to its first
            // entry.
            initStagesList();
        }
        #endregion C'tors

        #region Methods

        private void initStagesList()
        {
            StagesList = new BetterObservableCollection<StageModel>();

            // Enum.GetValues orders by the underlying numeric values, not by declaration order, so
            // the stage order follows the enum's numbers.
            IEnumerable<AutoTuningStageEnum> phases = Enum.GetValues(typeof(AutoTuningStageEnum)).Cast<AutoTuningStageEnum>();
            foreach (AutoTuningStageEnum phase in phases)
            {
                // Idle and Unknown are states rather than runnable stages; for example, an enum
                // holding those two plus three stages yields three StageModel entries.
                if ((phase != AutoTuningStageEnum.Idle) && (phase != AutoTuningStageEnum.Unknown))
                {
                    StagesList.Add(new StageModel(phase));
                }
            }
            // Set the first phase in the phases list as the startPhase.
            if ((StagesList != null) && (StagesList.Count > 0))
            {
                // The flag on the StageModel and the StartPhase reference are set together and
                // must stay in agreement; if no stages remain, both are left unset and StartPhase
                // stays null.
                StagesList[0].IsStartPhase = true;
                StartPhase = StagesList[0];
            }
        }
        #endregion Methods
    }
}
