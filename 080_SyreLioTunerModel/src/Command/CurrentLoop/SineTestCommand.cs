using System;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Command.CurrentLoop
{
    /// <summary>
    /// Starts the current verification page's sine test on the running current loop: the drive's
    /// sine generator commands current at the page's frequency, amplitude and offset (shares of
    /// CL[1]) until the stop command ends it.
    /// </summary>
    public class SineTestCommand : ICommand
    {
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

            SineTestModel sine = model.SineTestModel;
            sine.TargetModel = target;
            if (!model.SetupRecordingTime())
                return;

            double cl1 = model.CL1;
            if (!CommandUtils.SendCommands(target,
                    "SE[1]=" + (int)SineTestUnits.Current,
                    "SE[2]=" + sine.Frequency,
                    "SE[3]=" + sine.Amplitude * cl1,
                    "SE[6]=" + sine.Offset * cl1,
                    "SE[5]=1"))
                return;

            sine.Running = true;
            model.IsInMotion = true;
        }
    }

    /// <summary>
    /// Stops the current verification page's sine test and lets the motor rest.
    /// </summary>
    public class StopTestCommand : ICommand
    {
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
            if (target != null && target.Connected)
            {
                CommandUtils.SendCommand(target, "SE[5]=0");
            }
            model.SineTestModel.Running = false;
            model.IsInMotion = false;
        }
    }
}
