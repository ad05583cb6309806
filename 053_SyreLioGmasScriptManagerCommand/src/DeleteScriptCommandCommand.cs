/*
 * Deletes the selected script commands into one delete undo action, removing each command's
 * junction or label partner along with it. Deletion is refused while the script runs on the edited
 * GMAS target, and allowed when the runtime is not running or uses a different target. Removing
 * the last loop-on-axes command also strips loop-on-axes entries from every command's property
 * list.
 */
using SyreLio.GmasScriptManager.Model;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SyreLio.GmasScriptManager.Command
{
    public class DeleteScriptCommandCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var toolModel = parameter as GmasScriptManagerToolModel;
            if (toolModel != null && toolModel.ScriptModel.SelectedCommands != null)
            {
                // The condition reduces to this: the edited target is not the runtime's target, or
                // the runtime is not in a running state.
                if ((toolModel.SelectedGmasTarget == toolModel.RuntimeModel.SelectedGmasTarget && !GmasScriptRuntimeModel.IsRunningState(toolModel.RuntimeModel.RunningState)) ||
                    toolModel.SelectedGmasTarget != toolModel.RuntimeModel.SelectedGmasTarget)
                {
                    var deleteUndoAction = new Model.UndoCommands.DeleteCommandUndoAction();
#pragma warning disable 618
                    // The undo action is registered only when there is something to delete.
                    if(toolModel.ScriptModel.SelectedCommands.Count > 0)
#pragma warning restore 618
                        toolModel.ScriptModel.UndoRedoManager.AddUndoCommand(deleteUndoAction);

#pragma warning disable 618
#pragma warning disable 618
                    // Each pass reads the first selected item, and the loop advances only as
                    // entries leave SelectedCommands.
                    while (toolModel.ScriptModel.SelectedCommands.Count > 0)
#pragma warning restore 618
#pragma warning restore 618
                    {
#pragma warning disable 618
#pragma warning disable 618
                        var command = toolModel.ScriptModel.SelectedCommands[0] as Model.Commands.ScriptCommand;
#pragma warning restore 618
#pragma warning restore 618
                        if (command != null)
                        {
                            if (command is Model.Commands.LoopOnAxesCommand)
                            {
                                // isOkay stays true only when no other loop-on-axes command is in
                                // the list, that is, when this is the last one.
                                var isOkay = true;
                                foreach (var cmnd in toolModel.ScriptModel.CommandList)
                                {
                                    if (cmnd is Model.Commands.LoopOnAxesCommand && cmnd != command)
                                    {
                                        isOkay = false;
                                    }
                                }
                                if (isOkay)
                                {
                                    foreach (var cmnd in toolModel.ScriptModel.CommandList)
                                    {
                                        // Entries are stripped before the command is removed, so
                                        // the deleted command's own property list is processed
                                        // too.
                                        Model.Commands.ScriptCommandFactory.RemoveLoopOnAxes(cmnd.PropertyList);
                                    }
                                }
                            }
                            // The index is taken before removal, so it is the command's position
                            // in the list as it stood.
                            deleteUndoAction.AddCommandToList(command, toolModel.ScriptModel.CommandList.IndexOf(command));
                            toolModel.ScriptModel.CommandList.Remove(command);
                            if (command is Model.Commands.JunctionCommand)
                            {
                                // The partner's index is read after the first removal, so a label
                                // that followed its junction is recorded one lower. For example, a
                                // junction at 2 and a label at 5 record the label at 4.
                                deleteUndoAction.AddCommandToList((command as Model.Commands.JunctionCommand).LabelCommand, toolModel.ScriptModel.CommandList.IndexOf((command as Model.Commands.JunctionCommand).LabelCommand));
                                toolModel.ScriptModel.CommandList.Remove((command as Model.Commands.JunctionCommand).LabelCommand);
                            }
                            else if (command is Model.Commands.LabelCommand)
                            {
                                deleteUndoAction.AddCommandToList((command as Model.Commands.LabelCommand).RelatedCommand, toolModel.ScriptModel.CommandList.IndexOf((command as Model.Commands.LabelCommand).RelatedCommand));
                                toolModel.ScriptModel.CommandList.Remove((command as Model.Commands.LabelCommand).RelatedCommand);
                            }
                        }
                    }
                }
            }
        }
    }
}
