/*
 * Lets the user apply I/O process-image templates and user start-up init command templates to
 * every checked slave of the loaded EtherCAT configuration. When Visible becomes true, it builds
 * the device tree from the tool model and subscribes to the model's selected-device-type event. It
 * then raises that handler itself with the parameters of the first checked slave, which reloads
 * the output, input and init template trees from a per-user copy of the application's template
 * folders. The three button commands read the checked device names and checked template nodes from
 * these trees, then rewrite each matching slave's PDO sync manager assignments or its user init
 * commands. Hiding the page unsubscribes the handler and stops command changes from flagging the
 * configuration as changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;
using SyreLio.Core.Base.Strings;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Model;
using GalaSoft.MvvmLight.Command;
using Common.Logging;
using SyreLio.EtherCATConfig.ViewModel.EtherCATTree;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class QuickSettingsPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Must be set before Visible becomes true; otherwise showing the page returns early
        /// without building any tree or subscribing to events.
        /// </summary>
        private EtherCATConfigToolModel etherCATToolModel;

        /// <summary>
        /// Builds the device tree and the three template trees; it is given the current tool model
        /// each time the page is shown.
        /// </summary>
        private readonly EtherCATQuickSettingsTreeModel etherCATQuickSettingsTreeModel =
            new EtherCATQuickSettingsTreeModel();


        /// <summary>
        /// Gate for SetChangedConfigurationParameter. It is true only after a completed show, so
        /// the command assignments in the constructor and the rebuild during a show never mark the
        /// configuration as changed.
        /// </summary>
        private bool changedConfigurationValid;


        /// <summary>
        /// Device type whose templates are currently loaded. The handler compares incoming
        /// parameters against it, so the template trees are rebuilt only when the device type
        /// differs.
        /// </summary>
        private DeviceParameter parameter;

        private bool visible;
        /// <summary>
        /// Device tree; GetDeviceList takes checked names only from its fourth level.
        /// </summary>
        private ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> rootNodes;
        /// <summary>
        /// Output template tree; GetInOutList reads checked nodes from its second level.
        /// </summary>
        private ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> rootNodesOutput;
        private ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> rootNodesInput;
        /// <summary>
        /// Init template tree; GetUserInitList reads checked nodes from its second level.
        /// </summary>
        private ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> rootNodesInits;
        private ICommand buttonCommandInput;
        private ICommand buttonCommandOutput;
        private ICommand buttonCommandUserInits;
        /// <summary>
        /// The three enable flags start true. They are cleared whenever the trees are rebuilt and
        /// set again only through TypeParameterEventArgs events.
        /// </summary>
        private bool isEnabledOutput = true;
        private bool isEnabledInput = true;
        private bool isEnabledUserInits = true;

        /// <summary>
        /// The Output and Input commands go through their setters, which raise notifications and
        /// call SetChangedConfigurationParameter. No change is flagged because
        /// changedConfigurationValid is still false and no tool model is set yet.
        /// </summary>
        public QuickSettingsPageViewModel()
        {
            changedConfigurationValid = false;
            ButtonCommandOutput = new RelayCommand(ShowMessageOutput);
            ButtonCommandInput = new RelayCommand(ShowMessageInput);
            buttonCommandUserInits = new RelayCommand(ShowMessage);
        }

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return etherCATToolModel; }
            set { etherCATToolModel = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (visible)
                {
                    // Without a tool model, the page shows with no trees and no event
                    // subscription.
                    if (etherCATToolModel == null)
                    {
                        return;
                    }
                    // Kept false while the trees are rebuilt, so nothing done during the show
                    // counts as a user change.
                    changedConfigurationValid = false;

                    etherCATQuickSettingsTreeModel.ToolModel = etherCATToolModel;
                    ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> rn;
                    // A true result from ApplyTree disables all three apply buttons. RootNodes
                    // receives the tree whatever the result.
                    if (etherCATQuickSettingsTreeModel.ApplyTree(out rn))
                    {
                        IsEnabledInput = false;
                        IsEnabledOutput = false;
                        IsEnabledUserInits = false;
                    }
                    RootNodes = rn;


                    // Paired with the removal in the else branch, so the handler only hears
                    // selections while the page is visible.
                    etherCATToolModel.QuickSettingsSelectedDeviceTypeEvent += EtherCATToolModelQuickSettingsSelectedDeviceTypeEvent;
                    changedConfigurationValid = true;
                    // Clearing the stored parameter forces the handler below to rebuild the
                    // template trees, even if the checked device type has not changed since the
                    // last show.
                    parameter = null;
                    var p = GetCheckedDeviceParameter();
                    // Calls the handler directly with a null sender so the template trees match
                    // the currently checked slave straight away.
                    EtherCATToolModelQuickSettingsSelectedDeviceTypeEvent(null, new DeviceParameterEventArgs(p));
                }
                else
                {
                    changedConfigurationValid = false;
                    etherCATToolModel.QuickSettingsSelectedDeviceTypeEvent -= EtherCATToolModelQuickSettingsSelectedDeviceTypeEvent;
                }
            }
        }

        public string Header
        {
            get { return Properties.Resources.QuickSettingsPageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.QuickSettings; }
        }

        public ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> RootNodes
        {
            get { return rootNodes; }
            set
            {
                rootNodes = value;
                OnPropertyChanged("RootNodes");
            }
        }

        public ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> RootNodesOutput
        {
            get { return rootNodesOutput; }
            set
            {
                rootNodesOutput = value;
                OnPropertyChanged("RootNodesOutput");
            }
        }

        public ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> RootNodesInput
        {
            get { return rootNodesInput; }
            set
            {
                rootNodesInput = value;
                OnPropertyChanged("RootNodesInput");
            }
        }

        public ReadOnlyCollection<SyreLio.Controls.ViewModel.TreeNodeViewModel> RootNodesInits
        {
            get { return rootNodesInits; }
            set
            {
                rootNodesInits = value;
                OnPropertyChanged("RootNodesInits");
            }
        }

        public ICommand ButtonCommandInput
        {
            get { return buttonCommandInput; }
            set
            {
                buttonCommandInput = value;
                OnPropertyChanged("ButtonCommandInput");
                // Counts as a configuration change only while changedConfigurationValid is true;
                // the UserInits setter does not make this call.
                SetChangedConfigurationParameter();
            }
        }

        public ICommand ButtonCommandOutput
        {
            get { return buttonCommandOutput; }
            set
            {
                buttonCommandOutput = value;
                OnPropertyChanged("ButtonCommandOutput");
                SetChangedConfigurationParameter();
            }
        }

        public ICommand ButtonCommandUserInits
        {
            get { return buttonCommandUserInits; }
            set
            {
                buttonCommandUserInits = value;
                OnPropertyChanged("ButtonCommandUserInits");
            }
        }


        public bool IsEnabledOutput
        {
            get
            {
                return isEnabledOutput;
            }
            set
            {
                isEnabledOutput = value;
                OnPropertyChanged("IsEnabledOutput");
            }
        }
         
        public bool IsEnabledInput
        {
            get
            {
                return isEnabledInput;
            }
            set
            {
                isEnabledInput = value;
                OnPropertyChanged("IsEnabledInput");
            }
        }

        public bool IsEnabledUserInits
        {
            get
            {
                return isEnabledUserInits;
            }
            set
            {
                isEnabledUserInits = value;
                OnPropertyChanged("IsEnabledUserInits");
            }
        }

        private void SetChangedConfigurationParameter()
        {
            // Only sets the model's changed flag, never clears it.
            if (changedConfigurationValid)
            {
                etherCATToolModel.ChangedConfigurationParameter = true;
            }
        }


        public void ShowMessageOutput()
		{
			// Both lists are taken from the trees before any slave is touched, so all matching
			// slaves receive the same selection.
			var ic = GetDeviceList();
			var oprocess = GetInOutList(InOutputType.Output);

            SetChangedConfigurationParameter();
            foreach (var slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                if (ic.Contains(slaveConfig.SlaveMain.SlaveName))
                {
                    etherCATToolModel.SelectedSlaveConfig = slaveConfig;
                    int slaveByte;
                    // The sync manager returned for outputs number 0 becomes the target of every
                    // selected RxPdo of this slave.
                    var sm = slaveConfig.GetSmByOutputsNumber(0, out slaveByte);
                    var process = slaveConfig.SlaveMain.Device.RxPdoList;
                    foreach (var pdoEtherCat in process)
                    {
                        // Uppercase hex without padding; for example, index 0x1A00 gives "0x1A00".
                        // It must equal the six-character entries produced by GetInOutList to
                        // match.
                        string hex = $"0x{pdoEtherCat.Value.Index:X}";
                        if (oprocess.Contains(hex))
                        {
                            pdoEtherCat.Value.SelectInSm = sm;
                        }
                    }
                    // Maps the first output SM number to the checked output list and the first
                    // input SM number to the slave's current input list, so the inputs stay as
                    // they are. The two SM numbers must differ, since Dictionary.Add throws on a
                    // duplicate key.
                    Dictionary<int, List<string>> ds = new Dictionary<int, List<string>>();
                    int firstSmNumber = slaveConfig.SlaveMain.Device.GetFirstSmNumber(FmmuType.Outputs);
                    ds.Add(firstSmNumber, oprocess);
                    List<string> inputIoProcess = slaveConfig.SlaveMain.GetInOutProcessImageList(InOutputType.Input);
                    int firstSmNumber2 = slaveConfig.SlaveMain.Device.GetFirstSmNumber(FmmuType.Inputs);
                    ds.Add(firstSmNumber2, inputIoProcess);
                    etherCATToolModel.InitialFromFmmuWithoutUpdate(ds, etherCATToolModel.SelectedSlaveConfig);
                }
            }
            // Runs once after all slaves are processed, which is why each slave above uses the
            // WithoutUpdate variant.
            etherCATToolModel.InitialFromFmmuUpdate();
            EtherCATToolModel.ConfigMain.GallerexPIValue.UpdateTotalInOut();
        }

        /// <summary>
        /// Mirrors ShowMessageOutput for inputs: matching TxPdos go to the sync manager for inputs
        /// number 0, and the slave's current output list is kept unchanged.
        /// </summary>
        public void ShowMessageInput()
        {
            var ic = GetDeviceList();
            var ip = GetInOutList(InOutputType.Input);
            SetChangedConfigurationParameter();
            foreach (var slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                if (ic.Contains(slaveConfig.SlaveMain.SlaveName))
                {
                    etherCATToolModel.SelectedSlaveConfig = slaveConfig;
                    int slaveByte;
                    var sm = slaveConfig.GetSmByInputsNumber(0, out slaveByte);
                    var process = slaveConfig.SlaveMain.Device.TxPdoList;
                    foreach (var pdoEtherCat in process)
                    {
                        string hex = $"0x{pdoEtherCat.Value.Index:X}";
                        if (ip.Contains(hex))
                        {
                            pdoEtherCat.Value.SelectInSm = sm;
                        }
                    }
                    Dictionary<int, List<string>> ds = new Dictionary<int, List<string>>();
                    int firstSmNumber = slaveConfig.SlaveMain.Device.GetFirstSmNumber(FmmuType.Inputs);
                    ds.Add(firstSmNumber, ip);
                    var outputIoProcess = slaveConfig.SlaveMain.GetInOutProcessImageList(InOutputType.Output);
                    int firstSmNumber2 = slaveConfig.SlaveMain.Device.GetFirstSmNumber(FmmuType.Outputs);
                    ds.Add(firstSmNumber2, outputIoProcess);
                    etherCATToolModel.InitialFromFmmuWithoutUpdate(ds, etherCATToolModel.SelectedSlaveConfig);
                }
            }
            etherCATToolModel.InitialFromFmmuUpdate();
            EtherCATToolModel.ConfigMain.GallerexPIValue.UpdateTotalInOut();
        }
        /// <summary>
        /// User start-up command apply: every checked drive gets its own copy of the dictionary built
        /// from the checked init templates in place of its previous user commands.
        /// </summary>
        public void ShowMessage()
        {
            // Unlike the I/O commands, no process image update follows; only the mailbox init
            // command dictionaries are replaced.
            var list = GetDeviceList();
            var uilist = GetUserInitList();
            SetChangedConfigurationParameter();
            foreach (var slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                if (list.Contains(slaveConfig.SlaveMain.SlaveName))
                {
                    etherCATToolModel.SelectedSlaveConfig = slaveConfig;
                    // The old dictionary is emptied before its reference is replaced, which also
                    // empties it for any other holder of that same instance.
                    if (slaveConfig.SlaveMailbox.InitCmdsListUser.Count > 0)
                    {
                        slaveConfig.SlaveMailbox.InitCmdsListUser.Clear();
                    }
                    slaveConfig.SlaveMailbox.InitCmdsListUser = new Dictionary<string, InitCmdsMailbox>(uilist);
                }
            }
        }

        /// <summary>
        /// Collects the init commands of every checked second-level template node. Each key is the
        /// index written by ToStringHex with 4 digits, then ":" and the subindex. Add throws if two
        /// checked templates contain the same index and subindex.
        /// </summary>
        public Dictionary<string, InitCmdsMailbox> GetUserInitList()
        {
            var ret = new Dictionary<string, InitCmdsMailbox>();
            foreach (SyreLio.Controls.ViewModel.TreeNodeViewModel c in RootNodesInits)
            {
                foreach (SyreLio.Controls.ViewModel.TreeNodeViewModel n2 in c.Children)
                {
                    if (((EtherCATQuickSettingsApplayTreeNodeModel)n2).IsChecked &&
                        ((EtherCATQuickSettingsApplayTreeNodeModel)n2).InitCmdsMailboxList != null)
                    {
                        foreach (var i in ((EtherCATQuickSettingsApplayTreeNodeModel)n2).InitCmdsMailboxList)
                        {
                            var val = EtherCATDriveXmlWrapper.ToStringHex(i.Index, 4) + ":" + i.SubIndex;
                            ret.Add(val, i);
                        }
                    }
                }
            }
            return ret;
        }

        public DeviceParameter GetCheckedDeviceParameter()
        {
            // If no slave is checked, the returned parameter keeps its default field values.
            var parameter = new DeviceParameter();
            var ic = GetDeviceList();
            foreach (var slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                // Only the first slave in SlaveConfigList order whose name is checked supplies
                // vendor, product code and revision. Checked slaves of other types are ignored
                // here.
                if (ic.Contains(slaveConfig.SlaveMain.SlaveName))
                {
                    parameter.VendorName = slaveConfig.SlaveMain.VendorName;
                    parameter.ProductCode = slaveConfig.SlaveMain.ProductCode;
                    parameter.RevisionNo = slaveConfig.SlaveMain.RevisionNumber;
                    break;
                }
            }
            return parameter;
        }

        /// <summary>
        /// Walks exactly four levels below the roots and collects the names of checked fourth-level
        /// nodes; duplicates are kept. Every node at that level must be an
        /// EtherCATQuickSettingsTreeNodeModel, or the cast throws.
        /// </summary>
        public List<string> GetDeviceList()
        {
            var sl = new List<string>();
            foreach (var n0 in rootNodes)
            {
                foreach (var n1 in n0.Children)
                {
                    foreach (var n2 in n1.Children)
                    {
                        foreach (var n3 in n2.Children)
                        {
                            var b = ((EtherCATQuickSettingsTreeNodeModel) n3).IsChecked;
                            // IsChecked is nullable, so indeterminate (null) nodes are skipped
                            // like unchecked ones.
                            if (b.HasValue && b.Value)
                            {
                                sl.Add(((EtherCATQuickSettingsTreeNodeModel) n3).Name);
                            }
                        }
                    }
                }
            }
            // Sorted with the default string comparer; callers only use Contains, so the order
            // does not affect them.
            sl.Sort();
            return sl;
        }

        public List<string> GetInOutList(InOutputType type)
        {
            var sl = new List<string>();
            // Any type other than Output, UserInit included, reads the input tree.
            var nodes = type == InOutputType.Output ? rootNodesOutput : rootNodesInput;
            foreach (var n0 in nodes)
            {
                foreach (var n1 in n0.Children)
                {
                    if (((EtherCATQuickSettingsApplayTreeNodeModel) n1).IsChecked &&
                        ((EtherCATQuickSettingsApplayTreeNodeModel) n1).FmmuList != null)
                    {
                        foreach (var c in ((EtherCATQuickSettingsApplayTreeNodeModel) n1).FmmuList)
                        {
                            // Entries shorter than six characters are dropped, and longer ones are
                            // cut to six. For example, "0x1A00 something" yields "0x1A00", the
                            // form compared against PDO indexes in the apply commands.
                            if (c.Length >= 6)
                            {
                                sl.Add(c.Substring(0, 6));
                            }
                        }
                    }
                }
            }
            sl.Sort();
            return sl;
        }

        /// <summary>
        /// Handles two kinds of event arguments: a device parameter reloads the template trees, and
        /// a type parameter toggles one apply button.
        /// </summary>
        private void EtherCATToolModelQuickSettingsSelectedDeviceTypeEvent(object sender, EventArgs e)
        {
            if (e is DeviceParameterEventArgs)
            {
                var p = (e as DeviceParameterEventArgs).Parameter;
                // Equality is decided by DeviceParameter.Equals; the same type arriving again
                // leaves the trees and button states untouched.
                if (parameter == null || !p.Equals(parameter))
                {
                    var templatePath = CopySystemIOTemplateFolder();
                    // Returns without storing p when the IO templates are unavailable, so the next
                    // event with the same parameter tries again.
                    if (string.IsNullOrEmpty(templatePath))
                    {
                        return;
                    }
                    RootNodesOutput = etherCATQuickSettingsTreeModel.UpdateOutputTree(templatePath, p);
                    RootNodesInput = etherCATQuickSettingsTreeModel.UpdateInputTree(templatePath, p);
                    templatePath = CopySystemInitTemplateFolder();
                    RootNodesInits = etherCATQuickSettingsTreeModel.UpdateUserInitTree(templatePath, p);
                    // After every rebuild, all three apply buttons are disabled until
                    // TypeParameterEventArgs events enable them one by one.
                    IsEnabledInput = false;
                    IsEnabledOutput = false;
                    IsEnabledUserInits = false;
                    parameter = p;
                }
            }
            else if (e is TypeParameterEventArgs)
            {
                // Sets the enable flag of the named template group to the value from the event;
                // other InOutputType values change nothing.
                switch ((e as TypeParameterEventArgs).Parameter)
                {
                    case InOutputType.Input:
                        IsEnabledInput =
                            ((TypeParameterEventArgs) e).Value;
                        break;
                    case InOutputType.Output:
                        IsEnabledOutput =
                            ((TypeParameterEventArgs) e).Value;
                        break;
                    case InOutputType.UserInit:
                        IsEnabledUserInits =
                            ((TypeParameterEventArgs) e).Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the per-user init template folder, or null if the shipped folder is missing.
        /// Files are copied only when the per-user subfolder does not exist yet, so files later
        /// added or edited there are never overwritten.
        /// </summary>
        private static string CopySystemInitTemplateFolder()
        {
            // Plain concatenation, so ApplicationFolder() must end with a directory separator for
            // the path to be valid.
            var systemFolderPath = StringHelper.ApplicationFolder()+ @"EtherCATTemplates";
            systemFolderPath = Path.Combine(systemFolderPath, "SystemInitCommandTemplates");
            if (!Directory.Exists(systemFolderPath))
            {
                Log.Error("Didnot folder-" + systemFolderPath);
                return null;
            }
            // The per-user parent folder under LocalApplicationData is shared with the IO
            // templates and is created on demand.
            var foldpath3 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "EtherCATTemplates");
            if (!Directory.Exists(foldpath3))
            {
                Directory.CreateDirectory(foldpath3);
            }
            var templatePath = Path.Combine(foldpath3, "SystemInitCommandTemplates");
            if (!Directory.Exists(templatePath))
            {
                Directory.CreateDirectory(templatePath);
                var fils = Directory.GetFiles(systemFolderPath);
                foreach (var f in fils)
                {
                    var fileName = Path.GetFileName(f);
                    if (fileName != null)
                    {
                        File.Copy(f, Path.Combine(templatePath, fileName));
                    }
                }
            }
            return templatePath;
        }

        /// <summary>
        /// Same first-use copy as the init variant, for the SystemIOTemplates subfolder; a null
        /// result makes the handler skip the whole rebuild.
        /// </summary>
        private static string CopySystemIOTemplateFolder()
        {
            var systemFolderPath = StringHelper.ApplicationFolder() + @"EtherCATTemplates";
            systemFolderPath = Path.Combine(systemFolderPath, "SystemIOTemplates");
            if (!Directory.Exists(systemFolderPath))
            {
                Log.Error("Didnot folder-" + systemFolderPath);
                return null;
            }
            var foldpath3 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "EtherCATTemplates");
            if (!Directory.Exists(foldpath3))
            {
                Directory.CreateDirectory(foldpath3);
            }
            var templatePath = Path.Combine(foldpath3, "SystemIOTemplates");
            if (!Directory.Exists(templatePath))
            {
                Directory.CreateDirectory(templatePath);
                var fils = Directory.GetFiles(systemFolderPath);
                foreach (var f in fils)
                {
                    var fileName = Path.GetFileName(f);
                    if (fileName != null)
                    {
                        File.Copy(f, Path.Combine(templatePath, fileName));
                    }
                }
            }
            return templatePath;
        }

        #region Log Help Functions

        /// <summary>
        /// Log entries are written under the FmmuPageViewModel logger name, not this class's.
        /// </summary>
        private static readonly ILog Log =
            LogManager.GetLogger(typeof (FmmuPageViewModel));

        #endregion //Log Help Functions

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions thrown by PropertyChanged subscribers are logged and swallowed, so the
        /// property setter that raised the notification still completes.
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
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), exception);
            }
        }

        #endregion //INotifyPropertyChanged Members
    }
}
