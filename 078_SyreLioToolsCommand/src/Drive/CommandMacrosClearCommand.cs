/*
 * Clears the command macros of a custom-command drive tool by handing the tool model to the
 * ClearCommandMacrosAction fetched from the shared ActionsRepository instance. CanExecute always
 * returns true, so the type check in Execute is the only guard.
 */
using System;
using System.Windows.Input;
using SyreLio.Tools.Model;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Action;
using SyreLio.Tools.Model.CustomCommands;

namespace SyreLio.Tools.Command.Drive
{
    public class CommandMacrosClearCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            DriveCustomCmdToolModel driveCustomCmdToolModel = parameter as DriveCustomCmdToolModel;
            // A null parameter, or one that is not a DriveCustomCmdToolModel, makes the command do
            // nothing.
            if (driveCustomCmdToolModel == null)
            {
                return;
            }
           // execute the command to clear command macros
            IActionBaseExt<IToolModel> clearCommandMacrosAction = ActionsRepository.GetInstance().GetIAction(typeof(ClearCommandMacrosAction)) as IActionBaseExt<IToolModel>;
            // The action is typed on IToolModel, so the custom-command tool model is handed over
            // as that interface.
            clearCommandMacrosAction.Execute(driveCustomCmdToolModel);
        }
    }
}
