using System.Collections.Generic;
using SyreLio.Recorder.Action;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using Xunit;

namespace SyreLio.Tests.Recorder
{
    public class RecorderDataTests
    {
        [Fact]
        public void SetDataPadsShortListAndSwitchesStoreWhenXStopsAscending()
        {
            var data = new RecorderDataCollection();
            int typeChanges = 0;
            data.DataTypeChanged += (s, e) => typeChanges++;

            // X is one short: padded with 0, which makes it drop, so the samples become points.
            data.SetData(new List<double> { 1, 2 }, new List<double> { 5, 6, 7 });

            Assert.Equal(1, typeChanges);
            Assert.Equal(new List<double> { 1, 2, 0 }, data.GetXList());
            Assert.Equal(new List<double> { 5, 6, 7 }, data.GetYList());
            Assert.Equal(2, data.GetXMax());
            Assert.Equal(new List<double> { 6, 7 }, data.GetYRange(1, 3));

            // Ascending X goes back to the index/value store; the earlier points are gone.
            data.SetData(new List<double> { 10, 20, 20, 30 }, new List<double> { -1, 4 });

            Assert.Equal(2, typeChanges);
            Assert.Equal(4, data.Count);
            Assert.Equal(new List<double> { 10, 20, 20, 30 }, data.GetXList());
            Assert.Equal(new List<double> { -1, 4, 0, 0 }, data.GetYList());
            Assert.Equal(-1, data.GetYMin());
            Assert.Equal(30, data.GetLastX());
        }

        /// <summary>
        /// The integral of a signal over the time axis starts at 0: a constant 2 gives 0, 2, 4.
        /// </summary>
        [Fact]
        public void AnIntegralOverTimeStartsAtZero()
        {
            Definitions.Load();
            var signal = new SignalData();
            signal.DataCollection.SetData(new List<double> { 0, 1, 2 }, new List<double> { 2, 2, 2 });
            var analysis = new AnalysisModel(AnalysisType.Integral) { Factor = 1, IncludeAxisXIntoCollectionTwo = true, XValues = signal.DataCollection.GetXList() };
            analysis.CollectionOne.Add(signal);

            new AnalysisUtils().GetAnalysisActionByType(AnalysisType.Integral).Execute(analysis);

            Assert.Equal(new List<double> { 0, 2, 4 }, analysis.ResultSignal.DataCollection.GetYList());
        }
    }
}
