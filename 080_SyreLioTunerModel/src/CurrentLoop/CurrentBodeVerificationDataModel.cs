/*
 * Sets up a drive for a current-loop frequency-response verification run. Init clears the working
 * command containers, then InitCurrentControllerParams records backups of the current-controller
 * parameters, reads them from the drive, builds overrides and sends them. Next an XA[5] round trip
 * waits for the loop, and profile parameters are backed up, overridden and sent. The run settings
 * are stored only after all of this succeeds. During the run, UnwrapVandVP keeps each new phase
 * point continuous with the last point stored in Plant.PlantResponse, and
 * OnFrequencyExperimentSucceded notifies listeners.
 */
using System;
using System.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Tuner.A;
using SyreLio.Target.Model;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.Model.Velocity_Position;
using System.Windows.Forms;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Tuner.Model.CurrentLoop
{
    /// <summary>
    /// Represents the overall model for the current bode verification tool.
    /// </summary>
    public class CurrentBodeVerificationDataModel : CurrentPlantBaseModel
    {
        /// <summary>
        /// Raised by OnFrequencyExperimentSucceded with EventArgs.Empty.
        /// </summary>
        public event EventHandler FrequencyExperimentSuccededEvent;

        #region Public members

        /// <summary>
        /// Gets the current controller frequency response.
        /// </summary>
        public CurrentPlantIdentClass Plant;

        /// <summary>
        /// Filled by Init from numberOfPoints. It stays at its previous value if Init fails.
        /// </summary>
        public int FrequencyArrayCapacity { get; private set; }

        public double MinFrequency { get; private set; }

        public double MaxFrequency { get; private set; }

        public int PAResolution { get; private set; }

        public ActivePhaseEnum Phase { get; private set; }

        public double CurrentLevel { get; private set; }

        public double CurrentOffset { get; private set; }

        public bool IsFixedCuerrent { get; private set; }

        public bool InvalidPlant { get; set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Needs EASApplicationContext.Instance and its default settings to be available when the
        /// model is constructed.
        /// </summary>
        public CurrentBodeVerificationDataModel()
        {
            SyreLio.Settings.Model.Tuner.CurrentClosedLoopIdSettings settings = 
                EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.CurrentClosedLoopIdSettings;
            PAResolution = settings.PAResolution;
        }

        #endregion

        #region Public members        

        /// <summary>
        /// Initializes a new current plant measurement process.
        /// </summary>
        /// <param name="currentLevel">The current level (in percentage).</param>
        /// <param name="phase">The active phase.</param>
        /// <param name="startFrequency">The lower frequency.</param>
        /// <param name="endFrequency">The higher frequency.</param>
        /// <param name="numberOfPoints">The number of points.</param>
        /// <param name="currentOffset">The current offset (in percentage of the peak current).</param>
        /// <param name="isFixedCurrent">True - the current will be fixed for the measured frequencies.</param>
        /// <param name="isSerialExclusive">False - serial exclusive mode is set on the drive.</param>
        public bool Init(int currentLevel, int phase,
            float startFrequency, float endFrequency,
            int numberOfPoints, int currentOffset, bool isFixedCurrent, bool isSerialExclusive)
        {
            // Stored first because InitCurrentControllerParams reads CurrentOffset to compute
            // SE[6] and SE[7].
            CurrentOffset = currentOffset;

            // Clearing the working sets stops overrides from an earlier Init from being sent
            // again.
            CurrentControllerParams.Clear();
            ProfileParams.Clear();

            // A false result ends Init before the wait and before any profile parameter is
            // touched.
            if(!InitCurrentControllerParams(isSerialExclusive))
                return false;

            string message;
            string response;
            // Wait for the loop to exit the NL savings.
            TargetModel.SendCommandCheckErr("XA[5]=XA[5]", out message, out response, 500);

            if (!InitProfileParams())
                return false;

            // Profile overrides are sent only after the wait above.
            if (!ProfileParams.SendAllParametersToDrive(true))
                return false;

            // Run settings are assigned only after every send succeeded, so a failed Init leaves
            // the previous values.
            CurrentLevel = currentLevel;
            // The integer is cast without a range check, so any value becomes an ActivePhaseEnum.
            Phase = (ActivePhaseEnum)phase;
            MinFrequency = startFrequency;
            MaxFrequency = endFrequency;
            FrequencyArrayCapacity = numberOfPoints;
            IsFixedCuerrent = isFixedCurrent;
            
            return true;
        }

        /// <summary>
        /// Works in two passes. First, every parameter that will be changed is registered in the
        /// backup, depending on firmware version, analog socket and the Dalvedex flag, and read
        /// from the drive. Then the overrides are written into CurrentControllerParams and sent
        /// together. Chaining with &amp;&amp; stops further registrations after the first failure.
        /// </summary>
        protected bool InitCurrentControllerParams(bool isSerialExclusive)
        {
            bool res = true;

            // A socket number of 0 means no analog DC source, so no CA[4x] parameter is involved.
            // Otherwise the name is built by appending the digit, e.g. socket 3 gives CA[43].
            int socketNumberForDC = GetAnalogSensorSocketForDC();
            bool isFluteDrive = ModelUtils.IsFluteDrive(TargetModel);
            if (socketNumberForDC != 0)
            {
                res = res && CurrentControllerParamsBackup.CreateWithDefaultValue(String.Format("CA[4{0}]", socketNumberForDC));
            }

            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("TS");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("CA[17]");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("CA[53]");
            if (_targetModel.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
            {
                res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("FF[4]");
            }

            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("SE[1]");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("SE[2]");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("SE[3]");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("SE[4]");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("SE[5]");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("SE[6]");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("SE[7]");
            res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("XA[5]");

            if (_targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("RM");
            }

            if (TargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("SE[8]");
            }

            // On Dalvedex firmware these four parameters are neither backed up nor overridden
            // below.
            if (!DalvedexFirmwareVersion)
            {
                res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("CA[68]");
                res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("CA[69]");
                res = res && CurrentControllerParamsBackup.CreateWithDefaultValue(this.CurrentRefCommandName);
                res = res && CurrentControllerParamsBackup.CreateWithDefaultValue("MR[1]");
            }

            if (!res)
                return false;

            // When no drive is connected, res stays true and the backups keep their default
            // values.
            if (TargetModel != null && TargetModel.Connected)
                res = CurrentControllerParamsBackup.ReadAllFromDrive(true);
            if (!res)
                return false;


            // The interpolated-commutation override goes only into the working set. The backup
            // keeps the original value of 1.
            if (CurrentControllerParamsBackup.GetValueAsInt("CA[17]") == 1 && 
                TargetModel != null && 
                TargetModel.Connected &&
                TargetModel.FirmwareMainVersion < NotationConventions.CommutationMethodFirmwareVersion &&
                (int)TargetModel.GetValueOfParam("CA", 20, false) == 0)
            {
                //FILC - Set Interpolated Commutation
                CurrentControllerParams.UpdateParamWithNumber("CA[17]", 2);
            }

            // The backed-up SE[1] is normalized to a recognized unit within 0.1. Newer firmware
            // accepts Current, Velocity or Position, and older firmware accepts Current or
            // Velocity; any other value becomes Current. With no firmware version, the value read
            // is kept.
            double seSine = (double)CurrentControllerParamsBackup.GetValueAsNumber("SE[1]", typeof(double));
            Version version = TargetModel.FirmwareMainVersion;
            if (version != null)
            {
                if (version >= NotationConventions.SineSweepUnitsFirmwareVersion)
                {
                    if (!MathUtils.AlmostEqual(seSine, (float)SineTestUnits.Current, 0.1) &&
                        !MathUtils.AlmostEqual(seSine, (float)SineTestUnits.Velocity, 0.1) &&
                        !MathUtils.AlmostEqual(seSine, (float)SineTestUnits.Position, 0.1))
                        seSine = (float)SineTestUnits.Current;
                }
                else
                {
                    if (!MathUtils.AlmostEqual(seSine, (float)SineTestUnits.Current, 0.1) && 
                        !MathUtils.AlmostEqual(seSine, (float)SineTestUnits.Current, 0.1) &&
                        !MathUtils.AlmostEqual(seSine, (float)SineTestUnits.Velocity, 0.1))
                        seSine = (float)SineTestUnits.Current;
                }
            }
            CurrentControllerParamsBackup.UpdateParamWithNumber("SE[1]", seSine);

            if (socketNumberForDC != 0)
                // Analog input to trajectory disabled.
                CurrentControllerParams.UpdateParamWithNumber(string.Format("CA[4{0}]", socketNumberForDC), 0);

            if (isFluteDrive)
                // Position reference source = no reference.
                CurrentControllerParams.UpdateParamWithNumber("CA[28]", 0);

            CurrentControllerParams.UpdateParamWithNumber("CA[53]", 0);
            
            if (_targetModel.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
            {
                CurrentControllerParams.UpdateParamWithNumber("FF[4]", 0);
            }
            // The unit code for Current is chosen for the connected firmware through
            // SineSweepUnitsValueByDriveVersion.
            CurrentControllerParams.UpdateParamWithNumber("SE[1]", SineSweepUnitsValueByDriveVersion(SineTestUnits.Current));

            //No offset
            CurrentControllerParams.UpdateParamWithNumber("SE[4]", 0);
            // The offset is a percentage of peak current CL[1]. Example: offset 20 with peak 10
            // gives SE[6] = 2 and SE[7] = |2 / 0.1| = 20. The unboxing cast requires a boxed
            // float.
            object peakcurrent = TargetModel.GetBestValueOfParamByFullName("CL[1]");
            double newValue = CurrentOffset / 100d * (float)peakcurrent;
            CurrentControllerParams.UpdateParamWithNumber("SE[6]", newValue);
            CurrentControllerParams.UpdateParamWithNumber("SE[7]", Math.Abs(newValue / 0.1));

            CurrentControllerParams.UpdateParamWithNumber("UM", 3);// Trajectory mode
            CurrentControllerParams.UpdateParamWithNumber("TW[80]", 0);// Trajectory offset

            // CA[68], CA[69] and MR[1] are sent only when they were backed up, which is not the
            // case on Dalvedex firmware.
            if (!DalvedexFirmwareVersion)
            {
                CurrentControllerParams.UpdateParamWithNumber("CA[68]", 0);// Positive Peak current
                CurrentControllerParams.UpdateParamWithNumber("CA[69]", 0);// Negative Peak currents
            }

            if (_targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                CurrentControllerParams.UpdateParamWithNumber("RM", 0);
            }

            // MR[1] is only overridden on drives whose NGDriveType is set. Its backup was
            // registered under the Dalvedex condition alone.
            if (TargetModel.NGDriveType != default(HardwareType) && !DalvedexFirmwareVersion)
            {
                //Disable the Regen Resistor
                CurrentControllerParams.UpdateParamWithNumber("MR[1]", 0);
            }

            if (TargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                CurrentControllerParams.UpdateParamWithNumber("SE[8]", 0);
            }

            // XA[5] is set to 1 only when isSerialExclusive is false.
            if (!isSerialExclusive)
                //Serial exclusive
                CurrentControllerParams.UpdateParamWithNumber("XA[5]", 1);
            // Returns whether all overrides reached the drive.
            return CurrentControllerParams.SendAllParametersToDrive(true);
        }

        /// <summary>
        /// Unwraps the phase of a frequency response in the VandVP collection
        /// </summary>
        /// <param name="freqResp">The freq resp.</param>
        public void UnwrapVandVP(CurrentPlantFreqResponse freqResp)
        {
            // The new phase is shifted by multiples of 360 so it lies within 180 degrees of the
            // last stored point. Example: previous 170 and current -175 give delta -345, which
            // becomes 15, so the phase is stored as 185. The first point is left as is. Plant must
            // be set. If freqResp is already the last entry, delta is zero and nothing changes.
            double currentPhase;
            double previousphase = 0;
                currentPhase = freqResp.Resp.Phase;

            if (Plant.PlantResponse.Count > 0)
                previousphase = Plant.PlantResponse.Last().Value.Resp.Phase;

            double delta;

            if (Plant.PlantResponse.Count > 0)
            {
                delta = currentPhase - previousphase;

                while (delta > 180)
                    delta -= 360;
                while (delta < -180)
                    delta += 360;

                currentPhase = previousphase + delta;
            }

            freqResp.Resp.Phase = currentPhase;
        }

        #endregion

        #region Events

        public void OnFrequencyExperimentSucceded()
        {
            if (FrequencyExperimentSuccededEvent != null)
            {
                FrequencyExperimentSuccededEvent(this, EventArgs.Empty);
            }
        }        

        #endregion
    }
}
