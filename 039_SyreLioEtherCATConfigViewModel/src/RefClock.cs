namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// The reference clock of the master's distributed clocks (MasterDC.ReferenceClock).
    /// </summary>
    public enum RefClock
    {
        firstDCslave,
        master
    }
}
