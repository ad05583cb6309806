/*
 * Runs one automated identification experiment on the selected drive in a background worker and
 * tracks whether the command may run. Execute validates the drive. The worker then prepares CA68
 * and keeps a backup, swaps in a fresh recording setup, builds the actual experiment command, and
 * polls every 500 ms until the velocity experiment reports completion or the process is aborting.
 * The completion handler restores the recording setup and, if the drive is connected and a backup
 * exists, powers the drive off and writes the backup back. Enablement follows a chain of
 * subscriptions from the tool model to its model to its experiment process, and each link is
 * re-wired when the object above it changes.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Common.Logging;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.ErrorProcessing;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    public class AutomatedIdentificationSingleExperimentRunCommand : CommandImpl, ICommandWithToolModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected AutomatedIdentificationToolViewModel _toolModel;
        /// <summary>
        /// Set before the experiment starts and cleared either by the velocity completion handler
        /// or by the worker loop on abort; the worker spins on it.
        /// </summary>
        private bool _waitingToExperimentCommand = false;
        /// <summary>
        /// Filled by PrepareCA68 through an out parameter. An empty value means nothing is written
        /// back after the run.
        /// </summary>
        private string _ca68Backup = string.Empty;
        private bool _canExecute;
        /// <summary>
        /// Holds the recording setup that was registered for the selected drive before the run, or
        /// null if there was none. It is put back afterwards so the experiment's fresh setup does
        /// not remain.
        /// </summary>
        private RecordingSetup _recordingSetup = null;

        /// <summary>
        /// A different tool model is kept only if it is an AutomatedIdentificationToolViewModel;
        /// any other type becomes null, which makes UpdateCanExecute report false.
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }

            set
            {
                if (_toolModel != value)
                {
                    AutomatedIdentificationToolViewModel oldToolModel = _toolModel;
                    // Set first: the handlers below attach to the new tool model's current model.
                    _toolModel = value as AutomatedIdentificationToolViewModel;
                    OnToolModelChanged(oldToolModel, _toolModel);
                }
            }
        }


        /// <summary>
        /// Returns the cached value computed by UpdateCanExecute instead of evaluating the state on
        /// every query.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public override void Execute(object parameter)
        {

            // Validation runs on the calling thread before the worker exists, so a failed check
            // starts nothing.
            if (!AutomatedIdentificationCommandUtils.ValidateDrive(_toolModel.AutomatedIdentificationSettings))
            {
                return;
            }

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread; changes to the status list go through DispatchService.Invoke.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            _toolModel.SelectedTab = AITabEnum.ExpResults;
            AutomatedIdentificationExperimentSettingsModel AISettings = _toolModel.AutomatedIdentificationSettings;
            AutomatedIdentificationExperimentProcessModel processModel = _toolModel.Model.ExperimentProcess as
                                                                            AutomatedIdentificationExperimentProcessModel;

            // A failed preparation ends the worker before the recording setup is swapped; the
            // completion handler still runs afterwards.
            if (!AutomatedIdentificationCommandUtils.PrepareCA68(AISettings, out _ca68Backup, null))
            {
                return;
            }

            // TryGetValue leaves _recordingSetup null when the drive has no entry, and the
            // completion handler then skips the restore.
            processModel.RecorderModel.RecordingSetups.TryGetValue(_toolModel.SelectedDrive, out _recordingSetup);
            processModel.RecorderModel.RecordingSetups[_toolModel.SelectedDrive] = new RecordingSetup(_toolModel.SelectedDrive);

            DispatchService.Invoke(() =>
            {
                processModel.StatusList.Clear();
                // The resource key is built from the experiment type, so a type named X is looked
                // up as "ExperimentType_X".
                String experimentType = Properties.Resources.ResourceManager.GetString("ExperimentType_" + AISettings.ExperimentType);

                processModel.SetText(new ProgressListItemModel(experimentType, StatusDescriptionType.None));
            });

            try
            {

                // A null command means no experiment is started and the worker finishes at once.
                ICommand actualRunCommand = AutomatedIdentificationCommandUtils.GetActualExperimentCommand(AISettings, processModel, true);
                if (actualRunCommand != null)
                {
                    _waitingToExperimentCommand = true;
                    processModel.Begin();

                    AutomatedIdentificationExperimentProcessModel AIExperimentProcessModel =
                        (AutomatedIdentificationExperimentProcessModel)_toolModel.Model.ExperimentProcess;

                    // The handler is subscribed before Execute so that a completion raised during
                    // the run is not missed; the handler then unsubscribes itself.
                    AIExperimentProcessModel.VelocityGeneralData.ExperimentCompletedEvent +=
                        new EventHandler<VelocityExperimentCompletedEventArgs>(VelocityExperimentCompletedEvent);

                    processModel.SingleExperimentRunning = true;
                    actualRunCommand.Execute(AISettings.SelectedDrive);
                    // Polls twice a second. The loop ends when the completion handler clears the
                    // flag, or on IsAborting, in which case this loop removes the subscription
                    // itself. Removing it with a new delegate instance works because delegate
                    // equality compares the target and the method.
                    while (_waitingToExperimentCommand)
                    {
                        if (processModel.IsAborting)
                        {
                            AIExperimentProcessModel.VelocityGeneralData.ExperimentCompletedEvent -=
                                new EventHandler<VelocityExperimentCompletedEventArgs>(VelocityExperimentCompletedEvent);

                            _waitingToExperimentCommand = false;
                            break;
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception in Experiment", ex);
            }
        }

        /// <summary>
        /// Runs after DoWork returns, whether DoWork finished, returned early or aborted.
        /// Exceptions inside DoWork are caught there, so e.Error is not consulted.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AutomatedIdentificationExperimentProcessModel processModel = _toolModel.Model.ExperimentProcess as
                                                                             AutomatedIdentificationExperimentProcessModel;
            processModel.SingleExperimentRunning = false;
            _toolModel.Model.ExperimentProcess.IsStopping = false;

            if (processModel.IsAborting)
            {
                processModel.SetText(SyreLio.AutomatedIdentification.ViewModel.Properties.Resources.ExperimentStopped);
            }

            if (null != _recordingSetup)
            {
                processModel.RecorderModel.RecordingSetups[_toolModel.SelectedDrive] = _recordingSetup;
            }

            // The backup is written back only if the drive is still connected and PrepareCA68
            // produced a backup. The write happens after a power-off and is skipped if the
            // power-off fails.
            if (_toolModel.AutomatedIdentificationSettings.SelectedDrive.Connected && !String.IsNullOrEmpty(_ca68Backup))
            {
                string result;

                //power off
                if (AutomatedIdentificationCommandUtils.PowerOffDrive(_toolModel.AutomatedIdentificationSettings))
                {
                    //restore
                    SendCommand("CA[68]=" + _ca68Backup, out result);
                }
            }
        }

        /// <summary>
        /// Sends one command to the selected drive. On failure it logs the device error, shows it,
        /// and returns false.
        /// </summary>
        private bool SendCommand(string command, out string result)
        {
            DeviceErrorMessage errorMessage;

            if (!_toolModel.SelectedDrive.SendCommandCheckErr(command, out result, out errorMessage))
            {
                log.Error("Send Command Failed: " + errorMessage.ErrorMessage);
                ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unsubscribes so that a later completion does not reach this instance again, then
        /// releases the worker's polling loop.
        /// </summary>
        void VelocityExperimentCompletedEvent(object sender, VelocityExperimentCompletedEventArgs e)
        {
            ((AutomatedIdentificationExperimentProcessModel)_toolModel.Model.ExperimentProcess).VelocityGeneralData.ExperimentCompletedEvent -=
                new EventHandler<VelocityExperimentCompletedEventArgs>(VelocityExperimentCompletedEvent);

            _waitingToExperimentCommand = false;
        }

        /// <summary>
        /// Re-evaluates enablement and moves the PropertyChanged and ModelChangedEvent
        /// subscriptions from the old tool model to the new one. It then calls the model-changed
        /// handler with empty args so the next level of subscriptions is wired to the new tool
        /// model's current model.
        /// </summary>
        private void OnToolModelChanged(AutomatedIdentificationToolViewModel oldToolModel, AutomatedIdentificationToolViewModel newToolModel)
        {
            UpdateCanExecute();

            if (oldToolModel != null)
            {
                oldToolModel.PropertyChanged -= ToolModel_PropertyChanged;
                oldToolModel.ModelChangedEvent -= ToolModel_ModelChanged;
            }

            if (newToolModel != null)
            {
                newToolModel.PropertyChanged += ToolModel_PropertyChanged;
                newToolModel.ModelChangedEvent += ToolModel_ModelChanged;
            }

            ToolModel_ModelChanged(this, new ValueChangedEventArgs<ExperimentBaseModel>());
        }

        /// <summary>
        /// Only these property names affect enablement; all other changes are ignored.
        /// </summary>
        private void ToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedDrive":
                case "FastIdentificationEnabled":
                case "SineSweepIdentificationEnabled":
                case "BodeVerificationEnabled":
                case "ExperimentParametersValid":
                    UpdateCanExecute();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies the same pattern one level down: it detaches from the old model's
        /// process-changed event, attaches to the current model, and then wires the experiment
        /// process.
        /// </summary>
        private void ToolModel_ModelChanged(object sender, ValueChangedEventArgs<ExperimentBaseModel> e)
        {
            if (e.OldValue != null)
            {
                e.OldValue.ExperimentProcessModelChangedEvent -= Model_ExperimentProcessModelChanged;
            }

            if (_toolModel != null && _toolModel.Model != null)
            {
                _toolModel.Model.ExperimentProcessModelChangedEvent += Model_ExperimentProcessModelChanged;
            }

            Model_ExperimentProcessModelChanged(this, new ValueChangedEventArgs<ExperimentProcessModel>());
        }

        /// <summary>
        /// Subscribes one handler to three process events (thread running, state, and single-run
        /// flag), so a change in any of them recomputes enablement. The casts require the process
        /// to be an AutomatedIdentificationExperimentProcessModel.
        /// </summary>
        private void Model_ExperimentProcessModelChanged(object sender, ValueChangedEventArgs<ExperimentProcessModel> e)
        {

            if (e.OldValue != null)
            {
                e.OldValue.ThreadRunningChanged -= ExperimentProcess_StateChanged;
                e.OldValue.StateChanged -= ExperimentProcess_StateChanged;
                ((AutomatedIdentificationExperimentProcessModel)e.OldValue).SingleExperimentRunningChanged -= ExperimentProcess_StateChanged;
            }

            if (_toolModel != null && _toolModel.Model != null && _toolModel.Model.ExperimentProcess != null)
            {
                _toolModel.Model.ExperimentProcess.ThreadRunningChanged += ExperimentProcess_StateChanged;
                _toolModel.Model.ExperimentProcess.StateChanged += ExperimentProcess_StateChanged;
                ((AutomatedIdentificationExperimentProcessModel)_toolModel.Model.ExperimentProcess).SingleExperimentRunningChanged += ExperimentProcess_StateChanged;
            }

            UpdateCanExecute();
        }

        private void ExperimentProcess_StateChanged(object sender, EventArgs e)
        {
            UpdateCanExecute();
        }

        /// <summary>
        /// The command is enabled only when there is a tool model with valid parameters and a
        /// model, no single experiment is running, and the process is either Ready or stopped with
        /// its thread finished. RaiseCanExecute fires only when the value flips, for example from
        /// false to true once a stopped process's thread ends.
        /// </summary>
        private void UpdateCanExecute()
        {
            bool canExecute = _toolModel != null
              && _toolModel.ExperimentParametersValid
              && _toolModel.Model != null
              && !(_toolModel.Model.ExperimentProcess as AutomatedIdentificationExperimentProcessModel).SingleExperimentRunning
              && (_toolModel.Model.ExperimentProcess.ExperimentState == ExperimentState.Ready ||
                           (_toolModel.Model.ExperimentProcess.IsExperimentStopped && !_toolModel.Model.ExperimentProcess.IsThreadRunning));


            if (_canExecute != canExecute)
            {
                _canExecute = canExecute;
                RaiseCanExecute();
            }
        }
    }
}
