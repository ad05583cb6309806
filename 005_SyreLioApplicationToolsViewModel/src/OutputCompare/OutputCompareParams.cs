namespace SyreLio.ApplicationTools.ViewModel.OutputCompare
{
    /// <summary>
    /// Indexes of the output-compare parameters in the drive's OC array (see CommandsMapping):
    /// channel 1 from OC[1], channel 2 (the members ending in 2) 20 further on. PulsePresent is the
    /// index of the run-mode word, as the page's Mode reads it from ZI[8].
    /// </summary>
    public enum OutputCompareParams
    {
        ModeOC = 1,
        StartAbsolutePosition = 2,
        DeltaPosition = 3,
        PulseDuration = 4,
        NumberOfPulses = 5,
        SensorSelectionItem = 6,
        TableSelect = 7,
        TableFirstIndex = 8,
        TableLastIndex = 9,
        AxisDirection = 10,
        ConvertTablePositions = 11,
        PulsesGenerated = 12,

        ModeOC2 = 21,
        StartAbsolutePosition2 = 22,
        DeltaPosition2 = 23,
        PulseDuration2 = 24,
        NumberOfPulses2 = 25,
        SensorSelectionItem2 = 26,
        TableSelect2 = 27,
        TableFirstIndex2 = 28,
        TableLastIndex2 = 29,
        AxisDirection2 = 30,
        ConvertTablePositions2 = 31,
        PulsesGenerated2 = 32,

        PulsePresent = 8
    }
}
