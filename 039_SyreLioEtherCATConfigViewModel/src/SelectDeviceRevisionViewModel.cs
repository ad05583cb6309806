using System.Collections.Generic;
using SyreLio.Core.UI.WPF.ViewModel;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// The dialog in which the user picks, for a scanned slave whose revision has no device
    /// description, one of the descriptions of the same product (the tool model's
    /// ListDeviceRevision). The choice goes to the tool model's SelectDeviceRevision; it stays
    /// null when the dialog is closed without one.
    /// </summary>
    public class SelectDeviceRevisionViewModel : OpenDialogViewModel
    {
        private List<DeviceEtherCAT> _deviceList;
        private DeviceEtherCAT _selectedDevice;

        public EtherCATConfigToolModel EtherCATConfigToolModel { get; set; }

        public List<DeviceEtherCAT> DeviceList
        {
            get { return _deviceList; }
            set
            {
                _deviceList = value;
                RaisePropertyChanged("DeviceList");
            }
        }

        public DeviceEtherCAT SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                RaisePropertyChanged("SelectedDevice");
            }
        }

        /// <summary>
        /// Lists the candidates and clears the previous choice.
        /// </summary>
        public override bool Init()
        {
            EtherCATConfigToolModel.SelectDeviceRevision = null;
            DeviceList = EtherCATConfigToolModel.ListDeviceRevision;
            SelectedDevice = null;
            return DeviceList != null && DeviceList.Count > 0;
        }

        /// <summary>
        /// Hands the chosen description to the tool model; false when none is chosen.
        /// </summary>
        public override bool SetResult()
        {
            EtherCATConfigToolModel.SelectDeviceRevision = SelectedDevice;
            return SelectedDevice != null;
        }
    }
}
