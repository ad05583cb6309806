using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using SyreLio.Recorder.Action.Properties;

namespace SyreLio.Recorder.Action.Exceptions
{
    /// <summary>
    /// Exception to indicate there is no free chart left for the FFT analysis.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard Exception Code.")]
    [Serializable]
    public class NoFreeChartsForFftAnalysisChartException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoFreeChartsForFftAnalysisChartException" /> class with no parameters.
        /// </summary>
        public NoFreeChartsForFftAnalysisChartException() : base(Resources.ERR_NO_FREE_CHARTS)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoFreeChartsForFftAnalysisChartException" /> class with reference to inner.
        /// </summary>
        /// <param name="inner">The inner.</param>
        public NoFreeChartsForFftAnalysisChartException(Exception inner)
            : base(Resources.ERR_NO_FREE_CHARTS, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoFreeChartsForFftAnalysisChartException" /> class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being
        /// thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or
        /// destination.
        /// </param>
        protected NoFreeChartsForFftAnalysisChartException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
