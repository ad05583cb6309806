namespace SyreLio.Core.Controls
{
    /// <summary>
    /// Drive hardware and firmware families told apart by TypeGoldDriveAndFirmware.
    /// </summary>
    public enum TypeGoldDrive
    {
        Undefined,
        GoldOld,
        SilverOld,
        GCon,
        Score,
        GconA,
        GconAOld,
        GconAorC,
        GconAandC,
        GconC,
        GconE
    }
}
