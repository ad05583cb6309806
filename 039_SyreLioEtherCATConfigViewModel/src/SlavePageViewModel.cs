/*
 * Builds the property-grid rows for the EtherCAT slave currently selected in the tool model and
 * writes the user's edits back into that slave's main settings. Assigning EtherCATToolModel runs
 * SetParameters, which rebuilds PropertyList from SelectedSlaveConfig.SlaveMain and subscribes
 * handlers to the editable rows. Watchdog and device-profile edits are written at once and mark
 * the configuration as changed; watchdog edits also refresh the slave's init commands. Name edits
 * are only remembered when they happen and are checked when the grid loses focus. All handlers
 * share _slaveMain and _selectedItem, which SetParameters and the name handler fill in.
 */
using Common.Logging;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Model;
using SyreLio.ErrorProcessing;
using SyreLio.View.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// Page view model for one slave; it keeps no per-slave state beyond what the last
    /// SetParameters call cached.
    /// </summary>
    public class SlavePageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        #region Constructors

        public SlavePageViewModel()
        {
        }
        #endregion
        #region Properties and Fields
        /// <summary>
        /// Used only by OnPropertyChanged, to record exceptions thrown by subscribers.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SlavePageViewModel));
        /// <summary>
        /// Set only through EtherCATToolModel. SetParameters and the handlers read it without a
        /// null check, so a model must be assigned before any of them runs.
        /// </summary>
        private EtherCATConfigToolModel _etherCATToolModel;
        /// <summary>
        /// Cached from the selected slave config on each rebuild. The handlers write into this
        /// object, not into whichever slave is selected later.
        /// </summary>
        private SlaveMain _slaveMain;
        private bool _visible;
        private ObservableCollection<IPropItem> _propertyList = new ObservableCollection<IPropItem>();
        /// <summary>
        /// Holds the name row between its value change and the grid's lost-focus event; null means
        /// no name check is pending.
        /// </summary>
        private IPropItem _selectedItem;
        private bool _enabledView;

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            // Assigning a model rebuilds the rows at once through SetParameters. No
            // PropertyChanged is raised for EtherCATToolModel itself.
            set
            {
                _etherCATToolModel = value;
                SetParameters();
            }
        }


        public ObservableCollection<IPropItem> PropertyList
        {
            get { return _propertyList; }
            // Raises PropertyChanged so a bound grid switches to the new collection. SetParameters
            // depends on this because it builds a fresh collection on every call.
            set
            {
                _propertyList = value;
                OnPropertyChanged("PropertyList");
            }
        }

        public string Header
        {
            get { return ViewModel.Properties.Resources.SlavePageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.Slave; }
        }

        public bool Visible
        {
            get { return _visible; }
            // Showing the page with a model present turns EnabledView on. Hiding the page, or
            // having no model, leaves EnabledView as it was, so this setter never sets it back to
            // false.
            set
            {
                _visible = value;
                if (!_visible)
                {
                    return;
                }
                if (_etherCATToolModel == null)
                {
                    return;
                }
                EnabledView = true;
            }
        }

        public bool EnabledView
        {
            get { return _enabledView; }
            set
            {
                _enabledView = value;
                OnPropertyChanged("EnabledView");
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds every row from the cached slave. If no slave is selected, it returns and keeps
        /// the previous rows and _slaveMain. Only the name, watchdog state, watchdog timing and
        /// dsType rows can be edited, and only while OnlineMaster is false. Handlers are attached
        /// to the new rows on each rebuild.
        /// </summary>
        public void SetParameters()
        {
            var slaveConfigMain = _etherCATToolModel.SelectedSlaveConfig;
            if (slaveConfigMain == null)
            {
                return;
            }
            _slaveMain = slaveConfigMain.SlaveMain;
            // Assigned through the property so the view is notified before the rows are added.
            PropertyList = new ObservableCollection<IPropItem>();

            IPropItem nameProperty = new PropItem<string>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_Name,
                IsReadOnly = _etherCATToolModel.OnlineMaster,
                Name = "Name",
                Type = EPropertyType.String,
                Value = _slaveMain.SlaveName
            };
            PropertyList.Add(nameProperty);
            nameProperty.ValueChangedEvent += NamePropertyValueChangedEvent;

            IPropItem vendorIdProperty = new PropItem<string>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_Vendor_ID,
                IsReadOnly = true,
                Name = "VendorID",
                Type = EPropertyType.String,
                Value = _slaveMain.VendorIDStr
            };
            PropertyList.Add(vendorIdProperty);

            IPropItem vendorNameProperty = new PropItem<string>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_Vendor_Name,
                IsReadOnly = true,
                Name = "VendorName",
                Type = EPropertyType.String,
                Value = _slaveMain.VendorName
            };
            PropertyList.Add(vendorNameProperty);

            // The row named DeviceName shows the slave's DeviceType, wrapped as described below.
            // The next row, named DeviceType, shows the slave's DeviceName.
            var deviceName = _slaveMain.DeviceType;
            // A slave with the Gallerex vendor ID gets its device type wrapped unless the type is
            // exactly "Gallerex Drive", compared case-sensitively. For example, type "X200" is
            // shown as "Gallerex Drive (X200)".
            if (_slaveMain.VendorID == Utility.GallerexVendorID && !_slaveMain.DeviceType.Equals("Gallerex Drive"))
            {
                deviceName = "Gallerex Drive (" + _slaveMain.DeviceType + ")";
            }
            IPropItem deviceTypeProperty = new PropItem<string>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_Device_Name,
                IsReadOnly = true,
                Name = "DeviceName",
                Type = EPropertyType.String,
                Value = deviceName
            };

            PropertyList.Add(deviceTypeProperty);

            IPropItem deviceNameProperty = new PropItem<string>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_Device_Type,
                IsReadOnly = true,
                Name = "DeviceType",
                Type = EPropertyType.String,
                Value = _slaveMain.DeviceName
            };
            PropertyList.Add(deviceNameProperty);

            IPropItem productCodeProperty = new PropItem<string>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_Product_Code,
                IsReadOnly = true,
                Name = "ProductCode",
                Type = EPropertyType.String,
                Value = _slaveMain.ProductCodeStr
            };
            PropertyList.Add(productCodeProperty);

            IPropItem revisionNumberProperty = new PropItem<string>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModels_Revision_Number,
                IsReadOnly = true,
                Name = "RevisionNumber",
                Type = EPropertyType.String,
                Value = _slaveMain.RevisionNumberStr
            };
            PropertyList.Add(revisionNumberProperty);

            // This row is named "ProductRevision" but holds the physical address. Any lookup by
            // name has to use that name.
            IPropItem physicalAddressProperty = new PropItem<int>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_PhysicalAddress,
                IsReadOnly = true,
                Name = "ProductRevision",
                Type = EPropertyType.Integer,
                Value = _slaveMain.PhysicalAddress
            };
            PropertyList.Add(physicalAddressProperty);

            IPropItem autoIncAddressProperty = new PropItem<string>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_Auto_Inc_Address,
                IsReadOnly = true,
                Name = "AutoIncAddress",
                Type = EPropertyType.String,
                Value = _slaveMain.AutoIncAddress
            };
            PropertyList.Add(autoIncAddressProperty);

            IPropItem handlingProcessDataProperty = new PropItem<int>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_Process_data_handling,
                IsReadOnly = true,
                Name = "ProcessDataHandling",
                Type = EPropertyType.Integer,
                Value = _slaveMain.ProcessDataHandling
            };
            PropertyList.Add(handlingProcessDataProperty);

            // Shown as a two-state choice. Its handler zeroes the PDI and SM values and then
            // rebuilds every row.
            IPropItem watchdogProperty = new PropItem<WatchdogStateEnum>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.MasterPageViewModel_Watchdog,
                IsReadOnly = _etherCATToolModel.OnlineMaster,
                Name = "WatchdogEnable",
                Type = EPropertyType.BoolEnum,
                Value = _slaveMain.WatchdogState
            };

            PropertyList.Add(watchdogProperty);
            watchdogProperty.ValueChangedEvent += WatchdogEnablePropertyValueChangedEvent;

            // This row and the PDI and SM rows are read-only while online or while the watchdog is
            // disabled. They are visible only when the state is exactly Enable.
            IPropItem watchdogMultiplierProperty = new PropItem<int>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.Multiplier_Watchdog,
                IsReadOnly = _etherCATToolModel.OnlineMaster || _slaveMain.WatchdogState == WatchdogStateEnum.Disable,
                IsPropertyVisible = _slaveMain.WatchdogState == WatchdogStateEnum.Enable,
                Name = "WatchdogMultiplier",
                Type = EPropertyType.Integer,
                Value = _slaveMain.WatchdogMultiplier
            };
            PropertyList.Add(watchdogMultiplierProperty);
            watchdogMultiplierProperty.ValueChangedEvent += watchdogMultiplierProperty_ValueChangedEvent;

            IPropItem watchdogPDIProperty = new PropItem<int>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.PDI_Watchdog,
                IsReadOnly = _etherCATToolModel.OnlineMaster || _slaveMain.WatchdogState == WatchdogStateEnum.Disable,
                IsPropertyVisible = _slaveMain.WatchdogState == WatchdogStateEnum.Enable,
                Name = "WatchdogPDI",
                Type = EPropertyType.Integer,
                Value = _slaveMain.WatchdogPDI
            };
            PropertyList.Add(watchdogPDIProperty);
            watchdogPDIProperty.ValueChangedEvent += watchdogPDIProperty_ValueChangedEvent;

            IPropItem watchdogSMProperty = new PropItem<int>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SM_Watchdog,
                IsReadOnly = _etherCATToolModel.OnlineMaster || _slaveMain.WatchdogState == WatchdogStateEnum.Disable,
                IsPropertyVisible = _slaveMain.WatchdogState == WatchdogStateEnum.Enable,
                Name = "WatchdogSM",
                Type = EPropertyType.Integer,
                Value = _slaveMain.WatchdogSM
            };
            PropertyList.Add(watchdogSMProperty);
            watchdogSMProperty.ValueChangedEvent += watchdogSMProperty_ValueChangedEvent;

            // Any DsType other than ds402 is shown as GeneralDevice. The handler maps that choice
            // back to ds301, so a slave stored with a different type becomes ds301 once this row
            // is changed. For example, ds301 is shown as GeneralDevice, and choosing
            // MotionDeviceDS402 stores ds402.
            DeviceTypeEnm deviceType = DeviceTypeEnm.MotionDeviceDS402;
            if (_slaveMain.DsType != DsTypeEnum.ds402)
            {
                deviceType = DeviceTypeEnm.GeneralDevice;
            }
            IPropItem dsTypeProperty = new PropItem<DeviceTypeEnm>
            {
                Category = ViewModel.Properties.Resources.SlavePageViewModel_Slave_parameters,
                DisplayName = ViewModel.Properties.Resources.SlavePageViewModel_dsType,
                IsReadOnly = _etherCATToolModel.OnlineMaster,
                Name = "dsType",
                Type = EPropertyType.BoolEnum,
                Value = deviceType
            };
            PropertyList.Add(dsTypeProperty);
            dsTypeProperty.ValueChangedEvent += dsTypeProperty_ValueChangedEvent;
        }

        /// <summary>
        /// Writes the chosen profile back, rebuilds every row, and then flags the configuration as
        /// changed. The rebuild replaces PropertyList while an old row is still raising its event.
        /// </summary>
        private void dsTypeProperty_ValueChangedEvent(object sender, EventArgs e)
        {
            var deviceType = ((PropItem<DeviceTypeEnm>)sender).Value;
            if (deviceType == DeviceTypeEnm.MotionDeviceDS402)
            {
                _slaveMain.DsType = DsTypeEnum.ds402;
            }
            else
            {
                _slaveMain.DsType = DsTypeEnum.ds301;
            }
            SetParameters();
            _etherCATToolModel.ChangedConfigurationParameter = true;
        }

        #region NamePropertyEvents

        /// <summary>
        /// Stores the row only. MainProprtyGridLostFocus does the validation later, so half-typed
        /// names are not checked.
        /// </summary>
        private void NamePropertyValueChangedEvent(object sender, EventArgs e)
        {
            _selectedItem = (PropItem<string>)sender;
        }

        #endregion

        #region WatchdogPropertyEvent

        /// <summary>
        /// Each timing handler stores its value in the cached slave and then calls WatchdogEvent to
        /// spread the change.
        /// </summary>
        private void watchdogSMProperty_ValueChangedEvent(object sender, EventArgs e)
        {
            var watchdogSM = ((PropItem<int>)sender).Value;
            _slaveMain.WatchdogSM = watchdogSM;
            WatchdogEvent();
        }

        private void watchdogPDIProperty_ValueChangedEvent(object sender, EventArgs e)
        {
            var watchdogPDI = ((PropItem<int>)sender).Value;
            _slaveMain.WatchdogPDI = watchdogPDI;
            WatchdogEvent();
        }

        private void watchdogMultiplierProperty_ValueChangedEvent(object sender, EventArgs e)
        {
            var watchdogMultiplier = ((PropItem<int>)sender).Value;
            _slaveMain.WatchdogMultiplier = watchdogMultiplier;
            WatchdogEvent();
        }

        /// <summary>
        /// Flags the change and asks the selected slave config to update its watchdog entries
        /// within the master's slave init command list. It then raises the init-commands event for
        /// that slave. It uses SelectedSlaveConfig, which is expected to be the same slave that
        /// _slaveMain came from.
        /// </summary>
        private void WatchdogEvent()
        {
            SetChangedConfigurationParameter();
            _etherCATToolModel.SelectedSlaveConfig.WatchdogUpdate(EtherCATToolModel.ConfigMain.InitCmds.SlaveInitCmdsList);
            _etherCATToolModel.InvokeInitialinitCommandsEvent(new SlaveConfigEventArgs
            {
                SlaveConfig = _etherCATToolModel.SelectedSlaveConfig
            });
        }

        /// <summary>
        /// Stores the new state and sets each timing row read-only when the state is Disable. It
        /// writes 0 into the PDI and SM rows; the multiplier row keeps its value. The rows are
        /// rebuilt last, so the new rows take their read-only and visibility flags from the stored
        /// state and the online flag.
        /// </summary>
        private void WatchdogEnablePropertyValueChangedEvent(object sender, EventArgs e)
        {
            var watchdogState = ((PropItem<WatchdogStateEnum>)sender).Value;
            _slaveMain.WatchdogState = watchdogState;
            var propertyItem = PropertyList.FirstOrDefault(x => x.Name == "WatchdogMultiplier");
            if (propertyItem != null)
            {
                propertyItem.IsReadOnly = (watchdogState == WatchdogStateEnum.Disable);
            }
            propertyItem = PropertyList.FirstOrDefault(x => x.Name == "WatchdogPDI");
            if (propertyItem != null)
            {
                propertyItem.IsReadOnly = (watchdogState == WatchdogStateEnum.Disable);
                propertyItem.SetValue(0);
            }
            propertyItem = PropertyList.FirstOrDefault(x => x.Name == "WatchdogSM");
            if (propertyItem != null)
            {
                propertyItem.IsReadOnly = (watchdogState == WatchdogStateEnum.Disable);
                propertyItem.SetValue(0);
            }
            WatchdogEvent();
            SetParameters();
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Kept as one helper so the watchdog and name paths set the same flag.
        /// </summary>
        private void SetChangedConfigurationParameter()
        {
            _etherCATToolModel.ChangedConfigurationParameter = true;
        }

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions thrown by subscribers are logged and then swallowed, so a failing binding
        /// does not abort the property setter that raised the event.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception exception)
            {
                Log.Error(String.Format("Exception in OnPropertyChanged({0})", name), exception);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Public so the view can attach it to the grid's lost-focus event. Only the "Name" row has
        /// a check. _selectedItem is cleared whatever the outcome, so each edit is checked once.
        /// </summary>
        public void MainProprtyGridLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_selectedItem == null)
            {
                return;
            }
            switch (_selectedItem.Name)
            {
                case "Name":
                    NamePropertyValidation();
                    break;
            }
            _selectedItem = null;
        }

        /// <summary>
        /// Rules: an empty name reverts. A name with leading or trailing spaces shows an error and
        /// is trimmed; it reverts if the trimmed name is empty or matches the current name ignoring
        /// case, and otherwise the trimmed value is put back in the row. Example: for current
        /// "Axis1", typing " axis1 " shows the error and reverts to "Axis1".
        /// </summary>
        private void NamePropertyValidation()
        {
            if (!(_selectedItem is PropItem<string>))
            {
                return;
            }
            // Taken from SelectedSlaveConfig rather than _slaveMain; the rename and any revert
            // both use this slave.
            SyreLio.EtherCAT.ConfigurationFile.SlaveConfig slave = _etherCATToolModel.SelectedSlaveConfig;
            string newName = (_selectedItem as PropItem<string>).Value;
            if (String.IsNullOrEmpty(newName))
            {
                SetOldName(slave);
                return;
            }
            if (newName.StartsWith(" ") || newName.EndsWith(" "))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.BadParameters, false, "LeadingOrTrailingWhiteSpacesTargetName", new string[] { newName });
                newName = newName.Trim();
                if (String.IsNullOrEmpty(newName) || slave.SlaveMain.SlaveName.ToUpper().Equals(newName.ToUpper()))
                {
                    SetOldName(slave);
                    return;
                }
                IPropItem nameProperty = PropertyList.FirstOrDefault(x => x.Name == "Name");
                if (nameProperty != null)
                {
                    nameProperty.SetValue(newName);
                }
            }
            // Case-insensitive duplicate check over every entry in SlaveConfigList, with no entry
            // skipped. A match shows a warning and reverts the row.
            foreach (SyreLio.EtherCAT.ConfigurationFile.SlaveConfig slaveConfig in _etherCATToolModel.ConfigMain.SlaveConfigList)
            {
                if (slaveConfig.SlaveMain.SlaveName.ToUpper().Equals(newName.ToUpper()))
                {
                    MessagePanel.ShowWarningMessagePanel(ViewModel.Properties.Resources.EtherCAT_Configuration, string.Format(ViewModel.Properties.Resources.Name_exist_, newName), System.Windows.Forms.MessageBoxButtons.OK);
                    SetOldName(slave);
                    return;
                }
            }
            // On success, the tree is told to rename the node, identified by the slave's
            // AutoIncAddress, and the configuration is flagged as changed.
            slave.SlaveMain.SlaveName = newName;
            StringEventArgs EventArgs = new StringEventArgs()
            {
                Str = slave.SlaveMain.AutoIncAddress
            };
            _etherCATToolModel.InvokeUpdateTreeNameSlaveEvent(EventArgs);
            SetChangedConfigurationParameter();
        }

        /// <summary>
        /// Writes the slave's stored name back into the name row. The slave itself is never changed
        /// here.
        /// </summary>
        private void SetOldName(EtherCAT.ConfigurationFile.SlaveConfig slave)
        {
            IPropItem nameProperty = PropertyList.FirstOrDefault(x => x.Name == "Name");
            if (nameProperty != null)
            {
                nameProperty.SetValue(slave.SlaveMain.SlaveName);
            }
        }
        #endregion
    }
}
