using System;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.CurrentLoop;
using SyreLio.Tuner.Model.CurrentPageModel;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Command.CurrentLoop
{
    /// <summary>
    /// Measures the closed current loop of the first phase chosen on the page: at each frequency
    /// between the page's start and end frequency the sine generator commands the page's current
    /// level (a share of CL[1]) and the drive's measured current components (WS[91], WS[92]) over
    /// that level give the loop's response. The measured loop joins the current plants; a stop
    /// keeps what was measured, a cancel drops it.
    /// </summary>
    public class CurrentBodeVerificationCommand : ICommand
    {
        private const int MeasuredPeriods = 5;
        private const int MinWait = 20;
        private const int MaxWait = 5000;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is CurrentBodeVerificationPageModel;
        }

        public void Execute(object parameter)
        {
            CurrentBodeVerificationPageModel model = parameter as CurrentBodeVerificationPageModel;
            if (model == null || model.ToolModel == null)
                return;

            TunerToolModel toolModel = model.ToolModel;
            SingleAxisTargetModel target = toolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                return;
            }

            int phase = model.PhaseA ? 0 : model.PhaseB ? 1 : 2;
            CurrentBodeVerificationDataModel data = new CurrentBodeVerificationDataModel { TargetModel = target };
            model.IsStopping = false;
            model.IsRunning = true;
            bool ok = data.Init(model.CurrentLevel, phase, model.StartFrequency, model.EndFrequency, model.NumberOfPoints, model.CurrentOffset, model.IsFixedCurrent, false);

            double level = model.CurrentLevel / 100.0 * target.GetBestParamValueAsDouble("CL[1]");
            CurrentPlantIdentClass plant = new CurrentPlantIdentClass { IdentType = CurrentPlantIdentType.Design, ActivePhase = (ActivePhaseEnum)phase };
            double[] frequencies = CommandUtils.LogFrequencies(model.StartFrequency, model.EndFrequency, model.NumberOfPoints);
            model.Begin(0, frequencies.Length);

            ok = ok && level > 0 && CommandUtils.SendCommands(target, "SE[1]=" + (int)SineTestUnits.Current, "SE[6]=" + model.CurrentOffset / 100.0 * level);
            for (int i = 0; ok && i < frequencies.Length && !model.IsAborting; i++)
            {
                double f = frequencies[i];
                ok = CommandUtils.SendCommands(target, "SE[2]=" + f, "SE[3]=" + level, "SE[5]=1");
                if (!ok)
                    break;
                Thread.Sleep((int)Math.Min(Math.Max(MeasuredPeriods * 1000 / f, MinWait), MaxWait));

                Complex measured;
                if (ReadComponents(target, out measured))
                {
                    plant.PlantResponse[new Freq(f)] = new CurrentPlantFreqResponse { Resp = CommandUtils.ToResponse(measured / level) };
                    model.OnFrequencyExperimentSucceeded();
                }
                model.StepTo(i + 1);
            }
            CommandUtils.SendCommand(target, "SE[5]=0");
            data.CurrentControllerParamsBackup.SendAllParametersToDrive();
            data.ProfileParamsBackup.SendAllParametersToDrive();

            if (ok && plant.PlantSize > 0 && (!model.IsAborting || model.IsStopping))
            {
                string name = "Bode " + (toolModel.ParamsModel.CurrentPlantIdents.Count(p => p.Data.IdentType == CurrentPlantIdentType.Design) + 1);
                toolModel.ParamsModel.CurrentPlantIdents.Add(new CurrentPlantIdentWrapper(name, plant, true));
                toolModel.GenericModel.OnCurrentControllerAndPlantChanged();
            }
            model.IsRunning = false;
            model.IsStopping = false;
            model.OnExperimentCompleted();
        }

        private static bool ReadComponents(SingleAxisTargetModel target, out Complex value)
        {
            value = Complex.Zero;
            double[] parts = new double[2];
            for (int i = 0; i < 2; i++)
            {
                string text;
                string error;
                if (!target.SendCommandCheckErr("WS[" + (91 + i) + "]", out text, out error)
                    || !double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parts[i]))
                    return false;
            }
            value = new Complex(parts[0], parts[1]);
            return true;
        }
    }
}
