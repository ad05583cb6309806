/*
 * Context menu item for EtherCAT tree nodes that runs its command on the node's Target object
 * rather than on the node itself. It also carries a node type that a setup command compares with
 * the node to decide whether the item is shown.
 */
namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    using SyreLio.Core.UI.Tree;

    using SyreLio.Core.UI.ContextMenus;

    public class EtherCATDiagnosticsMenuItemModel : TreeContextMenuItemModel
    {
        /// <summary>
        /// the relevant node to diagnostics tool
        /// </summary>
        private TreeNodeType relevantNodeType = TreeNodeType.Diagnostics;

        #region View Model

        /// <summary>
        /// the relevant node to diagnostics tool
        /// </summary>
        public TreeNodeType RelevantNodeType
        {
            get { return relevantNodeType; }
            set { relevantNodeType = value; }
        }

        
        protected override void ExecuteItemAction()
        {
            if (Command != null )
            {
                // Nodes of any other model type are skipped, so the command does not run for them.
                var etherCATTreeNodeModel = Node as EtherCATTreeNodeModel;
                if (etherCATTreeNodeModel != null)
                {
                    Command.Execute(etherCATTreeNodeModel.Target);
                }
            }
        }

        #endregion
    }
}
