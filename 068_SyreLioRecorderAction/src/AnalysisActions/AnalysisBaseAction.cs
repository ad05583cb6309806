using System.Collections.Generic;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Analysis base action - used to define base delegates (analysis operation)
    /// </summary>
    public abstract class AnalysisBaseAction : IActionBaseExt<AnalysisModel>, IActionBase
    {
        /// <summary>
        /// Analysis model - descriptor
        /// </summary>
        protected AnalysisModel _analysisModel;

        /// <summary>
        /// Calculate vector value (specific analysis operation)
        /// Caller must check soundness of resulting analysis data
        /// </summary>
        /// <param name="operation">1 => X axis of first collection, 2 => next element of first collection, 3 => X axis of second collection, 4=> next element of second collection</param>
        /// <param name="xValues">X axis values (XDataCollection, TimeList, etc.)</param>
        /// <param name="yValues">Y axis values (YDataList, ActualPositionValues, etc.)</param>
        /// <param name="analysisYValues">Next calculated value (executed by requierd type of analysis operation)</param>
        protected abstract void CalculateVector(int operation, List<double> xValues, List<double> yValues, ref List<double> analysisYValues);

        /// <summary>
        /// All vector values are already calculated, do the final processing if necesary
        /// </summary>
        /// <param name="analysisYValues">All calculated values</param>
        protected abstract void FinalizeNewVectorCalculation(ref List<double> analysisYValues);



        #region IAction implementation

        /// <summary>
        /// Analysis method (fills analysisYValues)
        /// Axis X is unified to list that can be enumerated - rest is passed through CalculateVector delegate
        /// </summary>
        public virtual void Execute(AnalysisModel analysisModel)
        {
            // The model is kept in a field only so the CalculateVector and
            // FinalizeNewVectorCalculation overrides can read Factor and the collections during
            // this call.
            this._analysisModel = analysisModel;
            this._analysisModel.ResultSignal = new SignalData();

            // The copy taken here becomes the result's X axis, so later changes to the model's
            // XValues do not reach the result.
            List<double> xList = _analysisModel.XValues.ToList(); //created list collection
            List<double> yList = new List<double>();
            // Every Y list starts with one slot per X value, so implementations that add in place
            // expect each input list to be at least this long.
            this.InitiateNewVectorValues(this._analysisModel.XValues.Count, ref yList);

            if (this._analysisModel.IncludeAxisXIntoCollectionOne)
            {
                // Passing the X axis as a value series lets the axis itself take part in the
                // analysis; yValues is null for operations 1 and 3.
                CalculateVector(1, this._analysisModel.XValues, null, ref yList);
            }

            // Step order matters: the X axis and collection one go first as operations 1 and 2,
            // then collection two as 3 and 4, so subtracting implementations take collection two
            // away from collection one.
            foreach (SignalData signalData in this._analysisModel.CollectionOne)
            {
                CalculateVector(2, signalData.DataCollection.GetXList(), signalData.DataCollection.GetYList(), ref yList);
            }

            if (this._analysisModel.IncludeAxisXIntoCollectionTwo)
            {
                CalculateVector(3, this._analysisModel.XValues, null, ref yList);
            }

            foreach (SignalData signalData in this._analysisModel.CollectionTwo)
            {
                CalculateVector(4, signalData.DataCollection.GetXList(), signalData.DataCollection.GetYList(), ref yList);
            }

            // Finalizing runs once, after every collection has been folded in, so it sees the
            // complete accumulated values.
            this.FinalizeNewVectorCalculation(ref yList);

            this._analysisModel.ResultSignal.DataCollection.SetData(xList, yList);
            // The field is cleared so the action keeps no reference to a finished model between
            // calls.
            this._analysisModel = null;
        }

        /// <summary>
        /// Should never be called
        /// </summary>
        public void Execute()
        {
            throw new System.NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Virtually initialize new vector values array
        /// Overriden when must be different than initializing to zero values
        /// </summary>
        /// <param name="count">Count of elements</param>
        /// <param name="analysisYValues">Array of zero values</param>
        protected virtual void InitiateNewVectorValues(int count, ref List<double> analysisYValues)
        {
            // The list is filled with count zeros, which is the neutral start for implementations
            // that sum into it.
            analysisYValues = new List<double>(new double[count]);
        }

    }
}
