using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Initialize common to all signals params
    /// </summary>
    public class InitializeAnalysisModelDescriptorOnSignalSetupAction : IActionBaseExt<AnalysisSignalViewModel>
    {
        /// <summary>
        /// Initialize common to all signals params
        /// </summary>
        /// <param name="analysisModelDescriptor"></param>
        public void Execute(AnalysisSignalViewModel analysisModelDescriptor)
        {
            //Condition
            SignalsSetupEditorModel signalsSetupEditorDataModel = analysisModelDescriptor.DataModel as SignalsSetupEditorModel;
            // The cast is a precondition: signal lists are read only from a
            // SignalsSetupEditorModel, so any other data model is rejected before anything is
            // changed.
            if (signalsSetupEditorDataModel == null)
            {
                throw new ArgumentException("DataModel member of AnalysisModelDescriptor has wrong instance - SignalsSetupEditorModel expected");
            }

            // General fields are filled first by the shared action; if the repository returns
            // nothing of the expected type, that step is skipped silently.
            IActionBaseExt<AnalysisSignalViewModel> initializeAnalysisModelDescriptor =
                ActionsRepository.GetInstance().GetIAction(
                typeof(InitializeAnalysisModelDescriptorGeneralDataAction)) as IActionBaseExt<AnalysisSignalViewModel>;
            if(initializeAnalysisModelDescriptor != null)
            {
                initializeAnalysisModelDescriptor.Execute(analysisModelDescriptor);
            }

            // Signal setup analysis shows no chart index, scope or between-cursors option,
            // whatever the general action set.
            analysisModelDescriptor.ShowChartIndex = false;
            analysisModelDescriptor.ShowScope = false;
            analysisModelDescriptor.BetweenCursorsEnabled = false;

            AnalyzedSignalDescriptor signalDescriptor;
            //Add Time - default X axis
            if (analysisModelDescriptor.Type != AnalysisType.Fft)
            {
                // Time is offered as the default X axis for every type except Fft, and its name is
                // registered in UsedNames so no signal with the same name is added after it.
                signalDescriptor = new AnalyzedSignalDescriptor();
                signalDescriptor.IsYAxis = false;
                signalDescriptor.Name = Properties.Resources.XAXIS_NAME_TIME;
                analysisModelDescriptor.AvailableSignals.Add(signalDescriptor);         
                analysisModelDescriptor.UsedNames.Add(signalDescriptor.Name);
            }
            
            //Y axis signals - signals on Y axis:
            foreach (var signalSetupListKey in signalsSetupEditorDataModel.SignalsSetupList.Keys)
            {
                // A name already in UsedNames is skipped, so duplicates across groups keep only
                // the first occurrence in key order; entries that are not SignalSetup are never
                // offered.
                foreach (SignalSetupBase signal in signalsSetupEditorDataModel.SignalsSetupList[signalSetupListKey])
                {
                    if (signal is SignalSetup && !analysisModelDescriptor.UsedNames.Contains(signal.Name))
                    {
                        signalDescriptor = new AnalyzedSignalDescriptor();
                        signalDescriptor.IsYAxis = true;
                        signalDescriptor.Name = signal.Name;
                        signalDescriptor.Signal = signal;
                        analysisModelDescriptor.AvailableSignals.Add(signalDescriptor);
                        analysisModelDescriptor.UsedNames.Add(signal.Name);
                    }
                }
            }

            //X axis signals - signals on X axis:
            foreach(SignalSetupBase xSignal in signalsSetupEditorDataModel.XAxisSignals.Values)
            {
                // X axis signals are offered with IsYAxis set to true like the Y signals, and only
                // when their name was not taken by Time or a Y signal.
                if (xSignal is SignalSetup && !analysisModelDescriptor.UsedNames.Contains(xSignal.Name))
                {
                    signalDescriptor = new AnalyzedSignalDescriptor();
                    signalDescriptor.IsYAxis = true;
                    signalDescriptor.Name = xSignal.Name;
                    signalDescriptor.Signal = xSignal;
                    analysisModelDescriptor.AvailableSignals.Add(signalDescriptor);
                    analysisModelDescriptor.UsedNames.Add(xSignal.Name);
                }
            }
        }


        /// <summary>
        /// Not supported without an analysis model descriptor
        /// </summary>
        public void Execute()
        {
            // This action needs a descriptor, so the parameterless form always throws.
            throw new NotSupportedException();
        }
    }
}
