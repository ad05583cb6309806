/*
 * Undo record for adding script commands: it keeps the added commands and the list index of the
 * first one. Undo removes each of them from the tool model's CommandList. Redo clears the
 * selection, inserts them again at Index, Index+1 and so on, and selects each one. Both take the
 * tool model as an untyped parameter and do nothing when it is not a GmasScriptManagerToolModel.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.GmasScriptManager.Model.Commands;
using System;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    public class AddCommandUndoAction : IUndoableAction
    {
        #region Properties

        /// <summary>
        /// Gets or sets the added commands.
        /// </summary>
        public List<ScriptCommand> NewCommands { get; set; }
        /// <summary>
        /// Position in CommandList of the first added command; the later ones follow it one after
        /// another.
        /// </summary>
        public int Index { get; set; }


        #endregion

        #region Public Methods
        public void Undo(object parameter)
        {
            GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;

            if (toolModel != null && NewCommands != null)
            {
                foreach (ScriptCommand command in NewCommands)
                {
                    // Removal is by instance, so Index is not needed here.
                    toolModel.ScriptModel.CommandList.Remove(command);
                }
            }
        }

        public void Redo(object parameter)
        {
            GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;

            if (toolModel != null && NewCommands != null)
            {
                if (toolModel.ScriptModel.SelectedCommands != null && toolModel.ScriptModel.SelectedCommands.Count != 0)
                    toolModel.ScriptModel.SelectedCommands.Clear();
                for (int i = 0; i < NewCommands.Count; i++)
                {
                    // For example, Index 3 with two commands puts them at 3 and 4, which restores
                    // their original order.
                    toolModel.ScriptModel.CommandList.Insert(Index + i, NewCommands[i]);
                    if (toolModel.ScriptModel.SelectedCommands != null)
                        toolModel.ScriptModel.SelectedCommands.Add(NewCommands[i]);
                }
            }
        }

        public void AddCommandToList(ScriptCommand command, GmasScriptManagerToolModel toolModel)
        {
            // UndoRedoMode is turned on while the command is recorded and is then set back to its
            // earlier value, not forced to false.
            bool toolModelPrevValue = false;
            if (toolModel != null)
            {
                toolModelPrevValue = toolModel.UndoRedoMode;
                toolModel.UndoRedoMode = true;
            }

            if (NewCommands == null)
                NewCommands = new List<ScriptCommand>();
            NewCommands.Add(command);

            if (toolModel != null)
                toolModel.UndoRedoMode = toolModelPrevValue;
        }
        #endregion
    }
}
