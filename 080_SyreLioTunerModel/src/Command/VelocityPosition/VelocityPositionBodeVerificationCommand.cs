using System;
using System.Numerics;
using System.Threading;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Command.VelocityPosition
{
    /// <summary>
    /// Measures the closed velocity (or position) loop as the drive runs it: at each frequency
    /// between the page's start and end frequency the sine generator drives the loop's command
    /// with the page's amplitude, and the drive's measured components of the velocity (WS[95],
    /// WS[96]) or of the position (WS[93], WS[94]) over that amplitude give the loop's response.
    /// The result joins the velocity plants as a scan of the loop; a stop keeps what was measured,
    /// a cancel drops it.
    /// </summary>
    public class VelocityPositionBodeVerificationCommand : ICommand
    {
        private const int MeasuredPeriods = 5;
        private const int MinWait = 50;
        private const int MaxWait = 5000;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is VelocityPositionBodeVerificationModel;
        }

        public void Execute(object parameter)
        {
            VelocityPositionBodeVerificationModel model = parameter as VelocityPositionBodeVerificationModel;
            if (model == null || model.ToolModel == null)
                return;

            TunerToolModel toolModel = model.ToolModel;
            SingleAxisTargetModel target = toolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                return;
            }

            bool velocityLoop = model.LoopMode == Loop.Velocity;
            VelocityPlantIdentClass plant = new VelocityPlantIdentClass
            {
                IdentType = VelocityAndPositionLoopTunerPlantIdentMethods.FreqResp,
                SampleTime = TunerParamsModel.GetSampleTime(Loop.Velocity, target)
            };
            ((VelPosBasePlantIdentClass)plant).IdentType = velocityLoop ? VelocityPlantIdentType.ScanTuningDSPVelocity : VelocityPlantIdentType.ScanTuningDSP;

            double[] frequencies = CommandUtils.LogFrequencies(model.StartFrequency, model.EndFrequency, model.NumberOfPoints);
            model.DataModel.IsStopping = false;
            model.DataModel.IsRunning = true;
            model.Begin(0, frequencies.Length);

            bool ok = CommandUtils.SendCommands(target, "SE[1]=" + (int)(velocityLoop ? SineTestUnits.Velocity : SineTestUnits.Position), "SE[6]=" + model.VelocityOffset);
            for (int i = 0; ok && i < frequencies.Length && !model.IsAborting; i++)
            {
                double f = frequencies[i];
                ok = CommandUtils.SendCommands(target, "SE[2]=" + f, "SE[3]=" + model.Amplitude, "SE[5]=1");
                if (!ok)
                    break;
                Thread.Sleep((int)Math.Min(Math.Max(MeasuredPeriods * 1000 / f, MinWait), MaxWait));

                Complex measured;
                if (ReadComponents(target, velocityLoop ? 95 : 93, out measured) && model.Amplitude != 0)
                {
                    FrequencyResponse resp = CommandUtils.ToResponse(measured / model.Amplitude);
                    plant.PlantResponse[new Freq(f)] = new VelPlantFreqResponse { Resp = resp, RespVelPos = new FrequencyResponse(), RespPosition = resp };
                    model.DataModel.OnFrequencyExperimentSucceeded();
                }
                model.StepTo(i + 1);
            }
            CommandUtils.SendCommand(target, "SE[5]=0");

            bool keep = ok && plant.PlantSize > 0 && (!model.IsAborting || model.DataModel.IsStopping);
            if (keep && BaseModelWithVelocityPlant.AddVelocityPlantIdent(toolModel.ParamsModel.VelocityPlantIdents, plant,
                    new VelocityPlantFrequencyTableClass(frequencies.Length, model.StartFrequency, model.EndFrequency, model.Amplitude, false)))
            {
                toolModel.GenericModel.OnVelocityControllerAndPlantChanged();
                toolModel.GenericModel.OnVelocityPlantChanged();
            }
            model.DataModel.IsRunning = false;
            model.DataModel.IsStopping = false;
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
                    return false;
            }
            value = new Complex(parts[0], parts[1]);
            return true;
        }
    }
}
