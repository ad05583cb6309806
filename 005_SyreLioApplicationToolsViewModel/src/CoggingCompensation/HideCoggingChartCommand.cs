/*
 * Hides the third chart (index 2) of the cogging recorder display, the chart that
 * UpdateCoggingChartCommand fills and makes visible. The parameter must be an
 * ApplicationToolsToolModel, and CanExecute always returns true.
 */
using System;
using System.Windows.Input;
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.Recorder.Model;
using SyreLio.ApplicationTools.Model;

namespace SyreLio.ApplicationTools.ViewModel.CoggingCompensation
{
    public class HideCoggingChartCommand : ICommand
    {
        /// <summary>
        /// Current ViewModel
        /// </summary>
        ApplicationToolsToolModel _toolModel = null;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _toolModel = parameter as ApplicationToolsToolModel;

            RecorderToolModel recorderToolModel = _toolModel.CoggingData.RecorderModel;
            // Only the Visible flag changes, so the chart's lines and settings remain for the next
            // update.
            ChartData chartData = recorderToolModel.DispData.ChartDataList[2];
            chartData.ChartVolatile.Visible = false;


        }

    }
}
