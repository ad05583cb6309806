/*
 * Runs ExecutionCustomCommandAction on the parameter as an IToolModel. There is no null check
 * here, so a parameter of another type reaches the action as null.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Command.Drive
{
    public class ExecutionCommand : System.Windows.Input.ICommand
    {
        public bool CanExecute(Object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(Object parameter)
        {
            var action = (IActionBaseExt<IToolModel>)ActionsRepository.Instance.GetIAction(typeof(ExecutionCustomCommandAction));
            action.Execute(parameter as IToolModel);
        }
    }
}
