using System;
using System.Linq;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command.CurrentLoop
{
    /// <summary>
    /// Identifies the current plant of each phase chosen on the page: the drive steps its current
    /// command to the page's maximum level (a share of CL[1]) while it records the command and the
    /// active current, and the plant's response is read out of the recording. Each identified phase
    /// joins the tool's current plants.
    /// </summary>
    public class CurrentExperimentCommand : ICommand
    {
        private const int RecordingLength = 2048;
        private const int Points = 64;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            CurrentIdentificationPageModel model = parameter as CurrentIdentificationPageModel;
            return model != null && (model.PhaseA || model.PhaseB || model.PhaseC);
        }

        public void Execute(object parameter)
        {
            CurrentIdentificationPageModel model = parameter as CurrentIdentificationPageModel;
            if (model == null || model.ToolModel == null)
                return;

            TunerToolModel toolModel = model.ToolModel;
            SingleAxisTargetModel target = toolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                return;
            }
            bool[] phases = { model.PhaseA, model.PhaseB, model.PhaseC };
            if (!phases.Contains(true))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.NonCritical, true, "PhasesSelection");
                return;
            }

            double level = model.MaxCurrentLevel / 100.0 * target.GetBestParamValueAsDouble("CL[1]");
            double sampleTime = TunerParamsModel.GetSampleTime(Loop.Current, target) * 1e-6;
            bool motorOn = target.GetMotorStatus();
            int identified = 0;

            for (int phase = 0; phase < phases.Length; phase++)
            {
                if (!phases[phase])
                    continue;

                double[][] data = null;
                bool recorded = (motorOn || CommandUtils.SendMotorCommand(1, target))
                    && CommandUtils.RecordSignals(target, new[] { CommandUtils.CurrentCommandSignal, CommandUtils.ActiveCurrentSignal }, RecordingLength, 1,
                           () => CommandUtils.SendCommand(target, "TC=" + level), out data);
                CommandUtils.SendCommand(target, "TC=0");
                if (!recorded)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "CurrentExperimentData");
                    break;
                }

                CurrentPlantIdentClass plant = Identify(data[0], data[1], sampleTime, (ActivePhaseEnum)phase);
                if (plant.PlantSize == 0 || plant.PlantResponse.Values.Any(r => double.IsNaN(r.Resp.Magnitude) || double.IsNaN(r.Resp.Phase)))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "CalcPlant");
                    continue;
                }
                toolModel.ParamsModel.CurrentPlantIdents.Add(new CurrentPlantIdentWrapper(PlantName(toolModel, (ActivePhaseEnum)phase), plant, true));
                identified++;
            }

            if (!motorOn)
                CommandUtils.SendMotorCommand(0, target);

            model.IdentifiedPhases = phases;
            if (identified > 0)
                toolModel.GenericModel.OnCurrentControllerAndPlantChanged();
            model.OnExperimentCompleted();
        }

        public void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The plant seen in a recording of current command and active current, at the log-spaced
        /// frequencies up to half the Nyquist frequency that the recording excites; gain is its response at the lowest one and
        /// the time constant comes from the frequency where it has fallen by 3 dB. The response is
        /// read from the changes between samples: the step's change is an impulse, which holds
        /// every frequency wherever in the recording the step falls, and the current's changes are
        /// the plant's answer to it.
        /// </summary>
        private static CurrentPlantIdentClass Identify(double[] command, double[] current, double sampleTime, ActivePhaseEnum phase)
        {
            CurrentPlantIdentClass plant = new CurrentPlantIdentClass { IdentType = CurrentPlantIdentType.Plant, ActivePhase = phase };
            int samples = Math.Min(command.Length, current.Length);
            double[] input = Enumerable.Range(1, samples - 1).Select(k => command[k] - command[k - 1]).ToArray();
            double[] output = Enumerable.Range(1, samples - 1).Select(k => current[k] - current[k - 1]).ToArray();
            foreach (double f in CommandUtils.LogFrequencies(2.0 / (samples * sampleTime), 0.25 / sampleTime, Points))
            {
                FrequencyResponse resp = CommandUtils.Response(input, output, f, sampleTime);
                if (!double.IsNaN(resp.Magnitude))
                    plant.PlantResponse[new Freq(f)] = new CurrentPlantFreqResponse { Resp = resp };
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

        /// <summary>
        /// "Phase X n" with the first n not taken by the tool's current plants.
        /// </summary>
        private static string PlantName(TunerToolModel toolModel, ActivePhaseEnum phase)
        {
            string prefix = phase.ToString() + " ";
            int n = 1;
            while (toolModel.ParamsModel.CurrentPlantIdents.Any(p => p.Name == prefix + n))
                n++;
            return prefix + n;
        }
    }
}
