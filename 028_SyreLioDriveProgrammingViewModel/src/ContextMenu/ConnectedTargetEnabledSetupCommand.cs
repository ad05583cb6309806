/*
 * Enables a shown device tree menu item only when its node has a target that is not connected.
 * Otherwise it disables the item, overriding the Enabled state the base setup chose.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class ConnectedTargetEnabledSetupCommand : DriveUPTreeSetupCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            DriveUPTreeMenuItemModel item = _model as DriveUPTreeMenuItemModel;
            DeviceTreeNodeModel node = _node as DeviceTreeNodeModel;
            
            // OK to activate
            if (item != null && item.ShowItem && node != null)
            {
                var electronicGearingTool = node.TreeModel.ToolModel;
                // A node with no target at all is treated like a connected one and disabled, so a
                // non-null Target is required.
                if (node.Target != null && !node.Target.Connected)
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
