using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Initializes new Step Analysis Signals Model.
    /// </summary>
    public class InitializeStepAnalysisSignalsModel : IActionBaseExt<StatisticSignalsModel>
    {
        #region Implementation of IAction

        /// <summary>
        /// InitializeStepAnalysisSignalsModel with parameters.
        /// </summary>
        /// <param name="model">Model with recording data.</param>
        public void Execute(StatisticSignalsModel model)
        {
            // Without a tool model the analysis type is left as it was.
            if (model.ToolModel == null)
            {
                return;
            }

            // This shares StatisticSignalsModel with the statistics action; only the analysis type
            // set here marks it as step analysis.
            model.AnalysisType = AnalysisType.StepAnalysis;
        }

        /// <summary>
        /// Not supported; use the overload with a model.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
