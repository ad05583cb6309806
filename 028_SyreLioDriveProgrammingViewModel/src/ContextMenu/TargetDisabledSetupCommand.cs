/*
 * Relies wholly on the base setup, so node-type filtering and the command's CanExecute alone
 * decide the item's visibility and Enabled state.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class TargetDisabledSetupCommand : DriveUPTreeSetupCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);
        }
    }
}
