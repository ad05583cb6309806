/*
 * Averages the first-collection inputs point by point: CalculateVector sums each X axis or signal,
 * and FinalizeNewVectorCalculation divides by the number of inputs.
 */
using System;
using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Action that calculates average value from given analysis data at same X axis values
    /// </summary>
    public class AverageAnalysisAction : AnalysisBaseAction
    {
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues, ref List<double> analysisYValues)
        {
            try
            {
                List<double> tmpList = null;
                int i;

                // Operations 3 and 4 match no case, so tmpList stays null and indexing it throws.
                // The catch discards that exception, so second-collection inputs leave the sums
                // unchanged.
                switch (operation)
                {
                    case 1:
                        tmpList = xValues;
                        break;
                    case 2:
                        tmpList = yValues;
                        break;
                }

                for (i = 0; i < analysisYValues.Count; i++)
                {
                    analysisYValues[i] = analysisYValues[i] + tmpList[i];
                }

            }
            catch (Exception)
            {
            }
        }

        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            // The divisor counts CollectionOne signals plus one when the X axis is included. For
            // example, Y lists [2, 4] and [6, 8] sum to [8, 12]; divided by 2 they give [4, 6].
            int count = this._analysisModel.CollectionOne.Count;
            if (this._analysisModel.IncludeAxisXIntoCollectionOne)
            {
                count++;
            }

            for (int i = 0; i < analysisYValues.Count; i++)
            {
                analysisYValues[i] = analysisYValues[i] / count;
            }
        }
    }
}
