/*
 * Records commands removed from the script's command list together with their indexes. It puts
 * them back on undo and removes them again on redo. Undo also rebuilds the selection from the
 * restored commands, while redo leaves the selection alone. Entries come from AddCommandToList, or
 * from SetCommandList with every index set to zero.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.GmasScriptManager.Model.Commands;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// This class responsible for "Delete a command" undo/redo action
    /// </summary>
    public class DeleteCommandUndoAction : IUndoableAction
    {
        public List<ScriptCommandWhithzIndex> NewCommands { get; set; }

        /// <summary>
        /// This method performs the undo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;

            if (gmasScriptManagerToolModel != null && NewCommands != null)
            {
                if (gmasScriptManagerToolModel.ScriptModel.SelectedCommands != null && gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Count > 0)
                {
                    gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Clear();
                }

                // Entries are replayed last to first so each insert sees the list as it was before
                // that removal: removals at 5 then 2 record (B,5),(A,2), and undo inserts A at 2,
                // then B at 5.
                for (int i = 0; i < NewCommands.Count; i++)
                {
                    //The Command Delete Undo Action
                    gmasScriptManagerToolModel.ScriptModel.CommandList.Insert(NewCommands[NewCommands.Count - i - 1].Index, NewCommands[NewCommands.Count - i - 1].Command);
                    if (gmasScriptManagerToolModel.ScriptModel.SelectedCommands != null)
                    {
                        gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Add(NewCommands[NewCommands.Count - i - 1].Command);
                    }
                }
            }
        }

        /// <summary>
        /// This method performs the redo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;

            if (gmasScriptManagerToolModel != null && NewCommands != null)
            {
                foreach (ScriptCommandWhithzIndex newScriptCommand in NewCommands)
                {
                    // Removal is by reference, so the recorded indexes are not used here.
                    gmasScriptManagerToolModel.ScriptModel.CommandList.Remove(newScriptCommand.Command);
                }
            }
        }

        /// <summary>
        /// This method add command to the list 
        /// </summary>
        /// <param name="command">The selected command</param>
        /// <param name="index">The index of the command</param>
        public void AddCommandToList(ScriptCommand command, int index)
        {
            if (NewCommands == null)
            {
                NewCommands = new List<ScriptCommandWhithzIndex>();
            }

            NewCommands.Add(new ScriptCommandWhithzIndex() { Command = command, Index = index });
        }

        public void SetCommandList(List<ScriptCommand> commands)
        {
            // Only fills an empty action; a second call, or a call after AddCommandToList, is
            // ignored.
            if (NewCommands == null)
            {
                NewCommands = new List<ScriptCommandWhithzIndex>();
                foreach (ScriptCommand command in commands)
                {
                    // Every index is 0 and undo replays in reverse, so for [X, Y] undo inserts Y
                    // and then X at 0, leaving X, Y at the top in their original order.
                    NewCommands.Add(new ScriptCommandWhithzIndex() { Command = command, Index = 0 });
                }
            }

        }
    }
}
