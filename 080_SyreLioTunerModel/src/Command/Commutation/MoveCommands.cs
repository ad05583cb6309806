using System;
using System.Windows.Input;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model.Commutation;

namespace SyreLio.Tuner.Command.Commutation
{
    /// <summary>
    /// Jogs the held motor of the commutation page at the commutation experiment's velocity while
    /// its button is pressed; the matching Stopped command stops it on release.
    /// </summary>
    public class MoveUpCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = Target(parameter);
            if (target != null)
                CommandUtils.Jog(target, Velocity(parameter));
        }

        internal static SingleAxisTargetModel Target(object parameter)
        {
            CommutationPageModel page = parameter as CommutationPageModel;
            SingleAxisTargetModel target = page != null && page.ToolModel != null ? page.ToolModel.SelectedDrive : null;
            return target != null && target.Connected ? target : null;
        }

        internal static double Velocity(object parameter)
        {
            CommutationModel model = ((CommutationPageModel)parameter).CommutationModel;
            return model != null ? model.ExperimentalVelocity : 0;
        }
    }

    public class MoveUpStoppedCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return MoveUpCommand.Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = MoveUpCommand.Target(parameter);
            if (target != null)
                CommandUtils.StopMotion(target);
        }
    }

    public class MoveDownCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return MoveUpCommand.Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = MoveUpCommand.Target(parameter);
            if (target != null)
                CommandUtils.Jog(target, -MoveUpCommand.Velocity(parameter));
        }
    }

    public class MoveDownStoppedCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return MoveUpCommand.Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = MoveUpCommand.Target(parameter);
            if (target != null)
                CommandUtils.StopMotion(target);
        }
    }
}
