/*
 * Runs one cogging compensation pass on a background worker. It prepares motor data, asks the user
 * to confirm, sets up the drive parameters and enables the motor. It then records field angle and
 * current command during a positive move and then a negative move. Finally it either computes and
 * sends a compensation table or processes verification data, depending on model.IsTestOnly.
 * Perform chains these steps and stops at the first one that returns false, or when the progress
 * accessor reports an abort; DoWork then switches the motor off and reports the outcome.
 */
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.ApplicationTools.ViewModel.Properties;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Settings.Model;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model;
using DraleLix.Common.EASComponents.Recording;
using RecordingData = SyreLio.Recorder.Model.RecordingData;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace SyreLio.ApplicationTools.ViewModel.CoggingCompensation
{
    /// <summary>
    /// Takes its recorder logic, target and progress accessor from BaseWorkerWithRecorder. Both
    /// LoopModel and ToolModel must be set before DoWork runs, because every step reads model and
    /// toolModel.
    /// </summary>
    public class CoggingWorker : BaseWorkerWithRecorder
    {
        private CoggingModel model;

        public override BaseLoopModel LoopModel
        {
            get { return model; }
            // The setter casts with as, so assigning a loop model that is not a CoggingModel
            // leaves the field null.
            set { model = value as CoggingModel; }
        }

        private Model.ApplicationToolsToolModel toolModel;

        public Model.ApplicationToolsToolModel ToolModel
        {
            get { return toolModel; }
            set { toolModel = value; }
        }

        protected override void DoWork(object data)
        {
            // Cleared first so that a run that fails or is aborted at any step leaves IsSucceeded
            // false.
            model.IsSucceeded = false;

            ProgressAccessor.Begin(0, 100);

            // On failure the motor is switched off only when parameter MO reads 1. The failure
            // text is written only when the user did not abort, and End is called on this path as
            // well, so the progress display is closed either way.
            if (!Perform())
            {
                // Turn off the motor if raise an error

                if (toolModel.GetBestParamValueAsInteger("MO") == 1)
                {
                    CommandUtils.SendMotorCommand(0, target);
                }

                if (!ProgressAccessor.IsAborting)
                {
                    ProgressAccessor.SetText(
                        string.Format(Resources.CoggingWorkerFailed, model.IsTestOnly ? Resources.CoggingWorkerVerification : Resources.CoggingWorkerCalibration));
                }
                ProgressAccessor.End();
                return;
            }

            model.IsSucceeded = true;

            ProgressAccessor.SetText(
                    string.Format(Resources.CoggingWorkerSuccessful, model.IsTestOnly ? Resources.CoggingWorkerVerification : Resources.CoggingWorkerCalibration));
            // Jumps straight to 100 because the steps in this file only call EndlessLoopIncrement
            // and never advance the 0 to 100 range set by Begin.
            ProgressAccessor.StepTo(100);
            ProgressAccessor.End();
        }

        private bool Perform()
        {
            // Steps run strictly in order. Between steps the progress is bumped and an abort
            // request is checked, so a cancel takes effect at the next check rather than during a
            // device command.
            ProgressAccessor.SetText(Resources.CoggingWorkerPrepareMotorData);
            if (!PrepareMotorData())
            {
                return false;
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            if (!StartExperiment())
            {
                return false;
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            ProgressAccessor.SetText(Resources.CoggingWorkerPrepareMotionParams);
            if (!PrepareMotion())
            {
                return false;
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            // Turn on the motor

            if (!CommandUtils.SendMotorCommand(1, target))
            {
                return false;
            }

            // The motor is enabled only after PrepareMotion has run its parameter setup with the
            // motor off. If enabling fails, DoWork's MO check decides whether to switch the motor
            // off again.
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            ProgressAccessor.SetText(Resources.CoggingWorkerPerformPositiveMove);
            if (!PerformPositiveDirectionExperiment())
            {
                return false;
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }


            ProgressAccessor.SetText(Resources.CoggingWorkerPerformNegativeMove);
            if (!PerformNegativeDirectionExperiment())
            {
                return false;
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            // Turn off the motor

            if (toolModel.GetBestParamValueAsInteger("MO") == 1)
            {
                // The motor is switched off before the table calculation or verification
                // processing, which run with the drive disabled.
                CommandUtils.SendMotorCommand(0, target);
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            // In calibration the table is calculated and then sent with SendNTArray, and a failure
            // in either ends the run. In verification only ProcessVerificationData runs.
            if (!model.IsTestOnly)
            {
                ProgressAccessor.SetText(Resources.CoggingWorkerCalculateTable);
                if (!model.CalculateCoggingTableData())
                {
                    return false;
                }

                ProgressAccessor.EndlessLoopIncrement();
                if (ProgressAccessor.IsAborting)
                {
                    return false;
                }

                if (!model.SendNTArray())   
                {
                    return false;
                }
            }
            else
            {
                ProgressAccessor.SetText(Resources.CoggingWorkerProcessVerif);
                if (!model.ProcessVerificationData())
                {
                    return false;
                }
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            return true;
        }

        private delegate bool BoolDelegate();

        /// <summary>
        /// The panel is shown through the application dispatcher because this code runs inside
        /// DoWork. Invoke blocks the worker until the user closes the panel. Cancel returns false,
        /// which ends Perform as an ordinary failure, so the failure text is shown.
        /// </summary>
        private bool StartExperiment()
        {
            return System.Windows.Application.Current.Dispatcher.Invoke(new Func<bool>(() =>
            {
                var result = MessagePanel.ShowWarningMessagePanel(
                    Resources.CoggingWorkerStartCaption,
                    Resources.CoggingWorkerStartText,
                    MessageBoxButtons.OKCancel);

                return result == DialogResult.OK;
            }));
        }

        /// <summary>
        /// Switches the motor off when MO reads 1, then calls InitParamsBackup and InitParams in
        /// that order, with an abort check after each step.
        /// </summary>
        private bool PrepareMotion()
        {
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }
            // Turn off the motor

            if (toolModel.GetBestParamValueAsInteger("MO") == 1)
            {
                CommandUtils.SendMotorCommand(0, target);
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }
            if (!model.InitParamsBackup())
            {
                return false;
            }
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }
            if (!model.InitParams())
            {
                return false;
            }
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Re-runs InitRecorder so this direction gets a freshly configured recording, starts it,
        /// and hands over to PerformExperiment(true). If an abort arrives right after recording
        /// starts, the recorder is stopped here, because PerformExperiment will not run.
        /// </summary>
        private bool PerformPositiveDirectionExperiment()
        {
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }
            if (!InitRecorder())
            {
                return false;
            }
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            StartRecording();

            ProgressAccessor.SetText(Resources.CoggingWorkerRecorderStarted);

            ProgressAccessor.EndlessLoopIncrement();

            if (ProgressAccessor.IsAborting)
            {
                RecorderBL.StopRecording();
                return false;
            }

            if (!PerformExperiment(true))
            {
                return false;
            }

            // Let the PC catch the captured data from target
            System.Threading.Thread.Sleep(50);

            return true;
        }

        /// <summary>
        /// Mirrors the positive direction with PerformExperiment(false), so the negative move is
        /// recorded into its own newly set up recording.
        /// </summary>
        private bool PerformNegativeDirectionExperiment()
        {
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }
            if (!InitRecorder())
            {
                return false;
            }
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            StartRecording();

            ProgressAccessor.SetText(Resources.CoggingWorkerRecorderStarted);

            ProgressAccessor.EndlessLoopIncrement();

            if (ProgressAccessor.IsAborting)
            {
                RecorderBL.StopRecording();
                return false;
            }

            if (!PerformExperiment(false))
            {
                return false;
            }

            // Let the PC catch the captured data from target
            System.Threading.Thread.Sleep(50);

            return true;
        }

        /// <summary>
        /// In position mode PR is set to plus or minus Movement; otherwise JV is set to plus or
        /// minus Velocity. BG then starts the motion. For example, Movement 4000 in the negative
        /// direction sends "PR=-4000". Any command error is shown through ErrorDispatchingService
        /// and ends the experiment.
        /// </summary>
        private bool PerformExperiment(bool isPositiveMovement)
        {
            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }
            // Start moving

            string ret;
            DeviceErrorMessage deviceErrorMessage;

            if (model.IsPositionMode)
            {
                if (
                    !model.TargetModel.SendCommandCheckErr(
                        string.Concat("PR=", isPositiveMovement ? model.Movement : -model.Movement), out ret,
                        out deviceErrorMessage))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                    return false;
                }
            }
            else
            {
                if (
                    !model.TargetModel.SendCommandCheckErr(
                        string.Concat("JV=", isPositiveMovement ? model.Velocity : -model.Velocity), out ret,
                        out deviceErrorMessage))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                    return false;
                }
            }

            if (!model.TargetModel.SendCommandCheckErr("BG", out ret, out deviceErrorMessage))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                return false;
            }

            ProgressAccessor.EndlessLoopIncrement();
            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            return UploadExperimentData(isPositiveMovement);
        }

        /// <summary>
        /// Waits for the recorder, checks the loop status, stops a jog, optionally auto-saves the
        /// recording, and then copies the recorded signals into the model arrays for the given
        /// direction.
        /// </summary>
        private bool UploadExperimentData(bool isPositiveMovement)
        {
            ProgressAccessor.SetText(Resources.CoggingWorkerWaitRecorder);

            ProgressAccessor.EndlessLoopIncrement();

            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            // If waiting fails, CancelationUsed is set on the recorder logic before returning
            // false.
            if (!WaitRecording())
            {
                RecorderBL.CancelationUsed = true;
                return false;
            }

            // Set before CheckStatus, so it stays true even when the status check below fails.
            model.IsRecordingUploaded = true;

            string errorText;
            // errorText is used as a resource key and looked up in Resources. An empty key makes
            // the step fail without an error text.
            if (!LoopModel.CheckStatus(out errorText))
            {
                if (!string.IsNullOrEmpty(errorText))
                {
                    ProgressAccessor.SetError(Resources.ResourceManager.GetString(errorText));
                }

                return false;
            }

            ProgressAccessor.SetText(Resources.CoggingWorkerRecorderCompleted);

            ProgressAccessor.EndlessLoopIncrement();

            if (ProgressAccessor.IsAborting)
            {
                return false;
            }

            // In velocity mode the jog is stopped before data extraction; in position mode
            // StopVelocity returns true at once.
            if (!StopVelocity())
            {
                return false;
            }

            var settings = EASApplicationContext.Instance.CurrentSettingsModel.ApplicationToolsToolSettings;

            // If AutoSave enabled save the file

            if (settings.CoggingCompensationSettings.AutoSave)
            {
                // The queue is emptied so that the Dequeue below takes an entry queued after this
                // point, not one left from an earlier save.
                RecorderBL.ToolModel.RecordingDataModelQueue.Clear();

                var saveScopeDataAction = new PrepareSaveScopeDataForEdvAction();
                saveScopeDataAction.Execute(RecorderBL.ToolModel);

                // Create output file name

                var fileName = "Cogging" + (isPositiveMovement ? "Positive" : "Negative") +(model.IsTestOnly ? "Verification" : "Calibration") + ".edv";
                // The name combines direction and mode; for example, a negative verification move
                // is saved as CoggingNegativeVerification.edv. AutoSavePath is created when it
                // does not exist.
                var filePath = Path.Combine(settings.AutoSavePath, fileName);

                if(!Directory.Exists(settings.AutoSavePath))
                {
                    Directory.CreateDirectory(settings.AutoSavePath);
                }

                // Save to the output file

                var saveRecording = new SaveRecording();
                saveRecording.Save(RecorderBL.ToolModel.RecordingDataModelQueue.Dequeue(), filePath);
                ProgressAccessor.SetText(string.Format(Resources.CoggingWorkerSavedToFile, filePath));

                ProgressAccessor.EndlessLoopIncrement();

                if (ProgressAccessor.IsAborting)
                {
                    return false;
                }
            }

            // Extract signal data

            foreach (var signalData in RecorderBL.ToolModel.DispData.RecordingData.SignalDataList)
            {
                ProgressAccessor.EndlessLoopIncrement();

                if (ProgressAccessor.IsAborting)
                {
                    return false;
                }

                // Only signal indexes 6 and 9 are read, matching the two signals InitRecorder
                // adds. If a signal is absent, the corresponding model array keeps whatever it
                // held before.
                switch (signalData.SignalMetaData.SignalIndex)
                {
                    // CurrentCommand
                    case 6:
                        if (isPositiveMovement)
                        {
                            model.CurrentCommandPositiveMoveData = signalData.DataCollection.GetYList().ToArray();
                        }
                        else
                        {
                            model.CurrentCommandNegativeMoveData = signalData.DataCollection.GetYList().ToArray();
                        }
                        break;
                    // FieldAngle
                    case 9:
                        if (isPositiveMovement)
                        {
                            model.FieldAnglePositiveMoveData = signalData.DataCollection.GetYList().ToArray();
                        }
                        else
                        {
                            model.FieldAngleNegativeMoveData = signalData.DataCollection.GetYList().ToArray();
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Acts only in velocity mode. It sends JV=0 and BG, waits 10 ms, then polls MS until the
        /// reply is 0 or 1 or a command fails. Int32.Parse throws if a reply is not an integer.
        /// </summary>
        private bool StopVelocity()
        {
            if (model.IsPositionMode)
            {
                return true;
            }

            // Stop velocity

            string ret;
            DeviceErrorMessage deviceErrorMessage;

            if (!model.TargetModel.SendCommandCheckErr("JV=0", out ret, out deviceErrorMessage))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                return false;
            }

            if (!model.TargetModel.SendCommandCheckErr("BG", out ret, out deviceErrorMessage))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                return false;
            }

            System.Threading.Thread.Sleep(10);

            int moveState;
            do
            {
                if (!model.TargetModel.SendCommandCheckErr("MS", out ret, out deviceErrorMessage))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                    return false;
                }

                moveState = Int32.Parse(ret);
            } while (moveState > 1);

            return true;
        }

        /// <summary>
        /// Points the recorder at the tool's selected target and runs InitRecorderToolAction. It
        /// then configures a single-shot trigger of type IMMEDIATE with zero delay and no time
        /// signal, and takes the sampling gap and length from CalculateGap and CalculateCapacity.
        /// </summary>
        private bool InitRecorder()
        {
            ProgressAccessor.EndlessLoopIncrement();

            // Init Recording settings

            var recorderBL = RecorderBL;
            var recorderModel = recorderBL.ToolModel;

            recorderModel.SelectedTarget = toolModel.SelectedTarget;

            // If the init action is not registered as IActionBaseExt<RecorderToolModel>, the
            // method returns false without showing a message.
            if (!(ActionsRepository.Instance.GetIAction(typeof(InitRecorderToolAction)) is IActionBaseExt<RecorderToolModel> initAction))
            {
                return false;
            }

            initAction.Execute(recorderModel);

            RecordingSetup recordingSetup = null;

            // The target is checked only after the init action has run; a null target reports
            // NoSelectedTarget and returns false.
            if (recorderModel.SelectedTarget != null)
            {
                recordingSetup = recorderModel.RecordingSetups[recorderModel.SelectedTarget];
            }
            else
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoSelectedTarget", new string[0]);
                return false;
            }

            recordingSetup.AddTimeSignal = false;

            recordingSetup.TriggerSetup.Delay = 0;
            recordingSetup.TriggerSetup.Low = 0;
            recordingSetup.TriggerSetup.High = 1;
            recordingSetup.TriggerSetup.TrigMode = TriggerMode.Single;
            recordingSetup.TriggerSetup.SlopeType = TriggerSlope.NONE;
            recordingSetup.TriggerSetup.Type = TriggerSetupType.IMMEDIATE;

            recordingSetup.TimeResolution = CalculateGap();
            recordingSetup.RecordingLength = CalculateCapacity(recordingSetup.TimeResolution);

            ProgressAccessor.EndlessLoopIncrement();

            var recordingData = new RecordingData();


            var setupDictionary = recorderModel.SignalSetupDictionary;

            // Clear the signal captures previous cycle

            recordingSetup.ClearSignalData();
            // Previous captures are cleared and ClearRequired is set, so no signal from the other
            // direction remains in the setup.
            recordingSetup.ClearRequired = true;

            // 9 => FieldAngle
            Tuner.Command.CommandUtils.AddSignal(Tuner.Command.CommandUtils.FieldAngleSignal, recordingSetup, recordingData, setupDictionary, System.Drawing.Color.Green, 0);

            // 6 => CurrentCommand
            Tuner.Command.CommandUtils.AddSignal(Tuner.Command.CommandUtils.CurrentCommandSignal, recordingSetup, recordingData, setupDictionary, System.Drawing.Color.Blue, 1);


            // The RecordingData filled by the two AddSignal calls becomes the display data, which
            // UploadExperimentData later reads through DispData.RecordingData.SignalDataList.
            recorderModel.DispData.RecordingData = recordingData;

            recorderModel.CurrentRecordingSetup = recordingSetup;

            recorderBL.DataCopyAction = ActionsRepository.Instance.GetIAction(typeof(NewScopeAction)) as IActionBaseExt<RecorderToolModel>;

            // Resets the wait state before the recording starts, so the later WaitRecording call
            // does not rely on state left by the previous direction.
            ResetWaitRecording();

            ProgressAccessor.EndlessLoopIncrement();

            return true;
        }

        private int CalculateGap()
        {
            // "WS[29] == TM, in uS period
            var period = toolModel.GetBestParamValueAsInteger("WS[29]") * 1e-6;  // WS[29]

            // WS[29] is read as a period in microseconds and scaled by 1e-6. The gap is the
            // smallest whole number that keeps MoveTime / (gap × period) at or below 8000. For
            // example, WS[29] = 50 and MoveTime = 2 give period 5e-5 and gap = ceil(2 / 0.4) = 5.
            return (int)Math.Ceiling(model.MoveTime / (8e3 * period));
        }

        private int CalculateCapacity(int gap)
        {
            // "WS[29] == TM, in uS period
            var period = toolModel.GetBestParamValueAsInteger("WS[29]") * 1e-6;  // WS[29]

            // With the same numbers, capacity = floor(2 / (5 × 5e-5)) = 8000. Because the gap is
            // rounded up, positive inputs never give more than 8000 samples.
            return (int)Math.Floor(model.MoveTime / (gap * period));
        }
    }
}
