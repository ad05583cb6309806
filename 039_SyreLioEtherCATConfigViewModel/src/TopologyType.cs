namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// The topology the distributed clocks' delays are measured for (MasterDC.Type).
    /// </summary>
    public enum TopologyType
    {
        Line,
        Ring
    }
}
