/*
 * Adds the CAN node ID and the network-presence flag to the common device status.
 */
namespace SyreLio.MaestroStatusViewer.Model
{
    public interface ICANDeviceStatus : IDeviceStatus
    { 
        uint NodeID { get; set; }

        bool OnNetwork { get; set; }
    }
}
