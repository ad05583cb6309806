/*
 * Duplicates the selected script commands and appends the copies to the end of the script as one
 * undoable step. The selection is keyed by list position. A status error stops the command if a
 * label is selected without its related command. Otherwise the selection is laid out in script
 * order, with each junction followed by its unselected label. Non-label commands are rebuilt
 * through ScriptCommandFactory and swapped into their slots, and a rebuilt junction replaces its
 * old label with its own. The copies are appended and recorded in one AddCommandUndoAction, then
 * axis properties are refreshed on every command, all while UndoRedoMode is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SyreLio.GmasScriptManager.Command.Properties;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.GmasScriptManager.Model.UndoCommands;
using SyreLio.Main.Model;
using SyreLio.Target.Model;

namespace SyreLio.GmasScriptManager.Command
{
    /// <summary>
    /// Duplicate Command.
    /// </summary>
    public class DuplicateScriptCommandCommand : ICommand
    {
        /// <summary>
        /// Indicates if this command may be executed.
        /// </summary>
        /// <param name="parameter">inputs to the command</param>
        /// <returns>true - All the time.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// On can execute change is fired.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes this commands.
        /// </summary>
        /// <param name="parameter">To the command</param>
        public void Execute(object parameter)
        {
            GmasScriptManagerToolModel model = parameter as GmasScriptManagerToolModel;
            if (model == null)
            {
                return;
            }
            // UndoRedoMode is held true until the edit ends and is cleared again on every return
            // after this line.
            model.UndoRedoMode = true;
            if (model != null && model.ScriptModel.SelectedCommands != null)
            {
                // Each selected command is stored under its current position in CommandList, so
                // sorting by key gives script order.
                Dictionary<int, ScriptCommand> commandToPaste = new Dictionary<int, ScriptCommand>();
                foreach (ScriptCommand selectedCommand in model.ScriptModel.SelectedCommands)
                {
                    commandToPaste.Add(model.ScriptModel.CommandList.IndexOf(selectedCommand), selectedCommand);
                    // A label whose related command is not also selected stops the duplicate here,
                    // before the list or the undo history is touched.
                    if (selectedCommand is LabelCommand && !model.ScriptModel.SelectedCommands.Contains((selectedCommand as LabelCommand).RelatedCommand))
                    {
                        MainModel.Instance.StatusModel.Error(Resources.DuplicateCommandError);
                        // UndoRedoMode is reset before this return, so it does not stay true after
                        // the error.
                        model.UndoRedoMode = false;
                        return;
                    }
                }
                // Maps layout slots 0, 1, 2 and so on to commands. Selected junction J at 4 and
                // command C at 9, with J's label unselected, give 0 J, 1 J's label, 2 C.
                Dictionary<int, ScriptCommand> newCommands = new Dictionary<int, ScriptCommand>();
                int index = 0;
                foreach (var command in commandToPaste.OrderBy(x => x.Key))
                {
                    newCommands.Add(index, command.Value);
                    index++;
                    
                    //Add related label
                    if (command.Value is JunctionCommand && !model.ScriptModel.SelectedCommands.Contains((command.Value as JunctionCommand).LabelCommand))
                    {
                        newCommands.Add(index, (command.Value as JunctionCommand).LabelCommand);
                        index++;
                    }
                }

                foreach (KeyValuePair<int, ScriptCommand> command in commandToPaste.OrderBy(x => x.Key))
                {
                    // A label is never rebuilt directly; its entry changes only when its junction
                    // is rebuilt.
                    if (!(command.Value is LabelCommand))
                    {
                        ScriptCommand newCommand = ScriptCommandFactory.CreateScriptCommand(command.Value, false,
                            model.ScriptModel, model.ScriptModel.AxesManager, model.AxisTargets, model.SelectedAxisTarget, model.SelectedGmasTarget, null);
                        // The rebuilt command replaces its source under the same key, so the slot
                        // order is kept.
                        KeyValuePair<int, ScriptCommand> oldKey = newCommands.First(x => x.Value == command.Value);
                        int keyToRemove = oldKey.Key;
                        newCommands.Remove(keyToRemove);
                        newCommands.Add(keyToRemove, newCommand);
                        if (newCommand is JunctionCommand)
                        {
                            // The old junction's label entry, whether selected or added with the
                            // junction, is replaced by the new junction's label, keeping each copy
                            // paired with its own label.
                            KeyValuePair<int, ScriptCommand> keyLabel = newCommands.First(x => x.Value == (command.Value as JunctionCommand).LabelCommand);
                            newCommands.Remove(keyLabel.Key);
                            newCommands.Add(keyLabel.Key, (newCommand as JunctionCommand).LabelCommand);
                        }
                    }
                }

                AddCommandUndoAction undo = new AddCommandUndoAction();
                // The undo index is the list length before appending, which is where the first
                // copy lands: with 10 commands the copies go to 10, 11 and so on.
                undo.Index = model.ScriptModel.CommandList.Count;
                model.ScriptModel.UndoRedoManager.AddUndoCommand(undo);

                // Ascending keys keep the layout order, since each Add goes to the end of the
                // list.
                foreach (var command in newCommands.OrderBy(x => x.Key))
                {
                    model.ScriptModel.CommandList.Add(command.Value);
                    undo.AddCommandToList(command.Value, model);
                }

                // Axis properties are refreshed on the whole list, not only on the appended
                // copies.
                foreach (var command in model.ScriptModel.CommandList)
                {
                    ScriptCommandFactory.SetAxisProperties(model.AxisTargets, model.SelectedAxisTarget, command.PropertyList, false,
                        model.ScriptModel.AxesManager, null);

                    // The filter runs lazily in the foreach below, after AddLoopOnAxesName may
                    // have changed the property list.
                    var axes = command.PropertyList.Where(x => x.Name.Contains("Node"));

                    if (ScriptCommandFactory.HaveLoopOnAxesCommand(model.ScriptModel.CommandList))
                    {
                        ScriptCommandFactory.AddLoopOnAxesName(command.PropertyList);
                    }

                    foreach (var prop in axes)
                    {
                        ScriptCommandFactory.SetAxesArray(model.AxisTargets, prop, model.ScriptModel.AxesManager);
                    }
                }

            }

            model.UndoRedoMode = false;
        }
    }
}
