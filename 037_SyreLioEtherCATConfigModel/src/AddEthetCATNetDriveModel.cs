/*
 * Holds an EtherCAT configuration tool model together with one EtherCAT device. Both properties
 * read and write their backing fields directly, with no checks.
 */
using SyreLio.EtherCAT.Slave_XML;

namespace SyreLio.EtherCATConfig.Model
{
    public class AddEthetCATNetDriveModel
    {
        public EtherCATConfigToolModel EtherCATConfigToolModel
        {
            get => etherCATConfigToolModel;
            set => etherCATConfigToolModel = value;
        }

        public DeviceEtherCAT Device
        {
            get => device;
            set => device = value;
        }

        private EtherCATConfigToolModel etherCATConfigToolModel;

        private DeviceEtherCAT device;
    }
}
