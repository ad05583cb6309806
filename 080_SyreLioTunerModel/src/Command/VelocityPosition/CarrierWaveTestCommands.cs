using System;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Command.VelocityPosition
{
    /// <summary>
    /// Starts the carrier wave test of the identification page: the drive's sine generator runs at
    /// the carrier frequency with the carrier level (a share of CL[1]) around the offset, until
    /// StopCarrierWaveTest ends it.
    /// </summary>
    public class StartCarrierWaveTest : ICommand
    {
        private readonly VelocitySineSweepModel _sweepModel;
        private readonly VelocitySineSweepDataModel _sweepData;
        private readonly VelocityExperimentConfigModel _config;

        public event EventHandler CanExecuteChanged;

        public StartCarrierWaveTest(VelocitySineSweepModel sweepModel, VelocitySineSweepDataModel sweepData, VelocityExperimentConfigModel config)
        {
            _sweepModel = sweepModel;
            _sweepData = sweepData;
            _config = config;
        }

        public bool CanExecute(object parameter)
        {
            return _sweepModel != null && _sweepModel.TargetModel != null && _sweepModel.TargetModel.Connected;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = _sweepModel.TargetModel;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                return;
            }

            SineTestModel sine = _sweepModel.InitCarrierTest(target, _sweepData);
            if (_config.SetMotorOffBeforeExceute && !CommandUtils.SendMotorCommand(0, target))
                return;
            if (!_sweepModel.InitCarrierTestControllerParamsBackup() || !_sweepModel.InitCarrierTestControllerParams())
            {
                _sweepModel.StopCarrierTest();
                return;
            }

            double cl1 = target.GetBestParamValueAsDouble("CL[1]");
            if (!CommandUtils.SendMotorCommand(1, target)
                || !CommandUtils.SendCommands(target, "SE[2]=" + sine.Frequency, "SE[3]=" + sine.Amplitude * cl1, "SE[6]=" + sine.Offset * cl1, "SE[5]=1"))
            {
                _sweepModel.StopCarrierTest();
                return;
            }
            sine.Running = true;
        }
    }

    /// <summary>
    /// Ends the carrier wave test: the sine stops, the drive's parameters are restored and, as the
    /// experiment's settings ask, the motor is switched off.
    /// </summary>
    public class StopCarrierWaveTest : ICommand
    {
        private readonly VelocitySineSweepModel _sweepModel;
        private readonly VelocityExperimentConfigModel _config;

        public event EventHandler CanExecuteChanged;

        public StopCarrierWaveTest(VelocitySineSweepModel sweepModel, VelocityExperimentConfigModel config)
        {
            _sweepModel = sweepModel;
            _config = config;
        }

        public bool CanExecute(object parameter)
        {
            return _sweepModel != null && _sweepModel.TargetModel != null;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = _sweepModel.TargetModel;
            if (target != null && target.Connected)
            {
                CommandUtils.SendCommand(target, "SE[5]=0");
                if (_config.SetMotorOffAfterExceute)
                    CommandUtils.SendMotorCommand(0, target);
            }
            _sweepModel.StopCarrierTest();
        }
    }
}
