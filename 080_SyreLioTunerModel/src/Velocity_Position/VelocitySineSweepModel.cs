/*
 * Prepares and supports a sine-sweep identification on a drive axis, plus a separate carrier sine
 * test. Init turns the user's percentages into absolute current bounds, an offset and its slope,
 * and picks the current mode. Then the backup method records drive values to restore later, and
 * InitControllerParams writes the test setup, sends it and registers the values read back during
 * the run. For each frequency, BeforeFreqExperiment fills in the table amplitude, scaled from the
 * last measured motion in adaptive mode; UnwrapVandVP aligns new phases with the last stored plant
 * response, and SyncPlantAndTable drops table rows that got no response. The carrier path reuses
 * the same controllerParams and controllerParamsBackup collections, which are cleared by both Init
 * and InitCarrierTest, so a run must be set up again after switching paths.
 */
namespace SyreLio.Tuner.Model.Velocity_Position
{
    using System;
    using SyreLio.Core;
    using SyreLio.Core.Base;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Core.Base.Utils;
    using SyreLio.Core.Model;
    using SyreLio.ErrorProcessing;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.Tuner.A;
    using SyreLio.Tuner.A.AG;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Linq;
    using DraleLix.Drive.EASComponents;


    /// <summary>
    /// model for velocity sine sweep experiment
    /// </summary>
    public class VelocitySineSweepModel : BaseModelWithVelocityPlant, INotifyPropertyChanged
    {
        #region events

        /// <summary>
        /// raised once a frequency experiment finished
        /// </summary>
        public event EventHandler<FrequencyExperimntEventArgs> FrequencyExperimentSucceded;

        /// <summary>
        /// raised once a frequency experiment finished
        /// </summary>
        public event EventHandler<FrequencyExperimntEventArgs> FrequencyExperimentFailed;

        #endregion events
        #region fields

        /// <summary>
        /// sine sweep parameters model
        /// </summary>
        private VelocitySineSweepDataModel _sineSweepData;

        /// <summary>
        /// are we performing test on dual loop axis
        /// </summary>
        private bool dualLoop;

        /// <summary>
        /// is unwrap applicable to the phase result
        /// </summary>
        private bool isNeedUnwrap;

        /// <summary>
        /// try to achieve fixed level amplitude at all frequency levels during sine sweep experiment
        /// </summary>
        private bool isAdaptiveCurrent;
                    
        /// <summary>
        /// true if the current is feed from table
        /// </summary>
        private bool _currentFromTable;

        /// <summary>
        /// carrier current level
        /// </summary>
        private double carrierCurrentLevel;

        /// <summary>
        /// 4Ka*%CL[1]/100xOffset
        /// </summary>
        private double signalOffset;

        /// <summary>
        /// offset ramp-up slope
        /// </summary>
        private double signalOffsetSlope;

        /// <summary>
        /// 4Ka*%CL[1]/100xIMin
        /// </summary>
        private double iMinimal;

        /// <summary>
        /// 4Ka*%CL[1]/100xIMax
        /// </summary>
        private double iMaximal;

        /// <summary>
        /// holds all the frequency responses
        /// </summary>
        private VelocityPlantFrequencyTableClass _frequencyTable;

        /// <summary>
        /// sine generator hardware number
        /// </summary>
        private int freeSocketNumber = 0;

        /// <summary>
        /// nominal current
        /// </summary>
        private double iNominal;

        /// <summary>
        /// nominal velocity
        /// </summary>
        private double vNominal;

        /// <summary>
        /// the torque gain
        /// </summary>
        private double ktJ;

        /// <summary>
        /// To deal with the Gantry Master sync velocity plant problem
        /// </summary>
        private bool gantryMaster;

        /// <summary>
        /// carrier test model
        /// </summary>
        private SineTestModel _sineModel;

        #endregion fields
        #region methods

