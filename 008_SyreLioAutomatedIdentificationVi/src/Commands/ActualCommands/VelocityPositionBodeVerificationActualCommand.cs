using System;
using System.Linq;
using System.Numerics;
using System.Threading;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands.ActualCommands
{
    /// <summary>
    /// Closed-loop Bode verification: at each frequency between the experiment's start and end
    /// frequency the sine generator drives the loop's command with the experiment's amplitude, and
    /// the drive's measured components of the velocity (WS[95], WS[96]) or of the position (WS[93],
    /// WS[94]) over that amplitude give the loop's response. The result joins the velocity plants
    /// as a scan of the loop; a stop keeps what was measured, an abort drops it.
    /// </summary>
    public class VelocityPositionBodeVerificationActualCommand : VelocityActualCommand
    {
        private const int MeasuredPeriods = 5;
        private const int MinWait = 50;
        private const int MaxWait = 5000;

        private readonly VelocityPositionBodeVerificationDataModel _bodeData;

        public VelocityPositionBodeVerificationActualCommand(VelocityGeneralDataModel generalData, VelocityPositionBodeVerificationDataModel bodeData,
                                                             AutomatedIdentificationExperimentProcessModel processModel, RecorderToolModel recorderModel,
                                                             VelocityExperimentConfigModel config)
            : base(generalData, processModel, recorderModel, config)
        {
            _bodeData = bodeData;
        }

        protected override VelocityPlantIdentWrapper RunExperiment(SingleAxisTargetModel target)
        {
            bool velocityLoop = _bodeData.LoopMode == Loop.Velocity;
            VelocityPlantIdentClass plant = new VelocityPlantIdentClass
            {
                IdentType = VelocityAndPositionLoopTunerPlantIdentMethods.FreqResp,
                SampleTime = TunerParamsModel.GetSampleTime(Loop.Velocity, target)
            };
            ((VelPosBasePlantIdentClass)plant).IdentType = velocityLoop ? VelocityPlantIdentType.ScanTuningDSPVelocity : VelocityPlantIdentType.ScanTuningDSP;

            VelocityExperimentFrequenciesModel frequencies = _bodeData.ExperimentFrequencies;
            double[] points = CommandUtils.LogFrequencies(frequencies.StartFrequency, frequencies.EndFrequency, frequencies.NumberOfPoints);
            _bodeData.IsStopping = false;
            _bodeData.IsRunning = true;

            bool ok = MotorOn(target) &&
                      CommandUtils.SendCommands(target, "SE[1]=" + (int)(velocityLoop ? SineTestUnits.Velocity : SineTestUnits.Position), "SE[6]=" + _bodeData.VelocityOffset);
            for (int i = 0; ok && i < points.Length && !ProcessModel.IsAborting; i++)
            {
                double f = points[i];
                ok = CommandUtils.SendCommands(target, "SE[2]=" + f, "SE[3]=" + _bodeData.Amplitude, "SE[5]=1");
                if (!ok)
                {
                    break;
                }
                Thread.Sleep((int)Math.Min(Math.Max(MeasuredPeriods * 1000 / f, MinWait), MaxWait));

                Complex measured;
                if (ReadComponents(target, velocityLoop ? 95 : 93, out measured) && _bodeData.Amplitude != 0)
                {
                    FrequencyResponse resp = CommandUtils.ToResponse(measured / _bodeData.Amplitude);
                    plant.PlantResponse[new Freq(f)] = new VelPlantFreqResponse { Resp = resp, RespVelPos = new FrequencyResponse(), RespPosition = resp };
                    _bodeData.OnFrequencyExperimentSucceeded();
                }
            }
            CommandUtils.SendCommand(target, "SE[5]=0");

            VelocityPlantIdentWrapper newPlant = null;
            bool keep = ok && plant.PlantSize > 0 && (!ProcessModel.IsAborting || _bodeData.IsStopping);
            if (keep && BaseModelWithVelocityPlant.AddVelocityPlantIdent(GeneralData.VelocityPlantIdents, plant,
                    new VelocityPlantFrequencyTableClass(points.Length, frequencies.StartFrequency, frequencies.EndFrequency, _bodeData.Amplitude, false)))
            {
                newPlant = GeneralData.VelocityPlantIdents.Last();
            }
            _bodeData.IsRunning = false;
            _bodeData.IsStopping = false;
            return newPlant;
        }

        /// <summary>
        /// Reads the in-phase and quadrature components the drive measured, from WS[first] and
        /// WS[first + 1].
        /// </summary>
        private static bool ReadComponents(SingleAxisTargetModel target, int first, out Complex value)
        {
            value = Complex.Zero;
            double[] parts = new double[2];
            for (int i = 0; i < 2; i++)
            {
                string text;
                string error;
                if (!target.SendCommandCheckErr("WS[" + (first + i) + "]", out text, out error)
                    || !double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parts[i]))
                {
                    return false;
                }
            }
            value = new Complex(parts[0], parts[1]);
            return true;
        }
    }
}
