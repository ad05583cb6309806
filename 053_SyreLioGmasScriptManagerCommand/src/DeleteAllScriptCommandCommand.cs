/*
 * Empties the script. A copy of the whole command list is stored in a delete undo action, which is
 * registered before the list and the command counters are cleared.
 */
using SyreLio.GmasScriptManager.Model;
using System;
using System.Linq;
using System.Windows.Input;

namespace SyreLio.GmasScriptManager.Command
{
    public class DeleteAllScriptCommandCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var toolModel = parameter as GmasScriptManagerToolModel;

            if (toolModel != null)
            {
                var deleteUndoAction = new Model.UndoCommands.DeleteCommandUndoAction();
                // ToList copies the list, so the undo action keeps the commands after Clear
                // empties the original.
                deleteUndoAction.SetCommandList(toolModel.ScriptModel.CommandList.ToList());
                toolModel.ScriptModel.UndoRedoManager.AddUndoCommand(deleteUndoAction);
                toolModel.ScriptModel.CommandList.Clear();
                toolModel.ScriptModel.CommandCounters.Clear();
            }
        }
    }
}