        /// <summary>
        /// Initialize identification model
        /// </summary>
        /// <param name="sineSweepData">parameters form user</param>
        /// <param name="table">frequency table without amplitude</param>
        /// <param name="cl1">2 x nominal current</param>
        /// <param name="sigOffsetSlope">offset ramp-up slope</param>
        /// <param name="isDualLoop">is the axis dual loop</param>
        /// <param name="isGantryMaster">is the axis gantry master</param>
        /// <param name="needUnwrap">is unwrap applicable to the phase result</param>
        /// <returns>true if init succeeded</returns>
        public bool Init(VelocitySineSweepDataModel sineSweepData, VelocityPlantFrequencyTableClass table, double cl1, double sigOffsetSlope, bool isDualLoop, bool isGantryMaster, bool needUnwrap = true)
        {
            // Init must run before InitControllerParams and BeforeFreqExperiment, which read the
            // bounds, offset, slope and mode flags stored here.
            this._sineSweepData = sineSweepData;
            this.FrequencyTable = table;
            // A new plant object replaces the old one, so UnwrapVandVP and SyncPlantAndTable work
            // on this instance from here on.
            this.plant = new VelocityPlantIdentClass();
            InvalidPlant = false;

            // Both CurrentLevel and the minimal-current setting are percentages, hence the two
            // divisions by 100. For example, a minimum of 10, a CurrentLevel of 50 and a cl1 of 20
            // give 10*50*20/10000 = 1.0, while iMaximal below gives 50*20/100 = 10.0.
            this.iMinimal = (SineSweepMinimalCurrent * sineSweepData.CurrentLevel * cl1) / (100.0 * 100.0);
            this.iMaximal = (sineSweepData.CurrentLevel * cl1) / 100.0;

            // Carrier and offset levels are percentages of cl1. With a cl1 of 20, an offset level
            // of 5 gives a signal offset of 1.0.
            this.carrierCurrentLevel = (sineSweepData.CarrierLevel * cl1) / 100.0;
            this.signalOffset = (sineSweepData.OffsetLevel * cl1) / 100.0;
            // The slope is the size of offset divided by sigOffsetSlope, so its sign never depends
            // on the offset's sign. An offset of 1.0 or -1.0 with sigOffsetSlope 0.5 gives 2.0
            // either way.
            this.signalOffsetSlope = Math.Abs((this.signalOffset / sigOffsetSlope));

            // This value holds only until InitControllerParams, which overwrites it from the
            // drive's CA[45] and CA[46] values.
            this.dualLoop = isDualLoop;
            this.isNeedUnwrap = needUnwrap;
            this.gantryMaster = isGantryMaster; 

            // Only new-plant runs that don't use a frequency table take the user's adaptive
            // flag directly. Every other mode takes it from CurrentSettings, where at most one of
            // the two flags can be true.
            if ((this.SineSweepData.SineSweepIdentificationMode == SineSweepIdentificationMode.NewPlant) && !this.SineSweepData.ExperimentFrequencies.ByFrequencyTable)
            {
                this.IsAdaptiveCurrent = this.SineSweepData.IsAdaptiveCurrent;
                this._currentFromTable = false;
            }
            else
            {
                this.IsAdaptiveCurrent = this.SineSweepData.CurrentSettings == CurrentSettings.AdaptiveCurrent;
                this._currentFromTable = this.SineSweepData.CurrentSettings == CurrentSettings.FromTable;
            }

            // Both collections are emptied so entries from an earlier sweep or carrier test don't
            // leak into this run. The InitControllerParams... methods rebuild them.
            this.controllerParams.Clear();
            this.controllerParamsBackup.Clear();

            // Init has no failing path and always reports success.
            return true;
        }


        #endregion methods
        #region props

        /// <summary>
        /// Gets parameters from user
        /// </summary>
        public VelocitySineSweepDataModel SineSweepData
        {
            // behavior query
            get
            {
                return this._sineSweepData;
            }
        }

        /// <summary>
        /// Gets open loop quality factor
        /// </summary>
        public int OpenLoopQualityFactor
        {
            // behavior query
            get
            {
                // The setting is read anew on every get, and the int cast drops any fractional
                // part.
                return (int)(EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopSineSweepSettings.OpenLoopMinQualityFunction);
            }
        }

        /// <summary>
        /// Gets closed loop quality factor
        /// </summary>
        public int CloseLoopQualityFactor
        {
            // behavior query
            get
            {
                return (int)(EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopSineSweepSettings.ClosedLoopMinQualityFunction);
            }
        }

        /// <summary>
        /// Gets open loop default frequency
        /// </summary>
        public double OpenLoopDefaultFrequency
        {
            // behavior query
            get
            {
                return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopSineSweepSettings.InitializedFrequency;
            }
        }

        /// <summary>
        /// Used by Init as a percentage of CurrentLevel to derive iMinimal.
        /// </summary>
        private int SineSweepMinimalCurrent
        {
            get
            {
                // Truncated to an int before Init uses it, so a fractional setting such as 10.7
                // acts as 10.
                return (int)(EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopSineSweepSettings.SineSweepMinCurrent);
            }
        }

        /// <summary>
        /// Gets closed loop default position controller bandwitdh
        /// </summary>
        public double CloseLoopPositionBandwidth
        {
            // behavior query
            get
            {
                return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopSineSweepSettings.ClosedPositionBandwidth;
            }
        }

        /// <summary>
        /// Gets closed loop default velocity bandwitdh
        /// </summary>
        public double CloseLoopVelocityBandwidth
        {
            // behavior query
            get
            {
                return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopSineSweepSettings.ClosedVelocityBandwidth;
            }
        }

        /// <summary>
        /// Gets default velocity filter
        /// </summary>
        public double CloseLoopVelocityFilter
        {
            // behavior query
            get
            {
                return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopSineSweepSettings.ClosedVelocityFilter;
            }
        }

        /// <summary>
        /// Get CycleTimeParameter
        /// </summary>        
        public virtual string CycleTimeParameter
        {
            // InitControllerParams sends this name to the drive, parses the reply as an int and
            // compares it with TS. Subclasses may override it to read another parameter.
            get
            {
                // behavior query
                return "WS[28]";
            }
        }

        /// <summary>
        /// Gets a value indicating the the identification loop type
        /// </summary>
        public virtual Loop IdentificationLoop
        {
            // behavior query
            get
            {
                // Virtual, so derived models can report another loop.
                return Loop.Velocity;
            }
        }

