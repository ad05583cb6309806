/*
 * Holds the drive-side state that loop-tuning models share: the selected single-axis target, its
 * firmware classification, the motor data and the experiment status. Setting TargetModel
 * re-derives the Dalvedex firmware flag from FirmwareMainVersion, and so does each communication
 * event that names the same target. Other members also read that version to choose a parameter
 * name or a unit code. Init fills MotorData from a CommandsContainer that has already been read,
 * while FindFreeSocketNumber and FindFreeSocket pick an encoder socket and program it. Failures go
 * through the HandleError overloads, which first notify ProgressAccessor and then show a message
 * through ErrorDispatchingService.
 */
using System;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Communication.Drive;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Communication.Base;

namespace SyreLio.Tuner.Model
{
    public abstract class BaseLoopModel
    {
        /// <summary>
        /// Derived models can read this field directly, but only a write through TargetModel
        /// triggers the firmware check.
        /// </summary>
        protected SingleAxisTargetModel _targetModel;
        /// <summary>
        /// Only the DalvedexFirmwareVersion getter sets this, once it has computed the flag from a
        /// non-null version; after that the getter stops re-reading the version.
        /// </summary>
        private bool _versionParamSet;
        private bool _dalvedexFirmwareVersion;

        /// <summary>
        /// Each derived loop supplies this value, and Init stores it as the motor data's TS.
        /// </summary>
        public abstract int GetTimeStep();

        public BaseLoopModel()
        {
            // Connection events for any target arrive at ConnectionEvent, which ignores those for
            // other targets.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(ConnectionEvent);
        }

        public virtual SingleAxisTargetModel TargetModel
        {
            get { return _targetModel; }
            set 
            { 
                _targetModel = value;
                // Assigning null skips the check, so the flag keeps whatever value it had for the
                // previous target.
                if(_targetModel != null)
                {
                    CheckDalvedexFirmware();
                }
            }
        }

        /// <summary>
        /// Returns the name of the command currently in use as current refernece
        /// in the drive. The different firmwares use different names.
        /// CA[70] is in use in firmware versions older than GantrySineSweepEnabled,
        /// while CA[26] is in use from that version onwards.
        /// </summary>
        public virtual string CurrentRefCommandName
        {
            get
            {
                // A null target or a null version falls through to "CA[26]", so only a known
                // version older than GantrySineSweepEnabled yields "CA[70]".
                return TargetModel != null && TargetModel.FirmwareMainVersion != null && TargetModel.FirmwareMainVersion < NotationConventions.GantrySineSweepEnabled ? "CA[70]" : "CA[26]";
            }
        }

        /// <summary>
        /// Get or set the experiment status
        /// </summary>
        public ExperimentStatus ExperimentStatus
        {
            get;
            set;
        }

        public bool DalvedexFirmwareVersion
        {
            get
            {
                // Computes the flag lazily and retries on each read while the version is still
                // null. For example, if the version is null on the first read, the stored false is
                // returned and _versionParamSet stays false, so a later read with a known version
                // computes the flag.
                if (!_versionParamSet && _targetModel != null)
                {
                    var version = _targetModel.FirmwareMainVersion;
                    if (version != null)
                    {
                        // Versions up to and including DalvedexFirmwareVersion count as Dalvedex
                        // firmware.
                        _dalvedexFirmwareVersion = version <= NotationConventions.DalvedexFirmwareVersion;
                        _versionParamSet = true;
                    }
                }
                return _dalvedexFirmwareVersion;
            }
            set
            {
                // Overrides the stored flag without setting _versionParamSet, so
                // CheckDalvedexFirmware can overwrite it on a later target change or connection
                // event.
                _dalvedexFirmwareVersion = value;
            }
        }

        public bool IsStepper
        {
            get;
            set;
        }

        public bool IsSucceeded
        {
            get;
            set;
            
        }

        /// <summary>
        /// Created at construction and refilled in place by Init; replacing it through MotorData
        /// changes the instance that Init writes to.
        /// </summary>
        protected MotorStruct motorData = new MotorStruct();
        public MotorStruct MotorData
        {
            get { return motorData; }
            set { motorData = value; }
        }
        /// <summary>
        /// May be null, in which case the private HandleError skips the progress notification.
        /// </summary>
        public virtual IProgressAccessor ProgressAccessor { get; set; }

        /// <summary>
        /// Converts the sweep units into the integer the drive expects for its firmware;
        /// TargetModel must be set.
        /// </summary>
        protected int SineSweepUnitsValueByDriveVersion(SineTestUnits unitsType)
        {
            var version = TargetModel.FirmwareMainVersion;
            // A null version is treated like new firmware, and the enum's own integer value is
            // returned.
            if (version == null || version >= NotationConventions.SineSweepUnitsFirmwareVersion)
            {
                return (int)unitsType;
            }
            /* Old firmware version does not support sine user units. */
            switch (unitsType)
            {
                case SineTestUnits.Current:
                    return 2;
                case SineTestUnits.Velocity:
                    return 1;
                case SineTestUnits.Position:
                    return 0;
            }
            throw new ArgumentOutOfRangeException("unitsType");
        }

