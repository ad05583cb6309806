namespace SyreLio.EtherCAT.ConfigurationFile
{
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// Prism event published with a slave configuration after its data (modules, DC operation
    /// mode) changed.
    /// </summary>
    public class UpdateSlaveDataEvent : CompositePresentationEvent<SlaveConfig>
    {
    }
}
