using System.Linq;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Model;
using SyreLio.Tools.Model;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    /// <summary>
    /// Different from the tree update command, which it base class is, 
    /// This setup command should disable/enable the function of the command and not only the visibility of the menu object
    /// It should also be taken into considerations that the Execute of the base class should be called with
    /// the relevant parameter, instead of the definition of our specified overriding of it
    /// When this command is Executed the selection is temporarily stored in the DriveUPTool model, under the RightClickSelectionResults
    /// Explanation of menu enabling
    // 1. Menus that have [RelevantNodeTypes] set - are shown if the node type is one of those known
    // 2. If the menu has a command - the execute function is called for it with the tool model
    // 3. If the property disappear is set, then if can execute doesn't pass the Visible flag is set to false, otherwise it will be shown on the gray color
    /// </summary>
    public class DriveUPTreeSetupCommand : MenuItemUpdateCommand
    {
        protected TreeNodeModel _node = null;
        protected MenuItemModel _model = null;

        /// <summary>
        /// Runs once per menu item each time the menu is set up; ShowItem and Enabled are written
        /// here, and derived commands may overwrite Enabled afterwards but only act when ShowItem
        /// is still true.
        /// </summary>
        public override void Execute(object parameter)
        {
            // A parameter of the wrong type returns false and hides the item; a right type with
            // missing Item or Parameters returns true and leaves _node and _model from the
            // previous call in place.
            if (!ParseParameters(parameter) && _model != null)
            {
                _model.ShowItem = false;
                return;
            }

            // Reached with _model still null when parsing failed and no earlier call set it.
            if(_node == null)
            {
                _model.ShowItem = false;
                return;
            }

            // Both casts may yield null: an item of another type skips every rule and keeps its
            // previous ShowItem and Enabled.
            DriveUPTreeMenuItemModel item = _model as DriveUPTreeMenuItemModel;
            DriveUPTreeNodeModel node = _node as DriveUPTreeNodeModel;

            if (item != null)
            {
                // 1.
                if(item.RelevantNodeTypes != null && !ContentRelevantType(item, node.NodeType))
                {
                    item.ShowItem = false;
                    return;
                }

                // 2.
                if(item.Command != null && node != null)
                {
                    // CanExecute reads the selection from the tool model, so it must be set before
                    // the calls below.
                    TreeSelectionResults results = new TreeSelectionResults();
                    results.NodeModel = node;
                    // Must be set before CanExecute and cleared after it, because the command
                    // reads it from the shared tool model and a stale value would leak into later
                    // menu items.
                    node.TreeModel.ToolModel.RightClickSelectionResults = results;

                    // 3.
                    if (item.DisappearWhenCannotExecute)
                    {
                        // The item is either hidden or fully enabled, never shown greyed.
                        item.Enabled = true;
                        item.ShowItem = item.Command.CanExecute(node.TreeModel.ToolModel);
                    }
                    else
                    {
                        item.Enabled = item.Command.CanExecute(node.TreeModel.ToolModel);
                        item.ShowItem = true;
                    }

                    // Cleared here, so derived commands that run after base.Execute see a null
                    // RightClickSelectionResults.
                    node.TreeModel.ToolModel.RightClickSelectionResults = null;
                }
            }
        }

        /// <summary>
        /// Linear scan; an empty array matches nothing and so hides the item, unlike a null array,
        /// which skips the check.
        /// </summary>
        private bool ContentRelevantType(DriveUPTreeMenuItemModel ItemModel, TreeNodeType type)
        {
            foreach (TreeNodeType t in ItemModel.RelevantNodeTypes)
            {
                if (t == type)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Parse the parameter which should be of a specific type for this function
        /// In case the parse doesn't succeeds we assume this model should be avoided
        /// </summary>
        /// <param name="parameter">Parameter to parse</param>
        /// 
        /// <returns>true is parsed false otherwise</returns>
        protected virtual bool ParseParameters(object parameter)
        {
            // Only the first entry of Parameters is read; an empty array throws here.
            if (parameter != null && parameter is MenuItemUpdateParameters)
            {
                var mainParameter = parameter as MenuItemUpdateParameters;
                //Note that ModelParameters will casting from [0]
                if (mainParameter != null && mainParameter.Item != null && mainParameter.Parameters != null)
                {
                    _node = (mainParameter.Parameters) [0] as TreeNodeModel;
                    _model = mainParameter.Item;
                }

                // Returns true even when the inner check failed and nothing was assigned.
                return true;
            }

            return false;
        }

    }
}
