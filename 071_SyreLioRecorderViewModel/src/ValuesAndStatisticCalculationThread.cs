/*
 * Runs a background pass that, for each chart layout of the assigned recorder view model, first
 * computes values and statistics and then Rider-Nichols information. The constructor hands
 * CalculateValuesAndStatisticsTreadProc to the ThreadBase as its work delegate, along with a name
 * and a timeout. For every layout whose chart data has both cursors and at least one signal, it
 * fetches two actions from ActionsRepository and runs them in order under a lock on that chart
 * data. An exception in one layout is caught, so the loop goes on to the next layout.
 */
using System;
using System.Threading;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Controller.Action;

namespace SyreLio.Recorder.ViewModel
{
    /// <summary>
    /// Values and statistic calculation thread
    /// </summary>
    public class ValuesAndStatisticCalculationThread : Core.Base.Threading.ThreadBase
    {
        #region Private members
        /// <summary>
        /// Supplies the chart layouts. While it is null, each pass does nothing.
        /// </summary>
        private RecorderViewModel _viewModel;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public RecorderViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ValuesAndStatisticCalculationThread"/> class.
        /// </summary>
        public ValuesAndStatisticCalculationThread()
        {
            // Binds the work procedure; the name and Timeout of 100 are passed unchanged to the
            // base class.
            ActuallyDoWorkDelegate = CalculateValuesAndStatisticsTreadProc;
            Name = "Recorder Values and Statistic Calculation Thread";
            Timeout = 100;
        }

        #region Private methods
        /// <summary>
        /// Calculates the values and statistics tread proc.
        /// </summary>
        private void CalculateValuesAndStatisticsTreadProc()
        {
            // A missing view model, tool model or scope monitor skips the whole pass.
            if (
                ViewModel != null &&
                ViewModel.ToolModel != null &&
                ViewModel.ToolModel.NewScopeMonitor != null
                )
            {
                IActionBaseExt<SyreLio.Recorder.Model.ChartData> action;
                IActionBaseExt<SyreLio.Recorder.Model.ChartData> rsAction;

                foreach (ChartLayoutViewModel iLayout in ViewModel.ChartLayoutList)
                {
                    if (iLayout.ChartData != null)
                    {
                        // Both actions run inside one lock, so other code locking this ChartData
                        // waits until both finish.
                        lock (iLayout.ChartData)
                        {
                            // If either cursor is null or there are no signals, this layout is
                            // left unchanged.
                            if (iLayout.ChartData.ChartVolatile != null && iLayout.ChartData.ChartVolatile.CursorLeft != null && iLayout.ChartData.ChartVolatile.CursorRight != null && iLayout.ChartData.SignalDisplayDataList != null && iLayout.ChartData.SignalDisplayDataList.Count > 0)
                            {
                                try
                                {
                                    // The action is fetched again for each layout. A failed cast
                                    // gives null, and that step is skipped.
                                    action = ActionsRepository.Instance.GetIAction(typeof(CalculateValuesAndStatisticsAction)) as IActionBaseExt<SyreLio.Recorder.Model.ChartData>;
                                    if (action != null)
                                    {
                                        action.Execute(iLayout.ChartData);
                                    }
                                    // This runs on the same chart data only after the first action
                                    // returns without throwing.
                                    rsAction = ActionsRepository.Instance.GetIAction(typeof(CalculateRiderNicholsInformationAction)) as IActionBaseExt<SyreLio.Recorder.Model.ChartData>;
                                    if (rsAction != null)
                                    {
                                        rsAction.Execute(iLayout.ChartData);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
