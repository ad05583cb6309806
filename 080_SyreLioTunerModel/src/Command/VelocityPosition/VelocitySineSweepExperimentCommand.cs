using System;
using System.Linq;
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
    /// Sine sweep identification of the velocity plant: for each frequency of the page's list the
    /// drive's sine generator excites the axis with that frequency's current amplitude (SE[2]
    /// frequency, SE[3] amplitude, SE[5] on), and the drive's measured components of the current
    /// (WS[91], WS[92]), the position (WS[93], WS[94]) and the velocity (WS[95], WS[96]) give the
    /// plant's response at that frequency.
    /// </summary>
    public class VelocitySineSweepExperimentCommand : ICommand
    {
        /// <summary>
        /// Excitation periods the drive measures over, and the shortest and longest wait (ms).
        /// </summary>
        private const int MeasuredPeriods = 5;
        private const int MinWait = 50;
        private const int MaxWait = 5000;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The identification page the sweep runs for, when the command gets no model of its own.
        /// </summary>
        public VelocityPositionIdentificationModel PageModel { get; set; }

        public bool CanExecute(object parameter)
        {
            return (parameter as VelocityPositionIdentificationModel ?? PageModel) != null;
        }

        public void Execute(object parameter)
        {
            VelocityPositionIdentificationModel model = parameter as VelocityPositionIdentificationModel ?? PageModel;
            if (model == null || model.ToolModel == null)
                return;

            TunerToolModel toolModel = model.ToolModel;
            VelocityGeneralDataModel generalData = toolModel.GenericModel.VelocityGeneralData;
            VelocitySineSweepDataModel data = model.SineSweepData;
            VelocitySineSweepModel sweep = model.VelocitySineSweepModel;
            SingleAxisTargetModel target = toolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                generalData.OnVelocityExperimentCompleted(false, null);
                return;
            }
            if (data.SelectedFrequencyList == null || data.SelectedFrequencyList.Count == 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "FrequencyTable");
                generalData.OnVelocityExperimentCompleted(false, null);
                return;
            }

            VelocityPlantFrequencyTableClass table = new VelocityPlantFrequencyTableClass(0, 0, 0, 0, true);
            table.Table.Clear();
            foreach (FrequencyItem item in data.SelectedFrequencyList.OrderBy(x => x.Frequency))
            {
                table.Table[item.Frequency] = item.Amplitude;
            }

            bool motorOn = target.GetMotorStatus();
            bool dualLoop = toolModel.AppConfigModel != null && toolModel.AppConfigModel.FeedbackConfig == FeedbackEnum.Dual;
            sweep.TargetModel = target;
            bool ready = sweep.Init(data, table, 2 * toolModel.GetBestParamValueAsDouble("CL[1]"), 1, dualLoop, false)
                && sweep.InitControllerParamsBackup(motorOn)
                && sweep.InitControllerParams(motorOn);

            bool aborted = !ready;
            if (ready)
            {
                foreach (double frequency in table.Table.Keys.ToList())
                {
                    if (!sweep.BeforeFreqExperiment(frequency))
                    {
                        aborted = true;
                        break;
                    }

                    VelPlantFreqResponse response;
                    if (Measure(target, frequency, table.Table[frequency], out response))
                    {
                        if (sweep.IsNeedUnwrap)
                            sweep.UnwrapVandVP(response);
                        sweep.Plant.PlantResponse[new Freq(frequency)] = response;
                        sweep.OnFrequencyExperimentSucceded(frequency);
                    }
                    else
                    {
                        sweep.OnFrequencyExperimentFailed(frequency);
                    }
                }
                CommandUtils.SendCommand(target, "SE[5]=0");
            }
            sweep.RestoreBackupParams();

            if (aborted)
            {
                generalData.OnVelocityExperimentCompleted(false, null);
                return;
            }

            sweep.SyncPlantAndTable();
            sweep.Plant.IdentType = VelocityAndPositionLoopTunerPlantIdentMethods.FreqResp;
            sweep.Plant.SampleTime = sweep.GetTimeStep();
            sweep.Plant.DualLoop = sweep.DualLoop;
            VelocityPlantIdentWrapper newPlant = sweep.AddVelocityPlantIdent(toolModel.ParamsModel.VelocityPlantIdents, sweep.FrequencyTable);
            if (newPlant != null)
            {
                toolModel.GenericModel.OnVelocityControllerAndPlantChanged();
                toolModel.GenericModel.OnVelocityPlantChanged();
                data.OnFrequencyExperimentDone(newPlant, true);
            }
            generalData.OnVelocityExperimentCompleted(newPlant != null, newPlant);
        }

        /// <summary>
        /// Runs the sine at one frequency and reads the drive's measured components; false when the
        /// drive refuses or measures no current.
        /// </summary>
        public static bool Measure(SingleAxisTargetModel target, double frequency, double amplitude, out VelPlantFreqResponse response)
        {
            response = null;
            if (!CommandUtils.SendCommands(target, "SE[2]=" + frequency, "SE[3]=" + amplitude, "SE[5]=1"))
                return false;
            Thread.Sleep((int)Math.Min(Math.Max(MeasuredPeriods * 1000 / frequency, MinWait), MaxWait));

            double[] values = new double[6];
            for (int i = 0; i < values.Length; i++)
            {
                string text;
                string error;
                if (!target.SendCommandCheckErr("WS[" + (91 + i) + "]", out text, out error)
                    || !double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out values[i]))
                    return false;
            }

            Complex current = new Complex(values[0], values[1]);
            Complex position = new Complex(values[2], values[3]);
            Complex velocity = new Complex(values[4], values[5]);
            if (current.Magnitude < 1e-12 || velocity.Magnitude < 1e-12)
                return false;

            response = new VelPlantFreqResponse
            {
                Resp = CommandUtils.ToResponse(velocity / current),
                RespVelPos = CommandUtils.ToResponse(position / velocity),
                RespPosition = CommandUtils.ToResponse(position / current)
            };
            return true;
        }
    }
}
