using System;
using SyreLio.Core.UI.Tree;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Target.Model;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// A node of the EtherCAT trees: a controller (the master), one of its slaves, or a process
    /// data entry of a slave. Its state (TreeSost) chooses the node's image.
    /// </summary>
    public class EtherCATTreeNodeModel : TreeNodeModel
    {
        private TreeEtherCATState _treeSost;
        private string _operationString;
        private string _alStatusCodeAndDescription;

        /// <summary>
        /// The controller of a master node, the network child of a slave node.
        /// </summary>
        public TargetModel Target { get; set; }

        /// <summary>
        /// The controller that a slave node hangs from.
        /// </summary>
        public TargetModel Parent { get; set; }

        public EtherCATConfigToolModel ToolModel { get; set; }

        public bool MasterNode { get; set; }

        public TreeEtherCATState MasterState { get; set; }

        public TypeTreeModel TypeModel { get; set; }

        /// <summary>
        /// The slave's bus position: its negated auto-increment address.
        /// </summary>
        public int SlaveIndex { get; set; }

        /// <summary>
        /// The node's state; a change is announced so that the view redraws the image.
        /// </summary>
        public TreeEtherCATState TreeSost
        {
            get { return _treeSost; }
            set
            {
                if (_treeSost == value)
                {
                    return;
                }
                _treeSost = value;
                OnStateChanged(EventArgs.Empty);
                OnPropertyChanged("TreeSost");
            }
        }

        /// <summary>
        /// Whether the node's controller is connected.
        /// </summary>
        public bool Connected
        {
            get { return Target != null && Target.Connected; }
        }

        /// <summary>
        /// The slave's EtherCAT state as text, as the master last reported it.
        /// </summary>
        public string OperationString
        {
            get { return _operationString; }
            set
            {
                _operationString = value;
                OnPropertyChanged("OperationString");
            }
        }

        public string AlStatusCodeAndDescription
        {
            get { return _alStatusCodeAndDescription; }
            set
            {
                _alStatusCodeAndDescription = value;
                OnPropertyChanged("AlStatusCodeAndDescription");
            }
        }

        /// <summary>
        /// The configuration of the slave at this node's bus position; null when the tool model
        /// has no configuration or no slave stands there.
        /// </summary>
        public SlaveConfig GetSlaveConfig()
        {
            if (ToolModel == null || ToolModel.ConfigMain == null || ToolModel.ConfigMain.SlaveConfigList == null)
            {
                return null;
            }
            foreach (SlaveConfig slaveConfig in ToolModel.ConfigMain.SlaveConfigList)
            {
                if (-slaveConfig.SlaveMain.AutoIncAddr == SlaveIndex)
                {
                    return slaveConfig;
                }
            }
            return null;
        }
    }
}
