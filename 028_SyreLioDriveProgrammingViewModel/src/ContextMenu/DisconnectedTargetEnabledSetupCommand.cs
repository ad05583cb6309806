/*
 * Enables a shown device tree menu item when its node's target is connected and is not the target
 * the debug model reports as running. Every other case disables the item, replacing the base
 * setup's Enabled value.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class DisconnectedTargetEnabledSetupCommand : DriveUPTreeSetupCommand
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
                // A null Target or Connected false goes to the final else and disables the item.
                if (node.Target != null && node.Target.Connected)
                {
                    // if the target is running program, don't activate this command
                    if (electronicGearingTool.DebugModel.Target != null && electronicGearingTool.DebugModel.Target.Name == node.Target.Name && electronicGearingTool.DebugModel.IsRunning())
                    {
                        _model.Enabled = false;
                    }
                    else
                    {
                        _model.Enabled = true;
                    }
                }
                else
                {
                    _model.Enabled = false;
                }
            }
        }
    }
}
