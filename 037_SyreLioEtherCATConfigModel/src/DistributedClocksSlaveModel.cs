using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Common.Logging;
using SyreLio.EtherCAT.Slave_XML;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// The distributed clock operation mode of the selected slave: the modes its device
    /// description offers and the one that is active. Choosing another mode makes it the
    /// device's active mode, whose times the configuration writes at download.
    /// </summary>
    public class DistributedClocksSlaveModel : INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DistributedClocksSlaveModel));

        private ObservableCollection<string> listOperationMode;
        private string selectedOperationMode;
        private bool enabledListOperationMode;
        private bool enabledComboListOperationMode;
        private int cycleTimeText;

        public EtherCATConfigToolModel EtherCATToolModel { get; set; }

        /// <summary>
        /// While false, a change of the selected mode only shows it (the list is being filled);
        /// while true, it is a choice of the user and changes the configuration.
        /// </summary>
        public bool ChangedConfigurationValid { get; set; }

        /// <summary>The names of the selected slave's operation modes.</summary>
        public ObservableCollection<string> ListOperationMode
        {
            get { return listOperationMode; }
            set
            {
                listOperationMode = value;
                OnPropertyChanged("ListOperationMode");
            }
        }

        /// <summary>The selected slave's active operation mode.</summary>
        public string SelectedOperationMode
        {
            get { return selectedOperationMode; }
            set
            {
                selectedOperationMode = value;
                OnPropertyChanged("SelectedOperationMode");
                if (ChangedConfigurationValid)
                {
                    ApplyOperationMode();
                }
            }
        }

        public bool EnabledListOperationMode
        {
            get { return enabledListOperationMode; }
            set
            {
                enabledListOperationMode = value;
                OnPropertyChanged("EnabledListOperationMode");
            }
        }

        public bool EnabledComboListOperationMode
        {
            get { return enabledComboListOperationMode; }
            set
            {
                enabledComboListOperationMode = value;
                OnPropertyChanged("EnabledComboListOperationMode");
            }
        }

        /// <summary>The master's cycle time, shown beside the mode.</summary>
        public int CycleTimeText
        {
            get { return cycleTimeText; }
            set
            {
                cycleTimeText = value;
                OnPropertyChanged("CycleTimeText");
            }
        }

        /// <summary>Whether the selected slave runs a user defined mode rather than one of its device's modes.</summary>
        public bool UserDefined
        {
            get
            {
                DcEtherCAT dc = GetSlaveDc();
                return dc != null && dc.UserDefined;
            }
        }

        /// <summary>
        /// Fills the list with the selected slave's operation modes and selects its active one.
        /// </summary>
        public void SetOperationMode()
        {
            ListOperationMode.Clear();
            DcEtherCAT dc = GetSlaveDc();
            if (dc == null || dc.OpModeList == null)
            {
                SelectedOperationMode = null;
                return;
            }
            foreach (string name in dc.OpModeList.Keys)
            {
                ListOperationMode.Add(name);
            }
            SelectedOperationMode = dc.ActiveOpMode != null ? dc.ActiveOpMode.Name : null;
        }

        private void ApplyOperationMode()
        {
            DcEtherCAT dc = GetSlaveDc();
            OpModeEtherCAT opMode;
            if (dc == null || dc.OpModeList == null || selectedOperationMode == null
                || !dc.OpModeList.TryGetValue(selectedOperationMode, out opMode) || dc.ActiveOpMode == opMode)
            {
                return;
            }
            dc.ActiveOpMode = opMode;
            dc.UserDefined = false;
            EtherCATToolModel.ChangedConfigurationParameter = true;
        }

        private DcEtherCAT GetSlaveDc()
        {
            if (EtherCATToolModel == null || EtherCATToolModel.SelectedSlaveConfig == null
                || EtherCATToolModel.SelectedSlaveConfig.SlaveMain.Device == null)
            {
                return null;
            }
            return EtherCATToolModel.SelectedSlaveConfig.SlaveMain.Device.Dc;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }

        #endregion
    }
}
