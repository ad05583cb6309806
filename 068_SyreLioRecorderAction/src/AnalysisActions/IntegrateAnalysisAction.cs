/*
 * Integrates one signal against another. Execute takes the x side from Collection One, or from the
 * model's own X axis, and the y side from Collection Two. It then builds a running sum of x times
 * each change in y, scales that sum by Factor and stores it, with an X axis, in a fresh
 * ResultSignal. The model sits in the shared _analysisModel field while Execute runs, so
 * FinalizeNewVectorCalculation, which reads Factor from it, must run before the field is cleared
 * at the end.
 */
using System.Collections.Generic;
using System.Linq;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Integrate - Integral includes X axis in calculation if we read fom Collection One or Collection Two
    /// </summary>
    public class IntegrateAnalysisAction : AnalysisBaseAction
    {
        /// <summary>
        /// Integrate
        /// </summary>
        /// <param name="analysisModel">Analysis model</param>
        public override void Execute(AnalysisModel analysisModel)
        {
            _analysisModel = analysisModel;
            _analysisModel.ResultSignal = new SignalData();
            List<double> XValues = null;
            List<double> YValues = null;
            List<double> NewYValues = new List<double>();
            // The result's X axis starts as a LINQ copy of the model's X axis. Below, it is
            // replaced by an item's X list while the new result collection is still empty.
            List<double> NewXValues = _analysisModel.XValues.ToList();

            bool valueFromAxis = false;

            if (_analysisModel.CollectionOne.Count > 0)
            {
                // Every pass overwrites XValues, so with several items only the last one in
                // Collection One decides the input. With IncludeAxisXIntoCollectionOne set, its X
                // list is used; otherwise its Y list is used.
                foreach (var itemOne in _analysisModel.CollectionOne)
                {
                    List<double> x = itemOne.DataCollection.GetXList();             

                    if (_analysisModel.ResultSignal.DataCollection.Count == 0)
                    {
                        NewXValues = x;
                    }

                    if (_analysisModel.IncludeAxisXIntoCollectionOne && !valueFromAxis)
                    {
                        XValues = x;
                    }
                    else
                    {
                        XValues = itemOne.DataCollection.GetYList();
                    }
                }
            }
            else
            {
                // With Collection One empty, the model's own X axis stands in only when the flag
                // is set. Otherwise XValues stays null and the result ends up empty.
                if (analysisModel.IncludeAxisXIntoCollectionOne)
                {
                    if (_analysisModel.ResultSignal.DataCollection.Count == 0)
                    {
                        NewXValues = analysisModel.XValues.ToList();
                    }

                    XValues = analysisModel.XValues;
                }
            }

            bool valueFromAxisTwo = false;
            if (_analysisModel.CollectionTwo.Count > 0)
            {
                // Mirrors the Collection One pass, filling YValues from the last item of
                // Collection Two.
                foreach (var itemTwo in _analysisModel.CollectionTwo)
                {
                    List<double> x = itemTwo.DataCollection.GetXList();
                    if (_analysisModel.ResultSignal.DataCollection.Count == 0)
                    {
                        NewXValues = x;
                    }
                    if (_analysisModel.IncludeAxisXIntoCollectionTwo && !valueFromAxisTwo)
                    {
                        YValues = x;
                    }
                    else
                    {
                        YValues = itemTwo.DataCollection.GetYList();
                    }
                }

            }
            else
            {
                if (analysisModel.IncludeAxisXIntoCollectionTwo)
                {
                    if (_analysisModel.ResultSignal.DataCollection.Count == 0)
                    {
                        NewXValues = analysisModel.XValues.ToList();
                    }

                    YValues = analysisModel.XValues;
                }
            }

            // If either side is unresolved, for example both collections are empty and both flags
            // are false, the result gets empty X and Y lists and no calculation runs.
            if (XValues == null || YValues == null)
            {
                _analysisModel.ResultSignal.DataCollection.SetData(new List<double>(), new List<double>());
                _analysisModel = null;
                return;
            }

            // This class's CalculateVector ignores the -1 operation code.
            CalculateVector(-1, XValues, YValues, ref NewYValues);
            FinalizeNewVectorCalculation(ref NewYValues);

            _analysisModel.ResultSignal.DataCollection.SetData(NewXValues, NewYValues);

            _analysisModel = null;
        }
        /// <summary>
        /// Calculate vector
        /// </summary>
        /// <param name="operation">Operation code</param>
        /// <param name="xValues">X values of signal(s)</param>
        /// <param name="yValues">Y values of signal(s)</param>
        /// <param name="analysisYValues">Integrated Y values</param>
        protected override void CalculateVector(int operation, List<double> xValues, List<double> yValues, ref List<double> analysisYValues)
        {
            // dTime - time of calculation, taken from the values of Collection One
            double yOld, yCurr, dTime;
            // Each step adds xValues[i] times the change in y; for example x = 1, 2 and y = 3, 5
            // give 0, then 0 + 2 * (5 - 3) = 4. The integral starts at 0.
            dTime = yOld = 0;

            // Replaces the caller's list through ref, so NewYValues ends with one entry per x
            // value. yValues must be at least as long as xValues, or the index throws.
            analysisYValues = new List<double>();
            for (int i = 0; i < xValues.Count; i++)
            {
                dTime = xValues[i]; //[ms]
                // yCurr takes the previous sample and yOld the current one, so yOld - yCurr is the
                // change since the last step.
                yCurr = yOld;
                yOld = yValues[i];
                // The first point has no predecessor and is pinned at 0.
                analysisYValues.Add(i == 0 ? 0 : analysisYValues[i - 1] + dTime * (yOld - yCurr));
            }
        }

        /// <summary>
        /// Finalize new vector calculation
        /// </summary>
        /// <param name="analysisYValues">Integrated Y values</param>
        protected override void FinalizeNewVectorCalculation(ref List<double> analysisYValues)
        {
            //Factor multiply
            for (int i = 0; i < analysisYValues.Count; i++)
            {
                // Reads Factor from the shared model; for example, Factor 0.5 turns 4 into 2.
                analysisYValues[i] = analysisYValues[i] * _analysisModel.Factor;
            }
        }
    }
}