        /// <summary>
        /// Set by Init from its argument and then overwritten by InitControllerParams from the
        /// drive, which decides in the end.
        /// </summary>
        public bool DualLoop
        {
            get
            {
                return this.dualLoop;
            }

            set
            {
                this.dualLoop = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the need for unwrap on the test result
        /// <remark>the f7 f11 and f25 bit should not be set when <c ref="IsNeedUnwrap"/> is true</remark>
        /// </summary>
        public new bool IsNeedUnwrap
        {
            // Declared with new, so code holding this object as its base type reaches the base
            // member, not this field.
            get
            {
                return this.isNeedUnwrap;
            }

            set
            {
                this.isNeedUnwrap = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we are in Adaptive Current
        /// </summary>
        public bool IsAdaptiveCurrent
        {
            get
            {
                return isAdaptiveCurrent;
            }

            // Only Init sets this, from the rules in its mode branch.
            private set
            {
                isAdaptiveCurrent = value;
            }
        }

        /// <summary>
        /// Absolute carrier current that Init derives as CarrierLevel percent of cl1.
        /// </summary>
        public double CarrierCurrentLevel
        {
            get
            {
                return this.carrierCurrentLevel;
            }

            set
            {
                this.carrierCurrentLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets minimal bound after the adaptive current calculation
        /// </summary>
        public double IMinimal
        {
            // Lower bound for the adaptive amplitude: CalculateAmplitudeFactor clamps the factor
            // to at least IMinimal/INominal.
            get
            {
                return this.iMinimal;
            }

            set
            {
                this.iMinimal = value;
            }
        }

        /// <summary>
        /// Gets or sets maximal bound after the adaptive current calculation
        /// </summary>
        public double IMaximal
        {
            // Upper bound for the adaptive amplitude, and the amplitude used when a table entry is
            // -1 or INominal is zero.
            get
            {
                return this.iMaximal;
            }

            set
            {
                this.iMaximal = value;
            }
        }

        /// <summary>
        /// Gets or sets the frequency response table with the amplitudes if needed
        /// </summary>
        public override VelocityPlantFrequencyTableClass FrequencyTable
        {
            // Maps each frequency to the amplitude used for it. A value of -1 marks an entry still
            // waiting for an amplitude, which BeforeFreqExperiment fills unless the current comes
            // from the table.
            get
            {
                return this._frequencyTable;
            }

            set
            {
                this._frequencyTable = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is the initial controller avaliable
        /// </summary>
        public bool IsInitialControllerAvailible
        {
            get
            {
                // When the drive's own controller is used, no user gains are needed.
                if (this.SineSweepData.UseDriveController)
                {
                    return true;
                }

                // Gains are compared exactly with zero, so any nonzero velocity gain, even a tiny
                // one, counts as set.
                if (this.SineSweepData.VelocityControllerGain == 0.0d)
                {
                    return false;
                }

                // A zero position gain blocks only the position closed-loop mode; in other modes
                // it is accepted.
                if ((this.SineSweepData.PositionControllerGain == 0.0d) && (this.SineSweepData.SelectedControllerMode == ControllerMode.PositionCloseLoopController))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the socket number
        /// </summary>
        public int FreeSocketNumber
        {
            get
            {
                return this.freeSocketNumber;
            }

            set
            {
                this.freeSocketNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the nominal current
        /// </summary>
        public double INominal
        {
            // Base amplitude in adaptive mode: the first frequency uses it as is, later ones scale
            // it by the computed factor. A zero value makes CalculateAmplitudeFactor fail, and the
            // caller then uses iMaximal.
            get
            {
                return this.iNominal;
            }

            set
            {
                this.iNominal = value;
            }
        }

        /// <summary>
        /// Gets or sets the nominal velocity
        /// </summary>
        public double VNominal
        {
            // Target motion level that CalculateAmplitudeFactor divides by the measured motion to
            // get the factor.
            get
            {
                return this.vNominal;
            }

            set
            {
                this.vNominal = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the motor torque gain
        /// </summary>
        public double KtJ
        {
            get
            {
                return this.ktJ;
            }

            set
            {
                this.ktJ = value;
            }
        }

        #endregion props
        #region methods

        #region controller params methods

        /// <summary>
        /// Creates and reads backup params
        /// </summary>
        /// <param name="isMotorOn">Indicating whether the motor is currently on</param>
        /// <returns>true if reading succeeded</returns>
        public bool InitControllerParamsBackup(bool isMotorOn)
        {
            // The && chain stops at the first entry that can't be created, and every later
            // CreateWithDefaultValue call is skipped.
            bool res = true;
            // Subclass-specific entries come first. The hook returns nothing, so a failure inside
            // it doesn't set res.
            InitSpecificControllerParamsBackup();

            res = res && controllerParamsBackup.CreateWithDefaultValue("GS[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KP[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KI[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KP[3]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KG[1]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KG[64]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KG[127]");

            // These firmware and drive-type checks match the ones guarding RM, CA[69], MR[1] and
            // SE[8] in InitControllerParams, so those writes have backed-up values on the same
            // targets.
            if (this._targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                res = res && controllerParamsBackup.CreateWithDefaultValue("RM");
            }

            if (this._targetModel.FirmwareMainVersion >= NotationConventions.DalvedexFirmwareVersion)
            {
                // CA[68] is recorded only with the motor off, the same condition under which
                // InitControllerParams zeroes it.
                if (!isMotorOn)
                {
                    res = res && controllerParamsBackup.CreateWithDefaultValue("CA[68]");
                }

                res = res && controllerParamsBackup.CreateWithDefaultValue("CA[69]");
            }

            res = res && controllerParamsBackup.CreateWithDefaultValue("CA[27]");
            res = res && controllerParamsBackup.CreateWithDefaultValue(CurrentRefCommandName);
            res = res && controllerParamsBackup.CreateWithDefaultValue("CA[14]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("CA[15]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("ER[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("ER[3]");

            if (this.TargetModel.NGDriveType != HardwareType.emcNoDrive)
            {
                res = res && controllerParamsBackup.CreateWithDefaultValue("MR[1]");
            }

            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[1]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[3]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[4]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[5]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[6]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[7]");

            if (this.TargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                res = res && controllerParamsBackup.CreateWithDefaultValue("SE[8]");
            }

            // If any entry couldn't be created, nothing is read from the drive.
            if (!res)
            {
                return false;
            }

            // All entries are read in one pass. On failure the names that failed are joined with
            // commas and reported as a system error.
            if (!controllerParamsBackup.ReadAllFromDrive(true))
            {
                var failedParams = string.Join(",", controllerParamsBackup.ReadFailedParams);
                HandleError(null, MessageCategoryEnum.System, true, "GetParam", new[] { failedParams });
                return false;
            }

            // SE[1] is checked against the set of values valid for the firmware: 1 to 3 from
            // SineSweepUnitsFirmwareVersion on, 0 to 2 before it. Anything more than 0.1 away from
            // every member becomes the lowest member. For example, a read of 0 on newer firmware
            // becomes 1.0, while 2.05 is within 0.1 of 2 and is kept unchanged, not rounded.
            var units = (double)controllerParamsBackup.GetValueAsNumber("SE[1]", typeof(double));

            var version = this.TargetModel.FirmwareMainVersion;
            // With no firmware version known, the value read is kept as is.
            if (version != null)
            {
                if (version >= NotationConventions.SineSweepUnitsFirmwareVersion)
                {
                    if (!MathUtils.AlmostEqual(units, 1.0, 0.1) &&
                        !MathUtils.AlmostEqual(units, 2.0, 0.1) &&
                        !MathUtils.AlmostEqual(units, 3.0, 0.1))
                    {
                        units = 1.0;
                    }
                }
                else
                {
                    if (!MathUtils.AlmostEqual(units, 0.0, 0.1) &&
                        !MathUtils.AlmostEqual(units, 1.0, 0.1) &&
                        !MathUtils.AlmostEqual(units, 2.0, 0.1))
                    {
                        units = 0.0;
                    }
                }
            }

            // The backup then holds the checked SE[1] value instead of the raw one read.
            controllerParamsBackup.UpdateParamWithNumber("SE[1]", units);

            return true;
        }

        /// <summary>
        /// Initialize the controllerParamsBackup
        /// </summary>
        protected virtual void InitSpecificControllerParamsBackup()
        {
            // These calls ignore their results. Subclasses override this method to back up another
            // gain set.
            this.controllerParamsBackup.CreateWithDefaultValue("KV[1]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[2]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[3]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[4]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[5]");

            this.controllerParamsBackup.CreateWithDefaultValue("KV[10]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[15]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[20]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[25]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[30]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[35]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[40]");
            this.controllerParamsBackup.CreateWithDefaultValue("KV[45]");
        }

        /// <summary>
        /// Initialize the controllerParams, and upload all relevant params to drive
        /// </summary>
        /// <param name="isMotorOn">Indicating whether the motor is currently on</param>
        /// <returns>true if succeed</returns>
        public bool InitControllerParams(bool isMotorOn)
        {
            // The user's controller gains are zeroed only when the user's controller is chosen and
            // the motor is off. With the motor on, or with the drive controller, the running gains
            // are left as they are.
            if (!this.SineSweepData.UseDriveController && !isMotorOn)
            {
                InitSpecificControllerParams();
                this.controllerParams.UpdateParamWithNumber("KP[2]", 0);
                this.controllerParams.UpdateParamWithNumber("KI[2]", 0);
                this.controllerParams.UpdateParamWithNumber("KP[3]", 0);
                this.controllerParams.UpdateParamWithNumber("GS[2]", 0);
            }

            // The units value for a current signal comes from a base helper that depends on the
            // drive version.
            this.controllerParams.UpdateParamWithNumber("SE[1]", SineSweepUnitsValueByDriveVersion(SineTestUnits.Current));
            this.controllerParams.UpdateParamWithNumber("SE[4]", 0);
            // Offset and slope come from Init, so Init must already have run.
            this.controllerParams.UpdateParamWithNumber("SE[6]", this.signalOffset);
            this.controllerParams.UpdateParamWithNumber("SE[7]", this.signalOffsetSlope);

            //to bypass input stages
            this.controllerParams.UpdateParamWithNumber("TW[80]", 0);

            if (this._targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                this.controllerParams.UpdateParamWithNumber("RM", 0);
            }

            if (this._targetModel.FirmwareMainVersion >= NotationConventions.DalvedexFirmwareVersion)
            {
                if (!isMotorOn)
                {
                    this.controllerParams.UpdateParamWithNumber("CA[68]", 0);
                }

                // CA[69] is written only on firmware versions that back it up.
                this.controllerParams.UpdateParamWithNumber("CA[69]", 0);
            }

            // Tracking limits come from the user's sweep data.
            this.controllerParams.UpdateParamWithNumber("ER[2]", SineSweepData.TrackingLimits.ER2);
            this.controllerParams.UpdateParamWithNumber("ER[3]", SineSweepData.TrackingLimits.MaxPositionErrorER3);

            // to prevent brake
            if (this.TargetModel.NGDriveType != HardwareType.emcNoDrive)
            {
                this.controllerParams.UpdateParamWithNumber("MR[1]", 0);
            }

            //for stepping
            if (this.TargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                this.controllerParams.UpdateParamWithNumber("SE[8]", 0);
            }
            // for gantry
            string valAsString;
            DeviceErrorMessage deviceErrorMessage;
            // The PX=PX command runs only for a gantry master whose tracking limits ask for a
            // position reset. If it fails, the error is handled and nothing has been sent to the
            // drive yet.
            if (gantryMaster && SineSweepData.TrackingLimits.ResetPosition && !this.TargetModel.SendCommandCheckErr("PX=PX", out valAsString, out deviceErrorMessage, 500))
                {
                    this.HandleError(deviceErrorMessage, null);
                    return false;
                }

                // Every value staged above is sent in one call. Entries created after this point
                // are not part of that send.
                if (!controllerParams.SendAllParametersToDrive(true))
                {
                    return false;
                }

                // These entries are registered so they can be read from the drive later.
                // CalculateAmplitudeFactor reads WS[93] and WS[94], so this method must succeed
                // before the adaptive sweep starts.
                bool res = true;
                res = res && this.controllerParams.CreateWithDefaultValue("SE[2]");
                res = res && this.controllerParams.CreateWithDefaultValue("SE[3]");
                res = res && this.controllerParams.CreateWithDefaultValue("SE[5]");
                res = res && this.controllerParams.CreateWithDefaultValue("WS[91]");
                res = res && this.controllerParams.CreateWithDefaultValue("WS[92]");
                res = res && this.controllerParams.CreateWithDefaultValue("WS[93]");
                res = res && this.controllerParams.CreateWithDefaultValue("WS[94]");
                res = res && this.controllerParams.CreateWithDefaultValue("WS[95]");
                res = res && this.controllerParams.CreateWithDefaultValue("WS[96]");
                res = res && this.controllerParams.CreateWithDefaultValue("WS[100]");
                res = res && this.controllerParams.CreateWithDefaultValue("WS[101]");
                res = res && this.controllerParams.CreateWithDefaultValue("JV");
                res = res && this.controllerParams.CreateWithDefaultValue("TW[81]");
                res = res && this.controllerParams.CreateWithDefaultValue(CurrentRefCommandName);
                res = res && this.controllerParams.CreateWithDefaultValue("CA[14]");
                res = res && this.controllerParams.CreateWithDefaultValue("CA[15]");
                res = res && this.controllerParams.CreateWithDefaultValue("CA[45]");
                res = res && this.controllerParams.CreateWithDefaultValue("CA[46]");
                res = res && this.controllerParams.CreateWithDefaultValue("MF");

                if (!res)
                {
                    return false;
                }

                string valFromDrive;

                // Both reads must succeed. The out string is thrown away, because the values stay
                // in the collection for GetValueAsInt.
                if (!this.controllerParams.ReadParameterFromDrive("CA[45]", out valFromDrive) || !this.controllerParams.ReadParameterFromDrive("CA[46]", out valFromDrive))
                {
                    return false;
                }

                // The axis counts as dual loop when CA[45] and CA[46] differ, and this replaces
                // whatever Init stored.
                this.dualLoop = this.controllerParams.GetValueAsInt("CA[45]") != this.controllerParams.GetValueAsInt("CA[46]");

                string ret;
                string err;
                if (!this.TargetModel.SendCommandCheckErr("TS", out ret, out err, 2000))
                {
                    this.SendCommandFailed("TS", null, err);
                    return false;
                }

                // int.Parse throws a FormatException if the reply isn't an integer, and nothing
                // here catches it.
                var ts = int.Parse(ret);
                this.controllerParams.UpdateParamWithNumber("TS", ts);

                if (!this.TargetModel.SendCommandCheckErr(this.CycleTimeParameter, out ret, out err, 2000))
                {
                    this.SendCommandFailed(this.CycleTimeParameter, null, err);
                    return false;
                }

                var ws = int.Parse(ret);
                this.controllerParams.UpdateParamWithNumber(this.CycleTimeParameter, ws);

                // The hook learns whether TS equals the cycle-time value. The base hook always
                // returns true, so by default only the drive calls above can make this method
                // fail.
                if (!InitSpecificControllerParamsNotSendToDrive(ts == ws))
                {
                    return false;
                }
                return true;
        }

        /// <summary>
        /// Initialize the controllerParams
        /// </summary>
        protected virtual void InitSpecificControllerParams()
        {
            // Only KV[5] and KV[10] to KV[45] are zeroed. KV[1] to KV[4] keep their drive values
            // even though the backup records them.
            this.controllerParams.UpdateParamWithNumber("KV[5]", 0);

            this.controllerParams.UpdateParamWithNumber("KV[10]", 0);
            this.controllerParams.UpdateParamWithNumber("KV[15]", 0);
            this.controllerParams.UpdateParamWithNumber("KV[20]", 0);
            this.controllerParams.UpdateParamWithNumber("KV[25]", 0);
            this.controllerParams.UpdateParamWithNumber("KV[30]", 0);
            this.controllerParams.UpdateParamWithNumber("KV[35]", 0);
            this.controllerParams.UpdateParamWithNumber("KV[40]", 0);
            this.controllerParams.UpdateParamWithNumber("KV[45]", 0);
        }


        #endregion controller params methods
        /// <summary>
        /// Hook called at the end of InitControllerParams, after TS and the cycle-time value are
        /// read. The base version accepts every case.
        /// </summary>
        protected virtual bool InitSpecificControllerParamsNotSendToDrive(bool TSEqualsWS)
        {
            return true;
        }

        /// <summary>
        /// calls prior to every test
        /// </summary>
        /// <param name="freq">frequency</param>
        /// <returns>true if sucess</returns>
        public bool BeforeFreqExperiment(double freq)
        {
            // In adaptive mode every frequency gets a computed amplitude, whatever the table
            // already holds.
            if (this.isAdaptiveCurrent)
            {
                // The first key in the table's enumeration order has no earlier measurement to
                // scale from, so it gets INominal directly.
                if (freq == this.FrequencyTable.Table.Keys.First())
                {
                    this.FrequencyTable.Table[freq] = iNominal;
                }
                else
                {
                    double factor;
                    // Success scales INominal by the clamped factor; for example, an INominal of 2
                    // and a factor of 1.5 store 3.0.
                    switch (this.CalculateAmplitudeFactor(freq, out factor))
                    {
                        case ExperimentRetVal.Success:
                            this.FrequencyTable.Table[freq] = iNominal * factor;
                            break;
                        case ExperimentRetVal.Failure:
                            // On Failure the entry falls back to iMaximal if INominal is zero, and
                            // to INominal otherwise.
                            this.FrequencyTable.Table[freq] =
                                MathUtils.AlmostEqual(iNominal, 0.0, 0.0001)
                                    ? iMaximal
                                    : iNominal;
                            break;
                        case ExperimentRetVal.CriticalError:
                            // A critical read error leaves the table entry as it was and stops the
                            // sweep step.
                            return false;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // In fixed-current mode only entries marked -1 are filled, with iMaximal. When the
                // current comes from the table, every value, even -1, is left untouched.
                if (!_currentFromTable &&
                    MathUtils.AlmostEqual(this.FrequencyTable.Table[freq], -1.0,
                        0.0001))
                {
                    this.FrequencyTable.Table[freq] = this.iMaximal;
                }
            }

            return true;
        }

        /// <summary>
        /// calculates the amplitude factor. if it fails it calculates the last factor
        /// </summary>
        /// <param name="freq">frequency</param>
        /// <param name="factor">holds the result</param>
        /// <returns>true evev if the correct amplitude was not used. No mattere what result we got it is vold to use.</returns>
        public ExperimentRetVal CalculateAmplitudeFactor(double freq, out double factor)
        {
            string valFromDrive;

            // Both drive values must be readable. If either read fails, the error is reported and
            // the factor is 0 with a CriticalError result.
            if (!this.controllerParams.ReadParameterFromDrive("WS[93]", out valFromDrive))
            {
                this.HandleDriveError("WS[93]", valFromDrive, null);
                factor = 0.0;
                return ExperimentRetVal.CriticalError;
            }

            if (!this.controllerParams.ReadParameterFromDrive("WS[94]", out valFromDrive))
            {
                this.HandleDriveError("WS[94]", valFromDrive, null);
                factor = 0.0;
                return ExperimentRetVal.CriticalError;
            }

            var vMax = this.VNominal;
            // The measured motion is the magnitude of the two components times the frequency. For
            // example, components 3 and 4 give 5, and at 10 Hz that is 50; with a VNominal of 100
            // the factor is 2.
            var maxVel = Math.Sqrt((Math.Pow(this.controllerParams.GetValueAsDouble("WS[93]"), 2) + Math.Pow(this.controllerParams.GetValueAsDouble("WS[94]"), 2))) * freq;
            //if we got 0 position it means Fp is 0
            if (MathUtils.AlmostEqual(maxVel, 0.0, 0.0001))
            {
                factor = 0.0;
                return ExperimentRetVal.Failure;
            }

            factor = vMax / maxVel;

            // This check comes after the factor is computed but before the clamp, which divides by
            // INominal.
            if (MathUtils.AlmostEqual(iNominal, 0.0, 0.0001))
            {
                factor = 0.0;
                return ExperimentRetVal.Failure;
            }

            // Clamping to IMaximal/INominal and IMinimal/INominal keeps INominal*factor within
            // [IMinimal, IMaximal] for a positive INominal. For example, with IMaximal 10,
            // IMinimal 1 and INominal 2 the bounds are 5 and 0.5, so a factor of 8 becomes 5 and
            // gives an amplitude of 10.
            if (factor > iMaximal / iNominal)
            {
                factor = iMaximal / iNominal;
            }
            else if (factor < iMinimal / iNominal)
            {
                factor = iMinimal / iNominal;
            }

            return ExperimentRetVal.Success;
        }

        /// <summary>
        /// Synchronizes the plant and the frequency table after a frequency analysis fails (maybe due to to no bandwith fault)
        /// </summary>
        public void SyncPlantAndTable()
        {
            // The keys are copied to a list first, so entries can be removed without changing the
            // collection being looped over.
            List<double> freqs = this.FrequencyTable.Table.Keys.ToList();

            foreach (double freq in freqs)
            {
                // Keys are matched after casting to Freq. Only table rows with no stored plant
                // response are removed, and the plant is never changed.
                if (!this.plant.PlantResponse.Keys.Contains((Freq)freq))
                {
                    this.FrequencyTable.Table.Remove(freq);
                }
            }
        }

        /// <summary>
        /// Unwraps two responses based upon the previous one to get smoother phase
        /// </summary>
        /// <param name="freqResp">response we would like to unwrap</param>
        public void UnwrapVandVP(VelPlantFreqResponse freqResp)
        {
            // With no earlier response, each positive phase is shifted down once by 360, so 30
            // becomes -330. Zero and negative phases stay as they are.
            if (this.plant.PlantResponse.Count == 0) 
            {
                if (freqResp.Resp.Phase > 0)
                {
                    freqResp.Resp.Phase = freqResp.Resp.Phase - 360;
                }

                if (freqResp.RespVelPos.Phase > 0)
                {
                    freqResp.RespVelPos.Phase = freqResp.RespVelPos.Phase - 360;
                }
            }
            else
            {
                // newResp points to the same object as freqResp, so the caller's response is
                // changed in place.
                VelPlantFreqResponse newResp = freqResp;

                var prevResp = this.plant.PlantResponse.Last().Value;
                // RespVelPos is read through this cast, so the last stored response must be a
                // VelPlantFreqResponse.
                VelPlantFreqResponse oldResp = prevResp as VelPlantFreqResponse;

                // for close loop first playing with Velocity Response
                double diffPhase = newResp.Resp.Phase - prevResp.Resp.Phase;
                while(diffPhase > 180) diffPhase-=360;
                while (diffPhase < -180) diffPhase += 360;
                // The phase step is wrapped into [-180, 180] before it is added, so the new phase
                // lands within half a turn of the previous one. For example, a previous phase of
                // -170 and a new one of 175 give a step of 345, which wraps to -15, so the result
                // is -185.
                newResp.Resp.Phase = prevResp.Resp.Phase + diffPhase;

                // next is VelPos response
                double posVelDiffPhase = newResp.RespVelPos.Phase - oldResp.RespVelPos.Phase;
                while (posVelDiffPhase > 180) posVelDiffPhase -= 360;
                while (posVelDiffPhase < -180) posVelDiffPhase += 360;
                // The velocity-position phase is unwrapped the same way, against its own previous
                // value, not against the velocity phase.
                newResp.RespVelPos.Phase = oldResp.RespVelPos.Phase + posVelDiffPhase;

            }
        }
        #endregion methods
        /// <summary>
        /// All working state comes from Init or InitCarrierTest, not from the constructor.
        /// </summary>
        public VelocitySineSweepModel()
        {
        }

        #region PropertyChange
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Copying the handler to a local keeps it from becoming null if a subscriber leaves
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region FrequencyFailed

        public void OnFrequencyExperimentSucceded(double frequency)
        {
            // With no subscribers nothing is raised; otherwise the handlers receive the frequency
            // that succeeded.
            var handler = FrequencyExperimentSucceded;
            if (handler != null)
            {
                handler(this, new FrequencyExperimntEventArgs { Frequency = frequency });
            }
        }
        public void OnFrequencyExperimentFailed(double frequency)
        {
            // Same pattern as the success event, but for a frequency that failed.
            var handler = FrequencyExperimentFailed;
            if (handler != null)
            {
                handler(this, new FrequencyExperimntEventArgs { Frequency = frequency });
            }
        }
        #endregion
        #region Carrier Test

        /// <summary>
        /// Initialize carrier experiment model
        /// </summary>
        /// <param name="target">the target model</param>
        /// <param name="sineSweepData">the data that holds the experiment params that we need</param>
        /// <returns>a model to use with the carrier exception</returns>
        public SineTestModel InitCarrierTest(SingleAxisTargetModel target, VelocitySineSweepDataModel sineSweepData)
        {
            // This replaces the sweep data and target that any earlier Init set up.
            this._sineSweepData = sineSweepData;
            this.TargetModel = target;
            this._sineModel = new SineTestModel();
            this._sineModel.Frequency = sineSweepData.CarrierFrequency;
            // Carrier amplitude and offset are passed as fractions, percent divided by 100, not
            // scaled by a current as in Init. For example, a CarrierLevel of 30 gives 0.3.
            this._sineModel.Amplitude = sineSweepData.CarrierLevel / 100.0;
            this._sineModel.Offset = sineSweepData.OffsetLevel / 100.0;
            this._sineModel.TargetModel = target;

            // Emptied so the carrier backup and parameter methods start from a clean set.
            this.controllerParams.Clear();
            this.controllerParamsBackup.Clear();

            // The same instance is kept in _sineModel, so StopCarrierTest can restore its
            // parameters later.
            return this._sineModel;
        }

        /// <summary>
        /// Creates and reads backup params
        /// </summary>
        /// <returns>true if succeed</returns>
        public bool InitCarrierTestControllerParamsBackup()
        {
            // Same pattern as InitControllerParamsBackup. It adds UM and always includes CA[68]
            // and CA[69] whatever the firmware or motor state, and it leaves out the KG entries
            // and MR[1].
            bool res = true;
            InitSpecificControllerParamsBackup();

            res = res && controllerParamsBackup.CreateWithDefaultValue("GS[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KP[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KI[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("KP[3]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("UM");

            if (this._targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                res = res && controllerParamsBackup.CreateWithDefaultValue("RM");
            }

            res = res && controllerParamsBackup.CreateWithDefaultValue("CA[68]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("CA[69]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("CA[27]");
            res = res && controllerParamsBackup.CreateWithDefaultValue(CurrentRefCommandName);
            res = res && controllerParamsBackup.CreateWithDefaultValue("CA[14]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("CA[15]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("ER[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("ER[3]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[1]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[2]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[3]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[4]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[5]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[6]");
            res = res && controllerParamsBackup.CreateWithDefaultValue("SE[7]");

            if (this.TargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                res = res && controllerParamsBackup.CreateWithDefaultValue("SE[8]");
            }

            if (!res)
            {
                return false;
            }

            // On a read failure the failed parameter names are reported as a system error and
            // false is returned.
            if (!controllerParamsBackup.ReadAllFromDrive(true))
            {
                var failedParams = string.Join(",", controllerParamsBackup.ReadFailedParams);
                HandleError(null, MessageCategoryEnum.System, true, "GetParam", new[] { failedParams });
                return false;
            }

            // SE[1] goes through the same firmware-based check: any value more than 0.1 from every
            // valid member becomes 1.0 on newer firmware and 0.0 on older.
            var units = (double)controllerParamsBackup.GetValueAsNumber("SE[1]", typeof(double));

            var version = this.TargetModel.FirmwareMainVersion;
            if (version != null)
            {
                if (version >= NotationConventions.SineSweepUnitsFirmwareVersion)
                {
                    if (!MathUtils.AlmostEqual(units, 1.0, 0.1) &&
                        !MathUtils.AlmostEqual(units, 2.0, 0.1) &&
                        !MathUtils.AlmostEqual(units, 3.0, 0.1))
                    {
                        units = 1.0;
                    }
                }
                else
                {
                    if (!MathUtils.AlmostEqual(units, 0.0, 0.1) &&
                        !MathUtils.AlmostEqual(units, 1.0, 0.1) &&
                        !MathUtils.AlmostEqual(units, 2.0, 0.1))
                    {
                        units = 0.0;
                    }
                }
            }

            controllerParamsBackup.UpdateParamWithNumber("SE[1]", units);

            return true;
        }

        /// <summary>
        /// Initialize the controllerParams for the carrier test, and upload all relevant params to drive
        /// </summary>
        /// <returns>true if succeed</returns>
        public bool InitCarrierTestControllerParams()
        {
            // Unlike InitControllerParams, the carrier setup zeroes the KV gains and the four user
            // gains no matter what controller or motor state is in effect.
            InitSpecificControllerParams();
            //position and integrator are disabled:
            this.controllerParams.UpdateParamWithNumber("KP[2]", 0);
            this.controllerParams.UpdateParamWithNumber("KI[2]", 0);
            this.controllerParams.UpdateParamWithNumber("KP[3]", 0);
            this.controllerParams.UpdateParamWithNumber("GS[2]", 0);

            //to bypass input stages
            this.controllerParams.UpdateParamWithNumber("TW[80]", 0);

            if (this._targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                this.controllerParams.UpdateParamWithNumber("RM", 0);
            }

            // CA[68] and CA[69] are zeroed with no firmware or motor check, matching the
            // unconditional backup of both.
            this.controllerParams.UpdateParamWithNumber("CA[68]", 0);
            this.controllerParams.UpdateParamWithNumber("CA[69]", 0);

            this.controllerParams.UpdateParamWithNumber("ER[2]", SineSweepData.TrackingLimits.ER2);
            this.controllerParams.UpdateParamWithNumber("ER[3]", SineSweepData.TrackingLimits.MaxPositionErrorER3);

            // to prevent brake
            if (this.TargetModel.NGDriveType != HardwareType.emcNoDrive)
            {
                this.controllerParams.UpdateParamWithNumber("MR[1]", 0);
            }

            //for stepping
            if (this.TargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                this.controllerParams.UpdateParamWithNumber("SE[8]", 0);
            }

            // The result depends only on the send. Nothing is read back, and no SE[4] to SE[7]
            // values are set for the carrier test.
            if (!controllerParams.SendAllParametersToDrive(true))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// restore backup parameters names back to drive and stops the experiment
        /// </summary>
        public void StopCarrierTest()
        {
            // Backed-up drive values are restored first, then the sine model's own test values.
            // Running is cleared last.
            RestoreBackupParams();

            // If InitCarrierTest never ran, only the backup restore takes place.
            if (this._sineModel != null)
            {
                this._sineModel.RestoreTestParams();
                this._sineModel.Running = false;
            }
        }
        #endregion
    }
}
