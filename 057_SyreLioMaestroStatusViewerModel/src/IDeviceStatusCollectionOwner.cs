namespace SyreLio.MaestroStatusViewer.Model
{
    /// <summary>
    /// Describes an interface for a view model that posesses a Device status collection
    /// </summary>
    public interface IDeviceStatusCollectionOwner
    {
        /// <summary>
        /// Status collection of all devices connected to the Maestro
        /// </summary>
        DeviceStatusCollection StatusCollection { get; }
    }
}
