//// <summary>  
//// This command used in order to move any number of selected command to the line following the drop point.
//// When a command need to be moved from high index to lower index (going up in the list) all selected rows placed before the droped row will have to placed after it.
//// When a command need to be moved from low index to higher index (going down the list) all selected rows placed after the droped row will have to placed before it.
////</summary>

namespace SyreLio.GmasScriptManager.Command
{
    using System;
    using System.Windows.Input;
    using System.Collections.Generic;
    
    using SyreLio.Tools.Model;
    using SyreLio.GmasScriptManager.Model;
    using SyreLio.GmasScriptManager.Model.UndoCommands;
    using SyreLio.GmasScriptManager.Model.Commands;

    /// <summary>
    /// Class MoveToIndexScriptCommandCommand.
    /// </summary>
    public class MoveToIndexScriptCommandCommand : ICommand
    {
        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns><c>true</c> if this command can be executed; otherwise, <c>false</c>.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                if (toolModel.ScriptModel.SelectedCommands != null)
                {
                    if (toolModel.ScriptModel.DropRowIndex != null)
                    {
                        List<int> selectedCommandsIndices = new List<int>();
                        // dropIndex walks upwards as lines from above the drop row are placed.
                        // prevDropIndex walks downwards as lines from below it are placed.
                        int dropIndex = toolModel.ScriptModel.DropRowIndex.Value;
                        int prevDropIndex = dropIndex;
                        foreach (ScriptCommand cmd in toolModel.ScriptModel.SelectedCommands)
                        {
                            selectedCommandsIndices.Add(toolModel.ScriptModel.CommandList.IndexOf(cmd));
                        }

                        MoveCommandUndoAction moveCmdAction = new MoveCommandUndoAction();

                        if (selectedCommandsIndices.Count > 0)
                        {
                            // Both passes record into this one action, so undo reverts the whole
                            // drop in a single step.
                            toolModel.ScriptModel.UndoRedoManager.AddUndoCommand(moveCmdAction);
                        }

                        // We sort descending, since the movement is performed inside the loop.
                        // This is because in this case we know for sure that by moving down from biggest index to smallest index, the current index in the debug list WILL NOT CHANGE its value!
                        selectedCommandsIndices.Sort((int x, int y) => y.CompareTo(x));
                        List<int> commandsToMoveBelowDrop = new List<int>();

                        // The list is sorted descending, so lines below the drop row sit at the
                        // front. They are split off here and handled after the lines above it.
                        while (selectedCommandsIndices.Count > 0 && selectedCommandsIndices[0] > dropIndex)
                        {
                            commandsToMoveBelowDrop.Add(selectedCommandsIndices[0]);
                            selectedCommandsIndices.Remove(selectedCommandsIndices[0]);
                        }

                        if (selectedCommandsIndices.Count > 0)
                        {
                            foreach (int index in selectedCommandsIndices)
                            {
                                if (index != dropIndex)
                                {
                                    moveCmdAction.AddCommandToList(index, dropIndex);
                                    toolModel.ScriptModel.CommandList.Move(index, dropIndex);
                                }
                                // dropIndex is decremented even when the line is the drop row
                                // itself, so the next line still lands just above it.
                                dropIndex--;
                            }
                            // The last line taken from above fills the drop slot, so lines from
                            // below start one past it. When no lines came from above, they start
                            // at the drop index itself.
                            prevDropIndex++;
                        }

                        // Ascending order is needed here. Each line comes from below its target,
                        // so moving the smallest index first leaves the larger indices still to be
                        // moved unchanged.
                        commandsToMoveBelowDrop.Sort();

                        foreach (int index in commandsToMoveBelowDrop)
                        {
                            if (index != prevDropIndex)
                            {
                                moveCmdAction.AddCommandToList(index, prevDropIndex);
                                toolModel.ScriptModel.CommandList.Move(index, prevDropIndex);
                            }
                            prevDropIndex++;
                        }

                        // Clearing the drop row makes a repeated call do nothing until a new drop
                        // sets it again.
                        toolModel.ScriptModel.DropRowIndex = null;
                    }
                }
            }
        }
    }
}
