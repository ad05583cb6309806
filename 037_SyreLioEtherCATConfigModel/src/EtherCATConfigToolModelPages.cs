using System;
using System.Collections.Generic;
using SyreLio.Core.UI.Tree;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.TreeInformation;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// The state the configuration pages and the tree share through the tool model: the node
    /// selected in the tree, the states the master last reported, and the events that pass a
    /// change from one page to the others.
    /// </summary>
    public partial class EtherCATConfigToolModel
    {
        private int selectedNodeAddress = -1;

        #region Events

        /// <summary>Raised after OfflineMode was set.</summary>
        public event EventHandler OfflineModeChanged;

        /// <summary>Raised after GMASTarget was set; the handler reads the controller's configuration.</summary>
        public event EventHandler NewMaestroTarget;

        /// <summary>Raised after a slave was renamed (StringEventArgs: its auto-increment address).</summary>
        public event EventHandler UpdateTreeNameSlaveEvent;

        /// <summary>Raised after a slave's start-up commands were rebuilt.</summary>
        public event EventHandler<SlaveConfigEventArgs> InitialinitCommandsEvent;

        /// <summary>
        /// Raised by the quick settings trees: DeviceParameterEventArgs when other drives were
        /// checked, or the choice made in a template tree.
        /// </summary>
        public event EventHandler QuickSettingsSelectedDeviceTypeEvent;

        #endregion

        #region Properties

        /// <summary>The slaves' states as the background worker last read them.</summary>
        public List<TreeInformation> UpdateStateNetList { get; set; }

        /// <summary>The master's diagnostics as the background worker last read them.</summary>
        public MasterDiagnosticInfo MasterDiagnostic { get; set; }

        /// <summary>
        /// The bus position of the node selected in the tree; -1 is the master. Selecting a node
        /// selects its pages: the master's, or those of the slave at that position, which becomes
        /// SelectedSlaveConfig.
        /// </summary>
        public int SelectedNodeAddress
        {
            get { return selectedNodeAddress; }
            set
            {
                selectedNodeAddress = value;
                if (value == -1)
                {
                    SelectedNodeType = TreeNodeType.Master;
                }
                else
                {
                    SelectedNodeType = TreeNodeType.Slave;
                    if (ConfigMain != null)
                    {
                        SelectedSlaveConfig = ConfigMain.SlaveConfigList.Find(slaveConfig => -slaveConfig.SlaveMain.AutoIncAddr == value);
                    }
                }
                OnSelectionNodeChanged(EventArgs.Empty);
            }
        }

        /// <summary>Whether the master's or a slave's pages are shown.</summary>
        public TreeNodeType SelectedNodeType { get; set; }

        /// <summary>The page shown.</summary>
        public EtherCATConfigPageModelID SelectIndexPageID { get; set; }

        /// <summary>Whether the controller's image lists features, so that process image values are read the new way.</summary>
        public bool GmasImageNew { get; set; }

        /// <summary>Whether the template dialog only applies templates (opened from the apply button).</summary>
        public bool OnlyApplyManageTemplateUserInitCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>Empties the error pane (an empty text is the pane's signal to clear).</summary>
        public void ClearErrorList()
        {
            EtherCATErrors.ShowErrorOutput(string.Empty);
        }

        /// <summary>Empties the warning pane.</summary>
        public void ClearWarningList()
        {
            EtherCATErrors.ShowWarningOutput(string.Empty);
        }

        /// <summary>
        /// The configured slave that a tree node shows: the node's text is the slave's name,
        /// followed by " (type)" in the configuration tree. Null when none matches.
        /// </summary>
        public SlaveConfig GetSlaveConfigByName(string text)
        {
            if (text == null || ConfigMain == null || ConfigMain.SlaveConfigList == null)
                return null;
            foreach (SlaveConfig slaveConfig in ConfigMain.SlaveConfigList)
            {
                string name = slaveConfig.SlaveMain.SlaveName;
                if (text.Equals(name) || text.StartsWith(name + " ("))
                    return slaveConfig;
            }
            return null;
        }

        /// <summary>The names of the slaves with distributed clocks, the candidates for the reference clock.</summary>
        public List<string> GetSlaveDcList()
        {
            var list = new List<string>();
            if (ConfigMain == null)
                return list;
            foreach (SlaveConfig slaveConfig in ConfigMain.SlaveConfigList)
            {
                if (slaveConfig.SlaveMain.Device != null && slaveConfig.SlaveMain.Device.IsDc)
                    list.Add(slaveConfig.SlaveMain.SlaveName);
            }
            return list;
        }

        /// <summary>The name of the reference clock slave (ReferenceClock 1); null when there is none.</summary>
        public string GetSlaveDcCheckName()
        {
            if (ConfigMain == null)
                return null;
            foreach (SlaveConfig slaveConfig in ConfigMain.SlaveConfigList)
            {
                if (slaveConfig.SlaveDC.ReferenceClock == 1)
                    return slaveConfig.SlaveMain.SlaveName;
            }
            return null;
        }

        /// <summary>Makes the named slave the reference clock and every other slave not; null clears it.</summary>
        public void SetSlaveDcCheckName(string name)
        {
            if (ConfigMain == null)
                return;
            foreach (SlaveConfig slaveConfig in ConfigMain.SlaveConfigList)
            {
                slaveConfig.SlaveDC.ReferenceClock = name != null && name.Equals(slaveConfig.SlaveMain.SlaveName) ? 1 : 0;
            }
        }

        public void InvokeUpdateTreeNameSlaveEvent(EventArgs e)
        {
            var handler = UpdateTreeNameSlaveEvent;
            if (handler != null) handler(this, e);
        }

        public void InvokeInitialinitCommandsEvent(SlaveConfigEventArgs e)
        {
            var handler = InitialinitCommandsEvent;
            if (handler != null) handler(this, e);
            if (e != null && e.SlaveConfig != null && e.SlaveConfig == SelectedSlaveConfig)
            {
                OnUserCommandCollectionChanged();
            }
        }

        public void InvokeQuickSettingsSelectedDeviceTypeEvent(EventArgs e)
        {
            var handler = QuickSettingsSelectedDeviceTypeEvent;
            if (handler != null) handler(this, e);
        }

        private void OnOfflineModeChanged()
        {
            var handler = OfflineModeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnNewMaestroTarget()
        {
            var handler = NewMaestroTarget;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
