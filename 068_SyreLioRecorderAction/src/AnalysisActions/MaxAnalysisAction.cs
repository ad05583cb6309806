using System;
using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Max
    /// </summary>
    public class MaxAnalysisAction : AnalysisBaseAction
    {
        /// <summary>
        /// Calculate vector
        /// </summary>
        /// <param name="operation">Operation code</param>
        /// <param name="xValues">X values of signal(s)</param>
        /// <param name="yValues">Y values of signal(s)</param>
        /// <param name="analysisYValues">Analysis Y values</param>
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues, ref List<double> analysisYValues)
        {
            List<double> signalValues = null;

            switch (operation)
            {
                // Old and current codes pick the same list; only the X or Y side matters for the
                // maximum.
                case (int) OperationCode.XOld:
                case (int) OperationCode.XCurr:
                    signalValues = xValues;
                    break;
                case (int) OperationCode.YOld:
                case (int) OperationCode.YCurr:
                    signalValues = yValues;
                    break;
            }

            // The loop runs over the accumulator length, so signalValues must have at least that
            // many samples.
            for (int i = 0; i < analysisYValues.Count; i++)
            {
                analysisYValues[i] = Math.Max(signalValues[i], analysisYValues[i]);
            }
        }

        /// <summary>
        /// Init new vector values
        /// </summary>
        /// <param name="count">count</param>
        /// <param name="analysisYValues">Analysis Y value</param>
        protected override void InitiateNewVectorValues(int count, ref List<double> analysisYValues)
        {
            // The running maximum starts from the Y samples of the first CollectionOne item, so
            // that collection must not be empty and must hold count samples.
            analysisYValues = new List<double>();
            for (int i = 0; i < count; i++)
            {
                analysisYValues.Add(_analysisModel.CollectionOne[0].DataCollection.GetY(i));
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
