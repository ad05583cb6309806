/*
 * Builds a diagnostic tree with a workspace root, one master node for each EtherCAT target in the
 * workspace, and slave nodes taken from a per-target configuration dictionary. ApplyTree supplies
 * the workspace name and that dictionary; BuildTree reads them later, so a target without a
 * dictionary entry gets no slaves. BuildTree clears and refills the root's children on every call
 * and then selects one master. Afterwards, the Update* methods find masters by name and slaves by
 * index and set their TreeSost state. GetLeftImage turns node type, connection and state into an
 * image key or a local icon name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class EtherCATDiagnosticTreeModel : TreeModel, IHelpService
    {
        #region Fields

        readonly ILog _log;
        string _workspaceName;

        /// <summary>
        /// Keyed by target name, which is matched against a master's Text, i.e. TargetModel.Name.
        /// ApplyTree replaces the whole reference; BuildTree only reads it.
        /// </summary>
        Dictionary<string, ConfigXml> _targetsConfigXmlDictionary;

        /// <summary>
        /// When set, the next read of GmasTrgCollection refills the collection from the workspace
        /// and clears this flag again.
        /// </summary>
        public bool IsGmasTrgCollectionChanged;
        #endregion Fields

        #region Properties

        public RelayCommand<TreeNodeModel> UpdateContextMenuCommand { get; set; }

        /// <summary>
        /// Hands the node a new list built from ContextMenuList. Nothing happens when either the
        /// node or the menu list is null.
        /// </summary>
        public override void UpdateContextMenuExecute(TreeNodeModel node)
        {
            if (node != null && ContextMenuList != null)
            {
                node.updatecontextMenuList(new List<MenuItemModel>(ContextMenuList));
            }
        }
        #endregion Properties

        #region TargetCollection

        private TargetModelsCollection _gmasTrgCollection;
        public TargetModelsCollection GmasTrgCollection
        {
            // The collection is created lazily. It is refilled when it is empty or flagged as
            // changed, so a workspace with no EtherCAT targets is queried again on every read.
            get 
            {
                if (_gmasTrgCollection == null)
                    _gmasTrgCollection = new TargetModelsCollection();

                if ((_gmasTrgCollection.Count == 0) || (IsGmasTrgCollectionChanged))
                {
                    MainModel.Instance.Workspace.Targets.GetMaestroEtherCATTargets(ref _gmasTrgCollection);
                    IsGmasTrgCollectionChanged = false;
                }
                return _gmasTrgCollection; 
            }
        }
        #endregion TargetCollection

        #region Methods

        public EtherCATDiagnosticTreeModel()
        {
            _log = LogManager.GetLogger(typeof(EtherCATDiagnosticTreeModel));
            _targetsConfigXmlDictionary = new Dictionary<string, ConfigXml>();
            UpdateContextMenuCommand = new RelayCommand<TreeNodeModel>(UpdateContextMenuExecute);
        }

        public override void BuildTree()
        {
            // Taken at entry and handed to LogDuration in the finally block, so the logged
            // duration covers the whole build, including failed builds.
            DateTime endTime = DateTime.Now;
            try
            {
                // Only the first build creates the root and the tree settings and adds the root;
                // later builds reuse both.
                if (TreeList == null)
                {
                    InitRoot();

                    var collection = new BetterObservableCollectionUI<TreeNodeModel>();
                    TreeSettings = new TreeSettings(collection, null);
                    TreeList.Add(Root);
                }

                // Only the masters and slaves are rebuilt. The root keeps its node and gets its
                // text from _workspaceName or from ApplyTree.
                Root.Children.Clear();

                EtherCATTreeNodeModel selectedNodeModel = null;
                if (GmasTrgCollection != null && GmasTrgCollection.Count > 0)
                {
                    // A stored selection such as "Ws\\B" is split on the backslash and only "B" is
                    // kept. A value with no backslash is used whole, and with more segments only
                    // the second one is used.
                    string SelHostTargetName = "";
                    if (MainModel.Instance.TargetSelection.TargetForSelectionModels != null &&
                        MainModel.Instance.TargetSelection.TargetForSelectionModels.ContainsKey("EtherCATTreeSelectionModel"))
                    {
                        SelHostTargetName = MainModel.Instance.TargetSelection.TargetForSelectionModels["EtherCATTreeSelectionModel"];
                        string[] namesarr = SelHostTargetName.Split('\\');
                        if (namesarr.Length > 1)
                        {
                            SelHostTargetName = namesarr[1];
                        }
                    }

                    foreach (TargetModel model in GmasTrgCollection)
                    {
                        EtherCATTreeNodeModel nodeMaster = InitMaster(model);
                        // A name match always overrides the earlier choice. With targets A, B, C
                        // and saved name B, A is picked first and then replaced by B.
                        if (model != null && SelHostTargetName == model.Name)
                        {
                            selectedNodeModel = nodeMaster;
                        }

                        Root.AddChild(nodeMaster);
                        BuildSlavesTree(model, nodeMaster);
                        UpdateTargetStates(model, nodeMaster);
                        // Until a name matches, the first master is the fallback, so some node is
                        // always selected when any target exists.
                        if (selectedNodeModel == null)
                        {
                            selectedNodeModel = nodeMaster;
                        }
                    }
                }

                // Listeners are told about the new tree before the selection is applied.
                OnTreeChanged(EventArgs.Empty);
                if (selectedNodeModel != null)
                {
                    SelectNode(selectedNodeModel, true);
                    selectedNodeModel.Selected = true;
                }
                UpdateEnableNodes(TreeList);
            }
            catch (Exception ex)
            {
                _log.Error("BuildTree", ex);
            }
            finally
            {
                TimeHelper.LogDuration(_log, "EtherCATDiagnosticTreeModel.BuildTree", endTime);
            }
        }

        /// <summary>
        /// Recomputes state for every master and its direct children from the target's connection:
        /// Enable if connected, Disconnect otherwise. Every child of Root must be an
        /// EtherCATTreeNodeModel, or the foreach cast throws.
        /// </summary>
        public void UpdateTreeStates()
        {
            foreach (EtherCATTreeNodeModel nodeMaster in Root.Children)
            {
                TreeEtherCATState treeEtherCatState;
                if (nodeMaster.Target.Connected)
                {
                    treeEtherCatState = TreeEtherCATState.Enable;
                }
                else
                {
                    treeEtherCatState = TreeEtherCATState.Disconnect;
                }

                nodeMaster.TreeSost = treeEtherCatState;
                foreach (EtherCATTreeNodeModel node in nodeMaster.Children)
                {
                    node.TreeSost = treeEtherCatState;
                }
            }
        }

        /// <summary>
        /// Applies the same connection rule as UpdateTreeStates to one freshly built master.
        /// </summary>
        private void UpdateTargetStates(TargetModel targetModel, EtherCATTreeNodeModel nodeMaster)
        {
            if (targetModel.Connected)
            {
                UpdateTargetState(nodeMaster, TreeEtherCATState.Enable);
                return;
            }

            UpdateTargetState(nodeMaster, TreeEtherCATState.Disconnect);
        }

        /// <summary>
        /// Slaves are added in SlaveConfigList order. A missing dictionary entry, a null config or
        /// a null list leaves the master without children. Exceptions are logged without their
        /// details.
        /// </summary>
        private void BuildSlavesTree(TargetModel targetModel, EtherCATTreeNodeModel nodeMaster)
        {
            try
            {
                ConfigXml configXml;
                if (!_targetsConfigXmlDictionary.TryGetValue(nodeMaster.Text, out configXml))
                {
                    return;
                }

                if (configXml != null && configXml.SlaveConfigList != null)
                {
                    foreach (SlaveConfig slaveConfig in configXml.SlaveConfigList)
                    {
                        EtherCATTreeNodeModel nodeSlave = InitSlave(targetModel, slaveConfig);
                        nodeMaster.AddChild(nodeSlave);
                    }
                }
            }
            catch
            {
                _log.Error("BuildSlavesTree");
            }
        }

        /// <summary>
        /// The root is a plain TreeNodeModel, so GetLeftImage returns an empty key for it.
        /// </summary>
        public override void InitRoot()
        {
            Root = new TreeNodeModel
                       {
                           Text = _workspaceName,
                           NodeType = TreeNodeType.Workspace
                       };

            // Removing the handler before adding it keeps it subscribed at most once; the same
            // pattern is used for masters and slaves.
            Root.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            Root.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
        }

        /// <summary>
        /// Returns null if building the node throws.
        /// </summary>
        private EtherCATTreeNodeModel InitMaster(TargetModel targetModel)
        {
            try
            {
                var masterNode = new EtherCATTreeNodeModel
                {
                    NodeType = TreeNodeType.GMAS,
                    Text = targetModel.Name,
                    Target = targetModel,
                    MasterNode = true,
                    TypeModel = TypeTreeModel.Diagnostic,
                };

                masterNode.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
                masterNode.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
                return masterNode;
            }
            catch
            {
                _log.Error("InitMaster");
                return null;
            }
        }

        private EtherCATTreeNodeModel InitSlave(TargetModel targetModel, SlaveConfig slaveConfig)
        {
            // The slave index is the negated auto-increment address; for example, AutoIncAddr -2
            // gives index 2. The same value feeds both this lookup and SlaveIndex, so GetSlaveNode
            // and UpdateSlaveState use it as well. foundTarget may be null, and the node then gets
            // no image.
            var foundTarget = MainModel.Instance.Workspace.Targets.GetMaestroNetworkChild(targetModel.Name, -slaveConfig.SlaveMain.AutoIncAddr);
            var slaveNode = new EtherCATTreeNodeModel
            {
                NodeType = TreeNodeType.EtherCATNetworkDrive,
                Text = slaveConfig.SlaveMain.SlaveName,
                Parent = targetModel,
                Target = foundTarget,
                SlaveIndex = -slaveConfig.SlaveMain.AutoIncAddr,
                MasterNode = false,
                TypeModel = TypeTreeModel.Diagnostic,
            };

            slaveNode.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            slaveNode.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            return slaveNode;
        }

        /// <summary>
        /// Only stores the values; nothing is rebuilt until the next BuildTree. The dictionary
        /// reference is kept, not copied.
        /// </summary>
        public void ApplyTree(string workspaceName1, Dictionary<string, ConfigXml> targetsConfigXmlDictionary)
        {
            _workspaceName = workspaceName1;
            if (Root != null)
            {
                Root.Text = _workspaceName;
            }

            _targetsConfigXmlDictionary = targetsConfigXmlDictionary;
        }

        /// <summary>
        /// targetName must match an existing master's Text, because a null lookup result is
        /// dereferenced.
        /// </summary>
        public void UpdateMasterState(string targetName, TreeEtherCATState state)
        {
            var nodeMaster = GetMasterNode(targetName);
            nodeMaster.TreeSost = state;
        }

        /// <summary>
        /// Sets the state on the named master and on all its direct children; the name must exist.
        /// </summary>
        public void UpdateTargetState(string targetName, TreeEtherCATState state)
        {
            var nodeMaster = GetMasterNode(targetName);
            nodeMaster.TreeSost = state;
            foreach (EtherCATTreeNodeModel node in nodeMaster.Children)
            {
                node.TreeSost = state;
            }
        }
        /// <summary>
        /// Same as the name-based overload but takes the node directly, without a lookup.
        /// </summary>
        public void UpdateTargetState(EtherCATTreeNodeModel gmasNode, TreeEtherCATState state)
        {
            gmasNode.TreeSost = state;
            foreach (EtherCATTreeNodeModel node in gmasNode.Children)
            {
                node.TreeSost = state;
            }
        }
        /// <summary>
        /// slaveNumber is compared with SlaveIndex, i.e. the negated auto-increment address. The
        /// slave must exist.
        /// </summary>
        public void UpdateSlaveState(string targetName, int slaveNumber, TreeEtherCATState state)
        {
            var node = GetSlaveNode(targetName, slaveNumber);
            node.TreeSost = state;
        }

        /// <summary>
        /// Text is compared case-sensitively. Within matching masters, the first child with an
        /// equal index wins; null is returned if none matches.
        /// </summary>
        private EtherCATTreeNodeModel GetSlaveNode(string gmasName, int slaveIndex)
        {
            foreach (EtherCATTreeNodeModel node in Root.Children)
            {
                if (gmasName.Equals(node.Text))
                {
                    foreach (EtherCATTreeNodeModel child in node.Children)
                    {
                        if (child.SlaveIndex == slaveIndex)
                        {
                            return child;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first master whose Text equals gmasName exactly, or null.
        /// </summary>
        private EtherCATTreeNodeModel GetMasterNode(string gmasName)
        {
            foreach (EtherCATTreeNodeModel node in Root.Children)
            {
                if (gmasName.Equals(node.Text))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// isLocalImage is true only when a custom icon name is returned. Any other result is a
        /// TreeImageIndices name or an empty string.
        /// </summary>
        public override string GetLeftImage(TreeNodeModel nodeModel, out bool isLocalImage)
        {
            isLocalImage = false;
            EtherCATTreeNodeModel ggmasModel = nodeModel as EtherCATTreeNodeModel;
            if (ggmasModel == null || ggmasModel.Target == null)
            {
                return "";
            }


            // For masters, four images cover connected or disconnected combined with PMAS or not.
            if (nodeModel.NodeType == TreeNodeType.GMAS)
            {
                bool isPmas = ggmasModel.Target.IsPMAS();
                if (ggmasModel.Target.Connected)
                {
                    if (!isPmas)
                    {
                        return TreeImageIndices.iGMAS_Connected_ethercat.ToString();
                    }

                    return TreeImageIndices.iPMAS_Connected_ethercat.ToString();
                }
                if (!isPmas)
                {
                    return TreeImageIndices.iGMAS_Disconnected_ethercat.ToString();
                }

                return TreeImageIndices.iPMAS_Disconnected_ethercat.ToString();
            }
            // A non-Gallerex network drive uses its own PNG from the Device Icons folder when that
            // file exists, and otherwise the generic slave image. A Gallerex drive with a bus
            // error, or any slave not in the Enable state, shows the bad-parameter image.
            if (nodeModel.NodeType == TreeNodeType.EtherCATNetworkDrive)
            {
                if (ggmasModel.Target is GMASNetworkTargetModel)
                {
                    var networkTarget = ggmasModel.Target as GMASNetworkTargetModel;
                    if (networkTarget.IsGallerexDrive == false)
                    {
                        if (string.IsNullOrEmpty(networkTarget.IconName) || !File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "Device Icons", networkTarget.IconName + ".png")))
                        {
                            return TreeImageIndices.iSlave.ToString();
                        }
                        isLocalImage = true;
                        return networkTarget.IconName;
                    }
                    if ((ggmasModel.Target as GMASNetworkTargetModel).BusError)
                    {
                        return TreeImageIndices.iGMAS_Bad_Param.ToString();
                    }
                }
                if (ggmasModel.TreeSost == TreeEtherCATState.Enable)
                {
                    return TreeImageIndices.iGMAS_Good.ToString();
                }
                return TreeImageIndices.iGMAS_Bad_Param.ToString();
            }
            // Any other node type gets no image.
            return "";
        }

        #endregion Methods

        public string HelpKey
        {
            get { return "EtherCatDiagnosticsTree"; }
        }
    }
}
