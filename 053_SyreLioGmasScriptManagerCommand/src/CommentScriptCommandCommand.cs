/*
 * Marks every selected script command as commented and records each changed command in one undo
 * action, so a single undo covers the whole selection. Junction and label commands come in linked
 * pairs, so commenting either one also comments its partner.
 */
using SyreLio.GmasScriptManager.Model;
using System;
using System.Security.Principal;
using System.Windows.Input;

namespace SyreLio.GmasScriptManager.Command
{
    public class CommentScriptCommandCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var toolModel = parameter as GmasScriptManagerToolModel;
            // Nothing happens without a selection, so no empty undo action is pushed.
            if (toolModel != null && toolModel.ScriptModel.SelectedCommands != null && toolModel.ScriptModel.SelectedCommands.Count > 0)
            {
                var commentUndoAction = new Model.UndoCommands.CommentCommandUndoAction();
                // The undo action is registered before it is filled. The loop then adds commands
                // to this same instance.
                toolModel.ScriptModel.UndoRedoManager.AddUndoCommand(commentUndoAction);
                foreach (Model.Commands.ScriptCommand scriptCommand in toolModel.ScriptModel.SelectedCommands)
                {
                    scriptCommand.IsCommented = true;
                    commentUndoAction.AddCommandToList(scriptCommand);
                    // The partner is marked and recorded here whether or not it is itself in the
                    // selection.
                    if (scriptCommand is Model.Commands.JunctionCommand)
                    {
                        ((scriptCommand as Model.Commands.JunctionCommand).LabelCommand).IsCommented = true;
                        commentUndoAction.AddCommandToList((scriptCommand as Model.Commands.JunctionCommand).LabelCommand);
                    }
                    else if (scriptCommand is Model.Commands.LabelCommand)
                    {
                        ((scriptCommand as Model.Commands.LabelCommand).RelatedCommand).IsCommented = true;
                        commentUndoAction.AddCommandToList((scriptCommand as Model.Commands.LabelCommand).RelatedCommand);
                    }
                }
            }
        }
    }
}
