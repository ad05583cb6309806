/*
 * Runs the auto-tuning page by owning an AutomaticTuningModel, reacting to its done and status
 * events, and running the tuning and close commands against it. The model's status decides much of
 * the page's behaviour. While tuning is Started, the page listens for emergency stops and refuses
 * tree-node changes. While it is Started or NotRun, leaving the page, deactivating it or
 * disconnecting the drive first asks the user whether to stop. Handlers for the tool model, the
 * selected drive and the config model are moved or paired as those objects change. Drive data,
 * config changes and four specific CA parameters each re-run the model's necessity checks.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Command.AutoTuning;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AutoTuning;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Workspace.Model;

using LOG = Common.Logging;

namespace SyreLio.Tuner.ViewModel
{
    public class AutoTuningPageViewModel : TunerBaseVM
    {
        private static readonly LOG.ILog log = LOG.LogManager.GetLogger(typeof(AutoTuningPageViewModel));

        #region Private members

        private bool _showFullLog;
        /// <summary>
        /// Created with the view model; its done and status events are wired once, in the
        /// constructor.
        /// </summary>
        private readonly AutomaticTuningModel _model = new AutomaticTuningModel();

        private readonly ICommand _autoTuningCommand = new AutomaticTuningCommand();
        private readonly ICommand _autoTuningCloseCommand = new AutoTuningCloseCommand();

        /// <summary>
        /// Records whether EmergencyStop is currently registered, so Subscribe and Unsubscribe stay
        /// paired however often the status event fires.
        /// </summary>
        private bool _emergencyStopSubscribed;

        #endregion

        #region Constructors

        public AutoTuningPageViewModel()
        {
            TunerPageID = TunerPageModelID.AutoTuning;
            _model.IsDoneEvent += _model_IsDoneEvent;
            _model.StatusChangedEvent += Model_StatusChangedEvent;
        }

        #endregion

        #region Public members


        public AutomaticTuningModel Model
        {
            get { return _model; }
        }

        public ICommand AutoTuningCommand
        {
            get { return _autoTuningCommand; }
        }

        public ICommand AutoTuningCloseCommand
        {
            get { return _autoTuningCloseCommand; }
        }

        public bool ShowFullLog
        {
            get
            {
                return _showFullLog;
            }
            set
            {
                _showFullLog = value;
            }
        }

        #endregion

        /// <summary>
        /// Ends the apply only on a normal finish. An abort, or an error on the current stage,
        /// returns early and leaves IsIdle untouched; a null CurrentStage counts as no error.
        /// </summary>
        private void _model_IsDoneEvent(object sender, EventArgs e)
        {
            if (_model.IsAborting)
            {
                return;
            }

            if (_model.CurrentStage != null && _model.CurrentStage.Error)
            {
                return;
            }

            IsIdle = false;
            OnApplyEnded();
        }

        /// <summary>
        /// Example: the first Started event subscribes, and repeated Started events do nothing
        /// because of the flag. The next event with any other status unsubscribes once.
        /// </summary>
        private void Model_StatusChangedEvent(object sender, EventArgs e)
        {
            if (_model.AutoTuningStatus == ProcessStatusEnum.Started)
            {
                if (_emergencyStopSubscribed == false)
                {
                    EmergencyStopEventData.Subscribe(EmergencyStop);
                    _emergencyStopSubscribed = true;
                }
            }
            else if (_emergencyStopSubscribed)
            {
                EmergencyStopEventData.Unsubscribe(EmergencyStop);
                _emergencyStopSubscribed = false;
            }
        }

        /// <summary>
        /// Closes tuning through the same command the page exposes, passing Model as the command
        /// parameter.
        /// </summary>
        private void EmergencyStop(EmergencyStopEventData sender)
        {
            AutoTuningCloseCommand.Execute(Model);
        }

        public override bool CanDeactivate()
        {
            if (CheckIfExperimentRunning(onDeactivateEas: true))
            {
                return false;
            }

            return true;
        }

        public override bool CanLeavePage()
        {
            return !CheckIfExperimentRunning();
        }

        /// <summary>
        /// Returns true only when the user answers No while the status is still Started or NotRun.
        /// Any other status shows no dialog and returns false, as does a null Model. On Yes the
        /// status is checked again, then the close command runs and Model.End is called, and false
        /// is returned so the caller may proceed.
        /// </summary>
        private bool CheckIfExperimentRunning(bool onDeactivateEas = false)
        {
            var returnValue = false;
            if (Model != null)
            {
                if (Model.AutoTuningStatus == ProcessStatusEnum.Started || Model.AutoTuningStatus == ProcessStatusEnum.NotRun)
                {
                    var dialogResult = MessagePanel.ShowWarningMessagePanel(Resources.AutomaticTuningInProgressCaption, Resources.AutomaticTuningInProgress, MessageBoxButtons.YesNo);
                    if (dialogResult == DialogResult.Yes)
                    {
                        if (Model.AutoTuningStatus == ProcessStatusEnum.Started || Model.AutoTuningStatus == ProcessStatusEnum.NotRun)
                        {
                            AutoTuningCloseCommand.Execute(Model);
                            Model.End();
                        }
                    }
                    else
                    {
                        // The status is read again after the dialog, so if tuning finished while
                        // the dialog was open, answering No does not block.
                        returnValue = (Model.AutoTuningStatus == ProcessStatusEnum.Started || Model.AutoTuningStatus == ProcessStatusEnum.NotRun);
                    }
                }
            }
            return returnValue;
        }

        #region Base class overrides

        /// <summary>
        /// Keeps exactly one tree-selection handler alive by detaching it from the old tool model's
        /// first tree and attaching it to the new one's. Only TreeSelectionModels[0] is watched.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            Model.ToolModel = TunerToolModel;

            if (oldValue != null)
            {
                oldValue.TreeSelectionModels[0].TreeNodeSelectionChanging -= AutoTuningPageViewModel_TreeNodeSelectionChanging;
            }
            ToolModel.TreeSelectionModels[0].TreeNodeSelectionChanging += AutoTuningPageViewModel_TreeNodeSelectionChanging;

            base.OnToolModelChange(oldValue);
        }

        /// <summary>
        /// Blocks only while the status is Started; unlike CheckIfExperimentRunning, NotRun does
        /// not cancel the node change here.
        /// </summary>
        private void AutoTuningPageViewModel_TreeNodeSelectionChanging(object sender, Core.UI.Tree.TreeNodeModelCancelEventArgs e)
        {
            if (Model.AutoTuningStatus == ProcessStatusEnum.Started)
            {
                string caption = Resources.QuickTuningWizardCaption;
                string message = Resources.AutomaticTuningRunningWarning;

                MessagePanel.ShowWarningMessagePanel(caption, message, MessageBoxButtons.OK);
                e.Cancel = true; //one can not change tuning tree node
            }
        }

        /// <summary>
        /// The update source is ignored; every call re-runs all three necessity checks.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            Model.CheckCommutationNecessity();
            Model.CheckSensorCalibrationNecessity();
            Model.CheckVelocityPositionNecessity();
        }

        /// <summary>
        /// Moves the disconnect handler from the old target to the new selected drive. If the old
        /// target is not a SingleAxisTargetModel, nothing is detached. Tuning is loaded for the new
        /// drive only while the tool is enabled.
        /// </summary>
        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);

            var oldActiveTarget = eventArgs.OldTarget as SingleAxisTargetModel;
            if (oldActiveTarget != null)
            {
                oldActiveTarget.TargetDisconnecting -= SelectedDrive_TargetDisconnecting;
            }

            if (ToolModel.SelectedDrive != null)
            {
                ToolModel.SelectedDrive.TargetDisconnecting += SelectedDrive_TargetDisconnecting;
            }

            if (ToolModel.IsEnabled)
            {
                Model.LoadTuningForTarget(ToolModel.SelectedDrive);
            }
        }

        /// <summary>
        /// A disconnect caused by a communication fault is never vetoed. Otherwise setting Cancel
        /// to true keeps the drive connected when the user declines to stop tuning.
        /// </summary>
        private void SelectedDrive_TargetDisconnecting(object sender, CancelEventArgs e)
        {
            if (ToolModel.SelectedDrive.IsDisconnectedDueToCommunicationFault)
            {
                return;
            }

            e.Cancel = CheckIfExperimentRunning();
        }

        protected override void ResetCalled(object sender, EventArgs e)
        {
            Model.Reset();
        }

        /// <summary>
        /// Both config events share one handler, so the end of initialization and an operation-mode
        /// change trigger the same two checks. The unregister method must mirror these lines.
        /// </summary>
        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);
            configModel.OperationModeConfigChangedEvent += ConfigModel_OperationModeConfigChangedEvent;
            configModel.InitEndedEvent += ConfigModel_OperationModeConfigChangedEvent;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            configModel.OperationModeConfigChangedEvent -= ConfigModel_OperationModeConfigChangedEvent;
            configModel.InitEndedEvent -= ConfigModel_OperationModeConfigChangedEvent;
        }

        private void ConfigModel_OperationModeConfigChangedEvent(object sender, EventArgs e)
        {
            Model.CheckCommutationNecessity();
            Model.CheckVelocityPositionNecessity();
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Runs only when this is the current page and the change is one of CA[41] through
            // CA[44]; other CA entries are ignored.
            if (IsCurrentPage && args.Name == "CA")
            {
                if (args.FullName == "CA[41]" ||
                    args.FullName == "CA[42]" ||
                    args.FullName == "CA[43]" ||
                    args.FullName == "CA[44]")
                {
                    Model.CheckSensorCalibrationNecessity();
                }
            }
        }

        #endregion

    }
}
