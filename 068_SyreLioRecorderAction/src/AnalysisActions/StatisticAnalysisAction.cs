using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Statistics
    /// </summary>
    public class StatisticAnalysisAction : AnalysisBaseAction
    {
        /// <summary>
        /// Calculate vector
        /// </summary>
        /// <param name="operation">Operation code</param>
        /// <param name="xValues">X value of signal</param>
        /// <param name="yValues">Y value of signal</param>
        /// <param name="analysisYValues">Analysis Y value of signal</param>
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues, ref List<double> analysisYValues)
        {
            
        }

        /// <summary>
        /// Finalize new vector calculation
        /// </summary>
        /// <param name="analysisYValues">Analysis Y value</param>
        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            
        }


    }
}
