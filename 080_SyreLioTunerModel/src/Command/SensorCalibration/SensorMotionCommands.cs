using System;
using System.Windows.Input;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command.SensorCalibration
{
    /// <summary>
    /// Jogs the axis of the sensor calibration page at the calibration's velocity while its button
    /// is pressed; the matching Stopped command stops it on release.
    /// </summary>
    public class SensorMoveUpCommand : ICommand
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
                CommandUtils.Jog(target, ((SensorCalibrationPageModel)parameter).SensorCalibrationModel.Velocity);
        }

        internal static SingleAxisTargetModel Target(object parameter)
        {
            SensorCalibrationPageModel page = parameter as SensorCalibrationPageModel;
            SingleAxisTargetModel target = page != null && page.ToolModel != null ? page.ToolModel.SelectedDrive : null;
            return target != null && target.Connected ? target : null;
        }
    }

    public class SensorMoveUpStoppedCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return SensorMoveUpCommand.Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = SensorMoveUpCommand.Target(parameter);
            if (target != null)
                CommandUtils.StopMotion(target);
        }
    }

    public class SensorMoveDownCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return SensorMoveUpCommand.Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = SensorMoveUpCommand.Target(parameter);
            if (target != null)
                CommandUtils.Jog(target, -((SensorCalibrationPageModel)parameter).SensorCalibrationModel.Velocity);
        }
    }

    public class SensorMoveDownStoppedCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return SensorMoveUpCommand.Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = SensorMoveUpCommand.Target(parameter);
            if (target != null)
                CommandUtils.StopMotion(target);
        }
    }

    /// <summary>
    /// Holds the axis of the sensor calibration page in place (motor on).
    /// </summary>
    public class SensorHoldCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return SensorMoveUpCommand.Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = SensorMoveUpCommand.Target(parameter);
            if (target != null && CommandUtils.SendMotorCommand(1, target))
                ((SensorCalibrationPageModel)parameter).IsHoldState = true;
        }
    }

    /// <summary>
    /// Releases the held axis of the sensor calibration page (motor off).
    /// </summary>
    public class SensorReleaseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return SensorMoveUpCommand.Target(parameter) != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = SensorMoveUpCommand.Target(parameter);
            if (target != null && CommandUtils.SendMotorCommand(0, target))
                ((SensorCalibrationPageModel)parameter).IsHoldState = false;
        }
    }
}
