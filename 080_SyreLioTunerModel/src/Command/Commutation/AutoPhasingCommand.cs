using System;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Commutation;

namespace SyreLio.Tuner.Command.Commutation
{
    /// <summary>
    /// Finds the motor's commutation with the auto phasing method chosen on the commutation page:
    /// with the page's parameters on the drive, the axis turns one displacement each way while
    /// the drive records the field angle, the halls and the position, and the tool's commutation
    /// model works the commutation out of the two rotations. The drive's own parameters are
    /// restored afterwards.
    /// </summary>
    public class AutoPhasingCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            CommutationPageModel model = parameter as CommutationPageModel;
            return model != null && model.GenericModel != null && !model.GenericModel.CommutationData.WorkerRunning;
        }

        public void Execute(object parameter)
        {
            CommutationPageModel page = parameter as CommutationPageModel;
            if (page == null || page.GenericModel == null || page.ToolModel == null)
                return;

            SingleAxisTargetModel target = page.ToolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                return;
            }

            CommutationModel model = page.CommutationModel;
            CommutationDataModel data = page.GenericModel.CommutationData;
            data.WorkerRunning = true;
            model.TargetModel = target;
            model.IsCanceled = false;

            bool ok = model.InitCommutationParamsBackup() && model.InitParams();
            if (ok)
            {
                CommandsContainer parameters = data.GetAutoPhasingParameters();
                parameters.Target = target;
                ok = parameters.SendAllParametersToDrive(false)
                    && Rotate(target, model, true)
                    && Rotate(target, model, false)
                    && FindCommutation(model, page.SelectedAutoPhasingMethod.Key);
            }
            model.RestoreCommutationParamsBackup();
            data.WorkerRunning = false;

            if (ok)
                data.OnAutoPhasingDone();
            else
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "CommutationNoMovement");
        }

        /// <summary>
        /// One displacement in one direction with the signals the methods work on recorded.
        /// </summary>
        private static bool Rotate(SingleAxisTargetModel target, CommutationModel model, bool positive)
        {
            double[][] data;
            int[] signals = { CommandUtils.FieldAngleSignal, CommandUtils.HallsSignal, CommandUtils.PositionSignal };
            if (!CommandUtils.RecordMove(target, signals, CommutationModel.ExperimentCapacity, positive ? model.ExperimentalDisplacement : -model.ExperimentalDisplacement, out data))
                return false;

            if (positive)
            {
                model.FieldAnglePositiveRotationData = data[0];
                model.HallSensorPositiveRotationData = data[1];
                model.PositionPositiveRotationData = data[2];
                model.AbsolutePositionPositiveRotationData = (double[])data[2].Clone();
                model.SinCosAtan2PositiveRotationData = (double[])data[2].Clone();
                model.Socket1PositiveRotationData = model.Socket2PositiveRotationData = model.Socket3PositiveRotationData = model.Socket4PositiveRotationData = data[2];
            }
            else
            {
                model.FieldAngleNegativeRotationData = data[0];
                model.HallSensorNegativeRotationData = data[1];
                model.PositionNegativeRotationData = data[2];
                model.AbsolutePositionNegativeRotationData = (double[])data[2].Clone();
                model.SinCosAtan2NegativeRotationData = (double[])data[2].Clone();
                model.Socket1NegativeRotationData = model.Socket2NegativeRotationData = model.Socket3NegativeRotationData = model.Socket4NegativeRotationData = data[2];
            }
            return true;
        }

        private static bool FindCommutation(CommutationModel model, AutoPhasingID method)
        {
            bool polePairsUpdated;
            switch (method)
            {
                case AutoPhasingID.DigitalHalls:
                    return model.FindBrushlessCommutationDigitalHalls();
                case AutoPhasingID.AnalogHalls:
                    return model.FindBrushlessCommutationAnalogHalls();
                case AutoPhasingID.AbsoluteSerial:
                    return model.FindBrushlessCommutationAbsoluteSerial();
                case AutoPhasingID.Gurley:
                    return model.PreparePositiveGurleyData() && model.PrepareNegativeGurleyData() && model.FindBrushlessCommutationAbsoluteSerial();
                case AutoPhasingID.LorvolinHalls:
                    return model.FindHallsOnlyCorrelation();
                case AutoPhasingID.DcMotor:
                    return model.ApplyDcSocketAndMotorDirection();
                default:
                    return model.ApplySocketAndMotorDirection(out polePairsUpdated);
            }
        }
    }
}
