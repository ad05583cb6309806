namespace SyreLio.Recorder.Model.Analysis
{
    /// <summary>
    /// How an analysis factor is entered and shown. The callers spell the formats in more than one
    /// way; each spelling is kept as an alias of the one format it names.
    /// </summary>
    public enum FactorFormat
    {
        Decimal,
        Gain = Decimal,
        Bits,
        Binary = Bits,
        FG_UM = Bits,
        Hexadecimal,
        Hex = Hexadecimal,
        PPM1_PPM2 = Hexadecimal
    }
}
