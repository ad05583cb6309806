/*
 * Connects a single-axis drive target on a background thread while a modal loading dialog blocks
 * the UI thread, then returns whether the target ended up connected. The worker runs a fixed chain
 * of steps: open communication (first connecting a parent GMAS controller when needed), read
 * product info and handle family mismatch or boot mode, check the communication version, load or
 * upload a personality, reset and read parameters, and read motor encoder data. Each step after
 * communication is opened runs only while the target is still connected, so a step that
 * disconnects skips the rest. The steps share the _target field and _loadingControl, whose
 * Dispatcher carries every dialog and message back to the UI thread. The produceErrorMessage flag
 * lets a step that already told the user suppress the generic failure message, and it is set back
 * to true after every attempt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Common.Logging;

using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Controls.Model;
using SyreLio.Controls.ViewModel;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Controls.Workspace;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.LoadingControls;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Action.Properties;
using SyreLio.Workspace.Model;

using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Drive.EASComponents.ProductInfo;

namespace SyreLio.Workspace.Action
{
    public class ConnectSingleAxisTargetAction : ConnectTargetAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConnectSingleAxisTargetAction));

        /// <summary>
        /// Created for each Connect call and cleared when it returns; the worker thread needs it
        /// for its whole run, because all of its UI calls go through this control's Dispatcher.
        /// </summary>
        private LoadingControl _loadingControl;

        /// <summary>
        /// Set by DoWork and cleared by Connect after the dialog closes; the helper methods read
        /// this field instead of taking a parameter, so they only work during a Connect call.
        /// </summary>
        protected SingleAxisTargetModel _target = null;
        /// <summary>
        /// Names read from the drive, one ReadParameter call each, in list order, once all earlier
        /// connection steps have passed.
        /// </summary>
        private List<string> _motionParameters = new List<string>() { "Acceleration", "Deceleration", "StopDeceleration", "SmoothFactor", "VelocityOfMainFeedback" };
        public ConnectSingleAxisTargetAction()
            : base()
        {
        }

        /// <summary>
        /// Runs on the UI thread: ShowDialog blocks here while DoWork runs, and returns only after
        /// the worker's finally block closes the dialog, so the returned value reflects the
        /// finished attempt.
        /// </summary>
        public override bool Connect(TargetModel target)
        {
            _loadingControl = new LoadingControl();
            _loadingControl.LoadingText = SyreLio.Workspace.Action.Properties.Resources.Connecting;
            VisualHelper.CenterInMainWindow(_loadingControl);
            // IsBackground keeps a stuck connection attempt from holding the process open on exit.
            Thread thread = new Thread(() => this.DoWork(target)) { IsBackground = true };
            thread.Start();
            _loadingControl.ShowDialog();
            // Cleared only after the dialog has closed, which happens after DoWork has reached its
            // finally block.
            _loadingControl = null;
            _target = null;

            return target.Connected;
        }

        /// <summary>
        /// Handles only SingleAxisTargetModel; any other target type, missing communication info or
        /// an offline sender goes straight to the finally block, so the dialog still closes and the
        /// end event is still published.
        /// </summary>
        private void DoWork(TargetModel target)
        {
            try
            {
                var singleAxisTargetModel = target as SingleAxisTargetModel;

                if (singleAxisTargetModel != null)
                {
                    _target = singleAxisTargetModel;

                    if (_target.CommunicationInfo == null || _target.CommunicationInfo.Type == SenderTypes.Offline)
                    {
                        return;
                    }
                    try
                    {
                        // If this throws, Communication is set to null and the error is logged;
                        // the Connected checks below then decide whether anything else runs.
                        this.CreateCommunication();
                    }
                    catch (Exception e)
                    {
                        _target.Communication = null;
                        log.Error(e);
                    }

                    // Each following step repeats the Connected check because an earlier step may
                    // have disconnected the target; once it is false, the remaining steps are
                    // skipped and only the error block below can run.
                    if (target.Connected)
                    {
                        this.CheckTargetProductInfoAndBootMode();
                    }

                    if (target.Connected)
                    {
                        _target.CheckCommunicationVersion();
                    }

                    // A failed personality upload is only logged here; the connection stops only
                    // if UploadPersonality itself disconnected the target.
                    if (_target.Connected && !this.UploadPersonality())
                    {
                        log.Error("upload Personality to " + _target.Name + " failed");
                    }

                    if (_target.Connected)
                    {
                        _target.ResetParams();
                    }

                    if (_target.Connected)
                    {
                        // Listeners are told about the connection only after product info, the
                        // version check, the personality and the parameter reset are done.
                        _target.InvokeCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.Connect));
                    }
                    if (_target.Connected)
                    {
                        _target.RefreshGconType();
                    }

                    if (_target.Connected)
                    {
                        this.CheckMotorData();
                    }

                    if (_target.Connected)
                    {
                        this.IntializeParameters();
                    }

                    if (_target.Connected)
                    {
                        _target.FindFreeSocketNumber();
                    }

                    if (_target.Connected)
                    {
                        _target.RefreshPalDescription();
                    }

                    if (_target.Connected)
                    {
                        // The workspace is marked changed only when the device type derived from
                        // the personality differs from the value held before this step.
                        var previousDeviceType = _target.PersonalityDeviceType;
                        PersonalityUtils.SetTargetDeviceType(_target);
                        if (previousDeviceType != _target.PersonalityDeviceType)
                        {
                            MainModel.Instance.Workspace.Changed = true;
                        }
                    }

                    // Runs only when the attempt failed and no earlier step already showed its own
                    // message; gateway-hosted drive types get the gateway wording.
                    if (!target.Connected && this.produceErrorMessage)
                    {
                        if (target.TargetType == TargetType.DriveNGGMASHost || target.TargetType == TargetType.DriveSimpleIQGMASHost)
                        {
                            // Invoke waits for the UI thread, so the message is shown before the
                            // finally block queues the dialog close.
                            this._loadingControl.Dispatcher.Invoke(
                                new ThreadStart(
                                    () =>
                                        {
                                            ErrorDispatchingService.Instance.ShowErrorMessage(
                                                MessageCategoryEnum.ConnectionToDrive,
                                                true,
                                                "CantConnectToDriveGateway",
                                                target.Name);
                                        }));
                        }
                        else
                        {
                            this._loadingControl.Dispatcher.Invoke(
                                new ThreadStart(
                                    () =>
                                        {
                                            ErrorDispatchingService.Instance.ShowErrorMessage(
                                                MessageCategoryEnum.ConnectionToDrive,
                                                true,
                                                "CantConnectToDrive",
                                                target.Name);
                                        }));
                        }
                    }
                }
            }
            finally
            {
                // Set back for the next attempt, because the family check, boot-mode,
                // critical-error and cancel paths turn it off.
                produceErrorMessage = true;
                // Closing the dialog on the UI thread is what lets ShowDialog in Connect return.
                this._loadingControl.Dispatcher.BeginInvoke(new ThreadStart(() => { this._loadingControl.Close(); }));
                // Published on every path; for a target that is not single-axis the cast gives
                // null.
                ConnectActionEndedEventData.Publish(target as SingleAxisTargetModel);
            }
        }

        private void IntializeParameters()
        {
            foreach (string paramName in _motionParameters)
            {
                _target.ReadParameter(paramName);
            }
        }

        /// <summary>
        /// A target on a GMAS TCP sender (EtherCAT or CAN) first has its parent controller looked
        /// up by ParentGMASName, and that controller is connected when it is found and not yet
        /// connected.
        /// </summary>
        protected virtual void CreateCommunication()
        {
            if (_target != null)
            {
                if (_target.CommunicationInfo.Type == SenderTypes.GMASTCPEtherCAT || _target.CommunicationInfo.Type == SenderTypes.GMASTCPCAN)
                {
                    MaestroTargetModel maestro =
                        MainModel.Instance.Workspace.Targets.GetTarget(_target.ParentGMASName, TargetType.GMAS, string.Empty) as MaestroTargetModel;
                    if (maestro != null && !maestro.Connected)
                    {
                        // Synchronous Invoke, so the controller connection finishes before
                        // _target.Connect below; the loading dialog is made fully transparent for
                        // the rest of this attempt.
                        this._loadingControl.Dispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new System.Action(
                                () =>
                                    {
                                        this._loadingControl.Opacity = 0.0;
                                        ConnectToMaestroAction action =
                                            (ConnectToMaestroAction)ActionsRepository.Instance.GetIAction(typeof(ConnectToMaestroAction));
                                        action.ConnectWithoutGatewaysExecute(maestro);
                                    }));
                    }
                }

                // Called for every sender type; for GMAS senders it also runs when the parent
                // controller was not found.
                _target.Connect();
            }
        }

        /// <summary>
        /// Reads the drive's product info and branches on the load result: OK goes on to the family
        /// check, BadRespons drops the connection, Timeout either drops it or treats the drive as
        /// in boot mode, and Error shows a critical message and drops it. Failing paths set
        /// Communication to null, and all except the null check at the top also call Disconnect.
        /// </summary>
        protected void CheckTargetProductInfoAndBootMode()
        {
            if (_target == null || _target.Communication == null)
            {
                log.Fatal("cant connect, target or communication in null");
                this._target.Communication = null;
                return;
            }

            ProductInfoLoadErrors loadResult;
            GallerexProductInfo pi;
            try
            {
                // An exception here, including the one raised when the communication is not
                // ISingleAxisCommunication and the cast gives null, disconnects and clears
                // communication before the switch is reached.
                pi = (this._target.Communication as ISingleAxisCommunication).GetProductInfo(out loadResult);
                log.Info("product info reading: error =  " + loadResult);
            }
            catch (Exception e)
            {
                log.Error(e);
                this._target.Disconnect();
                this._target.Communication = null;
                return;
            }

            // Stored before the switch, so the target keeps this product info object even when the
            // load failed.
            this._target.ProductInfo = pi;

            // Both parameter containers are switched to the Platinum device type whatever the load
            // result is.
            if (this._target.IsPlatinumDrive())
            {
                this._target.ParamsContainer.DeviceType = DeviceType.Platinum;
                this._target.UpToDateParamsContainer.DeviceType = DeviceType.Platinum;
            }

            switch (loadResult)
            {
                case ProductInfoLoadErrors.OK:

                    _target.ProductFamily = pi.HardwareType;

                    // On a mismatch CheckProductFamily has already disconnected and shown its own
                    // message, so produceErrorMessage is turned off to avoid a second, generic
                    // one.
                    if (!CheckProductFamily(pi))
                    {
                        this._target.Communication = null;
                        this.produceErrorMessage = false;
                        return;
                    }
                    else
                    {
                        this._target.Inputs = pi.Inputs;
                        this._target.Outputs = pi.Outputs;
                        // The target's stored version is written into the product info, not the
                        // other way round.
                        pi.Version = this._target.Version;

                        GetSerialNumber(_target);

                        // When the drive reports a different WS30 value, the target takes the new
                        // value and hardware name, rereads drive info, marks the workspace changed
                        // and raises a Connected property change.
                        bool ws30hasChanged = _target.WS30 != pi.WS30;
                        if (ws30hasChanged)
                        {
                            _target.WS30 = pi.WS30;
                            _target.HardwareName = pi.Name;
                            _target.ReadDriveInfo();
                            MainModel.Instance.Workspace.Changed = true;
                            this._target.OnPropertyChanged("Connected");
                        }
                    }

                    break;

                // A bad response drops the connection but leaves produceErrorMessage as it is, so
                // DoWork can still show its generic message.
                case ProductInfoLoadErrors.BadRespons:

                    this._target.Disconnect();
                    this._target.Communication = null;
                    break;

                case ProductInfoLoadErrors.Timeout:
                    // For gateway-hosted drives, and for non-Platinum drives on a serial
                    // single-peer link, a timeout only means no connection, and the generic
                    // message still follows; in every other case the drive is treated as being in
                    // boot mode, the user is told, and the firmware boot-mode launcher command is
                    // run for this target.
                    if (this._target.TargetType == TargetType.DriveNGGMASHost || this._target.TargetType == TargetType.DriveSimpleIQGMASHost
                        || (this._target.CommunicationInfo.Type == SenderTypes.SerialSinglePeer && !this._target.IsPlatinumDrive()))
                    {
                        this._target.Disconnect();
                        this._target.Communication = null;
                        return;
                    }

                    MessagePanel.ShowErrorMessagePanel(SyreLio.Workspace.Action.Properties.Resources.Gallerex_Application_Studio, SyreLio.Workspace.Action.Properties.Resources.BootMode_Firmware, System.Windows.Forms.MessageBoxButtons.OK);
                    // The command is looked up by name and is skipped when no command is
                    // registered under it.
                    System.Windows.Input.ICommand bootModeCommand = CommandRepository.Instance.GetCommand("DownloadFirmwareBootModeStateLauncherCommand");
                    if (bootModeCommand != null)
                    {
                        bootModeCommand.Execute(this._target);
                    }

                    this._target.Disconnect();
                    this._target.Communication = null;
                    this.produceErrorMessage = false;
                    break;

                case ProductInfoLoadErrors.Error:
                    // This path shows its own critical message, which is why produceErrorMessage
                    // is turned off below.
                    this._loadingControl.Dispatcher.Invoke(
                        new ThreadStart(
                            () =>
                                {
                                    ErrorDispatchingService.Instance.ShowErrorMessage(
                                        MessageCategoryEnum.ConnectionToDrive,
                                        true,
                                        "CantConnectToDriveCritical");
                                }));
                    this._target.Disconnect();
                    this._target.Communication = null;
                    this.produceErrorMessage = false;
                    break;
            }
        }

        /// <summary>
        /// Static, so any TargetModel can use it; it sends SN[4] with a timeout argument of 500. A
        /// disconnected target, a communication that is not ISingleAxisCommunication or a failed
        /// command sets SerialNumber to the unknown notation.
        /// </summary>
        public static void GetSerialNumber(TargetModel target)
        {
            //get serial number after connection established.
            var cliCommunication = target.Communication as ISingleAxisCommunication;
            string response;
            string error;
            if (target.Connected && cliCommunication != null && cliCommunication.SendCommandCheckErr("SN[4]", out response, out error, 500))
            {
                target.SerialNumber = response;
            }
            else
            {
                target.SerialNumber = NotationConventions.Unknown;
            }
        }

        /// <summary>
        /// Rejects a drive whose hardware family does not match the chosen target type. A Silver
        /// amplifier needs DriveNGGMASHost or DriveNG, and a Gold amplifier needs
        /// DriveSimpleIQGMASHost or DriveSimpleIQ. On a mismatch the target is disconnected and
        /// false is returned.
        /// </summary>
        protected bool CheckProductFamily(GallerexProductInfo pi)
        {
            if (pi.HardwareType == DriveHardwareType.SilverAmplifier
                && _target.TargetType != TargetType.DriveNGGMASHost
                && _target.TargetType != TargetType.DriveNG)
            {
                this._target.Disconnect();
                this._loadingControl.Dispatcher.Invoke(
                    new ThreadStart(
                        () =>
                            {
                                ErrorDispatchingService.Instance.ShowErrorMessage(
                                    MessageCategoryEnum.ConnectionToDrive,
                                    true,
                                    "WrongHardwareType",
                                    _target.Name,
                                    _target.TargetType.ToString(),
                                    "GOLD");
                            }));
                return false;
            }

            if (pi.HardwareType == DriveHardwareType.GoldAmplifier && _target.TargetType != TargetType.DriveSimpleIQGMASHost && _target.TargetType != TargetType.DriveSimpleIQ)
            {
                this._target.Disconnect();
                this._loadingControl.Dispatcher.Invoke(
                    new ThreadStart(
                        () =>
                        ErrorDispatchingService.Instance.ShowErrorMessage(
                            MessageCategoryEnum.ConnectionToDrive,
                            true,
                            "WrongHardwareType",
                            this._target.Name,
                            this._target.TargetType.ToString(),
                            "sIMPLIQ")));
                return false;
            }

            // Any hardware type other than the two amplifiers passes without a check.
            return true;
        }

        /// <summary>
        /// Returns false only when the user cancels the axis-state dialog, which also disconnects;
        /// every other outcome, including no personality being loaded, returns true. Hardware types
        /// other than Silver, Gold and EasMotionStudio skip this step. When the personality file is
        /// missing, the upload action is run to produce it and the file is then loaded; a failed
        /// upload or parse falls back to the default personality.
        /// </summary>
        protected bool UploadPersonality()
        {
            IDriveProductInfo pi = _target.ProductInfo;
            if (pi.HardwareType != DriveHardwareType.SilverAmplifier && pi.HardwareType != DriveHardwareType.GoldAmplifier &&
                pi.HardwareType != DriveHardwareType.EasMotionStudio)
            {
                return true;
            }

            string personalityFile = PersonalityUtils.GetPersonalityFilePath(_target);

            string personalityVersion = _target != null ? _target.FirmwareVersion : _target.Version;

            var personalityDeviceType = PersonalityUtils.GetTargetDeviceType(_target);

            PersonalityBase personality = null;
            
            if (!File.Exists(personalityFile))
            {
                // The upload first checks the axis state; if the user declines to stop the motor,
                // recording or program, the connection is dropped without the generic error
                // message.
                if (!this.ValidateAxisStateBeforeUpload())
                {
                    log.Info("User choose not to: stop the motor, stop the program or stop recording");

                    this.produceErrorMessage = false;
                    this._target.Disconnect();
                    return false;
                }

                //personality file not found -> upload the personality and try to open again. If fail upload default personality
                UploadSingleAxisPersonalityModel model = new UploadSingleAxisPersonalityModel() {
                    Path = personalityFile,
                    Target = _target
                };
                // The handler is attached only around Execute and removed right after it returns,
                // so progress shows in the loading text only during this upload.
                model.PropertyChanged += this.UploadPersonalityModelPropertyChanged;

                var uploadPersonalityAction = ActionsRepository.Instance.GetIAction(typeof(UploadSingleAxisPersonalityAction)) as UploadSingleAxisPersonalityAction;
                uploadPersonalityAction.Execute(model);

                model.PropertyChanged -= this.UploadPersonalityModelPropertyChanged;
                if (!model.IsSucceeded)
                {
                    this._loadingControl.Dispatcher.Invoke(new ThreadStart(() =>
                    {
                        MessagePanel.ShowWarningMessagePanel(SyreLio.Workspace.Action.Properties.Resources.UploadPersonalityWarningTitle, SyreLio.Workspace.Action.Properties.Resources.UploadPersonalityWarningMessage, System.Windows.Forms.MessageBoxButtons.OK);
                    }));
                    this.TryLoadingDefaultPersonality(personalityDeviceType, personalityVersion, out personality);
                }
                else
                {
                    // The repository entry for this type and version is removed so the lookup
                    // below reads the newly uploaded file instead of returning an earlier entry.
                    PersonalitiesRepository.Instance.RemovePersonality(personalityDeviceType, personalityVersion);
                    this.TryLoadingPersonality(personalityDeviceType, personalityVersion, out personality);
                }

                // Puts the connecting text back after the upload's progress text replaced it.
                this._loadingControl.Dispatcher.Invoke(new ThreadStart(() =>
                {
                    this._loadingControl.LoadingText = SyreLio.Workspace.Action.Properties.Resources.Connecting;
                }));
            }
            else
            {
                this.TryLoadingPersonality(personalityDeviceType, personalityVersion, out personality);
            }

            // Having no personality still counts as success, so the connection goes on without
            // one.
            if (personality == null)
            {
                return true;
            }



            // The personality is attached to the drive connection only when the communication is a
            // SingleAxisCommunication.
            if (_target.Communication is SingleAxisCommunication)
            {
                (_target.Communication as SingleAxisCommunication).DriveConnection.PersonalityModel = personality as DrivePersonalityModel;
            }

            return true;
        }

        /// <summary>
        /// Asks the repository for the personality of this device type and version; if none comes
        /// back, a parsing warning is shown and the default personality is tried instead.
        /// </summary>
        private void TryLoadingPersonality(DeviceType deviceType, string version, out PersonalityBase personality)
        {
            PersonalitiesRepository.Instance.RemovePersonalityIfNull(deviceType, version);
            personality = PersonalitiesRepository.Instance.GetPersonality(deviceType, version);
            if (personality != null)
            {
                return;
            }

            this._loadingControl.Dispatcher.Invoke(new ThreadStart(() =>
            {
                MessagePanel.ShowWarningMessagePanel(SyreLio.Workspace.Action.Properties.Resources.ParsingPersonalityWarningTitle, SyreLio.Workspace.Action.Properties.Resources.ParsingPersonalityWarningMessage, System.Windows.Forms.MessageBoxButtons.OK);
            }));
            this.TryLoadingDefaultPersonality(deviceType, version, out personality);
        }

        /// <summary>
        /// Looks up the default by the target's current device type and, when one is found, stores
        /// it under the requested type and version so later lookups for that version return it.
        /// When no default exists, a warning is shown and personality stays null.
        /// </summary>
        private void TryLoadingDefaultPersonality(DeviceType deviceType, string version, out PersonalityBase personality)
        {
            PersonalitiesRepository.Instance.RemovePersonalityIfNull(deviceType, "Default");
            personality = PersonalitiesRepository.Instance.GetDefaultPersonality(PersonalityUtils.GetTargetDeviceType(this._target));
            if (personality == null)
            {
                this._loadingControl.Dispatcher.Invoke(new ThreadStart(() =>
                {
                    MessagePanel.ShowWarningMessagePanel(SyreLio.Workspace.Action.Properties.Resources.ParsingDefaultPersonalityWarningTitle, SyreLio.Workspace.Action.Properties.Resources.ParsingDefaultPersonalityWarningMessage, System.Windows.Forms.MessageBoxButtons.OK);
                }));
                return;
            }

            PersonalitiesRepository.Instance.SetPersonality(deviceType, version, personality);
        }

        /// <summary>
        /// Reads the status register with SR. A failed command or a non-numeric reply lets the
        /// upload go ahead (returns true). When the motor is enabled, recording or a user program
        /// is running, a dialog lists the reasons, and the result is true unless the user cancelled
        /// it.
        /// </summary>
        private bool ValidateAxisStateBeforeUpload()
        {
            bool motorIsEnabled = false;
            bool motorInRecording = false;
            bool programRunning = false;

            string response, error;
            if (!this._target.SendCommandCheckErr("SR", out response, out error, 1000))
            {
                return true;
            }

            int statusRegister;
            if (!int.TryParse(response, out statusRegister))
            {
                return true;
            }

            // Stored on the target before CurrentStatus is read below.
            this._target.StatusRegister = statusRegister;

            motorIsEnabled = this._target.CurrentStatus.MotorIsEnabled;
            // Recording counts when the drive reports recording in progress or the target is
            // already in recording mode.
            motorInRecording = this._target.CurrentStatus.RecordingState == RrFlag.RProgress || this._target.IsInRecordingMode;
            programRunning = this._target.CurrentStatus.ProgramStatus == SyreLio.Core.Programs.ProgramStatus.RUN;

            if (motorIsEnabled || motorInRecording || programRunning)
            {
                // Each list holds the target only for a condition that is true; the lists for the
                // other conditions stay null.
                CloseSingleAxisUploadDownloadPreventingProcessesViewModel vm = new CloseSingleAxisUploadDownloadPreventingProcessesViewModel()
                {
                    PrefixHeaderText = Resources.CloseSingleAxisUploadDownloadPreventing_PrefixHeaderText,
                    MotorOnTargets = motorIsEnabled ? new List<TargetModel>() { this._target } : null,
                    InReocordingTargets = motorInRecording ? new List<TargetModel>() { this._target } : null,
                    UserProgramRunningTargets = programRunning ? new List<TargetModel>() { this._target } : null
                };

                this._loadingControl.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Action(
                        () =>
                            {
                                CloseSingleAxisUploadDownloadPreventingProcesses csaupdp = new CloseSingleAxisUploadDownloadPreventingProcesses()
                                {
                                    DataContext = vm
                                };
                                csaupdp.ShowDialog();
                            }));

                // Invoke blocks until the dialog closes, so IsCanceled already holds the user's
                // final choice here.
                return !vm.IsCanceled;
            }

            return true;
        }

        /// <summary>
        /// Reacts only to Percent changes and queues the text update on the application dispatcher
        /// with BeginInvoke, so the thread raising the event does not wait for the UI.
        /// </summary>
        private void UploadPersonalityModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Percent")
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Action(() =>
                {
                    this._loadingControl.LoadingText = string.Format(SyreLio.Workspace.Action.Properties.Resources.UploadPersonality, (sender as UploadSingleAxisPersonalityModel).Percent);
                }));
            }
        }

        /// <summary>
        /// Reads two configuration values and chooses between linear and rotary motor settings.
        /// Example: a linear resolution reply of 13 gives 13 &amp; 0x7 = 5, so EncCounts and
        /// CountElecRev become 5 and LinearMotor is true; a reply of 8 gives 0, so EncCounts takes
        /// the main encoder value and CountElecRev is 0. A failed read posts an error and uses 0
        /// for the linear value and 1 for the encoder value; any exception posts a general error.
        /// </summary>
        private void CheckMotorData()
        {
            try
            {
                // Defaults for a disconnected target: one encoder count and no linear motor.
                if (_target.Connected == false)
                {
                    _target.EncCounts = 1;
                    _target.CountElecRev = 0; //N/A value while encoder type is not LinearIlluminate
                    _target.LinearMotor = false;
                    return;
                }

                string command = String.Format("CA[{0}]", this._target.CA_LINEAR_MOTOR_RES);
                string err = "";
                string Response = "";
                _target.SendCommandCheckErr(command, out Response, out err, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout);
                int linearMotorResolution;
                if (err.Equals(string.Empty))
                {
                    StringHelper.TryParseInt32(Response, out linearMotorResolution);
                }
                else
                {
                    MainModel.Instance.Workspace.InvokeNewMessage(
                        new SyreLio.Core.Messages.ErrorMessage(MainModel.Instance.Workspace, string.Format(Resources.Error_DriverCommandFailed, command, err)));
                    linearMotorResolution = 0;
                }

                command = String.Format("CA[{0}]", this._target.CA_MAIN_ENCODER_BITS);
                _target.SendCommandCheckErr(command, out Response, out err, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout);
                int mainEncoderRes;
                if (err.Equals(string.Empty))
                {
                    StringHelper.TryParseInt32(Response, out mainEncoderRes);
                }
                else
                {
                    MainModel.Instance.Workspace.InvokeNewMessage(
                        new SyreLio.Core.Messages.ErrorMessage(MainModel.Instance.Workspace, string.Format(Resources.Error_DriverCommandFailed, command, err)));
                    mainEncoderRes = 1;
                }

                // Only the low three bits count as the linear resolution; a result of 0 means
                // rotary.
                linearMotorResolution &= 0x7;

                if (linearMotorResolution != 0)
                {
                    _target.EncCounts = linearMotorResolution;
                    _target.CountElecRev = linearMotorResolution;
                    _target.LinearMotor = true;
                }
                else
                {
                    _target.EncCounts = mainEncoderRes;
                    _target.CountElecRev = 0; //N/A value while encoder type is not LinearIlluminate
                    _target.LinearMotor = false;
                }

            }
            catch (Exception)
            {
                MainModel.Instance.Workspace.InvokeNewMessage(new SyreLio.Core.Messages.ErrorMessage(MainModel.Instance.Workspace, string.Format(Resources.FromFormat, SyreLio.Core.Messages.ErrorMessage.Errors[6], _target.Name), 6));
            }
        }

    }
}
