/*
 * Marks one plant signal as selected and another as unselected in the first two charts held by a
 * recorder page's display data.
 */
using SyreLio.Tuner.A;
using SyreLio.Tuner.Model;
using SyreLio.Core.Base.Collections;
using SyreLio.Recorder.Model;
using SyreLio.Core.Model;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.ViewModel
{
    public static class TunerExtensions
    {   
        public static void SelectPlant(this IPageWithRecorder recorderPage, string selectedPlantName, string unSelectedPlantName)
        {
            // A null page does nothing instead of throwing.
            if (recorderPage != null)
            {
                var recToolModel = recorderPage.GetRecorderToolModel();
                var chartDataList = recToolModel.DispData.ChartDataList;

                // The chart list must hold at least two entries, and both get the same selection.
                ChartingHelper.SelectSignalInChart(chartDataList[0], selectedPlantName, unSelectedPlantName);
                ChartingHelper.SelectSignalInChart(chartDataList[1], selectedPlantName, unSelectedPlantName);
            }
        }
    }
}