        private void ConnectionEvent(CommunicationEventData data)
        {
            // This is a reference comparison, so only events for this exact target instance re-run
            // the check.
            if (data.TargetModel != null && data.TargetModel == this.TargetModel)
            {
                CheckDalvedexFirmware();
            }
        }

        private void CheckDalvedexFirmware()
        {
            // Unlike the getter, this requires a connected target, and it leaves the flag
            // untouched when the version is null.
            if (_targetModel != null && _targetModel.Connected)
            {
                var version = _targetModel.FirmwareMainVersion;
                if (version != null)
                {
                    _dalvedexFirmwareVersion = version <= NotationConventions.DalvedexFirmwareVersion;
                }
            } 
        }

        /// <summary>
        /// find free socket.
        /// </summary>
        public bool FindFreeSocket(string freeSocketParamName, CommandsContainer backup, CommandsContainer parameters)
        {
            string err;
            string addinfo;
            // The socket number is chosen first, and on 0 the method stops before any drive
            // parameter is touched.
            int freeSocketNum = FindFreeSocketNumber();
            if (freeSocketNum < 1) // Free socket not found
            {
                HandleError(null, MessageCategoryEnum.Error_v2193, true, "FreeSocket");
                return false;
            }

            // Builds the socket parameter name from the number; for example, 3 gives "CA[43]".
            string socketParamName = "CA[4" + freeSocketNum + "]";
            // Backup previous socket value
            object socketParamVal;
            // The current socket value goes into backup before it is overwritten, so the caller
            // can restore it from that container.
            if (!TargetModel.GetValueOfParamByFullName(socketParamName, out socketParamVal, out err, false) && socketParamVal == null)
            {
                HandleDriveError(socketParamName, err);
                return false;
            }

            backup.UpdateParamWithNumber(socketParamName, socketParamVal);
            //socketParamName parameter will be set when returning
            string command = string.Format("{0}={1}", socketParamName, 8);
            DeviceErrorMessage dem;
            if (!TargetModel.SendCommandCheckErr(command, out addinfo, out dem, 500))
            {
                HandleError(dem);
                return false;
            }

            // Each remaining step returns false on its first failure and does not undo earlier
            // writes; only the backup container keeps the original socket value.
            if (!parameters.SendParameterToDrive(freeSocketParamName, out err, freeSocketNum, false))
            {
                SendCommandFailed(freeSocketParamName, freeSocketNum, err);
                return false;
            }
            if (!parameters.SendParameterToDrive("CA[14]", out err, 1, false)) //enable CA[31]
            {
                SendCommandFailed("CA[14]", 1, err);
                return false;
            }
            if (!parameters.SendParameterToDrive("CA[15]", out err, 0, false)) //CA[42], commutation only
            {
                SendCommandFailed("CA[15]", 0, err);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Find a free socket
        /// </summary>
        /// <returns>The Socket number or Zero if no free socket available</returns>
        public int FindFreeSocketNumber()
        {
            // Returns 0 when the target is disconnected or when reading the four socket parameters
            // fails.
            if (TargetModel.Connected)
            {
                CommandsContainer cmds = new CommandsContainer();
                cmds.Target = TargetModel;
                cmds.CreateWithDefaultValue("CA[41]");
                cmds.CreateWithDefaultValue("CA[42]");
                cmds.CreateWithDefaultValue("CA[43]");
                cmds.CreateWithDefaultValue("CA[44]");
                if (cmds.ReadAllFromDrive(true))
                {
                    // Makes two passes, each from socket 4 down to socket 1: the first looks for a
                    // socket already holding 8, the second for one holding 0. For example,
                    // CA[41]=8 with CA[44]=0 gives 1, because the pass for 8 runs first.
                    if ((int)cmds.GetValueAsNumber("CA[44]", typeof(int)) == 8)
                    {
                        return 4;
                    }
                    if ((int)cmds.GetValueAsNumber("CA[43]", typeof(int)) == 8)
                    {
                        return 3;
                    }
                    if ((int)cmds.GetValueAsNumber("CA[42]", typeof(int)) == 8)
                    {
                        return 2;
                    }
                    if ((int)cmds.GetValueAsNumber("CA[41]", typeof(int)) == 8)
                    {
                        return 1;
                    }
                    //find free socket
                    if ((int)cmds.GetValueAsNumber("CA[44]", typeof(int)) == 0)
                    {
                        return 4;
                    }
                    if ((int)cmds.GetValueAsNumber("CA[43]", typeof(int)) == 0)
                    {
                        return 3;
                    }
                    if ((int)cmds.GetValueAsNumber("CA[42]", typeof(int)) == 0)
                    {
                        return 2;
                    }
                    if ((int)cmds.GetValueAsNumber("CA[41]", typeof(int)) == 0)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        protected void SendCommandFailed(string command, object val, string err)
        {
            // With a null value only the command name is reported; otherwise the text is
            // "name=value", for example "CA[14]=1".
            string commandFull = command;
            if(val != null)
            {
                commandFull = string.Format("{0}={1}", command, val);
            }
            HandleDriveError(commandFull, err);
        }

        /// <summary>
        /// Init the motor data struct
        /// </summary>
        public bool Init(CommandsContainer cmds, bool oldVersion)
        {
            // cmds must already hold every parameter read below, because the values come from the
            // container and not from the drive.
            motorData.TS = GetTimeStep();
            motorData.MC = (double)cmds.GetValueAsNumber("MC", typeof(double));
            // When oldVersion is true, the maximum DC voltage is read from BV instead of WI[36].
            motorData.MaxDcVoltage = oldVersion ? (double)cmds.GetValueAsNumber("BV", typeof(double)) : (double)cmds.GetValueAsNumber("WI[36]", typeof(double));
            motorData.Icont = (double)cmds.GetValueAsNumber("CL[1]", typeof(double));
            motorData.Ipeak = (double)cmds.GetValueAsNumber("PL[1]", typeof(double));
            motorData.EncoderRes = (double)cmds.GetValueAsNumber("CA[18]", typeof(double));
            motorData.PolesNumber = (double)cmds.GetValueAsNumber("CA[19]", typeof(double));
            motorData.LinearCntPerMeter = 0;
            // BitsPerRev and EncoderRes are both read from CA[18].
            motorData.BitsPerRev = (double)cmds.GetValueAsNumber("CA[18]", typeof(double));
            motorData.PwmFrame = (double)cmds.GetValueAsNumber("WS[4]", typeof(double));
            motorData.Tcmd2Bits = (double)cmds.GetValueAsNumber("WS[22]", typeof(double));
            motorData.Direction = (int)cmds.GetValueAsNumber("CA[25]", typeof(int));
            // The motor type code sets both motorData.IsDC and the IsStepper property.
            int type = (int)cmds.GetValueAsNumber("CA[28]", typeof(int));
            motorData.IsDC = MotorTypeHelper.IsDCMotor(type);
            IsStepper = MotorTypeHelper.IsStepperMotor(type);
            ISingleAxisCommunication singleAxisCommunication = TargetModel.Communication as ISingleAxisCommunication;
            // Returns false when the communication is not single-axis or has no product info; the
            // fields already set above keep their new values.
            if (singleAxisCommunication == null || singleAxisCommunication.ProductInfo == null)
            {
                return false;
            }
            motorData.PhaseMeasure = singleAxisCommunication.ProductInfo.PhaseMeasure;

            return true;
        }

        public bool CheckStatus(out string resErrorMessage)
        {
            resErrorMessage = String.Empty;
            // RecordingError is the only status that shows a message and fills resErrorMessage.
            // The three statuses below fail silently, and any other status passes.
            switch (ExperimentStatus)
            {
                case ExperimentStatus.RecordingError:
                    HandleError(null, MessageCategoryEnum.Error_v2193, true, "RecordingErr");
                    resErrorMessage = "RecordingError";
                    return false;
                case ExperimentStatus.RecordingCanceled:
                case ExperimentStatus.AcceptingError:
                case ExperimentStatus.ExperimentAborted:
                    return false;
            }
            return true;
        }

        public int GetAnalogSensorSocketForDC()
        {
            return ModelUtils.GetAnalogSensorSocketForDC(TargetModel);
        }

        /// <summary>
        /// Passes logError to the progress accessor, then shows a categorised message with the code
        /// ID and the detail parameters.
        /// </summary>
        public void HandleError(string logError, MessageCategoryEnum category, bool isError, string codeID, params string[] detailsParams)
        {
            HandleError(logError);
            ErrorDispatchingService.Instance.ShowErrorMessage(category, isError, codeID, detailsParams);
        }

        public void HandleError(DeviceErrorMessage deviceErrorMessage, string logError = null)
        {
            HandleError(logError);
            ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
        }

        public void HandleDriveError(string command, string commandError, string logError = null)
        {
            HandleError(logError);
            ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(command, commandError);
        }

        /// <summary>
        /// BeforeHandleError is called even when logError is empty, but SetError only receives
        /// non-empty text.
        /// </summary>
        private void HandleError(string logError)
        {
            if (ProgressAccessor != null)
            {
                ProgressAccessor.BeforeHandleError();
                if (!String.IsNullOrEmpty(logError))
                {
                    ProgressAccessor.SetError(logError);
                }
            }
        }
    }
}
