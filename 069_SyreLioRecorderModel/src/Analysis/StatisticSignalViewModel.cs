/*
 * Pairs any data object with an analysis type and names it after that type.
 */
namespace SyreLio.Recorder.Model.Analysis
{
    public class StatisticSignalViewModel
    {
        public StatisticSignalViewModel()
        {
        }

        public StatisticSignalViewModel(object inputDataModel, AnalysisType analysisType)
        {
            DataModel = inputDataModel;
            Type = analysisType;
            // The name is the enum member's text, for example "FFT" for AnalysisType.FFT.
            Name = analysisType.ToString();
        }

        public object DataModel { get; set; }

        public string Name { get; set; }

        public AnalysisType Type { get; set; }
    }
}
