/*
 * Runs one point-by-point frequency sweep on the drive, checking a velocity or position loop. Init
 * stores the frequency table and data model, derives PL1 and empties both parameter sets.
 * InitControllerParamsBackup then reads and saves every drive parameter the sweep touches, and
 * InitControllerParams writes the sweep settings to the drive. For each frequency,
 * BeforeFreqExperiment picks the excitation amplitude and UnwrapVandVP keeps the measured phase
 * continuous with the last stored plant response. The caller raises
 * FrequencyExperimentSuccededEvent through OnFrequencyExperimentSucceded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.Properties;
using DraleLix.Drive.EASComponents;
using MessageCategoryEnum = SyreLio.ErrorProcessing.MessageCategoryEnum;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityPositionBodeVerificationLoopModel : BaseModelWithVelocityPlant
    {
        #region Events

        /// <summary>
        /// Raised only through OnFrequencyExperimentSucceded, with empty event args.
        /// </summary>
        public event EventHandler FrequencyExperimentSuccededEvent;

        #endregion Events

        #region Properties

        public VelocityPositionBodeVerificationDataModel DataModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Percentage of the current limit written to PL[1] by InitControllerParams; set only in
        /// Init.
        /// </summary>
        public double PL1
        {
            get;
            private set;
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Must run before the two InitControllerParams methods, because it empties both parameter
        /// sets they fill. With cl1 = 20 and CurrentLimit = 50, PL1 = 20 * 50 / 100 = 10.
        /// </summary>
        public void Init(VelocityPlantFrequencyTableClass table, VelocityPositionBodeVerificationDataModel dataModel, double cl1)
        {
            FrequencyTable = table;
            DataModel = dataModel;
            PL1 = cl1*dataModel.CurrentLimit / 100;
            controllerParams.Clear();
            controllerParamsBackup.Clear();
        }

        /// <summary>
        /// Registers each parameter the sweep will change, reads them all from the drive, and
        /// cleans up the SE[1] value that was read. Returns false if any registration or any read
        /// fails.
        /// </summary>
        public bool InitControllerParamsBackup(bool isMotorOn)
        {
            var ret = true;

            if (this._targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                // The "ret &&" chain short-circuits: after the first failed registration, no later
                // parameter is registered.
                ret = ret && controllerParamsBackup.CreateWithDefaultValue("RM");
            }

            if (this._targetModel.FirmwareMainVersion >= NotationConventions.DalvedexFirmwareVersion)
            {
                // CA[68] is saved only when the motor is off, which matches InitControllerParams
                // writing it only in that case.
                if (!isMotorOn)
                    ret = ret && controllerParamsBackup.CreateWithDefaultValue("CA[68]");
                ret = ret && controllerParamsBackup.CreateWithDefaultValue("CA[69]");
            }


            //Store Previous parameteres to be used for the first Idc
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("CA[27]");  //CA[27]: Id Command
            ret = ret && controllerParamsBackup.CreateWithDefaultValue(CurrentRefCommandName);
            //Backup gain solution
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("CA[14]");  //CA 14: PK Gain
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("CA[15]");  //CA 15: PKP Extended gain
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("PL[1]");  //PL[1]: Position Limit

            if (TargetModel.NGDriveType != HardwareType.Not_Defined)
            {
                ret = ret && controllerParamsBackup.CreateWithDefaultValue("MR[1]");
            }

            //Backup the params we are going to change for the bode:
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("SE[1]");
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("SE[2]");
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("SE[3]");
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("SE[4]");
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("SE[5]");
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("SE[6]");
            ret = ret && controllerParamsBackup.CreateWithDefaultValue("SE[7]");

            if (TargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                ret = ret && controllerParamsBackup.CreateWithDefaultValue("SE[8]");
            }

            // Stops before any drive read if a registration failed.
            if (!ret)
                return false;

            //Read All the parameters and save their values in order to return them at the end
            // In case of not successful read, fail the action and return false immediately.
            if (!controllerParamsBackup.ReadAllFromDrive(true))
            {
                // The failed parameter names are joined into the error message, for example
                // "SE[3], SE[5]".
                string failedParams = String.Join(", ", controllerParamsBackup.ReadFailedParams);
                HandleError(null, MessageCategoryEnum.ErrorsThatShouldNotOccurInUse, true, "GetParam", failedParams);
                return false;
            }

            // A saved SE[1] that is not within 0.1 of a unit code the firmware knows is replaced
            // by a default, so a stray value is never restored. Newer firmware falls back to
            // Current, older firmware to Encoder. When the firmware version is null, the value is
            // kept as read.
            double readSineSweepUnits = (double)controllerParamsBackup.GetValueAsNumber("SE[1]", typeof(double));
            Version driveFirmwareVersion = TargetModel.FirmwareMainVersion;
            if (driveFirmwareVersion != null)
            {
                if (driveFirmwareVersion >= NotationConventions.SineSweepUnitsFirmwareVersion)
                {
                    if (!MathUtils.AlmostEqual(readSineSweepUnits, (int)SineTestUnits.Current, 0.1) &&
                        !MathUtils.AlmostEqual(readSineSweepUnits, (int)SineTestUnits.Velocity, 0.1) &&
                        !MathUtils.AlmostEqual(readSineSweepUnits, (int)SineTestUnits.Position, 0.1))
                        readSineSweepUnits = (int)SineTestUnits.Current;
                }
                else
                {
                    if (!MathUtils.AlmostEqual(readSineSweepUnits, (int)SineTestUnitsOld.Encoder, 0.1) &&
                        !MathUtils.AlmostEqual(readSineSweepUnits, (int)SineTestUnitsOld.Velocity, 0.1) &&
                        !MathUtils.AlmostEqual(readSineSweepUnits, (int)SineTestUnitsOld.Current, 0.1))
                        readSineSweepUnits = (int)SineTestUnitsOld.Encoder;
                }
            }

            // Writes the cleaned SE[1] back into the backup set, replacing the raw value read from
            // the drive.
            controllerParamsBackup.UpdateParamWithNumber("SE[1]", readSineSweepUnits);

            return true;
        }

        /// <summary>
        /// Fills controllerParams with the sweep settings and sends them to the drive in one batch.
        /// The version and hardware checks are the same ones that decided what
        /// InitControllerParamsBackup saved. Returns false when sending fails.
        /// </summary>
        public bool InitControllerParams(bool isMotorOn)
        {
            //Set the params which should change during the sweep

            SineTestUnits newSignalInputType = DataModel.LoopMode == Loop.Position ? SineTestUnits.Position : SineTestUnits.Velocity;
            controllerParams.UpdateParamWithNumber("SE[1]", SineSweepUnitsValueByDriveVersion(newSignalInputType));
            //SE[1]: Signal Input - 2: Velocity, 3: External
            controllerParams.UpdateParamWithNumber("SE[4]", 0);
            // SE[4]: Range (0 For now)
            controllerParams.UpdateParamWithNumber("SE[6]", DataModel.VelocityOffset);
            // SE[6]: Offset
            int siseSlopeTime = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.
                    VelocityBodeVerificationSettings.VelocitySlopeTime;
            
            // The slope value is a magnitude: an offset of -200 with a slope time of 3 gives 600.
            controllerParams.UpdateParamWithNumber("SE[7]", Math.Abs(DataModel.VelocityOffset * siseSlopeTime));
            // SE[7]: SiseSlopeTime 

            //Config Only
            if (!isMotorOn)
            {
                // UM is written only when the motor is off: 5 for position loop, 2 for velocity
                // loop.
                controllerParams.UpdateParamWithNumber("UM", DataModel.LoopMode == Loop.Position ? 5 : 2);
            }
            controllerParams.UpdateParamWithNumber("TW[80]", 0);
            //Reverence mode:
            if (this._targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
            {
                controllerParams.UpdateParamWithNumber("RM", 0);
            }

            if (this._targetModel.FirmwareMainVersion >= NotationConventions.DalvedexFirmwareVersion)
            {
                if (!isMotorOn)
                    controllerParams.UpdateParamWithNumber("CA[68]", 0);
                controllerParams.UpdateParamWithNumber("CA[69]", 0);
            }
            controllerParams.UpdateParamWithNumber("PL[1]", PL1);  //PL[1]: Position Limit

            if (TargetModel.NGDriveType != HardwareType.Not_Defined)
            {
                controllerParams.UpdateParamWithNumber("MR[1]", 0);
            }

            if (TargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                controllerParams.UpdateParamWithNumber("SE[8]", 0);
            }

            // Nothing reaches the drive until this call; the updates above only stage values.
            if (!controllerParams.SendAllParametersToDrive(true))
            {
                return false;
            }

            return true;
        }

        public override int GetTimeStep()
        {
            // The sample time depends on which loop is being checked.
            return TunerParamsModel.GetSampleTime(DataModel.LoopMode, _targetModel);
        }

        /// <summary>
        /// Stores the amplitude for freq in the frequency table before that point is measured. In
        /// fixed mode this is DataModel.Amplitude. Otherwise the amplitude shrinks as freq rises
        /// above the table's first key. An empty table makes First throw.
        /// </summary>
        public void BeforeFreqExperiment(double freq)
        {
            if (!DataModel.IsFixedAmplitude)
            {
                var atArcFreq = 0.0;
                // With first key 10, freq 50 and Amplitude 100, the ratio is 0.2: velocity gets
                // 20, position gets 4. At freq 200 the ratio 0.05 is clamped to 0.1: velocity gets
                // 10, position gets 1.
                var ratioSquare = Math.Max(FrequencyTable.Table.Keys.First() / freq, 0.1);
                atArcFreq = DataModel.Amplitude*ratioSquare;

                // Position mode applies the ratio a second time.
                if (DataModel.LoopMode == Loop.Position)
                {
                    atArcFreq = atArcFreq*ratioSquare;
                }

                FrequencyTable.Table[freq] = atArcFreq;
            }
            else
            {
                FrequencyTable.Table[freq] = DataModel.Amplitude;
            }
        }

        /// <summary>
        /// Invoke the FrequencyExperimentSuccededEvent Event
        /// </summary>
        public void OnFrequencyExperimentSucceded()
        {
            // The null check avoids an exception when no handler is attached.
            if (FrequencyExperimentSuccededEvent != null)
                FrequencyExperimentSuccededEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unwrap V and VP to be continuous
        /// </summary>
        public void UnwrapVandVP(VelPlantFreqResponse freqResp)
        {
            // Shifts the new phase by whole turns of 360 degrees so it lies within 180 degrees of
            // the last entry in plant.PlantResponse. Velocity mode adjusts Resp; position mode
            // adjusts RespPosition. The first point, with an empty plant response, is left
            // unchanged.
            double phase;
            double prevPhase = 0;

            if (DataModel.LoopMode == Loop.Velocity)
            {
                phase = freqResp.Resp.Phase;
                if (plant.PlantResponse.Count > 0)
                {
                    KeyValuePair<Freq, IFreqResp> prevFreqResp = plant.PlantResponse.Last();
                    prevPhase = prevFreqResp.Value.Resp.Phase;
                }
            }
            else
            {
                phase = freqResp.RespPosition.Phase;
                if (plant.PlantResponse.Count > 0)
                {
                    KeyValuePair<Freq, IFreqResp> prevFreqResp = plant.PlantResponse.Last();
                    // In position mode, the stored entries must be VelPlantFreqResponse for
                    // RespPosition to be read.
                    prevPhase = (prevFreqResp.Value as VelPlantFreqResponse).RespPosition.Phase;
                }
            }

            if (plant.PlantResponse.Count > 0)
            {
                // With previous -170 and new 175, the delta of 345 wraps to -15, so the phase
                // becomes -185.
                double deltaPhase = phase - prevPhase;
                while (deltaPhase > 180) deltaPhase -= 360;
                while (deltaPhase < -180) deltaPhase += 360;
                phase = prevPhase + deltaPhase;
            }

            if (DataModel.LoopMode == Loop.Velocity)
            {
                freqResp.Resp.Phase = phase;
            }
            else
            {
                freqResp.RespPosition.Phase = phase;
            }
        }

        #endregion Public methods
    }
}
