/*
 * Switches a target from pre-operation mode to operation mode by running
 * ChangeToMaestroOperationModeAction from the actions repository. CanExecute requires a target
 * with accessible communication info that is not disconnected and currently reports pre-operation
 * mode.
 */
using System.Windows.Input;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Workspace.Action;
using SyreLio.Target.Model.Parameters;
using SyreLio.Controller.Action;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class TargetToOperationModeIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var target = GetTargetModel(parameter);

            if (target == null)
                return;

            // If the action is missing or has a different type, Execute does nothing.
            var action = ActionsRepository.Instance.GetIAction(typeof(ChangeToMaestroOperationModeAction)) as ChangeToMaestroOperationModeAction;

            if (action == null)
                return;

            action.Execute(target);
        }

        #region ICommand implementation
        public override bool CanExecute(object parameter)
        {
            var target = GetTargetModel(parameter);

            // The || short-circuits, so the helper calls are made only for a non-null target.
            if(target == null || !MaestroHelper.IsGmasCommunicationInfoAccessible(target) || MaestroHelper.IsGmasDisconnected(target))
                return false;

            return MaestroHelper.IsGmasInPreOperationMode(target);
        }
        #endregion
    }
}
