/*
 * Fills the chart editor model from the tool model's display data. Each chart in ChartDataList
 * gets a SignalDescriptorsListByChart, numbered from 0 in enumeration order, with its X-axis
 * descriptor set and one descriptor for each of its signals. The X axis shows the chart's stored
 * X-axis signal when one is set. Otherwise it shows a label: the FFT label if any signal has an
 * FFT analysis model, and the time label if not. Every signal is also appended to the model's flat
 * SignalDisplayDataList, and neither of the model's lists is cleared beforehand.
 */
using System;
using System.Linq;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.Model.Setup;
using Common.Logging;
using SyreLio.Controller.Action;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Initializes new chart with parameters.
    /// </summary>
    public class InitializeChartEditor : IActionBaseExt<ChartEditorModel>
    {
        #region Implementation of IAction

        /// <summary>
        /// Initializes new chart with parameters.
        /// </summary>
        /// <param name="model">Model with recording data.</param>
        public void Execute(ChartEditorModel model)
        {
            // Post-increment numbers the charts 0, 1, 2 and so on in the order the dictionary
            // enumerates its values.
            int chartsCount = 0;
            foreach (var chartDisplayValue in model.ToolModel.DispData.ChartDataList.Values)
            {
                var chartSetup = new SignalDescriptorsListByChart(chartsCount++, chartDisplayValue.ChartPersistent.Name);
                chartSetup.ChartScale = chartDisplayValue.ChartPersistent.XAxisScale;
                model.SignalsByChart.Add(chartSetup);

                // Entry 0 of AxisDescriptorsList holds the X axis. It is cleared before adding, so
                // it keeps exactly one item, and only this branch attaches SignalData to that
                // item.
                if (chartDisplayValue.ChartPersistent.XAxisSignal != null)
                {
                    (chartSetup.AxisDescriptorsList[0] as AxisDisplayDescriptor).Items.Clear();
                    (chartSetup.AxisDescriptorsList[0] as AxisDisplayDescriptor).Items.Add(new SignalDisplayDescriptor(chartDisplayValue.ChartPersistent.XAxisSignal.Name, "black", LineStyleGallerex.Solid, LineWidth.Thin_2));
                    ((chartSetup.AxisDescriptorsList[0] as AxisDisplayDescriptor).Items[0] as SignalDisplayDescriptor).SignalData = chartDisplayValue.ChartPersistent.XAxisSignal;
                }
                //Added for Analysis charts.
                else
                {
                    (chartSetup.AxisDescriptorsList[0] as AxisDisplayDescriptor).Items.Clear();

                    // One FFT signal is enough, and signals with no analysis model are skipped:
                    // [null, Statistics] gives the time label, while [null, FFT] gives the FFT
                    // label.
                    if (chartDisplayValue.SignalDisplayDataList.Any(s => s.AnalysisModel != null && s.AnalysisModel.Type == AnalysisType.FFT))
                    { 
                        (chartSetup.AxisDescriptorsList[0] as AxisDisplayDescriptor).Items.Add(new SignalDisplayDescriptor(Resources.XAXIS_NAME_FFT, "black", LineStyleGallerex.Solid, LineWidth.Thin_2));
                    }
                    else
                    {
                        (chartSetup.AxisDescriptorsList[0] as AxisDisplayDescriptor).Items.Add(new SignalDisplayDescriptor(Resources.XAXIS_NAME_TIME, "black", LineStyleGallerex.Solid, LineWidth.Thin_2));
                    }
                }    
                // Each signal goes into the model's flat list and also into this chart's
                // descriptor list.
                foreach (var signalValue in chartDisplayValue.SignalDisplayDataList)
                {
                    model.SignalDisplayDataList.Add(signalValue);

                    var signalDisplay = new SignalDisplayDescriptor(signalValue);
                    chartSetup.SignalDescriptorsList.Add(signalDisplay);

                    // The signal's data and analysis model are copied onto the descriptor.
                    signalDisplay.SignalData = signalValue.SignalData;
                    signalDisplay.AnalysisModel = signalValue.AnalysisModel;
                }

                // Signals is set only after the loop, once the descriptor list holds all of this
                // chart's signals.
                chartSetup.Signals = chartSetup.SignalDescriptorsList;
            }
        }

        /// <summary>
        /// Does nothing; use the overload with a model.
        /// </summary>
        public void Execute()
        {
            // nothing
        }

        #endregion
    }
}
