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
    /// Class MoveDownScriptCommandCommand.
    /// </summary>
    public class MoveDownScriptCommandCommand : ICommand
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
            // Any other parameter type makes the command do nothing.
            GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                if (toolModel.ScriptModel.SelectedCommands != null)
                {
                    // All indices are read before any move, so they all refer to the list order as
                    // it was when the command started.
                    List<int> selectedCommandsIndices = new List<int>();
                    foreach (ScriptCommand cmd in toolModel.ScriptModel.SelectedCommands)
                    {
                        selectedCommandsIndices.Add(toolModel.ScriptModel.CommandList.IndexOf(cmd));
                    }

                    MoveCommandUndoAction moveCmdAction = new MoveCommandUndoAction(); 

                    if (selectedCommandsIndices.Count > 0)
                    {
                        // The action is registered empty and then filled by the loop below, so
                        // every move of this call is undone as one step.
                        toolModel.ScriptModel.UndoRedoManager.AddUndoCommand(moveCmdAction);
                    }

                    // We sort descending, since the movement is performed inside the loop.
                    // This is because in this case we know for sure that by moving down from biggest index to smallest index, the current index in the debug list WILL NOT CHANGE its value!
                    // However, we must make sure that the last element is not the last command in the list - if this is the case - we will not move the commands below the last element, we will move only the ones above it.
                    selectedCommandsIndices.Sort((int x, int y) => y.CompareTo(x));
                    // When the lowest selected line is already the last line, no line moves at
                    // all.
                    if (selectedCommandsIndices.Count > 0 && selectedCommandsIndices[0] < toolModel.ScriptModel.CommandList.Count-1)
                    {
                        foreach (int index in selectedCommandsIndices)
                        {
                            moveCmdAction.AddCommandToList(index, index + 1);
                            toolModel.ScriptModel.CommandList.Move(index, index + 1);
                        }
                    }
                }
            }
        }
    }
}
