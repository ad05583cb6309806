/*
 * Computes the element-wise absolute value of one input list. AnalysisBaseAction calls
 * CalculateVector once for each input and then FinalizeNewVectorCalculation, which does nothing
 * here.
 */
using System;
using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Absolute value analysis action
    /// </summary>
    public class AbsAnalysisAction : AnalysisBaseAction
    {
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues, ref List<double> analysisYValues)
        {
            List<double> tmpList = null;
            int i;

            switch (operation)
            {
                case 1:
                case 3:
                    tmpList = xValues;
                    break;
                case 2:
                case 4:
                    tmpList = yValues;
                    break;
            }

            // The result list is rebuilt on every call instead of accumulated, so with several
            // inputs only the last one processed survives; inputs [-1, 2] then [3, -4] leave [3,
            // 4].
            analysisYValues = new List<double>();
            for (i = 0; i < tmpList.Count; i++)
            {
                analysisYValues.Add(Math.Abs(tmpList[i]));
            }
        }

        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            //Additional calculation isn't required for this analysis method
        }
    }
}
