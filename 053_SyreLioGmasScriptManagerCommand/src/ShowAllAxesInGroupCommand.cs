/*
 * Re-applies the script model's current command when executed with a GmasScriptManagerToolModel.
 * The command is always enabled, and any other parameter is ignored.
 */
using System;
using System.Windows.Input;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;

namespace SyreLio.GmasScriptManager.Command
{
    public class ShowAllAxesInGroupCommand:ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// process the command
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                ScriptCommand currentCommand = toolModel.ScriptModel.CurrentCommand;
                // Clearing it first makes the next line a change from null back to the same
                // command, rather than assigning a value that is already set.
                toolModel.ScriptModel.CurrentCommand = null;
                toolModel.ScriptModel.CurrentCommand = currentCommand;
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
