using System.Collections.Generic;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// Model of the signals dialog: the signal setups of each chart (key -1 holds signals that
    /// only analyses use), the horizontal signal of each chart and the chart names.
    /// </summary>
    public class SignalsSetupEditorModel : SignalsSetupEditorBaseModel
    {
        public SignalsSetupEditorModel(RecorderToolModel toolModel) : base(toolModel)
        {
        }

        public Dictionary<int, List<SignalSetupBase>> SignalsSetupList { get; set; }

        public Dictionary<int, SignalSetupBase> XAxisSignals { get; set; }

        public Dictionary<int, string> ChartsNames { get; set; }
    }
}
