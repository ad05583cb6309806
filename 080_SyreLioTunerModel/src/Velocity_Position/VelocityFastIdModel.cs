/*
 * Sets up velocity-loop fast identification for one drive. The constructor copies the fast-ID
 * orders and lengths from the default settings. Init then binds the target and identification
 * data, clears both parameter containers and derives array capacity, current level and excitation
 * band. InitVelocityControllerParams needs Init first. It records the drive's current values in
 * the backup, zeroes the reference mode and several CA and MR registers, and stages controller
 * gains and tracking limits in the working set.
 */
using DraleLix.Drive.EASComponents;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityFastIdModel : FastIdBase
    {
        private int fastVelocityFrequencyArrayCapacity = 0;
        private ExcitationSignalBand _signalBand = ExcitationSignalBand.Normal;
        private bool dualLoop = false;
        private VelocityFastIdDataModel _fastData;
        private double continiousCurrentLevel = 1;

        public int FastVelocityFrequencyArrayCapacity
        {
            get { return fastVelocityFrequencyArrayCapacity; }
            set { fastVelocityFrequencyArrayCapacity = value; }
        }

        /// <summary>
        /// Loop reported for this identification; the gantry model overrides it with the gantry
        /// loop.
        /// </summary>
        public virtual Loop FastIdLoop {get {return Loop.Velocity; }}

        public bool DualLoop
        {
            get { return dualLoop; }
            set { dualLoop = value; }
        }

        public double ContiniousCurrentLevel
        {
            get { return continiousCurrentLevel; }
            set { continiousCurrentLevel = value; }
        }

        /// <summary>
        /// Drive parameter that carries the cycle time; the gantry model returns WS[31] instead.
        /// </summary>
        public virtual string CycleTimeParameter { get { return "WS[28]"; } }

        public ExcitationSignalBand SignalBand
        {
            get { return _signalBand; }
            set { _signalBand = value; }
        }

        /// <summary>
        /// Only Init assigns this, so it is null until Init has run.
        /// </summary>
        protected VelocityFastIdDataModel FastData { get { return _fastData; }}

        /// <summary>
        /// Defaults come from DefaultSettingsModel, whereas the live-read settings in FastIdBase
        /// use CurrentSettingsModel.
        /// </summary>
        public VelocityFastIdModel()
        {
            var settings = Core.Model.EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.VelocityLoopFastIdSettings;

            FastVelocityExcitationLength = settings.FastVelocityExcitationLength;
            FastVelocityDesimation = settings.FastVelocityDesimation;
            FastVelocityIdentificationBandwidth = settings.FastVelocityIdentificationBandwidth;
            FastVelocityNumOrder = settings.FastVelocityNumOrder;
            FastVelocityDenOrder = settings.FastVelocityDenOrder;
            FastVelocityDelOrder = settings.FastVelocityDelOrder;
            FastVelocityFilterOrder = settings.FastVelocityFilterOrder;
            FastVelocityIterationsNumber = settings.FastVelocityIterationsNumber;

            FastVelPosNumOrder = settings.FastVelPosNumOrder;
            FastVelPosDenOrder = settings.FastVelPosDenOrder;
            FastVelPosDelOrder = settings.FastVelPosDelOrder;
            FastVelPosFilterOrder = settings.FastVelPosFilterOrder;
            FastVelPosIterationsNumber = settings.FastVelPosIterationsNumber;
        }

        public void Init(SingleAxisTargetModel target, bool isDualLoop, bool isGantryMaster, VelocityFastIdDataModel fastData)
        {
            // Assigning the target first forwards it to both containers. They are then emptied so
            // parameters from an earlier run or drive are not kept.
            TargetModel = target;
            _fastData = fastData;
            controllerParamsBackup.Clear();
            controllerParams.Clear();
            dualLoop = isDualLoop;
            gantryMaster = isGantryMaster;

            // 256 points for the normal band; any other value of IsNormalBand gives 512.
            fastVelocityFrequencyArrayCapacity = fastData.IsNormalBand == true ? 256 : 512;
            // Percent to fraction: a FastCurrentLevel of 50 gives 0.5.
            continiousCurrentLevel = fastData.FastCurrentLevel / 100d;
            // The band resets to Normal on every Init; IsLowFrequncy wins over IsFullBand when
            // both are true.
            _signalBand = ExcitationSignalBand.Normal;

            if (fastData.IsLowFrequncy == true)
            {
                _signalBand = ExcitationSignalBand.Low;
            }
            else if (fastData.IsFullBand == true)
            {
                _signalBand = ExcitationSignalBand.Full;
            }
        }

        #region ===> Internal Data

        /// <summary>
        /// Set only by Init; a gantry master skips the CA[70] backup and write, and may instead
        /// issue PX=PX.
        /// </summary>
        private bool gantryMaster;

        #endregion

        #region ===> Methods

        /// <summary>
        /// Every register to be changed is first added to the backup and read in one
        /// ReadAllFromDrive before any write, so the backup holds the pre-run values. Each write
        /// returns false on its first failure; earlier writes stay on the drive, and
        /// RestoreBackupParams can send the backup back. Requires Init.
        /// </summary>
        public virtual bool InitVelocityControllerParams(bool isMotorOn)
        {
            controllerParamsBackup.CreateWithDefaultValue("KP[2]");
            controllerParamsBackup.CreateWithDefaultValue("KP[3]");
            controllerParamsBackup.CreateWithDefaultValue("KI[2]");
            controllerParamsBackup.CreateWithDefaultValue("GS[2]");
            controllerParamsBackup.CreateWithDefaultValue("ER[2]");
            controllerParamsBackup.CreateWithDefaultValue("ER[3]");
            // The RM backup and the RM=0 write below use the same firmware check; if they diverge,
            // RM is changed without a backed-up value.
            if(_targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                controllerParamsBackup.CreateWithDefaultValue("RM");
            }
            if (!DalvedexFirmwareVersion)
            {
                // CA[68] is backed up, and later zeroed, only when the motor is off.
                if (!isMotorOn)
                {
                    controllerParamsBackup.CreateWithDefaultValue("CA[68]");
                }
                controllerParamsBackup.CreateWithDefaultValue("CA[69]");
                if (!gantryMaster)
                {
                    controllerParamsBackup.CreateWithDefaultValue("CA[70]");
                }
                // MR[1] is handled only when TargetModel.NGDriveType is not HardwareType.None,
                // both here and at the write below.
                if (TargetModel.NGDriveType != HardwareType.None)
                {
                    controllerParamsBackup.CreateWithDefaultValue("MR[1]");
                }
            }
            if (!controllerParamsBackup.ReadAllFromDrive())
            {
                return false;
            }

            string message;
            string commandOutput;
            if (TargetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                if (!TargetModel.SendCommandCheckErr("RM=0", out commandOutput, out message))
                {
                    // SendCommandFailed gets the parameter name, the attempted value and the
                    // drive's message.
                    SendCommandFailed("RM", 0, message);
                    return false;
                }
            }
            if (!DalvedexFirmwareVersion)
            {
                if (!isMotorOn)
                {
                    if (!TargetModel.SendCommandCheckErr("CA[68]=0", out commandOutput, out message))
                    {
                        SendCommandFailed("CA[68]", 0, message);
                        return false;
                    }
                }
                if (!TargetModel.SendCommandCheckErr("CA[69]=0", out commandOutput, out message))
                {
                    SendCommandFailed("CA[69]", 0, message);
                    return false;
                }
                if (!gantryMaster)
                {
                    if (!TargetModel.SendCommandCheckErr("CA[70]=0", out commandOutput, out message))
                    {
                        SendCommandFailed("CA[70]", 0, message);
                        return false;
                    }
                }
                else
                {
                    // For a gantry master, PX=PX is sent only when the tracking limits ask for a
                    // position reset; the && skips the command otherwise.
                    if (_fastData.TrackingLimits.ResetPosition && !TargetModel.SendCommandCheckErr("PX=PX", out commandOutput, out message))
                    {
                        SendCommandFailed("PX", "PX", message);
                        return false;
                    }
                }
                if (TargetModel.NGDriveType != HardwareType.None)
                {
                    if (!TargetModel.SendCommandCheckErr("MR[1]=0", out commandOutput, out message))
                    {
                        SendCommandFailed("MR[1]", 0, message);
                        return false;
                    }
                }
            }

            // Working set: the gains and GS[2] take default values, and ER[2] and ER[3] take the
            // tracking limits from the identification data. None of this is reached if any step
            // above failed.
            controllerParams.CreateWithDefaultValue("KP[2]");
            controllerParams.CreateWithDefaultValue("KP[3]");
            controllerParams.CreateWithDefaultValue("KI[2]");
            controllerParams.CreateWithDefaultValue("GS[2]");
            controllerParams.UpdateParamWithNumber("ER[2]", _fastData.TrackingLimits.ER2);
            controllerParams.UpdateParamWithNumber("ER[3]", _fastData.TrackingLimits.MaxPositionErrorER3);
            return true;
        }
        
        #endregion
    }
}
