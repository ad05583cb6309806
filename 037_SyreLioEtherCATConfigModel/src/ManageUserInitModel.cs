/*
 * Exposes bindable caption text for the selected slave, plus a list of names and a selected entry.
 * Assigning EtherCATConfigToolModel reads the selected slave's vendor name, product code and
 * revision number and turns them into the Vendor, Product and Revision captions. The other
 * properties are plain stored values that raise PropertyChanged on every set.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.Base.Collections;
using Common.Logging;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;

namespace SyreLio.EtherCATConfig.Model
{
    public class ManageUserInitModel : INotifyPropertyChanged
    { 
        public event PropertyChangedEventHandler PropertyChanged;
        private ObservableCollection<string> _nameList = new AsyncObservableCollection<string>();
        private EtherCATConfigToolModel _etherCATConfigToolModel;

        public EtherCATConfigToolModel EtherCATConfigToolModel
        {
            get { return _etherCATConfigToolModel; }
            set
            {
                _etherCATConfigToolModel = value;
                // SelectedSlaveConfig, SlaveMain and Device are dereferenced without checks, so a
                // slave must be selected first. Otherwise the model is stored but the captions are
                // not updated.
                var selectedSlaveConfig = _etherCATConfigToolModel.SelectedSlaveConfig;
                var device = selectedSlaveConfig.SlaveMain.Device;
                Vendor = "Vendor: " +selectedSlaveConfig.SlaveMain.VendorName;
                // X8 pads to eight uppercase hex digits, so a product code of 0x1A2 is shown as
                // "Product: 0x000001A2".
                Product = string.Format("Product: 0x{0:X8}" ,device.ProductCode);
                Revision = string.Format("Revision: 0x{0:X8}" , device.RevisionNo);
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(ManageUserInitModel));

        public ObservableCollection<string> NameList
        {
            get { return _nameList; }
            // Replacing the list raises a notification, while adding or removing items relies on
            // the collection's own notifications.
            set
            {
                _nameList = value;
                OnPropertyChanged("NameList");
            }
        }

        private string _selectedItems;
        public string SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                OnPropertyChanged("SelectedItems");
            }
        }

        private string _vendor;
        public string Vendor
        {
            get { return _vendor; }
            set
            {
                _vendor = value;
                OnPropertyChanged("Vendor");
            }
        }
        private string _revision;
        public string Revision
        {
            get { return _revision; }
            set
            {
                _revision = value;
                OnPropertyChanged("Revision");
            }
        }
        private string _product;
        public string Product
        {
            get { return _product; }
            set
            {
                _product = value;
                OnPropertyChanged("Product");
            }
        }
      

       

        #region props chanded

        /// <summary>
        /// Handler exceptions are logged and swallowed, so a failing subscriber never breaks a
        /// property setter.
        /// </summary>
        private void OnPropertyChanged(string name)
        {

            try
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }

        #endregion

  
    }

}
