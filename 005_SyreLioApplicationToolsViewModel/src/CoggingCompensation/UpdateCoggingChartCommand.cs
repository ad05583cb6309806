/*
 * Rebuilds the third chart (index 2) of the cogging recorder display to show the compensation
 * table and the verification result against field angle. Execute takes an
 * ApplicationToolsToolModel as its parameter. It removes the chart's riders and every existing
 * line, then sets the names, axis labels and scope type. It adds a dashed blue line for
 * CoggingDisplay and a dashed red line for VerifyDisplay when each exists, and finally lets
 * SetChartDataLimitsAction recompute the limits. CanExecute always returns true.
 */
using System;
using System.Linq;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Model;
using DraleLix.Common.EASComponents.Recording;
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.ApplicationTools.ViewModel.Properties;
using System.Drawing;
using SyreLio.ApplicationTools.Model;

namespace SyreLio.ApplicationTools.ViewModel.CoggingCompensation
{
    public class UpdateCoggingChartCommand : ICommand
    {
        /// <summary>
        /// Current model
        /// </summary>
        private CoggingModel _model;

        /// <summary>
        /// Current ViewModel
        /// </summary>
        private ApplicationToolsToolModel _toolModel = null;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _toolModel = parameter as ApplicationToolsToolModel;

            RecorderToolModel recorderToolModel = _toolModel.CoggingData.RecorderModel;
            ChartData chartData = recorderToolModel.DispData.ChartDataList[2];

            _model = _toolModel.CoggingModel;

            // Clear signal list

            (ActionsRepository.Instance.GetIAction(typeof(RemoveRiderOnActiveChartAction)) as
                RemoveRiderOnActiveChartAction)?.Execute(chartData);


            // Removes entries from the front until the list is empty, so lines from a previous
            // update never stay on the chart.
            while (chartData.SignalDisplayDataList.Count > 0)
            {
                chartData.SignalDisplayDataList.RemoveAt(0);
            }

            chartData.ChartVolatile.Visible = true;

            // Generate new one

            chartData.ChartPersistent.Name = Resources.CoggingCompensation;
            chartData.ChartPersistent.XAxisName = Resources.FieldAngle;
            chartData.ChartPersistent.YAxisName = Resources.CurrentCommand;
            chartData.ChartPersistent.XBaseName = Resources.XBaseName_FieldAngle;
            chartData.ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_ElecDeg;
            chartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.MIN_MAX;
            chartData.ChartVolatile.ShowSignalNames = true;
            chartData.ChartPersistent.ChartType = ChartType.SCOPE;

            // The x axis has 256 points spaced 2 apart (0, 2, 4 … 510), labelled in electrical
            // degrees. Each displayed array is paired with these points by position.
            double[] x = new double[256];

            for (var i = 0; i < 256; i++)
            {
                x[i] = i * 2;
            }

            // Each line is added only when its array is not null, so the chart can show either
            // line alone, both, or none.
            if (_model.CoggingDisplay != null)
            {
                var dote = new SignalDisplayDataEx();

                dote.SignalData = new SignalData();
                dote.SignalData.DataCollection.SetData(x.ToList(), _model.CoggingDisplay.ToList());

                dote.Name = Resources.CoggingCompensationTableName;
                dote.LineColor = Color.Blue;
                dote.LineType = LineStyleGallerex.STYLE_DASH;

                chartData.SignalDisplayDataList.Add(dote);
            }

            if (_model.VerifyDisplay != null)
            {
                var dote = new SignalDisplayDataEx();

                dote.SignalData = new SignalData();
                dote.SignalData.DataCollection.SetData(x.ToList(), _model.VerifyDisplay.ToList());

                dote.Name = Resources.CoggingVerificationName;
                dote.LineColor = Color.Red;
                dote.LineType = LineStyleGallerex.STYLE_DASH;

                chartData.SignalDisplayDataList.Add(dote);
            }

            // Limits are set after the lines are added so they cover the new data. If the action
            // is not registered as IActionBaseExt<ChartData>, the limits are left as they were.
            if (ActionsRepository.Instance.GetIAction(typeof(SetChartDataLimitsAction)) is IActionBaseExt<ChartData> setChartDataLimitsAction)
            {
                setChartDataLimitsAction.Execute(chartData);
            }
        }
    }
}
