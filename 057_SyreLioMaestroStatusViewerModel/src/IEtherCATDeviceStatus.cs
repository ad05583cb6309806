using SyreLio.Communication.Base;

namespace SyreLio.MaestroStatusViewer.Model
{
    /// <summary>
    /// ECAT slave status 
    /// </summary>
    public interface IEtherCATDeviceStatus : IDeviceStatus 
    {
        /// <summary>
        /// ECAT state
        /// </summary>
        EcatSlaveState EcatState { get; set; }

        /// <summary>
        /// Input and output process-data ports of the EtherCAT slave.
        /// </summary>
        IOPort InputPort { get; set; }

        IOPort OutputPort { get; set; }
    }
}
