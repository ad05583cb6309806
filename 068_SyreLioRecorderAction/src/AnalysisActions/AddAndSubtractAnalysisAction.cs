/*
 * Sums the inputs of the first collection and subtracts the inputs of the second, then adds the
 * Factor to every point. Operations 1 and 2 add the X axis or signal Y values, and operations 3
 * and 4 subtract them.
 */
using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Analysis action used for adding and subtracting data from single or collection
    /// </summary>
    public class AddAndSubtractAnalysisAction : AnalysisBaseAction
    {
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues,
            ref List<double> analysisYValues)
        {

            List<double> tmpList = null;
            bool subtract = false;
            int i;

            switch (operation)
            {
                case 1:
                    tmpList = xValues;
                    break;
                case 2:
                    tmpList = yValues;
                    break;
                case 3:
                    tmpList = xValues;
                    subtract = true;
                    break;
                case 4:
                    tmpList = yValues;
                    subtract = true;
                    break;
            }

            // Accumulates into the zero-filled list from the base class, so every input must have
            // at least as many entries as XValues. For example, [1, 2] + [3, 4] − [1, 1] gives [3,
            // 5].
            for (i = 0; i < analysisYValues.Count; i++)
            {
                analysisYValues[i] = subtract
                    ? analysisYValues[i] - tmpList[i]
                    : analysisYValues[i] + tmpList[i];
            }
        }

        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            for (int i = 0; i < analysisYValues.Count; i++)
            {
                // Factor is added here, not multiplied: with Factor 0.5, [3, 5] becomes [3.5,
                // 5.5].
                analysisYValues[i] = analysisYValues[i] + this._analysisModel.Factor;
            }
        }
    }
}
