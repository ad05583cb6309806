/*
 * After the base setup has run, enables a shown menu item only when the node attached to the item
 * itself is a Program node, and disables it otherwise.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.Tree;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class ProgramEnabledSetupCommand : DriveUPTreeSetupCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            DriveUPTreeMenuItemModel item = _model as DriveUPTreeMenuItemModel;
            if (item != null && item.ShowItem)
            {
                // This reads the item's own Node, not the _node field parsed by the base; a null
                // Node disables the item.
                if (item != null && item.Node != null && item.Node.NodeType == TreeNodeType.Program)
                {
                    _model.Enabled = true;
                }
                else
                {
                    _model.Enabled = false;
                }
            }
        }
    }
}
