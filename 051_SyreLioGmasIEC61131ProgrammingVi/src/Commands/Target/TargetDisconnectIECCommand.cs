/*
 * Disconnects a target by running the DisconnectAnyTargetAction fetched from the shared actions
 * repository. CanExecute enables it only while the target is not already disconnected and the
 * active, connected project is not using that same target.
 */
using System;
using System.Windows.Input;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.Parameters;
using SyreLio.Workspace.Action;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class TargetDisconnectIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            TargetModel target = GetTargetModel(parameter);

            if (target == null)
                return;

            // The action is looked up by type and cast; if the repository returns nothing or
            // another type, the command does nothing.
            DisconnectAnyTargetAction action = Controller.Action.ActionsRepository.Instance.GetIAction(typeof(DisconnectAnyTargetAction)) as DisconnectAnyTargetAction;

            if (action == null)
                return;

            action.Execute(target);
        }
        
        #region ICommand implementation
        public override bool CanExecute(object parameter)
        {
            var target = GetTargetModel(parameter);

            if(MaestroHelper.IsGmasDisconnected(target))
                return false;

            var pm = GetProgrammingModel(parameter);

            if (pm == null)
                return false;

            // The command is disabled while the active project is connected and its address
            // matches this target's connection string under an ordinal comparison.
            if (pm.ActiveProject != null && pm.ActiveProject.IsProjectConnected &&
                String.CompareOrdinal(pm.ActiveProject.TargetAddress, pm.GetConnectionString(target)) == 0)
                return false;
            else
            {
                return true;
            }
        }
        #endregion
    }
}
