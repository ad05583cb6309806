/*
 * Runs one cogging compensation or verification pass on the selected drive. Execute checks the
 * recording, fieldbus and unit-mode preconditions, turns the motor off and applies pending
 * parameters. It then swaps in a fresh recording setup while saving the previous one, starts a
 * CoggingWorker and shows a modal progress dialog bound to ProgressDialogVM. After the dialog
 * closes, AfterProcessEnded puts the saved recording setup back and restores backed-up parameters.
 * Depending on the model's flags, it then refreshes the chart and passes recorded data to the
 * page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.ApplicationTools.ViewModel.Properties;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Core.UI;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model;
using Common.Logging;

namespace SyreLio.ApplicationTools.ViewModel.CoggingCompensation
{
    public class CoggingCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (CoggingCommand));

        private ProgressDialog progressDialogV;

        /// <summary>
        /// Set in Execute so that AfterProcessEnded and ResetRecConfiguration can use them after
        /// the dialog closes; an instance carries one run's state.
        /// </summary>
        private CoggingPageModel pageModel;
        private ApplicationToolsToolModel toolModel;
        private CoggingModel model;
        private SyreLio.Recorder.Model.RecorderToolModel recorderModel;
        private SingleAxisTargetModel target;
        private CoggingWorker worker;

        public ProgressDialogViewModel ProgressDialogVM { get; set; }

        /// <summary>
        /// testOnly is not stored; it only selects the progress dialog title.
        /// </summary>
        public CoggingCommand(bool testOnly)
        {
            ProgressDialogVM = new ProgressDialogViewModel
                {
                    Title = testOnly ? Resources.CoggingVerificationTitle : Resources.CoggingCompensationTitle
                };
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // parameter is expected to be a CoggingPageModel whose tool model, cogging model and
            // recorder data are all set.
            pageModel = parameter as CoggingPageModel;
            toolModel = pageModel.AppToolModel;
            model = toolModel.CoggingModel;
            recorderModel = toolModel.CoggingData.RecorderModel;

            // Cleared up front so that AfterProcessEnded forwards recorded data only when it was
            // uploaded during this run.
            model.IsRecordingUploaded = false;
            target = toolModel.SelectedDrive;
            model.TargetModel = target;

            // no matter if we are in test or compensation mode. In both we may use the recorder
            if (!CommandUtils.CheckRecordingInProgress(toolModel.SelectedDrive, Resources.CoggingCompensationProcName))
                return;

            // A drive in fieldbus OP state is refused before anything on it is changed.
            if (target != null && target.FieldbusState == (byte)FieldbusState.OP)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(
                    MessageCategoryEnum.SoftErrDialog, true, "CoggingWhileOPState");
                return;
            }

            // Only Current and Torque modes are accepted, and Dummy gets its own message; the mode
            // read here is written back after the motor-off and apply steps.
            OperationModeEnum unitModeOfOperation = (OperationModeEnum)(target.GetBestParamValueAsInteger("ZI[16]"));

            if (unitModeOfOperation == OperationModeEnum.Dummy)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(
                        MessageCategoryEnum.SoftErrDialog, false, "CoggingCurrentUnitMode");
                return;
            }
            else if (unitModeOfOperation != OperationModeEnum.Current &&
                     unitModeOfOperation != OperationModeEnum.Torque)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(
                    MessageCategoryEnum.SoftErrDialog, true, "CoggingBadUnitMode");
                return;
            }

            // ParamChangingByTool stays true for the whole run; it is cleared on the early return
            // below and at the end of AfterProcessEnded.
            toolModel.ParamChangingByTool = true;
            if(!CommandUtils.SendMotorCommand((int)MotorCommand.MotorOff, target, null, MotorSafetyVerification.DoNotVerifyMotorOff))
			{
                toolModel.ParamChangingByTool = false;
                return; 
            }

            toolModel.Apply();   

            CommandUtils.UnitModeOfOperation(unitModeOfOperation, target, null);

            // If the recorder has no setup for this target, a new setup for the target is saved
            // instead, so ResetRecConfiguration always has one to put back.
            RecordingSetup prevRecordingSetup = null;
            recorderModel.RecordingSetups.TryGetValue(target, out prevRecordingSetup);
            if (prevRecordingSetup == null)
                prevRecordingSetup = new RecordingSetup(target);

            toolModel.PrevRecordingSetup = prevRecordingSetup;
            RecordingSetup recSetup = new RecordingSetup(target);
            recorderModel.RecordingSetups[target] = recSetup;
  
            worker = new CoggingWorker();
            worker.ToolModel = toolModel;
            worker.LoopModel = toolModel.CoggingModel;
            worker.TargetModel = target;
            worker.ProgressAccessor = ProgressDialogVM;
            worker.RecorderBL.ToolModel = toolModel.CoggingData.RecorderModel;

            // The worker starts before the dialog opens and reports through ProgressDialogVM;
            // ShowDialog then blocks until the dialog closes, and only after that are the size
            // saved and the cleanup run.
            worker.Start();
            try
            {
                if (ProgressDialogVM != null)
                {
                    progressDialogV = new ProgressDialog();
                    progressDialogV.Width = toolModel.ProgressDialogSize.Width;
                    progressDialogV.Height = toolModel.ProgressDialogSize.Height;
                    progressDialogV.DataContext = ProgressDialogVM;

                    WindowInteropHelper progress = new WindowInteropHelper(progressDialogV);
                    progress.Owner = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
                    progressDialogV.ShowDialog();

                    toolModel.ChangeProgressDialogSize(progressDialogV.Width, progressDialogV.Height);
                    
                    AfterProcessEnded();
                }
            }
            catch (Exception exception)
            {
                // An exception in this block is only logged, and AfterProcessEnded does not run
                // for it.
                log.Error("Exception during cogging compensation process", exception);
            }
        }

        private void AfterProcessEnded()
        {
            // Runs first, so the recorder setup is restored even when restoring the backup
            // parameters fails. A failed restore skips the chart update and the recorded data.
            ResetRecConfiguration();

            if (!model.RestoreBackupParams())
            {
                toolModel.ParamChangingByTool = false;
                return;
            }

            // Chart refresh and forwarding of recorded data are independent: either, both or
            // neither may run, depending on the two flags on the model.
            if (model.IsSucceeded)
            {
                new UpdateCoggingChartCommand().Execute(toolModel);
            }

            if (model.IsRecordingUploaded)
            {
                pageModel.OnRecordedData();
            }
            toolModel.ParamChangingByTool = false;
        }

        /// <summary>
        /// Writes the setup saved in Execute back for the target, replacing the one installed for
        /// the run.
        /// </summary>
        private void ResetRecConfiguration()
        {
            if (toolModel.PrevRecordingSetup != null)
            {
                toolModel.CoggingData.RecorderModel.RecordingSetups[target] = toolModel.PrevRecordingSetup;
            }
        }
    }
}
