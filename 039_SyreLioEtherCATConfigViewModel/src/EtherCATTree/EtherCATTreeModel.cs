/*
 * Builds and keeps up to date a tree with one master node per target and, under the target whose
 * name equals NameGmas, one node per configured slave, each with its PDO input and output groups
 * and their entries. ApplyTree must be called first to store the workspace name, the selected
 * master name and the target list, and BuildTree then rebuilds the tree from them and from
 * ConfigMain. Per-slave states are held in a dictionary keyed by the negated auto-increment
 * address and set through SetSlaveListInformation. Those states, together with MasterState, decide
 * each node's TreeSost and whether its text carries the NotationConventions.NoneAstr suffix.
 * UpdateTree, SetSlaveInformation and UpdateInputAndOutput edit the nodes that already exist, and
 * GetLeftImage picks each node's icon from its type and state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Target.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.Base.Utils;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
	/// <summary>
	/// Class that holds a reference to the treeView model and the treeView's nodes.  Contains methods for creating basic nodes.
	/// </summary>
    public class EtherCATTreeModel : TreeModel, IHelpService
	{
        /// <summary>
        /// Used only to log how long BuildTree takes.
        /// </summary>
        private readonly ILog _log;
        #region fields
        /// <summary>
        /// Besides being handed to every node, its NewFormatTree flag picks the build path and its
        /// OnlineMaster flag decides whether stored slave states are applied when slaves are
        /// created.
        /// </summary>
        private EtherCATConfigToolModel _toolModel;
        private string _workspaceName;
        private List<TargetModel> _targetLst;
        /// <summary>
        /// Keyed by the negated auto-increment address, which is the same value as the slave nodes'
        /// SlaveIndex. SetSlaveListInformation replaces the whole dictionary with the caller's
        /// instance.
        /// </summary>
        private Dictionary<int, TreeNodeState> _treeNodeStateList;
        /// <summary>
        /// The master node whose target name matched NameGmas during a build. BuildTree selects it
        /// and ExpandGmas expands it. Builds do not reset it, so when no target matches it keeps
        /// its earlier value.
        /// </summary>
        private EtherCATTreeNodeModel _nodeMasterSelect;
        #endregion
        #region declarations
        public RelayCommand<TreeNodeModel> UpdateContextMenuCommand { get; set; }
        /// <summary>
        /// Each node receives its own new list built from ContextMenuList. Nothing happens while
        /// either the node or ContextMenuList is null.
        /// </summary>
        public override void UpdateContextMenuExecute(TreeNodeModel node)
        {
            if (node != null && ContextMenuList != null)
                node.updatecontextMenuList(new List<MenuItemModel>(ContextMenuList));
        }
        #endregion
        #region Properties
        public EtherCATConfigToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                _toolModel = value;
                // Setting the tool model pushes it to every node already in the tree. SetToolModel
                // does nothing while Root is still null.
                SetToolModel(Root);
            }
        }

        /// <summary>
        /// Supplies the slave configurations used to build, update and match the slaves of the
        /// selected master.
        /// </summary>
        public ConfigXml ConfigMain { get; set; }
        /// <summary>
        /// Starts as Disconnect. It is copied into master and slave nodes when they are built and
        /// by UpdateTree, and it is written into stored slave states by UpdateSlavesState.
        /// </summary>
        public TreeEtherCATState MasterState { get; set; }
        /// <summary>
        /// name of gmas
        /// </summary>
        public string NameGmas { get; set; }
        /// <summary>
        /// Copied into each master node on every build.
        /// </summary>
        public TypeTreeModel TypeModel { get; set; }

        #endregion

        #region constructor
        public EtherCATTreeModel()
		{
            _log = LogManager.GetLogger(typeof(EtherCATTreeModel));
            MasterState = TreeEtherCATState.Disconnect;
            _treeNodeStateList = new Dictionary<int, TreeNodeState>();
            _nodeMasterSelect = null;
            TypeModel = TypeTreeModel.Diagnostic;
            UpdateContextMenuCommand = new RelayCommand<TreeNodeModel>(UpdateContextMenuExecute);
        }
        #endregion
        #region methods
		/// <summary>
		/// Build tree according to configuration
		/// </summary>
        private void BuildSlavesTreeOld(TargetModel targetModel, EtherCATTreeNodeModel nodeMaster)
        {
            // The master state is stored on every master node, but slaves are added only under the
            // target whose name equals NameGmas. Both branches of the junction check call
            // InitSlave with false, so on this path every slave sits directly under the master and
            // starts collapsed.
            nodeMaster.MasterState = MasterState;
            if (targetModel.Name.Equals(NameGmas))
            {
                _nodeMasterSelect = nodeMaster;
                if (ConfigMain != null && ConfigMain.SlaveConfigList != null)
                {
                    foreach (var slaveConfig in ConfigMain.SlaveConfigList)
                    {
                        if (Utility.SlaveIsJunction(slaveConfig.SlaveMain.Device.Physics))
                        {
                            InitSlave(nodeMaster, targetModel, slaveConfig, false);
                        }
                        else
                        {
                            InitSlave(nodeMaster, targetModel, slaveConfig, false);
                        }
                    }
                }
            }
        }

        private void BuildSlavesTree(TargetModel targetModel, EtherCATTreeNodeModel nodeMaster)
        {
            // The newer path runs only when a tool model exists and its NewFormatTree flag is set.
            // Otherwise the older path builds the tree.
            if (_toolModel == null || !_toolModel.NewFormatTree)
            {
                BuildSlavesTreeOld(targetModel, nodeMaster);
                return;
            }
            nodeMaster.MasterState = MasterState;
            if (targetModel.Name.Equals(NameGmas))
            {
                _nodeMasterSelect = nodeMaster;
                // Slaves are added only when the tool model's configuration has at least one
                // slave, yet the loop walks this model's ConfigMain. For example, if the tool
                // model's list is empty, the master stays without children even when ConfigMain
                // has slaves.
                if (_toolModel.ConfigMain.SlaveConfigList != null
                    && _toolModel.ConfigMain.SlaveConfigList.Count > 0
                    && ConfigMain != null && ConfigMain.SlaveConfigList != null)
                {
                    foreach (var slaveConfig in ConfigMain.SlaveConfigList)
                    {
                        InitSlave(nodeMaster, targetModel, slaveConfig, false);
                    }
                }
            }
        }
        /// <summary>
        /// Build Tree
        /// </summary>
        public override void BuildTree()
        {
            DateTime start = DateTime.Now;

            // On the first call the root and the tree settings are created and the root is added
            // to TreeList. Later calls reuse the same root.
            if (TreeList == null)
            {
                InitRoot();
                TreeSettings = new TreeSettings(new BetterObservableCollectionUI<TreeNodeModel>(), null);
                TreeList.Add(Root);
            }
            // Event handlers are removed from the old descendant nodes and those nodes are
            // disposed before they are cleared, so discarded nodes no longer report selection
            // changes to this model.
            DisposeTree(Root);
            Root.Children.Clear();
            if (_targetLst != null)
            {
                // Master nodes are created in the order of the target list. Only the one whose
                // name equals NameGmas receives slave children.
                foreach (var target in _targetLst)
                {
                    var nodeMaster = InitMaster(target);
                    nodeMaster.TypeModel = TypeModel;
                    BuildSlavesTree(target, nodeMaster);
                }
            }
            // Listeners are told about the tree change before enabled states are recomputed and
            // the matching master is selected.
            OnTreeChanged(EventArgs.Empty);
            UpdateEnableNodes(TreeList);
            if (_nodeMasterSelect != null)
            {
                SelectNode(_nodeMasterSelect, true);
                _nodeMasterSelect.Selected = true;
            }
            TimeHelper.LogDuration(_log, "BuildTree", start);
        }
        public void BuildTreeConfig()
        {
            // After the rebuild, the root and the selected master are expanded. The tool model is
            // then pushed to every node again and enabled states are recomputed.
            BuildTree();
            ExpandGmas();

            SetToolModel(Root);
            UpdateEnableNodes(TreeList);
        }

		/// <summary>
		/// Update gui 
		/// </summary>
		public void UpdateTree()
		{
			// Only the master whose text equals NameGmas is updated. Its TreeSost and MasterState
			// both take MasterState, and then every slave in ConfigMain has its text and state
			// brought up to date. The cast assumes every child of Root is an
			// EtherCATTreeNodeModel.
			foreach (var item in Root.Children)
			{
                if (item.Text.Equals(NameGmas))
				{			
                    ((EtherCATTreeNodeModel) item).TreeSost = MasterState;
                    ((EtherCATTreeNodeModel) item).MasterState = MasterState;
					RefreshNode(item);
                    if (ConfigMain == null || ConfigMain.SlaveConfigList == null)
						continue;
					foreach (var slaveConfig in ConfigMain.SlaveConfigList)
					{
						UpdateSlave(item, slaveConfig);
					}
				}
			}
        }

        /// <summary>
        /// Only the stored state entries change, not the nodes. Each configured slave that already
        /// has an entry gets MasterState, and a later UpdateTree or InitSlave turns that into node
        /// state and text.
        /// </summary>
        public void UpdateSlavesState()
        {
            foreach (var nodeMaster in _root.Children)
            {
                if (nodeMaster.Text.Equals(NameGmas) && ConfigMain != null && ConfigMain.SlaveConfigList != null)
                {
                    foreach (var slaveConfig in ConfigMain.SlaveConfigList)
                    {
                        // A slave with an auto-increment address of -2 uses key 2, which matches
                        // the SlaveIndex that InitSlave gave its node.
                        int hashKey = -slaveConfig.SlaveMain.AutoIncAddr;
                        if (_treeNodeStateList.ContainsKey(hashKey))
                        {
                            _treeNodeStateList[hashKey].SlaveState = MasterState;
                        }
                    }
                }
            }

        }
		/// <summary>
		/// Update slaves gui 
		/// </summary>
		/// <param name="node">parent node</param>
		/// <param name="slaveConfig">slave configuration</param>
		private void UpdateSlave(TreeNodeModel node, SlaveConfig slaveConfig)
		{
			// The new text starts from the bare slave name. With a stored Enable state, a trailing
			// NoneAstr is removed. With a stored Disable state while the master is not
			// disconnected, NoneAstr is appended. When no entry exists, the text is left as it is
			// and Disable is passed on as the state.
			string text = slaveConfig.SlaveMain.SlaveName;
            int hashKey = -slaveConfig.SlaveMain.AutoIncAddr;
            TreeNodeState treeNodeState = null;
            if (_treeNodeStateList.ContainsKey(hashKey))
            {
                _treeNodeStateList.TryGetValue(hashKey, out treeNodeState);
                if (treeNodeState != null && treeNodeState.SlaveState == TreeEtherCATState.Enable && text.Contains(NotationConventions.NoneAstr))
                {
                    text = text.Substring(0, text.Length - NotationConventions.NoneAstr.Length);
                }
                if (treeNodeState != null && treeNodeState.SlaveState == TreeEtherCATState.Disable && MasterState != TreeEtherCATState.Disconnect
                    && !text.Contains(NotationConventions.NoneAstr))
                {
                    text = text + NotationConventions.NoneAstr;
                }
            }
            if (treeNodeState != null)
            {
                UpdateSlaveText(slaveConfig, text, node, treeNodeState.SlaveState);
            }
            else
            {
                UpdateSlaveText(slaveConfig, text, node, TreeEtherCATState.Disable);
            }

        }

        /// <summary>
        /// Рекурсивное обновление узла слейва
        /// </summary>
        private void UpdateSlaveText(SlaveConfig slaveConfig, string nodeText, TreeNodeModel node, TreeEtherCATState state)
        {
            // Searches every descendant of the given node. A node matches when its text equals the
            // slave name with or without the NoneAstr suffix. On a match the text and state are
            // set and that node's subtree is not searched. Any other node is descended into only
            // while the slave's device is not null.
            foreach (var item in node.Children)
            {
                if (!item.Text.Equals(slaveConfig.SlaveMain.SlaveName)
                    && !item.Text.Equals(slaveConfig.SlaveMain.SlaveName + NotationConventions.NoneAstr))
                {

                    DeviceEtherCAT device = slaveConfig.SlaveMain.Device;
                    if (device != null)
                    {
                        UpdateSlaveText(slaveConfig, nodeText, item, state);
                    }
                }
                else
                {
                    item.Text = nodeText;
                    ((EtherCATTreeNodeModel) item).TreeSost = state;
                    RefreshNode(item);
                }
            }
        }

		/// <summary>
		/// creates the root node
		/// </summary>
        public virtual void InitRoot()
		{
            // The root shows the workspace name and reports selection changes to this model.
            Root = new TreeNodeModel { Text = _workspaceName, NodeType = TreeNodeType.Workspace };
            Root.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
		}

        private EtherCATTreeNodeModel InitMaster(TargetModel targetModel)
        {
            // The master shows the target name and starts with MasterState as its TreeSost.
            var nodeMaster = new EtherCATTreeNodeModel
            {
                NodeType = TreeNodeType.Master,
                Text = targetModel.Name,
                Target = targetModel,
                TreeSost = MasterState,
                ToolModel = _toolModel,
                MasterNode = true
            };

            // DisposeTree removes this subscription again when the tree is rebuilt.
            nodeMaster.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            Root.AddChild(nodeMaster);

            return nodeMaster;
        }

		/// <summary>
		/// Add slave
		/// </summary>
        /// <param name="nodeMaster">parent master</param>
        /// <param name="slaveConfig">slave configuration</param>
        private EtherCATTreeNodeModel InitSlave(EtherCATTreeNodeModel nodeMaster, TargetModel targetModel, SlaveConfig slaveConfig, bool slaveIsJun)
		{
            // SlaveIndex is the negated auto-increment address, so it can be matched to dictionary
            // keys and to TreeNodeState.SlaveId. The Expanded flag follows slaveIsJun.
            var node = new EtherCATTreeNodeModel
			{
				NodeType = TreeNodeType.Slave,
                Text = slaveConfig.SlaveMain.SlaveName,
                Target = targetModel,
				SlaveIndex = -slaveConfig.SlaveMain.AutoIncAddr,
                MasterState = MasterState,
                Expanded = slaveIsJun,
                ToolModel = _toolModel,
                MasterNode = false
			};
            // The device type is appended in parentheses. For example, a slave named Drive with a
            // device of type T shows "Drive (T)". SetSlaveInformation relies on this format to
            // replace the type later.
            node.Text = node.Text + " (" + slaveConfig.SlaveMain.Device.Type + ")";
            node.TreeSost = MasterState;
            // Stored states are applied only while the tool model reports an online master.
            // Otherwise the slave keeps MasterState.
            if (_toolModel != null && _toolModel.OnlineMaster)
            {
                if (_treeNodeStateList.ContainsKey(node.SlaveIndex))
                {
                    TreeNodeState treeNodeState;
                    _treeNodeStateList.TryGetValue(node.SlaveIndex, out treeNodeState);

                    if (treeNodeState != null)
                    {
                        node.TreeSost = treeNodeState.SlaveState;
                        if (treeNodeState.SlaveState == TreeEtherCATState.Enable && node.Text.Contains(NotationConventions.NoneAstr))
                        {
                            node.Text = node.Text.Substring(0, node.Text.Length - NotationConventions.NoneAstr.Length);
                        }
                        if (treeNodeState.SlaveState == TreeEtherCATState.Disable && !node.Text.Contains(NotationConventions.NoneAstr))
                        {
                            node.Text = node.Text + NotationConventions.NoneAstr;
                        }
                    }
                }
            }


            // Inputs come from the device's TxPdoList and outputs from its RxPdoList. Passing
            // false raises no add events, because BuildTree signals the whole change through
            // OnTreeChanged.
            AddInOut(slaveConfig, InOutputType.Input, node, false);
            AddInOut(slaveConfig, InOutputType.Output, node, false);

            nodeMaster.AddChild(node);

            return node;
		}

        /// <summary>
        /// For every item in the process image, the matching PDO is looked up and a group node is
        /// found or created under the slave. Every entry of that PDO whose name does not contain
        /// "Alignment" is then added under the group, shown as "Name (DataType)". Group nodes are
        /// matched by text among all of the slave's children, so an input PDO and an output PDO
        /// with the same name share one group.
        /// </summary>
        private void AddInOut(SlaveConfig slaveConfig, InOutputType inOutput, EtherCATTreeNodeModel nodeSlave, bool nodeAdded)
        {
            var device = slaveConfig.SlaveMain.Device;
            // A slave without a device gets no PDO nodes.
            if (device == null)
                return;
            var nodeList = new List<EtherCATTreeNodeModel>();
            var pdoList = inOutput == InOutputType.Input ? device.TxPdoList : device.RxPdoList;
            EtherCATTreeNodeModel parentNode;
            foreach (var items in slaveConfig.SlaveMain.ProcessImageDictionary)
            {
                foreach (var item in items.Value)
                {
                    parentNode = null;
                    var pdo = SlaveMain.GetPDO(item, device, pdoList);
                    if (pdo == null)
                        continue;
                    // The loop does not stop at the first match, so when several children have the
                    // PDO's name, the last one is used.
                    foreach (EtherCATTreeNodeModel node in nodeSlave.Children)
                    {
                        if (node.Text.Equals(pdo.Name))
                        {
                            parentNode = node;
                        }
                    }
                    if (parentNode == null)
                    {
                        var pdoNode = new EtherCATTreeNodeModel
                        {
                            NodeType = inOutput == InOutputType.Input ? TreeNodeType.Inputs : TreeNodeType.Outputs,
                            Text = pdo.Name,
                            SlaveIndex = nodeSlave.SlaveIndex,
                            Expanded = false,
                            MasterNode = false,
                            ToolModel = _toolModel
                        };
                        nodeSlave.AddChild(pdoNode);
                        nodeList.Add(pdoNode);
                        parentNode = pdoNode;
                    }
                    foreach (var entry in pdo.EntryList.Values)
                    {
                        if (entry.Name.Contains("Alignment"))
                        {
                            continue;
                        }
                        var text = entry.Name + " (" + entry.DataType + ")";
                        var node = new EtherCATTreeNodeModel
                        {
                            NodeType = inOutput == InOutputType.Input ? TreeNodeType.Inputs : TreeNodeType.Outputs,
                            Text = text,
                            SlaveIndex = nodeSlave.SlaveIndex,
                            Expanded = false,
                            MasterNode = false,
                            ToolModel = _toolModel
                        };
                        parentNode.AddChild(node);
                    }
                }
            }
            // Only newly created group nodes are announced. Their entry nodes are already attached
            // beneath them.
            if (nodeAdded)
            {
                foreach (var node in nodeList)
                {
                    OnTreeNodeAdded(new TreeNodeModelEventArgs(node, false));
                }
            }
        }

        /// <summary>
        /// Only stores the values. The tree changes only when BuildTree runs afterwards, apart from
        /// the root text, which is updated at once when a root exists.
        /// </summary>
        public void ApplyTree(string workspaceName1, string nameGmas1, List<TargetModel> trgtLst)
		{
            _workspaceName = workspaceName1;
            if (Root != null)
            {
                Root.Text = _workspaceName;
            }
            _targetLst = trgtLst;
			NameGmas = nameGmas1;
		}

        /// <summary>
        /// The dictionary kept here is the caller's instance. Each entry is then applied to its
        /// node if that node is present.
        /// </summary>
        public void SetSlaveListInformation(Dictionary<int, TreeNodeState> list)
        {
            _treeNodeStateList = list;
            foreach (var pair in list)
            {
                SetSlaveInformation(pair.Value);              
            }
        }

        public void SetSlaveInformation(TreeNodeState treeNodeState)
        {
            // The node is found by SlaveId among the selected master's slaves and their children.
            // Its state and NoneAstr suffix are updated first, and then its device type is
            // replaced.
            EtherCATTreeNodeModel node = GetTreeNodeSlave(treeNodeState.SlaveId);
            if (node != null)
            {
                node.TreeSost = treeNodeState.SlaveState;
                if (treeNodeState.SlaveState == TreeEtherCATState.Enable && node.Text.Contains(NotationConventions.NoneAstr))
                {
                    node.Text = node.Text.Substring(0, node.Text.Length - NotationConventions.NoneAstr.Length);
                }
                if (treeNodeState.SlaveState == TreeEtherCATState.Disable && !node.Text.Contains(NotationConventions.NoneAstr))
                {
                    node.Text = node.Text + NotationConventions.NoneAstr;
                }
                // When the text is split on both parentheses, "Drive (Old)" gives "Drive ", "Old"
                // and an empty part. If the type differs, it becomes "Drive (New)", and any text
                // after ")", such as the suffix, is kept. Text without parentheses gives one part,
                // so "Drive" becomes "Drive (New)".
                char[] delimiters = {'(', ')'};
                string[] countSplitText = node.Text.Split(delimiters);
                if (countSplitText.Length == 3)
                {
                    if (!countSplitText[1].Equals(treeNodeState.DeviceType))
                    {
                        node.Text = countSplitText[0] + "(" + treeNodeState.DeviceType + ")" + countSplitText[2];
                    }
                }
                else if (countSplitText.Length == 2)
                {
                    node.Text = countSplitText[0] + " (" + treeNodeState.DeviceType + ")" + countSplitText[1];
                }
                else
                {
                    node.Text = countSplitText[0] + " (" + treeNodeState.DeviceType + ")";
                }
                
                // The operation text and AL status description are copied without any change.
                node.OperationString = treeNodeState.OperationString;
                node.AlStatusCodeAndDescription = treeNodeState.AlStatusCodeAndDescription;
            }
        }

        public void SetSlaveNewSlaveName(TreeNodeState treeNodeState)
        {
            EtherCATTreeNodeModel node = GetTreeNodeSlave(treeNodeState.SlaveId);
            if (node != null)
            {
                // The whole text is replaced, so any NoneAstr suffix is dropped.
                node.Text = treeNodeState.SlaveName + " (" + treeNodeState.DeviceType + ")";
            }
        }

        public void ExpandGmas()
        {
            // Raises expand events for the root and for the master chosen during the last build.
            OnTreeNodeExpanded(new TreeNodeModelExpandEventArgs(Root, true));
            OnTreeNodeExpanded(new TreeNodeModelExpandEventArgs(_nodeMasterSelect, true));
        }

        public void UpdateInputAndOutput(SlaveConfig slaveConfigSel, TargetModel target)
        {
            // Each slave node is compared by the first space-separated word of its text after any
            // NoneAstr suffix is removed, so "Drive (T)" compares as "Drive". A slave name that
            // itself contains a space never matches.
            var slaveName1 = slaveConfigSel.SlaveMain.SlaveName;          

            foreach (var nodeMaster in Root.Children)
            {
                if (nodeMaster.Text.Equals(NameGmas))
                {
                    foreach (var nodeSlave in nodeMaster.Children)
                    {
                        var slaveName2 = nodeSlave.Text;
                        if (nodeSlave.Text.Contains(NotationConventions.NoneAstr))
                        {
                            slaveName2 = nodeSlave.Text.Substring(0, nodeSlave.Text.Length - NotationConventions.NoneAstr.Length);
                        }
                        char[] delimiters = { ' ' };
                        var countSplitText = slaveName2.Split(delimiters);
                        slaveName2 = countSplitText[0];
                        if (slaveName1.Equals(slaveName2))
                        {
                            UpdateInputAndOutputSlave(nodeSlave, target, slaveConfigSel);
                        }
                        else // если это junction
                        {
                            // When the node is not the requested slave but is a junction slave in
                            // ConfigMain, its direct children are compared in the same way. The
                            // search goes only this one level deeper.
                            foreach (var config in ConfigMain.SlaveConfigList)
                            {
                                if (config.SlaveMain.SlaveName.Equals(slaveName2))
                                {
                                    var device = config.SlaveMain.Device;
                                    if (device != null && Utility.SlaveIsJunction(device.Physics))
                                    {
                                        foreach (var slave in nodeSlave.Children)
                                        {
                                            var slaveName3 = slave.Text;
                                            if (slave.Text.Contains(NotationConventions.NoneAstr))
                                            {
                                                slaveName3 = slave.Text.Substring(0, slave.Text.Length - NotationConventions.NoneAstr.Length);
                                            }

                                            countSplitText = slaveName3.Split(delimiters);
                                            slaveName3 = countSplitText[0];
                                            if (slaveName1.Equals(slaveName3))
                                            {
                                                UpdateInputAndOutputSlave(slave, target, slaveConfigSel);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void UpdateInputAndOutputSlave(TreeNodeModel nodeSlave, TargetModel targetModel, SlaveConfig slaveConfigSel)
        {
            // The children are copied into a list first, because removing them while enumerating
            // Children would change the collection during the loop.
            var nodeList = new List<TreeNodeModel>();
            foreach (var node in nodeSlave.Children)
            {
                nodeList.Add(node);
            }
            foreach (var node in nodeList)
            {
                // Each old PDO node is removed and announced before the groups are rebuilt with
                // add events, and the slave node is then refreshed.
                node.ParentNode.RemoveChild(node, false);
                OnTreeNodeRemoved(new TreeNodeModelEventArgs(node, false));
            }

            AddInOut(slaveConfigSel, InOutputType.Input, (EtherCATTreeNodeModel)nodeSlave, true);
            AddInOut(slaveConfigSel, InOutputType.Output, (EtherCATTreeNodeModel)nodeSlave, true);

            RefreshNode(nodeSlave);
        }

        /// <summary>
        /// Works depth-first, so each node's subtree is released before the node itself is
        /// disposed. The given root is neither disposed nor unsubscribed. Every descendant is cast
        /// to EtherCATTreeNodeModel.
        /// </summary>
        public void DisposeTree(TreeNodeModel root)
        {
            if (root.Children == null || root.Children.Count == 0)
            {
                return;
            }
            foreach (var item in root.Children)
            {
                var node = (EtherCATTreeNodeModel)item;
                node.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
                DisposeTree(item);
                node.Dispose();
            }
        }

        /// <summary>
        /// Walks the whole subtree recursively and sets the current tool model on every
        /// EtherCATTreeNodeModel found.
        /// </summary>
        private void SetToolModel(TreeNodeModel node)
        {
            if (node != null)
            {
                if (node is EtherCATTreeNodeModel)
                {
                    (node as EtherCATTreeNodeModel).ToolModel = _toolModel;
                }
                if (node.Children != null && node.Children.Count > 0)
                {
                    foreach (var child in node.Children)
                    {
                        SetToolModel(child);
                    }
                }
            }
        }

	    /// <summary>
	    /// Searches only under the master whose text equals NameGmas, covering its slaves and their
	    /// direct children. Returns null when nothing matches. PDO group nodes carry their slave's
	    /// SlaveIndex, and checking each slave before its children means the slave node itself is
	    /// returned.
	    /// </summary>
	    public EtherCATTreeNodeModel GetTreeNodeSlave(int index)
		{
			foreach (EtherCATTreeNodeModel nodeMaster in Root.Children)
			{
				if (NameGmas.Equals(nodeMaster.Text))
				{
					foreach (EtherCATTreeNodeModel nodeSlave in nodeMaster.Children)
					{
						if (nodeSlave.SlaveIndex == index)
						{
							return nodeSlave;
						}
						foreach (EtherCATTreeNodeModel nodeAlias in nodeSlave.Children)
						{
							if (nodeAlias.SlaveIndex == index)
							{
								return nodeAlias;
							}
						}
					}
				}
			}
            return null;
		}

        /// <summary>
        /// Returns either the name of a TreeImageIndices value or, with isLocalImage set to true,
        /// an icon file name. An empty string means no image.
        /// </summary>
        public override string GetLeftImage(TreeNodeModel nodeModel, out bool isLocalImage)
        {
            isLocalImage = false;
            if (nodeModel.NodeType == TreeNodeType.Master)
            {
                EtherCATTreeNodeModel treeNodeModel = nodeModel as EtherCATTreeNodeModel;
                if (treeNodeModel == null)
                {
                    return "";
                }
                // For masters, a connected master with the selected name gets a connect icon when
                // its TreeSost is Enable and a disconnect icon otherwise. Another connected master
                // gets an "other online" icon, and a master that is not connected gets a
                // disconnect icon. Each case has its own PMAS variant.
                bool isPMAS = treeNodeModel.Target.IsPMAS();
                if (treeNodeModel.Connected)
                {
                    if (treeNodeModel.Target.Name.Equals(NameGmas))
                    {
                     
                        if (treeNodeModel.TreeSost == TreeEtherCATState.Enable)
                        {
                            if (!isPMAS)
                            {
                                return TreeImageIndices.ConnectMaster.ToString();
                            }
                            else
                            {
                                return TreeImageIndices.ConnectPMAS.ToString();
                            }
                        }
                        else
                        {
                            if (!isPMAS)
                            {
                                return TreeImageIndices.DisconnectMaster.ToString();
                            }
                            else
                            {
                                return TreeImageIndices.DisconnectPMAS.ToString();
                            }
                        }
                    }
                    else
                    {
                        if (!isPMAS)
                        {
                            return TreeImageIndices.OtherMasterOnline.ToString();
                        }
                        else
                        {
                            return TreeImageIndices.OtherPMASOnline.ToString();
                        }
                    }
                }
                else
                {
                    if (!isPMAS)
                    {
                        return TreeImageIndices.DisconnectMaster.ToString();
                    }
                    else
                    {
                        return TreeImageIndices.DisconnectPMAS.ToString();
                    }
                }
            }
            if (nodeModel.NodeType == TreeNodeType.Slave)
            {
                var treeNodeModel = (EtherCATTreeNodeModel)nodeModel;
                var slaveConfig = treeNodeModel.GetSlaveConfig();
                // Slaves from a vendor other than Utility.GallerexVendorID use their device's own
                // image data, and all others fall through to the state icons.
                if (slaveConfig != null && slaveConfig.SlaveMain != null && slaveConfig.SlaveMain.VendorID != Utility.GallerexVendorID)
                {
                    string iconName = string.Empty;
                    if (slaveConfig.SlaveMain.Device != null)
                    {
                        iconName = slaveConfig.SlaveMain.Device.IconName;
                    }
                    if (!string.IsNullOrWhiteSpace(iconName))
                    {
                        // Characters that are not valid in file names, and dots, are replaced with
                        // '_', so "a.b" becomes "a_b".
                        var invalidfileSymbols = Path.GetInvalidFileNameChars();
                        for (var index = 0; index < invalidfileSymbols.Length; index++)
                        {
                            iconName = iconName.Replace(invalidfileSymbols[index], '_');
                        }
                        iconName = iconName.Replace('.', '_');
                    }
                    // Without image data no icon is returned at all. When no icon file name can be
                    // produced, the default slave icon is used.
                    if (slaveConfig.SlaveMain.Device == null || String.IsNullOrEmpty(slaveConfig.SlaveMain.Device.ImageData))
                    {
                        return String.Empty;
                    }
                    var iconFileName = ImageUtils.GetIconFileName(slaveConfig.SlaveMain.Device.ImageData, iconName);
                    if (String.IsNullOrEmpty(iconFileName))
                    {
                        return TreeImageIndices.DefaultSlave.ToString();
                    }
                    else
                    {
                        isLocalImage = true;
                        return iconFileName;
                    }
                }
                // State icons: Enable shows a connected slave and WrongConfig shows a mixed one.
                // Every other state shows a disconnected slave.
                if (treeNodeModel.TreeSost == TreeEtherCATState.Enable)
                {
                    return TreeImageIndices.SlaveConnect.ToString();
                }
                else if (treeNodeModel.TreeSost == TreeEtherCATState.WrongConfig)
                {
                    return TreeImageIndices.SlaveMixConnect.ToString();
                }
                else
                {
                    return TreeImageIndices.SlaveDisconnect.ToString();
                }
            }
            // Other node types, such as the workspace and the PDO groups, get no image.
            return "";
        }


        public string HelpKey
        {
            // A fixed key that identifies this tree to the help service.
            get { return "EtherCatConfigTree"; }
        }
        #endregion
    }
}
