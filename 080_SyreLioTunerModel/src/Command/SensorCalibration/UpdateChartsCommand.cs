using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using SyreLio.Recorder.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.SensorCalibration;

namespace SyreLio.Tuner.Command.SensorCalibration
{
    /// <summary>
    /// Draws the sensor calibration's signals in the sensor recorder's three charts: the sine and
    /// cosine against time, the Lissajous figure of cosine against sine with its limit circles, and
    /// the resolver's excitation signal. Signals not computed yet are left out.
    /// </summary>
    public class UpdateChartsCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is TunerToolModel;
        }

        public void Execute(object parameter)
        {
            TunerToolModel toolModel = parameter as TunerToolModel;
            if (toolModel == null || toolModel.GenericModel == null || toolModel.GenericModel.SensorData == null)
                return;

            SensorCalibrationModel model = toolModel.GenericModel.SensorCalibrationData;
            RecorderToolModel recorder = toolModel.GenericModel.SensorData.RecorderModel;
            if (model == null || recorder.DispData.ChartDataList.Count < 3)
                return;

            ChartData signals = recorder.DispData.ChartDataList[0];
            ChartData lissajous = recorder.DispData.ChartDataList[1];
            ChartData excitation = recorder.DispData.ChartDataList[2];
            signals.SignalDisplayDataList.Clear();
            lissajous.SignalDisplayDataList.Clear();
            excitation.SignalDisplayDataList.Clear();

            Add(signals, "Sin", Color.Blue, model.ExpSimX, model.SinEncoderExpModel);
            Add(signals, "Cos", Color.Red, model.ExpSimX, model.CosEncoderExpModel);
            Add(signals, "Sin Sim", Color.LightBlue, model.ExpSimX, model.SinEncoderSimModel);
            Add(signals, "Cos Sim", Color.Pink, model.ExpSimX, model.CosEncoderSimModel);
            Add(signals, "Sin Test", Color.DarkBlue, model.TestX, model.SinEncoderTestModel);
            Add(signals, "Cos Test", Color.DarkRed, model.TestX, model.CosEncoderTestModel);

            Add(lissajous, "Experiment", Color.Blue, model.SinEncoderExpModel, model.CosEncoderExpModel);
            Add(lissajous, "Simulation", Color.Green, model.SinEncoderSimModel, model.CosEncoderSimModel);
            Add(lissajous, "Test", Color.DarkBlue, model.SinEncoderTestModel, model.CosEncoderTestModel);
            Add(lissajous, "Upper Limit", Color.Orange, model.UpperLimitX, model.UpperLimitY);
            Add(lissajous, "Lower Limit", Color.Orange, model.LowerLimitX, model.LowerLimitY);

            Add(excitation, "Excitation", Color.Blue, model.ExcitationSignalX, model.ExcitationSignalY);
        }

        private static void Add(ChartData chart, string name, Color color, double[] x, double[] y)
        {
            if (x == null || y == null)
                return;
            int count = Math.Min(x.Length, y.Length);
            SignalDisplayDataEx signal = new SignalDisplayDataEx { Name = name, LineColor = color, SignalData = new SignalData() };
            signal.SignalData.DataCollection.SetData(x.Take(count).ToList(), y.Take(count).ToList());
            chart.SignalDisplayDataList.Add(signal);
        }
    }
}
