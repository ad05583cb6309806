/*
 * Clears the commented flag on each selected script command and records every change in one undo
 * action registered with the script model's undo/redo manager. A JunctionCommand also uncomments
 * its LabelCommand, and a LabelCommand its RelatedCommand, so each linked partner is changed and
 * recorded together with the selected command.
 */
using System;
using System.Windows.Input;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.GmasScriptManager.Model.UndoCommands;

namespace SyreLio.GmasScriptManager.Command
{
    public class UnCommentScriptCommandCommand:ICommand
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
            // With no tool model, or a null or empty selection, nothing is changed and no undo
            // entry is added.
            if (toolModel != null && toolModel.ScriptModel.SelectedCommands != null && 
                toolModel.ScriptModel.SelectedCommands.Count>0)
            {
                CommentCommandUndoAction undoAction = new CommentCommandUndoAction();
                // The undo action is registered before it is filled; the loop below keeps adding
                // to this same object.
                toolModel.ScriptModel.UndoRedoManager.AddUndoCommand(undoAction);
                foreach (ScriptCommand scriptCommand in toolModel.ScriptModel.SelectedCommands)
                {
                    scriptCommand.IsCommented = false;
                    undoAction.AddCommandToList(scriptCommand);
                    // A partner that is also selected is cleared and added to the undo list again
                    // when the loop reaches it.
                    if (scriptCommand is JunctionCommand)
                    {
                        ((JunctionCommand)scriptCommand).LabelCommand.IsCommented = false;
                        undoAction.AddCommandToList(((JunctionCommand)scriptCommand).LabelCommand);
                    }
                    else if (scriptCommand is LabelCommand)
                    {
                        ((LabelCommand)scriptCommand).RelatedCommand.IsCommented = false;
                        undoAction.AddCommandToList(((LabelCommand)scriptCommand).RelatedCommand);
                    }
                }
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
