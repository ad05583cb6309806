/*
 * Decides, during a menu update, whether a diagnostics menu item is visible for a tree node.
 * Execute first unpacks the item and node from the update parameters into the shared fields. It
 * hides the item if either is missing or the node type does not match, and otherwise lets the
 * item's command decide through CanExecute on the node's target.
 */
namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    using SyreLio.Core.UI.ContextMenus;
    using SyreLio.Core.UI.Tree;

    public class EtherCATTreeDiagnosticSetupCommand: MenuItemUpdateCommand
    {
        /// <summary>
        /// the tree node model
        /// </summary>
        protected TreeNodeModel _node;

        protected MenuItemModel _model;

        public override void Execute(object parameter)
        {
            // On a failed parse the fields still hold what an earlier call stored, so that earlier
            // item is hidden.
            if (!ParseParameters(parameter))
            {
                if (_model != null && _node != null && _model != null)
                {
                    _model.ShowItem = false;
                    return;
                }
            }

            if (_model == null || _node == null || _model == null)
            {
                if (_model != null)
                {
                    _model.ShowItem = false;
                }
                return;
            }

            var itemModel = _model as EtherCATDiagnosticsMenuItemModel;
            var nodeModel = _node as EtherCATTreeNodeModel;

            if (itemModel != null)
            {
               
                // Diagnostics acts as a wildcard that matches every node; an item with any other
                // type is hidden on a node whose type differs.
                if (itemModel.RelevantNodeType != TreeNodeType.Diagnostics && nodeModel != null &&
                    itemModel.RelevantNodeType != nodeModel.NodeType)
                {
                    _model.ShowItem = false;
                    return;
                }

                // Without a command, ShowItem keeps its previous value.
                if (itemModel.Command != null && nodeModel!=null)
                {
                    itemModel.ShowItem = itemModel.Command.CanExecute(nodeModel.Target);
                }
            }
        }

        /// <summary>
        /// parse the menu item model parameters
        /// </summary>
        /// <param name="parameter">the parameter object</param>
        protected virtual bool ParseParameters(object parameter)
        {
            if (parameter != null && parameter is MenuItemUpdateParameters)
            {
                var param = (MenuItemUpdateParameters) parameter;
                _model = param.Item;
                // Only the first entry is read; if it is not a tree node, _node becomes null and
                // Execute treats it as missing.
                _node = param.Parameters[0] as TreeNodeModel;
                return true;
            }
            return false;
        }
    }
}
