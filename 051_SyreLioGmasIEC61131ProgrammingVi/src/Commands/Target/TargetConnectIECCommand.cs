/*
 * Connects a target by running the ConnectToMaestroAction registered in the ActionsRepository. The
 * command is enabled only for targets whose communication info is accessible and that are
 * disconnected.
 */
using SyreLio.Core.Base;
using SyreLio.Controller.Action;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.Target.Model;
using SyreLio.Workspace.Action;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class TargetConnectIECCommand : BaseCommandEx
    {
        #region Public methods
        public override void Execute(object parameter)
        {
            var targetModel = GetTargetModel(parameter);
            if (targetModel == null)
            {
                return;
            }

            // If no such action is registered, or the registered one has another type, the command
            // does nothing.
            var connectionAction = ActionsRepository.Instance.GetIAction(typeof(ConnectToMaestroAction)) as ConnectToMaestroAction;
            if (connectionAction == null)
            {
                return;
            }

            connectionAction.Execute(targetModel);
        }

        public override bool CanExecute(object parameter)
        {
            var target = GetTargetModel(parameter);

            return target != null &&
                target.IsGmasCommunicationInfoAccessible() && target.IsGmasDisconnected();
        }
        #endregion
    }
}
