namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// Whether the master's time is written to the reference clock (MasterDC.MasterTimeAsRef).
    /// </summary>
    public enum WriteTime
    {
        WithoutMasterTime,
        WithMasterTime
    }
}
