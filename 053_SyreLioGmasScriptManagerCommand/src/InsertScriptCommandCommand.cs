/*
 * Inserts a new script command, built from the tool model's AvailableCommand, into the current
 * script. The position is the pending drop row if one is set, else the first selected command's
 * position, else the end of the list. The factory builds the command from the script model, its
 * axes manager and the selected targets, and CommonFunctions.HandleNewCommand finishes it after
 * insertion. A junction command also gets its label command inserted right after it.
 */
using System;
using System.Windows.Input;
using SyreLio.GmasScriptManager.Model;

namespace SyreLio.GmasScriptManager.Command
{
    /// <summary>
    /// Command that inserts a script item
    /// </summary>
    public class InsertScriptCommandCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;
            if (toolModel != null && toolModel.AvailableCommand != null)
            {
                // By default the command goes at the end; with 4 commands the new one lands at
                // index 4.
                int index = toolModel.ScriptModel.CommandList.Count;
                if (toolModel.ScriptModel.DropRowIndex != null)
                {
                    index = toolModel.ScriptModel.DropRowIndex.Value;
                    // The drop row is cleared once used, so a later insert without a drop falls
                    // back to the selection.
                    toolModel.ScriptModel.DropRowIndex = null;
                }
                else if (toolModel.ScriptModel.SelectedCommands != null && toolModel.ScriptModel.SelectedCommands.Count > 0)
                {
                    // Inserting at the selected command's index places the new command before it
                    // and shifts the selected command down by one.
                    var scriptCommand = toolModel.ScriptModel.SelectedCommands[0] as SyreLio.GmasScriptManager.Model.Commands.ScriptCommand;
                    if (scriptCommand != null)
                    {
                        index = toolModel.ScriptModel.CommandList.IndexOf(scriptCommand);
                    }
                }

                var newCommand =
                    Model.Commands.ScriptCommandFactory.CreateScriptCommand(toolModel.AvailableCommand,
                                                                     true,
                                                                     toolModel.ScriptModel,
                                                                     toolModel.ScriptModel.AxesManager,
                                                                     toolModel.AxisTargets, toolModel.SelectedAxisTarget,
                                                                     toolModel.SelectedGmasTarget, null);
                if (newCommand != null)
                {
                    toolModel.ScriptModel.CommandList.Insert(index, newCommand);
                    CommonFunctions.HandleNewCommand(toolModel, newCommand, index);
                    // The index is advanced so that a junction's label command lands directly
                    // after the junction.
                    index++;
                }

                // The is test is false for null, so a failed creation inserts nothing here.
                if (newCommand is Model.Commands.JunctionCommand)
                {
                    // Add the label command as well
                    toolModel.ScriptModel.CommandList.Insert(index, (newCommand as Model.Commands.JunctionCommand).LabelCommand);
                }
            }
        }
    }
}
