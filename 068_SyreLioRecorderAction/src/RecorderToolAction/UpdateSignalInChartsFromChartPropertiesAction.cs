/*
 * Applies the chart properties settings to every chart of the recorder tool while keeping each
 * chart's zoom state. First the zoom lists, visibility and X-axis names are snapshotted and the
 * main chart is detached. Then display settings are copied to all charts and each chart's limits
 * action runs. Finally zooms are restored or taken from the main chart, and axis widths are
 * adjusted. Backup and restore share the two fields, so within one call they must run in this
 * order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class UpdateSignalInChartsFromChartPropertiesAction : IActionBaseExt<ChartPropertiesModel>
    {
        /// <summary>
        /// For each chart: a copy of its restart zoom list, its visibility and its X-axis name at
        /// backup time.
        /// </summary>
        private Dictionary<ChartData, Tuple<ObservableCollection<ZoomRect>, bool, string>> _chartBackups;
        /// <summary>
        /// Holds the main chart while MainChartData is set to null during the update.
        /// </summary>
        private ChartData _mainChart;

        public void Execute(ChartPropertiesModel chartPropertiesModel)
        {
            // prevent zoom overlapping in which charts don't have the same Xsignal.
            BackupZooms(chartPropertiesModel.ToolModel);
            UpdateGeneralChartProperties(chartPropertiesModel);
            RestoreZooms(chartPropertiesModel.ToolModel);
            // Runs last, after the zooms and the main chart are back in place.
            ChartsUtils.AdjustAxesWidth(chartPropertiesModel.ToolModel);
        }

        /// <summary>
        /// Since in some cases that X axis is different in charts - it will change the main chart as well
        /// We should backup the zooms and restore the backup later 
        /// </summary>
        private void BackupZooms(RecorderToolModel recorderToolModel)
        {
            _chartBackups = new Dictionary<ChartData, Tuple<ObservableCollection<ZoomRect>, bool, string>>();
            foreach (var chartData in recorderToolModel.DispData.ChartDataList.Values)
            {
                // Copies the list into a new collection, so later changes to the chart's own list
                // leave the backup alone; the ZoomRect items themselves are shared.
                _chartBackups.Add(chartData, new Tuple<ObservableCollection<ZoomRect>, bool, string>(new ObservableCollection<ZoomRect>(chartData.ChartVolatile.RestartZoomList)
                    , chartData.ChartVolatile.Visible, chartData.ChartPersistent.XAxisName));
            }
            _mainChart = recorderToolModel.MainChartData;
            // MainChartData stays null until RestoreZooms assigns it again.
            recorderToolModel.MainChartData = null;
            // Set empty zooms - in order that the zooms won't be created in the next cut (in the updateSignalDisplay)
            foreach (var chartData in recorderToolModel.DispData.ChartDataList.Values)
            {
                // Every chart gets ZoomOutEnabled set to false before the update runs.
                chartData.ChartVolatile.ZoomOutEnabled = false;
            }
        }

        /// <summary>
        /// Restore the previous zooms of each chart that had a different XAxisSignal. After that, remove the backups
        /// </summary>
        private void RestoreZooms(RecorderToolModel toolModel)
        {
            foreach (var pair in _chartBackups)
            {
                var chartData = pair.Key;

                // Each chart is compared with its snapshot; for example, a chart hidden at backup
                // and shown now counts as a visibility change.
                var isVisibilityChanged = pair.Value.Item2 != chartData.ChartVolatile.Visible;
                var isXSignalChanged = pair.Value.Item3 != chartData.ChartPersistent.XAxisName;

                // Use the main values if needed
                if (_mainChart != null && _mainChart.ChartVolatile.Visible && _mainChart != chartData &&
                    chartData.ChartVolatile.Visible && chartData.ChartPersistent.XAxisName == _mainChart.ChartPersistent.XAxisName
                    && (isVisibilityChanged || isXSignalChanged))
                {
                    // A chart that changed visibility or X signal, is visible, is not the main
                    // chart and now shares the visible main chart's X-axis name takes the main
                    // chart's zoom; continue then skips restoring its backup.
                    ChartsUtils.AdjustZoomOfChart(chartData, _mainChart);
                    continue;
                }
                // New backup for further use 
                chartData.ChartVolatile.RestartZoomList = new ObservableCollection<ZoomRect>(pair.Value.Item1);
            }
            // Restore main values
            toolModel.MainChartData = _mainChart;
        }

        /// <summary>
        /// Updates chart properties
        /// </summary>
        /// <param name="chartPropertiesModel"></param>
        private void UpdateGeneralChartProperties(ChartPropertiesModel chartPropertiesModel)
        {
            {
                // The settings are first stored in DisplayMData, and each chart is then set from
                // those stored values.
                chartPropertiesModel.ToolModel.DispData.DisplayMData.AxisScaleJoint = chartPropertiesModel.IsJoint;
                chartPropertiesModel.ToolModel.DispData.DisplayMData.AxisScaleSize = chartPropertiesModel.AxisScaleSize;
                chartPropertiesModel.ToolModel.DispData.DisplayMData.DisplaySpacingAfterMax = chartPropertiesModel.AdditionMax;
                chartPropertiesModel.ToolModel.DispData.DisplayMData.DisplaySpacingBeforeMin = chartPropertiesModel.AdditionMin;
                chartPropertiesModel.ToolModel.DispData.DisplayMData.IsSolidLine = chartPropertiesModel.IsSolidLine;
                chartPropertiesModel.ToolModel.DispData.DisplayMData.GridDensity = chartPropertiesModel.GridDensity;
                chartPropertiesModel.ToolModel.DispData.DisplayMData.IsSmallFont = chartPropertiesModel.IsSmallFont;

                foreach (var chartData in chartPropertiesModel.ToolModel.DispData.ChartDataList.Values)
                {
                    chartData.ChartVolatile.PaddingMax = chartPropertiesModel.ToolModel.DispData.DisplayMData.DisplaySpacingAfterMax;
                    chartData.ChartVolatile.PaddingMin = chartPropertiesModel.ToolModel.DispData.DisplayMData.DisplaySpacingBeforeMin;
                    chartData.ChartVolatile.AxisScaleJoint = chartPropertiesModel.ToolModel.DispData.DisplayMData.AxisScaleJoint;
                    // IsSolidLine true gives solid grid lines, and false gives dashed ones.
                    chartData.ChartVolatile.GridLineStyle = chartPropertiesModel.ToolModel.DispData.DisplayMData.IsSolidLine ? LineStyleGallerex.Solid : LineStyleGallerex.Dash;
                    chartData.ChartVolatile.GridDensity = chartPropertiesModel.ToolModel.DispData.DisplayMData.GridDensity;
                    chartData.ChartVolatile.IsScaleSmallFont = chartPropertiesModel.ToolModel.DispData.DisplayMData.IsSmallFont;

                    // Charts with no signal display entries keep their current limits.
                    if (chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0)
                    {
                        // AxisScaleSize Fine selects SetChartDataLimitsAction and any other size
                        // selects SetChartScratchLimitsAction. Both are fetched from
                        // ActionsRepository, and the call is skipped when the result is not an
                        // IActionBaseExt<ChartData>.
                        if (chartPropertiesModel.ToolModel.DispData.DisplayMData.AxisScaleSize == AxisScaleSize.Fine)
                        {
                            var actionBase = ActionsRepository.Instance.GetIAction(typeof(SetChartDataLimitsAction)) as IActionBaseExt<ChartData>;
                            actionBase?.Execute(chartData);
                        }
                        else
                        {
                            var actionBase = ActionsRepository.Instance.GetIAction(typeof(SetChartScratchLimitsAction)) as IActionBaseExt<ChartData>;
                            actionBase?.Execute(chartData);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Does nothing; the work is in the overload that takes ChartPropertiesModel.
        /// </summary>
        public void Execute()
        {
        }
    }
}
