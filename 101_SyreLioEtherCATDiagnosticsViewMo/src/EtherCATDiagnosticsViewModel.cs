/*
 * Drives an EtherCAT diagnostics panel: it keeps a tree of EtherCAT targets and their network
 * drives in step with the workspace, and switches between a master pane and a slave pane as tree
 * nodes are selected. Work starts when the tool model's ActiveChanged fires. Activate hooks
 * workspace and visibility events, and Deactivate unhooks them again. While the view is visible,
 * the handlers rebuild the tree, reload each target's Config.xml into the tool model's dictionary
 * and register the tool with BusDiagnosticThread. Changes that arrive while the view is hidden are
 * only flagged, and they are replayed on the next visible event. Tree-node selection, target
 * selection and Prism communication events then refresh MasterVM and SlaveVM, mostly through
 * DispatchService so that tree and grid updates run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Selection;
using SyreLio.Core.UI.Tree;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.ViewModel.EtherCATTree;
using SyreLio.EtherCATDiagnostics.Action;
using SyreLio.EtherCATDiagnostics.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.View.Model.WorkspaceTree;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using EventArgs = System.EventArgs;

namespace SyreLio.EtherCATDiagnostics.ViewModel
{
    public class EtherCatDiagnosticsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Tab indices bound to SelectedTab. Values 0 to 2 belong to the master pane, 3 to 5 to the
        /// slave pane, and None (6) means no pane is shown.
        /// </summary>
        private enum Tabs
        {
            MasterStateTab = 0,
            MasterDiagnosticTab = 1,
            MasterProcessImageTab = 2,
            SlaveStateTab = 3,
            SlaveDiagnosticTab = 4,
            SlaveProcessImageTab = 5,
            None = 6
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCatDiagnosticsViewModel));

        /// <summary>
        /// Copy of maestroTargets made by NewTargetList. Only its first entry is used, as the
        /// fallback target when the tool has none selected.
        /// </summary>
        private List<TargetModel> targetList;
        private EtherCATDiagnosticsToolModel toolModel;
        private bool _masterVisability = false;
        private bool _slavevisability = false;
        private int _selecetdTab = 0;
        private bool _floatingTreeVisability;
        private EtherCATDiagnosticTreeModel _etherCatDiagnosticsTreeModel;
        private EtherCATTreeExpandModel _treeExpandModel;
        private TreeNodeType SelectedTreeNodeType;
        private MasterViewModel _masterVM;
        private SlaveViewModel _slaveVM;
        private TargetModel oldTargetModel;
        private int masterTab;
        private int slaveTab;

        /// <summary>
        /// Targets whose ConfigXmlFileChangedEvent this instance is subscribed to.
        /// UnregisterConfigXmlfileChanges walks this collection, so it must be updated together
        /// with the subscriptions.
        /// </summary>
        private TargetModelsCollection maestroTargets = new TargetModelsCollection();
        private System.Windows.Forms.TreeNode _selectedItem;

        /// <summary>
        /// Starts with the master pane shown and remembers the diagnostic tab for each pane, 1 for
        /// master and 4 for slave, until the user picks another tab. Any exception is only logged,
        /// so the object can end up partly set up.
        /// </summary>
        public EtherCatDiagnosticsViewModel()
        {
            try
            {
                Log.Debug("Creating EtherCatDiagnosticsViewModel");
                SlaveVM = new SlaveViewModel();
                MasterVM = new MasterViewModel();
                MasterVisability = true;
                SlaveVisability = false;
                masterTab = (int) Tabs.MasterDiagnosticTab;
                slaveTab = (int) Tabs.SlaveDiagnosticTab;
                SetWorkspaceName();
            }
            catch (Exception)
            {


                Log.Error("BuildTreeDiagnostic");
            }
        }

        // "Floating/UnFloating" models events

        private void ToolModelActiveChanged(object sender, EventArgs args)
        {
            if (toolModel != null)
            {
                if (toolModel.Active)
                {
                    Activate();
                }
                else
                {
                    Deactivate();
                }
            }
        }

        /// <summary>
        /// The flag is set so that the next visible event replays OnWorkspaceLoadedChanged and
        /// loads the tree and config files fresh. The floating-open handler is removed before it is
        /// added so that repeated activations keep exactly one subscription. The three workspace
        /// events all go to the same reload handler, and Deactivate removes each of them.
        /// </summary>
        private void Activate()
        {
            try
            {
                worksapceLoadedChanged = true;
                if (!toolModel.IsFloating)
                {
                    toolModel.EtherCATDiagnosticsFloatingToolOpened -= OnEtherCATDiagnosticsFloatingToolOpen;
                    toolModel.EtherCATDiagnosticsFloatingToolOpened += OnEtherCATDiagnosticsFloatingToolOpen;
                }
                toolModel.VisibleChanged += OnEtherCATDiagnosticsViewVisibleChanged;
                MainModel.Instance.Workspace.LoadedChanged += OnWorkspaceLoadedChanged;
                MainModel.Instance.Workspace.AddTargetEvent += OnWorkspaceLoadedChanged;
                MainModel.Instance.Workspace.RemoveTargetEvent += OnWorkspaceLoadedChanged;
                // A floating instance builds its own tree model and hooks selection events right
                // away. The main instance takes the toolset's tree model and hooks view model
                // events only when it becomes visible.
                if (toolModel.IsFloating)
                {

                    Log.Debug("Activate Floating EtherCATDiagnosticsView ");

                    FloatingTreeVisability = true;
                    // Tells the current toolset's main diagnostics tool that a floating copy
                    // opened. A non-floating instance listens on
                    // EtherCATDiagnosticsFloatingToolOpened and saves the expand state, which the
                    // floating tree loads two lines below.
                    EtherCATDiagnosticsToolModel floatingTool = MainModel.Instance.CurrentActivity.CurrentToolset.MainTool as EtherCATDiagnosticsToolModel;
                    if (floatingTool != null)
                    {
                        floatingTool.OnEtherCATDiagnosticsFloatingToolOpened();
                    }


                    InitFloatingToolTreeModel();
                    LoadTreeExpandState();
                    RegisterViewModelEvents();
                }

                else // if currentTool is the main diagnostic tool
                {
                    Log.Debug("Activate EtherCATDiagnosticsView");
                    FloatingTreeVisability = false;
                    SetEtherCatTreeModel();

                }

                // Both child view models share the tool model, and the master pane reads its
                // diagnostics from the tool model's MasterModel.
                MasterVM.DiagnosticToolModel = toolModel;
                SlaveVM.DiagnosticToolModel = toolModel;
                MasterVM.MasterModel = toolModel.MasterModel;
                // Deactivate unhooks the master model's events and the setter hooks only a new model.
                MasterVM.UnRegisterMasterDiagnosticModelEvents();
                MasterVM.RegisterMasterDiagnosticModelEvents();

            }

            catch (Exception e)
            {

                Log.Error("Activate Exception-", e);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It reuses an existing tree model or creates one, and gives it a
        /// single-select selection model whose filter lets only GMAS and EtherCATNetworkDrive nodes
        /// be selected. The context menu is taken from the tool's first tree context menu.
        /// ApplyTree feeds in the workspace name and per-target config data before BuildTree
        /// creates the nodes, and UpdateEnableNodes then sets which nodes are enabled.
        /// </summary>
        private void InitFloatingToolTreeModel()
        {
            DispatchService.Invoke(() =>
            {
                if (EtherCatDiagnosticsTreeModel == null)
                {
                    EtherCatDiagnosticsTreeModel = new EtherCATDiagnosticTreeModel();
                }

                // set selection model
                var selection = new TreeSelectionModel();
                selection.SelectionModelName = "EtherCATTreeSelectionModel";
                selection.IsMultiSelect = false;
                TreeNodeSelectionFilter filter = new TreeNodeSelectionFilter();
                filter.AllowedTypes = new List<TreeNodeType>();
                filter.AllowedTypes.Add(TreeNodeType.GMAS);
                filter.AllowedTypes.Add(TreeNodeType.EtherCATNetworkDrive);
                EtherCatDiagnosticsTreeModel.ContextMenuList = new ObservableCollection<MenuItemModel>(toolModel.TreeContextMenus[0].Items);
                selection.SelectionFilter = filter;
                EtherCatDiagnosticsTreeModel.TreeSelectionModel = selection;

                EtherCatDiagnosticsTreeModel.ApplyTree(WorkspaceName, toolModel.TargetsConfigXmlDictionary);
                EtherCatDiagnosticsTreeModel.BuildTree();

                EtherCatDiagnosticsTreeModel.UpdateEnableNodes(EtherCatDiagnosticsTreeModel.TreeList);
            });
        }

        /// <summary>
        /// Takes the first tree model of the current toolset only if it is an
        /// EtherCATDiagnosticTreeModel. Otherwise the current tree model is left unchanged, and it
        /// may still be null.
        /// </summary>
        private void SetEtherCatTreeModel()
        {
            DispatchService.Invoke(
                () =>
                {
                    if (MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0] is EtherCATDiagnosticTreeModel)
                    {
                        EtherCatDiagnosticsTreeModel = (EtherCATDiagnosticTreeModel)MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0];
                    }
                }
                );
        }

        /// <summary>
        /// Undoes Activate and the visible-state registrations. After all tool model events are
        /// removed, ActiveChanged is added back so that a later activation can still reach this
        /// instance.
        /// </summary>
        private void Deactivate()
        {
            try
            {
                Log.Debug("2. Deactivate EtherCatDiagnosticsViewModel ");

                toolModel.VisibleChanged -= OnEtherCATDiagnosticsViewVisibleChanged;

                MainModel.Instance.Workspace.LoadedChanged -= OnWorkspaceLoadedChanged;
                MainModel.Instance.Workspace.AddTargetEvent -= OnWorkspaceLoadedChanged;
                MainModel.Instance.Workspace.RemoveTargetEvent -= OnWorkspaceLoadedChanged;

                if (toolModel != null)
                {
                    UnregisterToToolModelEvents();
                    toolModel.ActiveChanged += ToolModelActiveChanged;


                    // Config file subscriptions and, for a floating tree, selection and
                    // communication subscriptions are dropped. The expand state is saved so that
                    // the next activation or the other tree can restore it.
                    UnregisterConfigXmlfileChanges();
                    if (ToolModel.IsFloating)
                    {
                        UnregisterViewModelEvents();
                    }

                    SaveTreeExpandState();
                }
                // Takes this tool off the background diagnostic thread so that polling for it
                // stops while it is inactive.
                BusDiagnosticThread.Instance.RemoveToolModel(toolModel);
                // unregister current master and slaves events
                if (MasterVM.MasterModel != null)
                {
                    MasterVM.UnRegisterMasterDiagnosticModelEvents();
                    MasterVM.UnRegisterSlaveDiagnosticModelEvents();
                }
            }

            catch (Exception e)
            {
                Log.Error("Deactivate Exception-", e);
            }
        }

        /// <summary>
        /// Pairs with UnregisterToToolModelEvents. Only a non-floating instance listens for a
        /// floating copy opening, and the ToolModel setter calls this pair whenever the tool model
        /// changes.
        /// </summary>
        private void RegisterToToolModelEvents()
        {

            Log.Debug("3. RegisterToToolModelEvents");
            toolModel.ActiveChanged += ToolModelActiveChanged;

            if (!toolModel.IsFloating)
            {
                toolModel.EtherCATDiagnosticsFloatingToolOpened += OnEtherCATDiagnosticsFloatingToolOpen;
            }

        }

        private void UnregisterToToolModelEvents()
        {
            Log.Debug("3. UnRegisterToToolModelEvents");
            toolModel.ActiveChanged -= ToolModelActiveChanged;

            if (!toolModel.IsFloating)
            {
                toolModel.EtherCATDiagnosticsFloatingToolOpened -= OnEtherCATDiagnosticsFloatingToolOpen;
            }
        }

        /// <summary>
        /// Saves the expand state so that the floating tree, which loads the same file during its
        /// activation, opens with the same nodes expanded.
        /// </summary>
        private void OnEtherCATDiagnosticsFloatingToolOpen(object sender, EventArgs e)
        {
            SaveTreeExpandState();
        }

        /// <summary>
        /// Becoming visible does the tree and polling work. The main tree is rebuilt and its events
        /// hooked, and a workspace change deferred while hidden is replayed. The tool is then added
        /// to BusDiagnosticThread and the thread is woken so that polling starts without waiting
        /// for its sleep. Becoming hidden unhooks the main tree, saves its expand state and stops
        /// polling for this tool.
        /// </summary>
        private void OnEtherCATDiagnosticsViewVisibleChanged(object sender, EventArgs e)
        {

            try
            {
                if (toolModel.Visible)
                {



                    Log.Debug("EtherCATDiagnosticsView Changed to Visable ");
                    if (EtherCatDiagnosticsTreeModel == null)
                    {
                        SetEtherCatTreeModel();
                    }

                    if (!ToolModel.IsFloating)
                    {
                        BuildEtherCATTree();
                        LoadTreeExpandState();
                        RegisterViewModelEvents();
                    }


                    if (worksapceLoadedChanged)
                        OnWorkspaceLoadedChanged(null, null);

                    EtherCatDiagnosticsTreeModel.UpdateEnableNodes(EtherCatDiagnosticsTreeModel.TreeList);
                    BusDiagnosticThread.Instance.AddToolModel(toolModel);
                    BusDiagnosticThread.Instance.WakeThreadFromSleep();



                    // if targs is connected and have maestro firmware with ProceeImage inforation - update ProcessImage view
                    if (toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected)
                    {
                        var newtarget = toolModel.SelectedTarget as MaestroTargetModel;
                        if (newtarget != null)
                        {
                            var containsFeature_PIMANAGER1 = newtarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER1);

                            if (containsFeature_PIMANAGER1)
                            {
                                var refreshProcesImageAction = (EtherCATRefreshProcessImageValuesAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATRefreshProcessImageValuesAction));
                                refreshProcesImageAction.Execute(ToolModel);
                            }
                        }
                    }

                    // Applies a process image refresh that OnConfigXmlFileChanged deferred while
                    // the view was hidden or another target was selected.
                    if (ShouldupdateProcessImageView)
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        UpdateProcessImageView(toolModel.SelectedTarget as MaestroTargetModel);
                    }

                    MasterVM.SetMasterInformation();
                    MasterVM.SetAllSlaveInforamtion();
                }
                else // to disable
                {

                    Log.Debug("EtherCATDiagnosticsView Changed to Not Visable ");
                    if (!ToolModel.IsFloating)
                    {
                        UnregisterViewModelEvents();
                        SaveTreeExpandState();
                    }
                    BusDiagnosticThread.Instance.RemoveToolModel(toolModel);


                }
            }

            catch (Exception exc)
            {

                Log.Error("OnEtherCATDiagnosticsViewVisibleChanged Exception-", exc);
            }
        }

        /// <summary>
        /// Pairs with UnregisterViewModelEvents. The communication event is handled on the UI
        /// thread, and both child view models hook their slave diagnostic model events too.
        /// </summary>
        private void RegisterViewModelEvents()
        {
            if (EtherCatDiagnosticsTreeModel != null)
            {
                EtherCatDiagnosticsTreeModel.TreeNodeSelectionChanged += EtherCATTreeModelTreeNodeSelectionChanged;
                Log.Debug("Register TreeNodeSelectionChanged");
            }

            toolModel.SelectedTargetChanged += ToolModelSelectedTargetChanged;
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(OnTargetModelCommunicationEvent, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);

            SlaveVM.RegisterSlaveDiagnosticModelEvents();
            MasterVM.RegisterSlaveDiagnosticModelEvents();
        }

        private void UnregisterViewModelEvents()
        {

            toolModel.SelectedTargetChanged -= ToolModelSelectedTargetChanged;
            if (EtherCatDiagnosticsTreeModel != null)
            {
                Log.Debug("UnRegister TreeNodeSelectionChanged");
                EtherCatDiagnosticsTreeModel.TreeNodeSelectionChanged -= EtherCATTreeModelTreeNodeSelectionChanged;
            }
            Messenger.Instance.GetEvent<CommunicationEvent>().Unsubscribe(OnTargetModelCommunicationEvent);

            SlaveVM.UnRegisterSlaveDiagnosticModelEvents();
            MasterVM.UnRegisterSlaveDiagnosticModelEvents();
        }

        /// <summary>
        /// A null new target is ignored. Otherwise the newly selected target is pushed through
        /// UpdateTarget.
        /// </summary>
        private void ToolModelSelectedTargetChanged(
            object sender, TargetSelectionEventArgs eventArgs)
        {
            try
            {

                TargetModel newTarget = eventArgs.NewTarget;

                if (newTarget == null)
                {
                    return;
                }

                UpdateSelectedTarget(newTarget);
                Log.Debug(string.Format("Selected Target Changed to {0}", newTarget.Name));
            }

            catch (Exception e)
            {

                Log.Error("ToolModelSelectedTargetChanged Exception ", e);
            }
        }

        /// <summary>
        /// Turns a tree selection into pane state. A GMAS node selects its target and shows the
        /// master pane on the tab last used there, or shows no pane (None) when the target has no
        /// config data. A drive node selects its parent target, shows the slave pane on its last
        /// tab and binds SlaveVM to the matching slave model. Other node types are ignored, and any
        /// exception is logged.
        /// </summary>
        private void EtherCATTreeModelTreeNodeSelectionChanged(object sender, TreeNodeModelEventArgs e)
        {
            try
            {
                Log.Debug("Recived TreeNodeSelectionChanged Event");
                if (!(sender is EtherCATDiagnosticTreeModel))
                {
                    Log.Error("sender is not EtherCatDiagnosticsTreeModel");
                    return;
                }

                var treeModel = sender as EtherCATDiagnosticTreeModel;
                if (treeModel == null || treeModel.TreeSelectionModel == null)
                {
                    return;
                }


                var selectedTreeNode = (TreeNodeModel)treeModel.TreeSelectionModel.SelectedItem;
                if ((selectedTreeNode == null) || !(selectedTreeNode is EtherCATTreeNodeModel))
                {
                    return;
                }
                SelectedTreeNodeType = selectedTreeNode.NodeType;

                var etherCATTreeNodeModel = selectedTreeNode as EtherCATTreeNodeModel;
                if (SelectedTreeNodeType == TreeNodeType.GMAS)
                {
                    toolModel.SelectedTarget = etherCATTreeNodeModel.Target;

                    // to avoid issues in update stage
                    SlaveVM.UnRegisterSlaveDiagnosticModelEvents();

                    // if targets XML slave list==0 (offline or connected) no target selection model
                    if (toolModel.GetTargetConfigXml(toolModel.SelectedTarget.Name) != null)
                    {
                        MasterVisability = true;
                        SelectedTab = masterTab;
                    }
                    else
                    {
                        MasterVisability = false;
                        SelectedTab = (int)Tabs.None;
                    }
                    SlaveVisability = false;
                }
                else if (SelectedTreeNodeType == TreeNodeType.EtherCATNetworkDrive)
                {
                    toolModel.SelectedTarget = etherCATTreeNodeModel.Parent;
                    SlaveVisability = true;
                    MasterVisability = false;
                    SelectedTab = slaveTab;

                    if (etherCATTreeNodeModel.Parent != null)
                    {
                        // The drive node's text is matched against the configured slave names of
                        // its parent target, with the rules in GetSlaveConfigByName.
                        var configSlave = GetSlaveConfigByName(etherCATTreeNodeModel.Parent.Name, selectedTreeNode.Text);
                        var confixXml = toolModel.GetTargetConfigXml(etherCATTreeNodeModel.Parent.Name);

                        // EtherCAT auto-increment addresses count down from 0, so negating one
                        // gives the slave's position. For example, AutoIncAddr -2 selects
                        // SlavesList[2], and only when the list holds at least 3 slaves.
                        if (toolModel.MasterModel.SlavesList.Count > -configSlave.SlaveMain.AutoIncAddr)
                        {
                            SlaveVM.SlaveModel = toolModel.MasterModel.SlavesList[-configSlave.SlaveMain.AutoIncAddr];
                            SlaveVM.InitializeProcessImageGrid();
                        }
                        // Parameters and port diagnostics are read only from a connected target.
                        // Otherwise the slave pane is cleared.
                        if (toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected)
                        {
                            SlaveVM.UpdateParmeters();
                            SlaveVM.SetDiagnosicPorts();
                        }
                        else
                        {
                            SlaveVM.CleanParmeters();
                        }
                    }
                    else
                    {
                        Log.Error("etherCATTreeNodeModel.Parent is NULL");
                    }
                }
            }
            catch (Exception exc)
            {


                Log.Error("EtherCATTreeModelTreeNodeSelectionChanged Exception", exc);
            }
        }



        /// <summary>
        /// Returns null when there is no tool model, no config for the target or no contained name.
        /// With several matches, the longest configured name wins.
        /// </summary>
        private SlaveConfig GetSlaveConfigByName(string targetName, string slaveName)
        {
            if (toolModel == null)
            {
                return null;
            }
            var configXml = toolModel.GetTargetConfigXml(targetName);
            SlaveConfig best = null;
            if (configXml != null && configXml.SlaveConfigList != null)
            {
                foreach (var slaveConfig in configXml.SlaveConfigList)
                {
                    // The tree node text only has to contain the configured slave name. The
                    // longest contained name wins, so with names like "Drive1" and "Drive10",
                    // "Drive10" takes the match for its own node.
                    if (slaveName.Contains(slaveConfig.SlaveMain.SlaveName) &&
                        (best == null || slaveConfig.SlaveMain.SlaveName.Length > best.SlaveMain.SlaveName.Length))
                    {
                        best = slaveConfig;
                    }
                }
            }

            return best;
        }

        /// <summary>
        /// Set when a workspace or config change happens that the tree has not yet caught up with,
        /// or by Activate. The visible handler replays OnWorkspaceLoadedChanged while it is set,
        /// and a full reload clears it.
        /// </summary>
        private bool worksapceLoadedChanged = false;
        /// <summary>
        /// Rebuilds everything that depends on the workspace's target set. When hidden it only sets
        /// the deferral flag. When both the old and new Maestro EtherCAT target lists are empty,
        /// only the tree is rebuilt. Otherwise the config file subscriptions move to the new list
        /// and each target's Config.xml is reloaded before NewTargetList picks a target and the
        /// tree is rebuilt and re-expanded.
        /// </summary>
        private void OnWorkspaceLoadedChanged(object sender, EventArgs e)
        {


            try
            {
                Log.Debug("OnWorkspaceLoadedChanged");
                SetWorkspaceName();

                // Not Visible
                if (!toolModel.Visible)
                {
                    worksapceLoadedChanged = true;
                    return;
                }
                // get new maestro targets list
                TargetModelsCollection newMaestroTargets = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetMaestroEtherCATTargets(ref newMaestroTargets);

                // don't need to refresh 
                if (newMaestroTargets.Count == 0 && maestroTargets.Count == 0)
                {
                    BuildEtherCATTree();
                    return;
                }
                // Marks on the tree model that the GMAS target collection changed before the
                // rebuild below.
                EtherCatDiagnosticsTreeModel.IsGmasTrgCollectionChanged = true;
                // Old subscriptions are removed while maestroTargets still holds the old list.
                // Clearing the list first would leave them attached.
                UnregisterConfigXmlfileChanges();
                maestroTargets.Clear();

                foreach (var target in newMaestroTargets)
                {
                    maestroTargets.Add(target);

                    Log.Debug("Register ConfigXmlFileChangedEvent for Target " + target.Name);
                    ((MaestroTargetModel)(target)).ConfigXmlFileChangedEvent += OnConfigXmlFileChanged;
                    UploadConfigXml(target);
                }

                NewTargetList();
                if (ToolModel.IsFloating)
                {
                    InitFloatingToolTreeModel();
                }
                else
                {
                    SetEtherCatTreeModel();
                }
                BuildEtherCATTree();
                LoadTreeExpandState();
                worksapceLoadedChanged = false;


            }
            catch (Exception exc)
            {

                Log.Error("OnWorkspaceLoadedChanged-", exc);
            }
        }

        /// <summary>
        /// Keeps TargetsConfigXmlDictionary keyed by target name. A first visit stores a new
        /// ConfigXml if Config.xml exists, or null if it does not. Later visits reuse the stored
        /// object, or create one when the stored value is null, and replace the entry only when the
        /// file exists. For example, a target first seen without the file gets null, and once the
        /// file appears a new ConfigXml is stored. Parsing runs only when the file exists, and any
        /// exception is logged and swallowed.
        /// </summary>
        public void UploadConfigXml(TargetModel target)
        {
            try
            {


                if (target == null)
                {
                    return;
                }

                Log.Debug(String.Format("UploadConfigXml , target name= {0} ", target.Name));
                ConfigXml configXml;



                var resourcesDirectory = SetMaestroResourcetDirectory(target.Name);

                string configDirectory = Path.Combine(resourcesDirectory, "Config.xml");

                if (!toolModel.TargetsConfigXmlDictionary.ContainsKey(target.Name))
                {
                    configXml = new ConfigXml(resourcesDirectory, true);
                    if ((System.IO.File.Exists(configDirectory)))
                    {
                        toolModel.TargetsConfigXmlDictionary.Add(target.Name, configXml);
                    }
                    else
                    {
                        toolModel.TargetsConfigXmlDictionary.Add(target.Name, null);
                    }
                }
                else
                {
                    toolModel.TargetsConfigXmlDictionary.TryGetValue(target.Name, out configXml);
                    if (configXml == null)
                    {
                        configXml = new ConfigXml(resourcesDirectory, true);
                    }
                    if ((System.IO.File.Exists(configDirectory)))
                    {
                        toolModel.TargetsConfigXmlDictionary.Remove(target.Name);
                        toolModel.TargetsConfigXmlDictionary.Add(target.Name, configXml);
                    }
                }
                if (System.IO.File.Exists(configDirectory) && (configXml != null))
                {
                    // The parse is told whether the target is a PMAS target.
                    configXml.FromXML(target.IsPMAS());
                }
                else
                {
                    return;
                }
            }
            catch
            {

                Log.Error("UploadConfigXml raise an Exception");
            }
        }

        /// <summary>
        /// Builds the resources path beside the workspace file, so a workspace in folder Proj gives
        /// Proj/Targets/&lt;targetName&gt;/Resources. It returns null when the workspace path has
        /// no directory part.
        /// </summary>
        private string SetMaestroResourcetDirectory(string targetName)
        {
            var workspace = MainModel.GetInstance().Workspace.Path;

            var resourcesDirectory = Path.GetDirectoryName(workspace);
            if (resourcesDirectory == null)
            {
                Log.Error("ERROR: Workspace Directory");
                return null;
            }

            // getting the Reosources files Configuration.xml and SDOFile.bin
            resourcesDirectory = Path.Combine(resourcesDirectory, "Targets");
            resourcesDirectory = Path.Combine(resourcesDirectory, targetName);
            resourcesDirectory = Path.Combine(resourcesDirectory, "Resources");
            return resourcesDirectory;
        }

        /// <summary>
        /// Removes OnConfigXmlFileChanged from every target in maestroTargets. The foreach cast
        /// expects every entry to be a MaestroTargetModel.
        /// </summary>
        private void UnregisterConfigXmlfileChanges()
        {

            foreach (MaestroTargetModel maestroTarget in maestroTargets)
            {
                Log.Debug("Unregister ConfigXmlFileChangedEvent for Target " + maestroTarget.Name);
                maestroTarget.ConfigXmlFileChangedEvent -= OnConfigXmlFileChanged;
            }
        }

        /// <summary>
        /// Reads EtherCATExpandState.xml from the workspace folder. The stored model is replaced
        /// and applied only when the folder exists and the file loads, so a missing or unreadable
        /// file keeps the current expansion.
        /// </summary>
        private void LoadTreeExpandState()
        {

            Log.Debug("Loading EtherCAT diagnostics expand state. Path= " + MainModel.Instance.Workspace.Path);
            var expandStatePath = System.IO.Path.Combine(Path.GetDirectoryName(MainModel.Instance.Workspace.Path), "EtherCATExpandState.xml");

            if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(expandStatePath)))
            {
                var treeExpand = new EtherCATTreeExpandModel();
                if (treeExpand.LoadFromXmlFile(expandStatePath))
                {
                    TreeExpandModel = treeExpand;
                    SetTreeExpandState();
                }
            }
        }

        /// <summary>
        /// A fresh expand model is written from the current tree root to the same file that
        /// LoadTreeExpandState reads, and the folder is created if it is missing. Errors such as a
        /// missing tree model are logged and not rethrown.
        /// </summary>
        private void SaveTreeExpandState()
        {
            if (EtherCatDiagnosticsTreeModel != null)
            {
                TreeExpandModel = new EtherCATTreeExpandModel();
            }

            var expandStatePath = System.IO.Path.Combine(Path.GetDirectoryName(MainModel.Instance.Workspace.Path), "EtherCATExpandState.xml");
            try
            {

                Log.Info("Saving EtherCAT diagnostics expand state. Path= " + MainModel.Instance.Workspace.Path);
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(expandStatePath)))
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(expandStatePath));


                TreeExpandModel.SaveToXmlFile(expandStatePath, EtherCatDiagnosticsTreeModel.Root);

            }
            catch (Exception e)
            {
                Log.Error(string.Format("Save EtherCAT Expand state failed"), e);
            }
        }


        /// <summary>
        /// Restores expansion on two levels only. The root is restored when its text equals the
        /// saved tree name, then each direct child whose text is a key in GmasExpandDictionary.
        /// Children without a saved entry keep their current state.
        /// </summary>
        public void SetTreeExpandState()
        {
            if (TreeExpandModel == null)
            {
                return;
            }
            TreeNodeModel root = EtherCatDiagnosticsTreeModel.Root;

            if (!root.Text.Equals(TreeExpandModel.TreeName))
            {
                return;
            }

            root.Expanded = TreeExpandModel.IsExpand;

            if (TreeExpandModel.GmasExpandDictionary == null)
            {
                return;
            }

            foreach (TreeNodeModel maestro in root.Children)
            {
                if (TreeExpandModel.GmasExpandDictionary.Keys.Any(x => x.Equals(maestro.Text)))
                {
                    maestro.Expanded = TreeExpandModel.GmasExpandDictionary[maestro.Text];
                }
            }
        }

        /// <summary>
        /// Reloads the changed target's config right away. Its grids are refreshed now only if the
        /// view is visible and that target is selected; otherwise the refresh waits for the next
        /// visible event through ShouldupdateProcessImageView. The deferral flag also makes the
        /// next visible event run a full workspace reload.
        /// </summary>
        private void OnConfigXmlFileChanged(object sender, EventArgs e)
        {
            worksapceLoadedChanged = true;
            var target = sender as MaestroTargetModel;
            UploadConfigXml(target);
            if (toolModel.Visible && (toolModel.SelectedTarget == target))
            {
                UpdateProcessImageView(target);
            }
            else
            {
                ShouldupdateProcessImageView = true;
            }
        }

        /// <summary>
        /// Set when a config change could not be shown at once, and cleared by each process image
        /// refresh that goes through UpdateProcessImageView(target).
        /// </summary>
        private bool ShouldupdateProcessImageView = false;
        private void UpdateProcessImageView(MaestroTargetModel target)
        {
            UpdateProcessImageView();
            ShouldupdateProcessImageView = false;
        }

        /// <summary>
        /// Always rebuilds the master grid. The slave grid is rebuilt only while a drive node is
        /// the last selected node type, and failures are only logged.
        /// </summary>
        private void UpdateProcessImageView()
        {
            try
            {
                MasterVM.InitializeProcessImageGrid();
                if (SelectedTreeNodeType == TreeNodeType.EtherCATNetworkDrive)
                {
                    SlaveVM.InitializeProcessImageGrid();
                }
            }
            catch
            {
                Log.Error(" UpdateProcessImageView Failed with Exception");
            }
        }

        /// <summary>
        /// ApplyTree runs on the calling thread, while BuildTree and the change notice for the tree
        /// property run on the UI thread through DispatchService. Returns false only when one of
        /// these throws.
        /// </summary>
        private bool BuildEtherCATTree()
        {
            System.Action buildTreeAction = null;

            try
            {
                Log.Debug("BuildEtherCATTree");
                EtherCatDiagnosticsTreeModel.ApplyTree(WorkspaceName, toolModel.TargetsConfigXmlDictionary);

                if (buildTreeAction == null)
                {
                    buildTreeAction = () =>
                    {
                        EtherCatDiagnosticsTreeModel.BuildTree();
                        OnPropertyChanged("EtherCatDiagnosticsTreeModel");
                    };
                }

                DispatchService.Invoke(buildTreeAction);

                return true;

            }
            catch (Exception e)
            {

                Log.Error("BuildEtherCATTree Exception-", e);
                return false;
            }
        }

        private string WorkspaceName { get; set; }

        /// <summary>
        /// Takes the name of the folder that holds the workspace file, so a workspace stored in
        /// folder Line1 gives Line1. An empty workspace path leaves the previous name unchanged.
        /// </summary>
        private void SetWorkspaceName()
        {
            try
            {
                var workspace = MainModel.GetInstance().Workspace.Path;

                // No Target in Workspace
                if (string.IsNullOrEmpty(workspace))
                {

                    return;
                }

                var workspaceDirectory = Path.GetDirectoryName(workspace);
                if (workspaceDirectory == null)
                {
                    Log.Error("ERROR: Workspace Directory");
                    return;
                }

                WorkspaceName = Path.GetFileName(workspaceDirectory);
                Log.Debug(String.Format("SetWorkspaceName to {0} ", WorkspaceName));

            }
            catch (Exception e)
            {
                Log.Error("SetWorkspaceName Exception-", e);
            }
        }

        /// <summary>
        /// Picks the target that the master pane shows after a reload. If maestroTargets is empty
        /// it is refilled from the workspace once. The tool's selected target is kept when set;
        /// otherwise the first target in the list is used.
        /// </summary>
        private void NewTargetList()
        {
            try
            {
                TargetList = new List<TargetModel>(maestroTargets);

                if (TargetList == null || TargetList.Count == 0)
                {
                    MainModel.Instance.Workspace.Targets.GetMaestroEtherCATTargets(ref maestroTargets);
                    TargetList = new List<TargetModel>(maestroTargets);
                }
                // updating master and slave models

                if ((TargetList.Count == 0) || TargetList[0] == null)
                {
                    Log.Debug("targetModel == null");
                    return;
                }

                if (toolModel.SelectedTarget != null)
                {
                    UpdateTarget(toolModel.SelectedTarget, true);
                }
                else
                {
                    UpdateTarget(TargetList[0], true);
                }
            }

            catch (Exception e)
            {

                Log.Error("NewTargetList Exception-", e);
            }
        }

        private void UpdateSelectedTarget(TargetModel newTarget)
        {
            try
            {
                if (newTarget == null)
                {
                    Log.Debug("newTarget == null");
                    return;
                }

                UpdateTarget(newTarget);
            }
            catch (Exception e)
            {

                Log.Error("UpdateSelectedTarget Exception-", e);
            }
        }

        /// <summary>
        /// The tool model's master target is set up only while the view is visible. Selection and
        /// pane refresh then run on the UI thread in SelectNewTarget.
        /// </summary>
        private void UpdateTarget(TargetModel newTarget, bool build = false)
        {
            try
            {
                if (toolModel.Visible)
                {
                    toolModel.InitiateMasterTarget(newTarget);
                }
                SelectNewTarget(newTarget, build);
            }

            catch (Exception e)
            {

                Log.Error("UpdateTarget Exception-", e);
            }
        }


        /// <summary>
        /// On the UI thread: makes the target the tool's selection and clears the slave
        /// information. It reloads that information when the target is connected, rebuilds the
        /// process image grids and asks the ribbon to refresh. Any exception is logged.
        /// </summary>
        private void SelectNewTarget(TargetModel target, bool build)
        {
            DispatchService.Invoke(() =>
                                   {
                                       try
                                       {
                                           Log.Debug("InitiateMasterTarget");

                                           toolModel.SelectedTarget = target;
                                           if (toolModel != null)
                                           {
                                               MasterVM.CleanSlaveInforamtion();
                                               if (target.Connected)
                                               {
                                                   MasterVM.SetAllSlaveInforamtion();
                                               }
                                               UpdateProcessImageView();
                                           }

                                           toolModel.InvokeUpdateRibbonPanelEvent(new EventArgs());
                                       }
                                       catch (Exception e)
                                       {

                                           Log.Error("InitiateMasterTarget Exception-", e);
                                       }
                                   });
        }


        #region Properties

        public List<TargetModel> TargetList
        {
            get
            {
                return targetList;
            }
            set
            {
                targetList = value;
            }
        }

        /// <summary>
        /// Setting a different tool model moves the ActiveChanged and floating-open subscriptions
        /// from the old model to the new one. A value that is not an EtherCATDiagnosticsToolModel
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return toolModel; }
            set
            {
                if (toolModel != value)
                {

                    if (toolModel != null)
                    {
                        UnregisterToToolModelEvents();
                    }
                    toolModel = (EtherCATDiagnosticsToolModel)value;
                    if (toolModel != null)
                    {
                        RegisterToToolModelEvents();
                    }
                }
            }
        }



        /// <summary>
        /// Reading this has a side effect: when neither pane is visible it switches SelectedTab to
        /// None, which also sets the tool's ActionType to None.
        /// </summary>
        public bool EmptyTabVisability
        {
            get
            {
                if (!_masterVisability && !_slavevisability)
                {
                    SelectedTab = (int)Tabs.None;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Raises EmptyTabVisability too, because that value depends on this flag.
        /// </summary>
        public bool MasterVisability
        {
            get
            {

                return _masterVisability;
            }
            set
            {

                if (_masterVisability != value)
                {

                    _masterVisability = value;
                    OnPropertyChanged("MasterVisability");
                    OnPropertyChanged("EmptyTabVisability");
                }
            }
        }

        public bool SlaveVisability
        {
            get
            {

                return _slavevisability;
            }
            set
            {

                if (_slavevisability != value)
                {

                    _slavevisability = value;
                    OnPropertyChanged("SlaveVisability");
                }
            }
        }

        /// <summary>
        /// Each tab also sets what the background thread polls: diagnostic and state tabs use
        /// MasterDiagnosticTab, process image tabs use ProcessImage, and None stops polling.
        /// masterTab and slaveTab remember the last tab of each pane. For example, after the user
        /// picks tab 2 and then selects a drive, selecting a GMAS node again returns to tab 2. The
        /// setter needs toolModel to be set.
        /// </summary>
        public int SelectedTab
        {
            get { return _selecetdTab; }
            set
            {

                if (_selecetdTab != value)
                {
                    _selecetdTab = value;
                    switch (_selecetdTab)
                    {
                        case (int)Tabs.MasterStateTab:
                        case (int)Tabs.MasterDiagnosticTab:
                            masterTab = _selecetdTab;
                            toolModel.ActionType = ThreadActionType.MasterDiagnosticTab;
                            break;
                        case (int)Tabs.MasterProcessImageTab:
                            masterTab = _selecetdTab;
                            toolModel.ActionType = ThreadActionType.ProcessImage;
                            break;

                        case (int)Tabs.SlaveDiagnosticTab:
                        case (int)Tabs.SlaveStateTab:
                            slaveTab = _selecetdTab;
                            toolModel.ActionType = ThreadActionType.MasterDiagnosticTab;
                            break;
                        case (int)Tabs.SlaveProcessImageTab:
                            slaveTab = _selecetdTab;
                            toolModel.ActionType = ThreadActionType.ProcessImage;
                            break;
                        default:
                            toolModel.ActionType = ThreadActionType.None;
                            break;
                    }

                    OnPropertyChanged("SelectedTab");
                }
            }
        }

        public bool FloatingTreeVisability
        {
            get
            {

                return _floatingTreeVisability;
            }
            set
            {

                if (_floatingTreeVisability != value)
                {

                    _floatingTreeVisability = value;
                    OnPropertyChanged("FloatingTreeVisability");
                }
            }
        }

        /// <summary>
        /// Raises a change notice even when the same instance is assigned again, which lets
        /// BuildEtherCATTree refresh bindings after rebuilding the nodes in place.
        /// </summary>
        public EtherCATDiagnosticTreeModel EtherCatDiagnosticsTreeModel
        {
            get { return _etherCatDiagnosticsTreeModel; }
            set
            {

                _etherCatDiagnosticsTreeModel = value;
                OnPropertyChanged("EtherCatDiagnosticsTreeModel");
            }
        }

        public EtherCATTreeExpandModel TreeExpandModel
        {
            get { return _treeExpandModel; }
            set { this._treeExpandModel = value; }
        }


        public MasterViewModel MasterVM
        {
            get { return _masterVM; }
            set
            {

                _masterVM = value;
                OnPropertyChanged("MasterVM");
            }
        }

        public SlaveViewModel SlaveVM
        {
            get { return _slaveVM; }
            set
            {

                _slaveVM = value;
            }
        }

        public System.Windows.Forms.TreeNode SelectedItem
        {
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
            get
            {
                return _selectedItem;
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Communication

        /// <summary>
        /// Handles only events for EtherCAT Maestro targets. A finished transfer is treated like a
        /// disconnect, and Executing and MonitoringUpdated are ignored.
        /// </summary>
        private void OnTargetModelCommunicationEvent(CommunicationEventData data)
        {
            try
            {
                if (data == null || data.TargetModel == null)
                {
                    return;
                }

                if (!data.TargetModel.IsEthercatMaestro())
                {
                    return;
                }

                switch (data.CommunicationEventType)
                {
                    case CommunicationEventType.Connect:
                        OnTargetConnectedEvent(data.TargetModel);
                        break;
                    case CommunicationEventType.Disconnect:
                        OnTargetDisconnectedEvent(data.TargetModel);
                        break;
                    case CommunicationEventType.TransferFinished:
                        OnTargetDisconnectedEvent(data.TargetModel);
                        break;
                    case CommunicationEventType.Executing:
                        break;
                    case CommunicationEventType.MonitoringUpdated:
                        break;


                }
            }
            catch (Exception e)
            {


                Log.Error("TargetModelCommunicationEvent Exception-", e);
            }
        }

        /// <summary>
        /// Does nothing while the view is hidden. Otherwise it refreshes slave parameters if a
        /// drive node is selected and reloads the master's slave list. It then marks the target
        /// enabled in the tree. Only Maestro targets with the PI_MANAGER2 or PI_MANAGER3 feature
        /// also get their process image values and grids refreshed.
        /// </summary>
        private void OnTargetConnectedEvent(TargetModel targetModel)
        {
            try
            {

                Log.Debug(string.Format("Target {0} Connected ", targetModel.Name));
                if (toolModel.Visible)
                {

                    if (SelectedTreeNodeType == TreeNodeType.EtherCATNetworkDrive)
                    {
                        SlaveVM.UpdateParmeters();
                    }

                    MasterVM.SetAllSlaveInforamtion();
                    
                    EtherCatDiagnosticsTreeModel.UpdateTargetState(targetModel.Name, TreeEtherCATState.Enable);

                    var target = targetModel as MaestroTargetModel;
                    if (target == null)
                    {
                        return;
                    }

                    var containsFeatureV1 = target.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2);
                    var containsFeatureV2 = target.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER3);

                    if (!containsFeatureV1 && !containsFeatureV2)
                    {
                        return;
                    }

                    var refreshProcesImageAction = (EtherCATRefreshProcessImageValuesAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATRefreshProcessImageValuesAction));
                    refreshProcesImageAction.Execute(ToolModel);

                    UpdateProcessImageView(target);

                }

            }
            catch (Exception e)
            {


                Log.Error("FireTargetConnected Exception-", e);
            }
        }

        /// <summary>
        /// The panes and the tree are updated only while visible, but the master model's diagnostic
        /// info is reset in every case. This prevents values from a disconnected target from
        /// showing the next time the view opens.
        /// </summary>
        private void OnTargetDisconnectedEvent(TargetModel TargetModel)
        {
            try
            {

                Log.Debug(string.Format("Target {0} Disconnected ", TargetModel.Name));
                if (toolModel.Visible)
                {
                    if (SelectedTreeNodeType == TreeNodeType.EtherCATNetworkDrive)
                    {
                        SlaveVM.CleanParmeters();
                    }
                    MasterVM.CleanSlaveInforamtion();
                    EtherCatDiagnosticsTreeModel.UpdateTargetState(TargetModel.Name, TreeEtherCATState.Disconnect);

                }
                toolModel.MasterModel.InitDiagnosticInfo();
            }

            catch (Exception e)
            {

                Log.Error("FireTargetDisconnected Exception-", e);
            }
        }

        #endregion
    }
}
