/*
 * Menu item that runs its command against the tool model of the EtherCAT tree node it belongs to.
 * It does nothing when no command is set or the node is another type; RelevantNodeType defaults to
 * EtherCATNetworkDrive.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class EtherCATConfigMenuItemModel : MenuItemModel
    {
        private TreeNodeType relevantNodeType = TreeNodeType.EtherCATNetworkDrive;
        public TreeNodeType RelevantNodeType
        {
            
            get { return relevantNodeType; }
            set { relevantNodeType = value; }
        }

        protected override void ExecuteItemAction()
        {
            if (Command == null)
            {
                return;
            }
            var node = Node as EtherCATTreeNodeModel;
            if (node != null)
            {
                Command.Execute(node.ToolModel);
            }
        }
    }
}
