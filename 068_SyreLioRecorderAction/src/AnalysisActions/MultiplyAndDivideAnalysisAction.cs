/*
 * Combines signals element by element into a product or quotient. InitiateNewVectorValues seeds an
 * accumulator of ones, CalculateVector multiplies or divides it by the x or y values chosen by the
 * operation code, and FinalizeNewVectorCalculation applies Factor and Offset from the shared
 * model.
 */
using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Multiply & Divide
    /// </summary>
    public class MultiplyAndDivideAnalysisAction : AnalysisBaseAction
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
            bool isDivision = false;

            // The operation code must be one of these four. Any other code leaves signalValues
            // null, which throws as soon as the loop reads it for a non-empty accumulator.
            switch (operation)
            {
                case (int)OperationCode.X:
                    signalValues = xValues;
                    break;
                case (int)OperationCode.Y:
                    signalValues = yValues;
                    break;
                case (int)OperationCode.DivX:
                    signalValues = xValues;
                    isDivision = true;
                    break;
                case (int)OperationCode.DivY:
                    signalValues = yValues;
                    isDivision = true;
                    break;
                
            }

            // signalValues needs at least as many entries as the accumulator.
            for (int i = 0; i < analysisYValues.Count; i++)
            {
                if (!isDivision)
                {
                    analysisYValues[i] = analysisYValues[i] * signalValues[i];
                }
                else
                {
                    // A zero divisor leaves the element as it was; for example, 6 divided by 0
                    // stays 6.
                    if (signalValues[i] != 0)
                    {
                        analysisYValues[i] = analysisYValues[i] / signalValues[i];
                    }
                }
            }
        }

        /// <summary>
        /// Init new vector values
        /// </summary>
        /// <param name="count">Count</param>
        /// <param name="analysisYValues">Analysis Y values</param>
        protected override void InitiateNewVectorValues(int count, ref List<double> analysisYValues)
        {
            analysisYValues = new List<double>();
            for (int i = 0; i < count; i++)
            {
                // One is neutral for multiplication, so the first signal multiplied in becomes the
                // value, for example 1 * 3 = 3.
                analysisYValues.Add(1);
            }
        }

        /// <summary>
        /// Finalize new vector calculation
        /// </summary>
        /// <param name="analysisYValues">Analysis Y values</param>
        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            for (int i = 0; i < analysisYValues.Count; i++)
            {
                // Scales and shifts each value; for example, Factor 2 and Offset 1 turn 3 into 7.
                analysisYValues[i] = (analysisYValues[i] * _analysisModel.Factor) + _analysisModel.Offset;
            }
        }
    }
}
