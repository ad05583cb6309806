/*
 * Performs only the base setup with no target or connection check, so the item's state follows
 * RelevantNodeTypes and CanExecute alone.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class TargetEnabledSetupCommand : DriveUPTreeSetupCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);
        }
    }
}
