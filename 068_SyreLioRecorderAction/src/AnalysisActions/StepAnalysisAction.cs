using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Function - Step
    /// </summary>
    public class StepAnalysisAction : AnalysisBaseAction
    {
        /// <summary>
        /// Calculate vector
        /// </summary>
        /// <param name="operation">Operation code</param>
        /// <param name="xValues">X Values</param>
        /// <param name="yValues">Y Values</param>
        /// <param name="analysisYValues">Analysis Y Values</param>
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues, ref List<double> analysisYValues)
        {
            
        }

        /// <summary>
        /// Finalize new vector calculation
        /// </summary>
        /// <param name="analysisYValues">Analysis Y Values</param>
        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            
        }
    }
}
