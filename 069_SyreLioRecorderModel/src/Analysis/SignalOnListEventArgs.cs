using System;
using System.Linq;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Model.Analysis
{
    /// <summary>
    /// Raised when signal is set or removed from analysis
    /// </summary>
    public class SignalOnListEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalOnListEventArgs"/> class.
        /// </summary>
        /// <param name="chartIndex">Index of the chart.</param>
        /// <param name="signal">The signal.</param>
        public SignalOnListEventArgs(int chartIndex, SignalSetupBase signal)
        {
            // The chart index is stored exactly as passed and is not range-checked, so handlers
            // must treat it as possibly outside the charts they know about.
            ChartIndex = chartIndex;
            // Signal is stored as given and may be null; the same event type covers both setting
            // and removing a signal.
            Signal = signal;
        }

        /// <summary>
        /// Index of chart
        /// </summary>
        public int ChartIndex { get; private set; }

        /// <summary>
        /// Signal to set or reset to analysis.
        /// </summary>
        public SignalSetupBase Signal { get; private set; }
    }
}
