using System;
using System.Linq;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command.CurrentLoop
{
    /// <summary>
    /// The current verification page's step test: the current command steps from the page's
    /// lower to its upper level while the drive records the command and the active current; the
    /// recording fills the page's step response and the page is told the verification is done.
    /// </summary>
    public class StepResponseExperimentCommand : ICommand
    {
        private const int RecordingLength = 1024;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is CurrentVerificationPageModel;
        }

        public void Execute(object parameter)
        {
            CurrentVerificationPageModel model = parameter as CurrentVerificationPageModel;
            if (model == null || model.ToolModel == null)
                return;

            SingleAxisTargetModel target = model.ToolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                return;
            }

            StepResponseTestModel step = model.StepResponseModel;
            step.TargetModel = target;
            bool motorOn = target.GetMotorStatus();
            model.IsInMotion = true;

            double[][] data = null;
            bool recorded = CommandUtils.SendCommand(target, "TC=" + step.StepMinValue)
                && (motorOn || CommandUtils.SendMotorCommand(1, target))
                && CommandUtils.RecordSignals(target, new[] { CommandUtils.CurrentCommandSignal, CommandUtils.ActiveCurrentSignal }, RecordingLength, 1,
                       () => CommandUtils.SendCommand(target, "TC=" + step.StepMaxValue), out data);
            CommandUtils.SendCommand(target, "TC=0");
            if (!motorOn)
                CommandUtils.SendMotorCommand(0, target);
            model.IsInMotion = false;

            if (!recorded)
            {
                if (!model.SilentExperimet)
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "PlotStepResponse");
                return;
            }

            double sampleTime = step.GetTimeStep() * 1e-6;
            step.TimeVector = Enumerable.Range(0, data[0].Length).Select(k => k * sampleTime).ToArray();
            step.CurrentCommandVector = data[0];
            step.CurrentPhaseAVector = data[1];
            model.OnVerificationDone();
        }
    }
}
