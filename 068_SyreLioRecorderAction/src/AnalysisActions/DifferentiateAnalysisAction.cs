/*
 * Computes a point-wise difference ratio between one input from each collection. Execute overrides
 * the base loop: it picks a single list from CollectionOne or the shared X values, and another
 * from CollectionTwo. CalculateVector then divides successive differences of the first list by
 * those of the second, and FinalizeNewVectorCalculation scales the result by Factor. If either
 * collection yields no list, the result signal is set to empty data.
 */
using System.Collections.Generic;
using System.Linq;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Analysis action that is used for calculating differential analysis
    /// </summary>
    public class DifferentiateAnalysisAction : AnalysisBaseAction
    {
        /// <summary>
        /// Analysis method (fills analysisYValues)
        /// Axis X is unified to list that can be enumerated - rest is passed through CalculateVector delegate
        /// </summary>
        public override void Execute(AnalysisModel analysisModel)
        {
            this._analysisModel = analysisModel;
            this._analysisModel.ResultSignal = new SignalData();

            List<double> collection1 = null;
            List<double> collection2 = null;
            List<double> xList = _analysisModel.XValues.ToList();
            List<double> analysisYValues = new List<double>();
            bool isXAxisIncluded = false;
            // Each pass overwrites collection1, so the list from the last signal in CollectionOne
            // is the one used; the flag is checked on every pass to choose that signal's X list
            // instead of its Y list.
            if (_analysisModel.CollectionOne.Count > 0)
            {
                foreach (SignalData signalData in this._analysisModel.CollectionOne)
                {

                    List<double> signalXValues = signalData.DataCollection.GetXList();

                    // When this condition holds, the result's X axis is taken from the signal, so
                    // the output shares its X values instead of the model's XValues.
                    if (_analysisModel.ResultSignal.DataCollection.Count == 0)
                    {//very first signal determines the X axis
                        xList = signalXValues;
                    }

                    if (this._analysisModel.IncludeAxisXIntoCollectionOne && !isXAxisIncluded)
                    {
                        collection1 = signalXValues;
                    }
                    else
                    {
                        collection1 = signalData.DataCollection.GetYList();
                    }
                }
            }

            else if(analysisModel.IncludeAxisXIntoCollectionOne)
            {
                if (_analysisModel.ResultSignal.DataCollection.Count == 0)
                {//very first signal determines the X axis
                    xList = analysisModel.XValues.ToList();
                }
                // With no signals but the X axis included, the shared X values themselves become
                // the first operand.
                collection1 = analysisModel.XValues;
            }



            bool isXAxisIncluded2 = false;
            if (_analysisModel.CollectionTwo.Count > 0)
            {
                foreach (SignalData signalData in this._analysisModel.CollectionTwo)
                {
                    List<double> signalXValues = signalData.DataCollection.GetXList();
                    if (_analysisModel.ResultSignal.DataCollection.Count == 0)
                    {//very first signal determines the X axis
                        xList = signalXValues;
                    }

                    if (this._analysisModel.IncludeAxisXIntoCollectionTwo && !isXAxisIncluded2)
                    {
                        collection2 = signalXValues;
                    }
                    else
                    {
                        collection2 = signalData.DataCollection.GetYList();
                    }
                }
            }
            else if (analysisModel.IncludeAxisXIntoCollectionTwo)
            {
                if (_analysisModel.ResultSignal.DataCollection.Count == 0)
                {//very first signal determines the X axis
                    xList = analysisModel.XValues.ToList();
                }
                collection2 = analysisModel.XValues;
            }

            // Both operands are required; without them the result is cleared to empty lists and
            // the model reference is released before returning.
            if (collection1 == null || collection2 == null)
            {
                this._analysisModel.ResultSignal.DataCollection.SetData(new List<double>(), new List<double>());
                this._analysisModel = null;
                return;
            }

            // The operation argument is not read by this override; collection1 is passed as the
            // numerator list and collection2 as the denominator list.
            this.CalculateVector(-1, collection1, collection2, ref analysisYValues);
            this.FinalizeNewVectorCalculation(ref analysisYValues);

            this._analysisModel.ResultSignal.DataCollection.SetData(xList, analysisYValues);
            this._analysisModel = null;
        }


        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues, ref List<double> analysisYValues)
        {
            double x = 0, y = 0, xLast = 0, yLast = 0;

            analysisYValues = new List<double>();
            for (int i = 0; i < xValues.Count; i++)
            {
                // At index 0 both the current and previous values equal the first element, so the
                // first output is 0 divided by the clamped difference, which is always 0.
                if (i == 0)
                {
                    x = xValues[i];
                    xLast = x;

                    y = yValues[i];
                    yLast = y;
                }
                else
                {
                    // For i > 0, x and y hold the previous elements and xLast and yLast hold the
                    // current ones, so each output is (a[i] − a[i−1]) / (b[i] − b[i−1]).
                    x = xLast;
                    xLast = xValues[i];

                    y = yLast;
                    yLast = yValues[i];
                }


                double d = yLast - y;
                // A zero or tiny denominator is pushed out to ±0.00000001 and keeps its sign, so
                // the division never hits zero. For example, a = [0, 2, 6] and b = [0, 1, 3] give
                // [0, 2, 2].
                d = (d < 0.00000001) && (d >= 0) ? 0.00000001 : d;
                d = (d < 0) && (d >= -0.00000001) ? -0.00000001 : d;
                analysisYValues.Add((xLast - x) / d);
            }
        }

        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            for (int i = 0; i < analysisYValues.Count; i++)
            {
                // Each ratio is multiplied by Factor; a Factor of 0.5 turns [0, 2, 2] into [0, 1,
                // 1].
                analysisYValues[i] = analysisYValues[i] * this._analysisModel.Factor;
            }
        }
    }
}
