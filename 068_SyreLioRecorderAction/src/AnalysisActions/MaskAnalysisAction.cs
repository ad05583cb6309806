using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Mask (bitwise AND)
    /// </summary>
    public class MaskAnalysisAction : AnalysisBaseAction
    {
        /// <summary>
        /// Calculate vector
        /// </summary>
        /// <param name="operation">Operation code</param>
        /// <param name="xValues">X values of signal(s)</param>
        /// <param name="yValues">Y values of signal(s)</param>
        /// <param name="analysisYValues">Analysis Y values</param>
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues,
            ref List<double> analysisYValues)
        {
            List<double> signalValues = null;

            // Only the X and Y codes select a list; any other code leaves signalValues null and
            // the loop below throws.
            switch (operation)
            {
                case (int) OperationCode.X:
                    signalValues = xValues;
                    break;
                case (int) OperationCode.Y:
                    signalValues = yValues;
                    break;
            }

            // Factor and every sample are truncated toward zero to int before the AND; for example
            // 13.7 & 6 gives 13 & 6 = 4.
            int maskValue = (int) _analysisModel.Factor;
            analysisYValues = new List<double>();
            for (int i = 0; i < signalValues.Count; i++)
            {
                analysisYValues.Add(((int) signalValues[i] & maskValue));
            }
        }

        /// <summary>
        /// Finalize new vector calculation
        /// </summary>
        /// <param name="analysisYValues">Analysis Y values</param>
        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
        }
    }
}
