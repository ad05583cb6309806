/*
 * Maps an AnalysisType to the analysis action that performs it. The instance comes from the
 * ActionsRepository singleton, looked up by the action's Type and cast to
 * IActionBaseExt<AnalysisModel>. Callers get null for a type with no case here, or when the
 * repository's object does not implement that interface, because the as cast yields null rather
 * than throwing.
 */
using System;
using SyreLio.Recorder.Action.AnalysisActions;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action
{
    /// <summary>
    /// Utils for analysis
    /// </summary>
    public class AnalysisUtils
    {
        /// <summary>
        /// Get analysis action
        /// </summary>
        /// <param name="analysisType">Analysis type</param>
        /// <returns>Analysis action object</returns>
        public IActionBaseExt<AnalysisModel> GetAnalysisActionByType(AnalysisType analysisType)
        {
            // Stays null unless a case below assigns it, so null is the result for unmatched
            // types.
            IActionBaseExt<AnalysisModel> analysisModelCreationAction = null;

            switch (analysisType)
            {
                case AnalysisType.Abs:
                    // Each call goes through GetInstance and looks the action up by its class
                    // Type; this class keeps no instance of its own.
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(AbsAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Add:
                    // Add is served by the combined add-and-subtract action.
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(AddAndSubtractAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Divide:
                    // Divide is served by the combined multiply-and-divide action, which switches
                    // to division only when it receives a DivX or DivY operation code.
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(MultiplyAndDivideAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Max:
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(MaxAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Min:
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(MinAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Average:
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(AverageAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.ExtractBlock:
                    // ExtractBlock maps to ExtractBitAnalysisAction.
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(ExtractBitAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Mask:
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(MaskAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Diff:
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof(DifferentiateAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Integral:
                    // Integral maps to IntegrateAnalysisAction, whose Execute replaces the model's
                    // ResultSignal with a new one.
                    analysisModelCreationAction = ActionsRepository.GetInstance().GetIAction(typeof (IntegrateAnalysisAction)) as IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Statistic:
                    analysisModelCreationAction =
                        ActionsRepository.GetInstance().GetIAction(typeof (StatisticAnalysisAction)) as
                            IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Step:
                    analysisModelCreationAction =
                        ActionsRepository.GetInstance().GetIAction(typeof (StepAnalysisAction)) as
                            IActionBaseExt<AnalysisModel>;
                    break;
                case AnalysisType.Fft:
                    analysisModelCreationAction =
                        ActionsRepository.GetInstance().GetIAction(typeof (FftAnalysisAction)) as
                            IActionBaseExt<AnalysisModel>;
                    break;
                    
                // Any other AnalysisType falls through with the null set above, so callers must
                // check for null before executing the action.
                default:
                    break;

            }

            return analysisModelCreationAction;
        }
    }
}
