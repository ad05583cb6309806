/*
 * Appends the tool model's chosen available command to the script. The factory builds the command
 * from the current script, its axes manager, and the axis and GMAS targets. HandleNewCommand then
 * registers it for undo, and a junction's paired label is appended right after it.
 */
using SyreLio.GmasScriptManager.Model;
using System;
using System.Windows.Input;

namespace SyreLio.GmasScriptManager.Command
{
    public class AddScriptCommandCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var toolModel = parameter as GmasScriptManagerToolModel;

            if (toolModel != null && toolModel.AvailableCommand != null)
            {
                var command = Model.Commands.ScriptCommandFactory.CreateScriptCommand(toolModel.AvailableCommand,
                    true, toolModel.ScriptModel, toolModel.ScriptModel.AxesManager, toolModel.AxisTargets, toolModel.SelectedAxisTarget,
                    toolModel.SelectedGmasTarget, null);
                if (command != null)
                {
                    toolModel.ScriptModel.CommandList.Add(command);
                    // Count - 1 is the index of the command just added. A junction's label is
                    // appended only after this call, so the recorded index stays the junction's.
                    CommonFunctions.HandleNewCommand(toolModel, command, toolModel.ScriptModel.CommandList.Count - 1);
                }

                // A null command fails this type test, so nothing is appended when the factory
                // returns null.
                if (command is Model.Commands.JunctionCommand)
                {
                    toolModel.ScriptModel.CommandList.Add(((command as Model.Commands.JunctionCommand).LabelCommand));
                }
            }
        }
    }
}
