using System;
using System.Linq;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.SensorCalibration;

namespace SyreLio.Tuner.Command.SensorCalibration
{
    /// <summary>
    /// Calibrates the analog sensor of the sensor calibration page: with the page's profile on the
    /// drive the axis moves one displacement while the drive records the sensor's sine and cosine,
    /// the calibration model fits the signals and the corrected calibration parameters (CA[9]..)
    /// are written to the drive. The drive's profile is restored afterwards.
    /// </summary>
    public class SensorCalibrationCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is SensorCalibrationPageModel;
        }

        public void Execute(object parameter)
        {
            Run(parameter as SensorCalibrationPageModel, false);
        }

        /// <summary>
        /// A calibration run, or with testOnly a test of the present calibration.
        /// </summary>
        internal static void Run(SensorCalibrationPageModel page, bool testOnly)
        {
            if (page == null || page.ToolModel == null)
                return;

            SingleAxisTargetModel target = page.ToolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                return;
            }

            SensorCalibrationModel model = page.SensorCalibrationModel;
            SensorModel sensorData = page.ToolModel.GenericModel.SensorData;
            model.TargetModel = target;
            model.TestOnly = testOnly;

            double[][] data;
            bool ok = model.Init() && model.InitParamsBackup() && model.InitParams()
                && CommandUtils.RecordMove(target, new[] { CommandUtils.SinSignal, CommandUtils.CosSignal }, SensorCalibrationModel.ExperimentCapacity, model.Displacement, out data)
                && Calculate(model, data, testOnly);
            model.RestoreBackupParams();

            sensorData.IsSucceeded = ok;
            if (!ok)
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, testOnly ? "CalibrationSimDataProcessing" : "CalibrationDataProcessing");
            new UpdateChartsCommand().Execute(page.ToolModel);
            sensorData.OnSensorCalibrationDone();
        }

        private static bool Calculate(SensorCalibrationModel model, double[][] data, bool testOnly)
        {
            if (testOnly)
            {
                model.SinEncoderTest = data[0];
                model.CosEncoderTest = data[1];
                return model.CalculateTestData();
            }

            model.SinEncoderExp = data[0];
            model.CosEncoderExp = data[1];
            model.TopReadingFlag = new double[data[0].Length];
            model.IsExperimentSucceeded = model.CalculateExperimentalData() && model.CalculateCalibrationParameters();
            model.IsSimulationSucceeded = model.IsExperimentSucceeded && model.CalculateSimulationData() == CalcSimResult.Successful;
            return model.IsSimulationSucceeded && model.Commands.SendAllParametersToDrive(false);
        }
    }

    /// <summary>
    /// Tests the present sensor calibration: the same movement as the calibration, recorded and
    /// drawn beside it, with nothing written to the drive.
    /// </summary>
    public class SensorVerificationCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is SensorCalibrationPageModel;
        }

        public void Execute(object parameter)
        {
            SensorCalibrationCommand.Run(parameter as SensorCalibrationPageModel, true);
        }
    }
}
