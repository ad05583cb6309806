using System;
using System.Linq;
using System.Numerics;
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
    /// Fast identification of the velocity plant: the axis is jogged while the drive records its
    /// current command and its velocity, and the plant's response is read out of that recording
    /// at the identification frequencies. The new plant joins the tool's velocity plants.
    /// </summary>
    public class VelocityLoopFastIdCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is VelocityPositionIdentificationModel;
        }

        public void Execute(object parameter)
        {
            VelocityPositionIdentificationModel model = parameter as VelocityPositionIdentificationModel;
            if (model == null || model.ToolModel == null)
                return;

            TunerToolModel toolModel = model.ToolModel;
            VelocityGeneralDataModel generalData = toolModel.GenericModel.VelocityGeneralData;
            SingleAxisTargetModel target = toolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                generalData.OnVelocityExperimentCompleted(false, null);
                return;
            }

            VelocityFastIdModel fastId = toolModel.GenericModel.VelocityFastIdModel;
            bool motorOn = target.GetMotorStatus();
            bool dualLoop = toolModel.AppConfigModel != null && toolModel.AppConfigModel.FeedbackConfig == FeedbackEnum.Dual;
            fastId.Init(target, dualLoop, false, model.FastIdData);

            int gap = Math.Max(fastId.FastVelocityDesimation, 1);
            int length = fastId.FastVelocityExcitationLength > 0 ? fastId.FastVelocityExcitationLength : 1024;
            double sampleTime = TunerParamsModel.GetSampleTime(Loop.Current, target) * 1e-6 * gap;

            double[][] data = null;
            bool recorded = fastId.InitVelocityControllerParams(motorOn)
                && fastId.ControllerParams.SendAllParametersToDrive(false)
                && (motorOn || CommandUtils.SendMotorCommand(1, target))
                && CommandUtils.RecordSignals(target, new[] { CommandUtils.CurrentCommandSignal, CommandUtils.VelocitySignal }, length, gap,
                       () => CommandUtils.SendCommands(target, "JV=" + model.Velocity, "BG"), out data);

            CommandUtils.SendCommand(target, "ST");
            if (!motorOn)
                CommandUtils.SendMotorCommand(0, target);
            fastId.RestoreBackupParams();

            if (!recorded)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "GetRecordedData");
                generalData.OnVelocityExperimentCompleted(false, null);
                return;
            }

            fastId.Plant = Identify(data[0], data[1], sampleTime, fastId);
            VelocityPlantIdentWrapper newPlant = fastId.AddVelocityPlantIdent(toolModel.ParamsModel.VelocityPlantIdents, fastId.ContiniousCurrentLevel);
            if (newPlant != null)
            {
                toolModel.GenericModel.OnVelocityControllerAndPlantChanged();
                toolModel.GenericModel.OnVelocityPlantChanged();
            }
            generalData.OnVelocityExperimentCompleted(newPlant != null, newPlant);
        }

        /// <summary>
        /// The plant seen in a recording of current command (input) and velocity (output): its
        /// response at the identification frequencies that the recording excites, up to the
        /// identification bandwidth and below half the Nyquist frequency, with the position responses of an integrating axis.
        /// Gain is the response at the lowest frequency and the time constant comes from the
        /// frequency where it has fallen by 3 dB.
        /// </summary>
        public static VelocityPlantIdentClass Identify(double[] current, double[] velocity, double sampleTime, VelocityFastIdModel fastId)
        {
            VelocityPlantIdentClass plant = new VelocityPlantIdentClass
            {
                IdentType = VelocityAndPositionLoopTunerPlantIdentMethods.Chirp,
                SampleTime = fastId.GetTimeStep(),
                DualLoop = fastId.DualLoop
            };

            int samples = Math.Min(current.Length, velocity.Length);
            double nyquist = 0.5 / sampleTime;
            double maxFrequency = fastId.FastVelocityIdentificationBandwidth > 0 ? Math.Min(fastId.FastVelocityIdentificationBandwidth, nyquist / 2) : nyquist / 2;
            double minFrequency = 2.0 / (samples * sampleTime);
            int points = fastId.FastVelocityFrequencyArrayCapacity > 0 ? fastId.FastVelocityFrequencyArrayCapacity : 256;

            double[] input = current.Take(samples).ToArray();
            double[] output = velocity.Take(samples).ToArray();
            foreach (double f in CommandUtils.LogFrequencies(minFrequency, maxFrequency, points))
            {
                FrequencyResponse resp = CommandUtils.Response(input, output, f, sampleTime);
                // A frequency the excitation holds nothing at (a step at a multiple of four
                // samples, at a quarter of the sample rate) tells nothing of the plant.
                if (double.IsNaN(resp.Magnitude))
                    continue;
                Complex velPos = 1 / (Complex.ImaginaryOne * 2 * Math.PI * f);
                plant.PlantResponse[new Freq(f)] = new VelPlantFreqResponse
                {
                    Resp = resp,
                    RespVelPos = CommandUtils.ToResponse(velPos),
                    RespPosition = CommandUtils.ToResponse(CommandUtils.ToComplex(resp) * velPos)
                };
            }

            if (plant.PlantSize > 0)
            {
                double gain = Math.Pow(10, plant.PlantResponse.First().Value.Resp.Magnitude / 20);
                plant.Gain = gain;
                var corner = plant.PlantResponse.FirstOrDefault(p => Math.Pow(10, p.Value.Resp.Magnitude / 20) < gain / Math.Sqrt(2));
                plant.TimeConstant = corner.Value != null ? 1 / (2 * Math.PI * corner.Key.F) : 0;
            }
            return plant;
        }
    }
}
