/*
 * Decides whether a shown device tree menu item is enabled after the base setup. A missing or
 * disconnected target disables it, and so does a target the debug model reports as running. The
 * active target defers to the item command's CanExecute, and any other connected target enables
 * it.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.Tools.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class ClearProgramSetupCommand : DriveUPTreeSetupCommand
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
                // Only a connected target gets past this check; a null Target or Connected false
                // lands in the final else and disables the item.
                if (node.Target != null && node.Target.Connected)
                {
                    // if the target is running program, don't activate this command
                    if (electronicGearingTool.DebugModel.Target != null && electronicGearingTool.DebugModel.Target.Name == node.Target.Name && electronicGearingTool.DebugModel.IsRunning())
                    {
                        _model.Enabled = false;
                    }
                    else if (electronicGearingTool.ActiveTarget != null && electronicGearingTool.ActiveTarget.Name == node.Target.Name && item.Command != null)
                    {
                        _model.Enabled = item.Command.CanExecute(electronicGearingTool);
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
