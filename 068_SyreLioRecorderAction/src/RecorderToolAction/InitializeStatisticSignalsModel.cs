using SyreLio.Recorder.Model;
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model.Analysis;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Initializes new Statistic Signali parameters.
    /// </summary>
    public class InitializeStatisticSignalsModel : IActionBaseExt<StatisticSignalsModel>
    {
        #region Implementation of IAction

        /// <summary>
        /// InitializeStatisticSignalsModelanalyzer with parameters.
        /// </summary>
        /// <param name="model">Model with recording data.</param>
        public void Execute(StatisticSignalsModel model)
        {
            // Without a tool model the analysis type is left as it was.
            if (model.ToolModel == null)
            {
                return;
            }
            // The same StatisticSignalsModel type also serves step analysis; only this value tells
            // the two apart.
            model.AnalysisType = AnalysisType.Statistics;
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
