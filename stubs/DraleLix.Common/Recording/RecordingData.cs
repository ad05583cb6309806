// Stand-in for the maker's DraleLix.Common.EASComponents library (Recording): the samples a device
// recorder hands back, one array per recorded signal, keyed by the signal's place in the setup.
using System.Collections.Generic;

namespace DraleLix.Common.EASComponents.Recording
{
    public class RecordingData
    {
        public RecordingData()
        {
            Data = new Dictionary<int, double[]>();
        }

        public Dictionary<int, double[]> Data { get; set; }
    }
}
