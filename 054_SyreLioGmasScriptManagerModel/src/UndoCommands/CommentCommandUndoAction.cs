using SyreLio.Core.Base.Undo;
using SyreLio.GmasScriptManager.Model.Commands;
using System;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// This class responsible for "Comment a command" undo/redo action
    /// </summary>
    public class CommentCommandUndoAction : IUndoableAction
    {
        public List<ScriptCommand> NewCommands { get; set; }

        /// <summary>
        /// This method performs the undo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            UndoRedoAction(parameter);

        }
        /// <summary>
        /// This method performs the redo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            UndoRedoAction(parameter);
        }

        /// <summary>
        /// Commenting is a toggle, so the same inversion serves undo and redo. Nothing happens
        /// unless the parameter is a GmasScriptManagerToolModel and at least one command was added.
        /// </summary>
        public void UndoRedoAction(object parameter)
        {
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;
            if (gmasScriptManagerToolModel != null && NewCommands != null)
            {
                if (gmasScriptManagerToolModel.ScriptModel.SelectedCommands != null && gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Count > 0)
                {
                    // The selection is replaced by the affected commands, so the toggled commands
                    // end up selected.
                    gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Clear();
                }

                foreach (ScriptCommand scriptCommand in NewCommands)
                {
                    //The Comment Command Undo Action
                    scriptCommand.IsCommented = !scriptCommand.IsCommented;
                    if (gmasScriptManagerToolModel.ScriptModel.SelectedCommands != null)
                    {
                        gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Add(scriptCommand);
                    }
                }
            }
        }


        /// <summary>
        /// This method add command to the list 
        /// </summary>
        /// <param name="command">The selected command</param>
        public void AddCommandToList(ScriptCommand command)
        {
            // The list is created on the first add, so one action can cover several commands
            // toggled together.
            if (NewCommands == null)
            {
                NewCommands = new List<ScriptCommand>();
            }
            NewCommands.Add(command);
        }

    }
}
