using System;
using System.Collections.Generic;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model.Errors;
using SyreLio.Tools.Model;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// The state of the EtherCAT configuration tool shared by its pages, commands and tree: the
    /// configuration being edited, the master handle, the selected slave and the error output.
    /// The pages and the tree follow it through its events.
    /// </summary>
    public partial class EtherCATConfigToolModel : ToolModel
    {
        private ConfigXml configMain;
        private bool onlineMaster;
        private uint masterHandle;
        private SlaveConfig selectedSlaveConfig;
        private bool newFormatTree;
        private bool offlineMode;

        public EtherCATConfigToolModel()
        {
            EtherCATErrors = new EtherCATErrors();
        }

        /// <summary>Raised after OnlineMaster changes.</summary>
        public event EventHandler OnlineMasterChanged;

        /// <summary>Raised when the tree must refresh the inputs and outputs of a slave.</summary>
        public event EventHandler<SlaveConfigEventArgs> UpdateTreeInOutEvent;

        /// <summary>Raised when the tree must refresh the slaves' states; BoolEventArgs(true) also
        /// rereads the master state.</summary>
        public event EventHandler UpdateTreeStateEvent;

        /// <summary>Raised when another slave has been selected.</summary>
        public event EventHandler SelectedSlaveEvent;

        /// <summary>Turns master errors into output-pane messages.</summary>
        public EtherCATErrors EtherCATErrors { get; private set; }

        /// <summary>The configuration being edited; null until one is read, scanned or made.</summary>
        public ConfigXml ConfigMain
        {
            get { return configMain; }
            set
            {
                configMain = value;
                NotifyPropertyChanged("ConfigMain");
            }
        }

        /// <summary>Whether the master runs and can be talked to.</summary>
        public bool OnlineMaster
        {
            get { return onlineMaster; }
            set
            {
                if (onlineMaster == value) return;
                onlineMaster = value;
                NotifyPropertyChanged("OnlineMaster");
                var handler = OnlineMasterChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Whether the configuration is edited without a master to talk to.</summary>
        public bool OfflineMode
        {
            get { return offlineMode; }
            set
            {
                offlineMode = value;
                NotifyPropertyChanged("OfflineMode");
                OnOfflineModeChanged();
            }
        }

        /// <summary>The handle of the open master; 0 when none is open.</summary>
        public uint MasterHandle
        {
            get { return masterHandle; }
            set
            {
                masterHandle = value;
                NotifyPropertyChanged("MasterHandle");
            }
        }

        /// <summary>The slave selected in the tree.</summary>
        public SlaveConfig SelectedSlaveConfig
        {
            get { return selectedSlaveConfig; }
            set
            {
                selectedSlaveConfig = value;
                NotifyPropertyChanged("SelectedSlaveConfig");
            }
        }

        /// <summary>
        /// Whether the tree shows the topology (each slave below the one it hangs from); switched
        /// off when the topology could not be built.
        /// </summary>
        public bool NewFormatTree
        {
            get { return newFormatTree; }
            set
            {
                newFormatTree = value;
                NotifyPropertyChanged("NewFormatTree");
            }
        }

        /// <summary>
        /// Rebuilds the slave's process image lists from its device description, so that
        /// ConfigMain.InitilizeSlave reads the current lists.
        /// </summary>
        public void InitSlaveConfigData(SlaveConfig slaveConfig)
        {
            if (slaveConfig == null || slaveConfig.SlaveMain == null || slaveConfig.SlaveMain.Device == null)
                return;
            slaveConfig.NewProcessImageList();
        }

        /// <summary>
        /// Assigns the PDOs to sync managers: dict maps a sync manager number to the PDO indexes
        /// ("0x1600") it carries; each PDO of the slave's device named there gets that sync
        /// manager. With update, the slave's FMMU list is rebuilt and the tree refreshed.
        /// </summary>
        public void InitialFromFmmu(Dictionary<int, List<string>> dict, SlaveMain slaveMain, bool update)
        {
            if (dict == null || slaveMain == null || slaveMain.Device == null)
                return;
            foreach (var sm in dict)
            {
                if (sm.Value == null) continue;
                foreach (var pdo in slaveMain.Device.RxPdoList)
                {
                    if (sm.Value.Contains(string.Format("0x{0:X}", pdo.Value.Index)))
                        pdo.Value.SelectInSm = sm.Key;
                }
                foreach (var pdo in slaveMain.Device.TxPdoList)
                {
                    if (sm.Value.Contains(string.Format("0x{0:X}", pdo.Value.Index)))
                        pdo.Value.SelectInSm = sm.Key;
                }
            }
            if (update)
            {
                InitialFromFmmuUpdate();
            }
        }

        public void InitialFromFmmuWithoutUpdate(Dictionary<int, List<string>> dict, SlaveConfig slaveConfig)
        {
            if (slaveConfig != null)
                InitialFromFmmu(dict, slaveConfig.SlaveMain, false);
        }

        /// <summary>
        /// Rebuilds the selected slave's FMMU list and refreshes its tree entries.
        /// </summary>
        public void InitialFromFmmuUpdate()
        {
            if (SelectedSlaveConfig == null) return;
            SelectedSlaveConfig.UpdateFmmuList();
            InvokeUpdateTreeInOutEvent(new SlaveConfigEventArgs { SlaveConfig = SelectedSlaveConfig });
        }

        public void InvokeUpdateTreeInOutEvent(SlaveConfigEventArgs e)
        {
            var handler = UpdateTreeInOutEvent;
            if (handler != null) handler(this, e);
        }

        public void InvokeUpdateTreeStateEvent(EventArgs e)
        {
            var handler = UpdateTreeStateEvent;
            if (handler != null) handler(this, e);
        }

        public void OnSelectedSlaveEvent()
        {
            var handler = SelectedSlaveEvent;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
