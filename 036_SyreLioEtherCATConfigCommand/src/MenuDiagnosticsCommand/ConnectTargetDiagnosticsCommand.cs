/*
 * Connects a diagnostics target by running ConnectToMaestroAction for the TargetModel passed in;
 * other parameters are ignored.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Workspace.Action;

namespace SyreLio.EtherCATConfig.Command.MenuDiagnosticsCommand
{
    class ConnectTargetDiagnosticsCommand : ICommand
    {

        public void Execute(object parameter)
        {
            TargetModel targetModel = parameter as TargetModel;
            if (targetModel != null)
            {
                // The action is fetched from the repository by type and then run for this
                // target.
                var connectAction = (ConnectToMaestroAction)ActionsRepository.Instance.GetIAction(typeof(ConnectToMaestroAction));
                connectAction.Execute(targetModel);
            }
        }
        /// <summary>
        /// Enabled only for a TargetModel that is not yet connected; any other parameter, including
        /// null, disables it.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            var targetModel = parameter as TargetModel;
            return (targetModel != null && targetModel.Connected == false);
        }
        public event EventHandler CanExecuteChanged;
    }
}
