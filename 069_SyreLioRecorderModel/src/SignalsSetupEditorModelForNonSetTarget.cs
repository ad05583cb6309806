using System.Collections.Generic;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// Signals dialog model for a recording that has no selected target: it edits two presets,
    /// the single-axis one in the inherited lists and the group one in the lists "ForGroup".
    /// </summary>
    public class SignalsSetupEditorModelForNonSetTarget : SignalsSetupEditorModel
    {
        public SignalsSetupEditorModelForNonSetTarget(RecorderToolModel toolModel) : base(toolModel)
        {
        }

        public RecordingSetup SingleAxisPreset { get; set; }

        public RecordingSetup GroupPreset { get; set; }

        public RecordingSetup DefaultSingleAxisPreset { get; set; }

        public RecordingSetup DefaultGroupPreset { get; set; }

        public Dictionary<int, List<SignalSetupBase>> SignalsSetupListForGroup { get; set; }

        public Dictionary<int, SignalSetupBase> XAxisSignalsForGroup { get; set; }

        public Dictionary<int, string> ChartsNamesForGroup { get; set; }
    }
}
