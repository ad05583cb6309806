using SyreLio.Recorder.Model.Analysis;

namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// Model of the statistic and step analysis dialog: the recorder whose active chart is
    /// analysed, the kind of analysis and the sample range it uses.
    /// </summary>
    public class StatisticSignalsModel
    {
        public StatisticSignalsModel(RecorderToolModel toolModel)
        {
            ToolModel = toolModel;
        }

        public RecorderToolModel ToolModel { get; private set; }

        public AnalysisType AnalysisType { get; set; }

        public StatisticMode StatisticMode { get; set; }
    }
}
