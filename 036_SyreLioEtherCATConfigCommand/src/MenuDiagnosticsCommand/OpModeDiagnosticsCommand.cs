/*
 * Switches a connected target to operational mode. Execute gets the operational-mode action from
 * ActionsRepository by its type and runs it with the target model. CanExecute enables the command
 * only for a connected target model that passes the type check and is not already in operational
 * mode.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Action;

namespace SyreLio.EtherCATConfig.Command.MenuDiagnosticsCommand
{
    internal class OpModeDiagnosticsCommand : ICommand
    {
        #region Action

        public IActionBase Action { get; set; }

        #endregion

        #region ICommand Members

        /// <summary>
        /// Execute does not repeat CanExecute's checks, so it runs the action for any TargetModel
        /// it is given.
        /// </summary>
        public void Execute(object parameter)
        {
            var targetModel = parameter as TargetModel;
            if (targetModel != null)
            {
                var maplib =
                    (ChangeToMaestroOperationModeAction)
                    ActionsRepository.Instance.GetIAction(typeof(ChangeToMaestroOperationModeAction));
                maplib.Execute(targetModel);
            }
        }

        public bool CanExecute(object parameter)
        {
            var targetModel = parameter as TargetModel;
            if (targetModel != null && targetModel.IsEthercatMaestro() && targetModel.Connected == true)
            {
                // This test is the reverse of the pre-operational command's, so for a given target
                // state at most one of the two commands is enabled.
                if ((targetModel as MaestroTargetModel).IsOperationalMode == false) 
                    return true;
            }

            return false;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
