using SyreLio.Core.Base.Undo;
using SyreLio.GmasScriptManager.Model.Commands;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// Swaps the command's Comment with OldComment on each Undo or Redo, so the two stay in step
    /// only when called alternately.
    /// </summary>
    public class CommentPropertyCommandUndoAction : IUndoableAction
    {
        /// <summary>
        /// The selected command
        /// </summary>
        public ScriptCommand Command { get; set; }

        /// <summary>
        /// The command comment old value
        /// </summary>
        public string OldComment
        {
            get;
            set;
        }

        /// <summary>
        /// This method performs the undo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            // The parameter is only checked for its type. Nothing changes unless it is a
            // GmasScriptManagerToolModel.
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;

            if (gmasScriptManagerToolModel != null)
            {
                // UndoMode is raised while the comment is set so the command can tell this change
                // comes from undo or redo.
                Command.UndoMode = true;
                string tempComment = Command.Comment;
                Command.Comment = OldComment;
                OldComment = tempComment;
                Command.UndoMode = false;
            }
        }

        /// <summary>
        /// This method performs the redo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;

            if (gmasScriptManagerToolModel != null)
            {
                Command.UndoMode = true;
                string tempComment = Command.Comment;
                Command.Comment = OldComment;
                OldComment = tempComment;
                Command.UndoMode = false;
            }
        }
    }
}
