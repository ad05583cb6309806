/*
 * Records command moves as pairs of old and new indexes and replays them on the script's command
 * list. Redo repeats the moves in recorded order. Undo runs them last to first in the reverse
 * direction, so the list must be in the state the moves left it in. Both clear the selection and
 * add each index record to it.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.GmasScriptManager.Model.Commands;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// This class responsible for "Move a command" undo/redo action
    /// </summary>
    public class MoveCommandUndoAction : IUndoableAction
    {
        public List<ScriptCommandIndexes> NewCommands { get; set; }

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

                // Reverse order unwinds chained moves: from [A,B,C,D,E], moves (0,2) then (2,4)
                // give [B,C,D,E,A]; undo moves 4 to 2, then 2 to 0, restoring the start.
                for (int i = 0; i < NewCommands.Count; i++)
                {
                    gmasScriptManagerToolModel.ScriptModel.CommandList.Move(
                        NewCommands[NewCommands.Count - i - 1].NewIndex, 
                        NewCommands[NewCommands.Count -i - 1].OldIndex
                        );
                    if (gmasScriptManagerToolModel.ScriptModel.SelectedCommands != null)
                    {
                        gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Add(NewCommands[NewCommands.Count - i - 1]);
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
                if (gmasScriptManagerToolModel.ScriptModel.SelectedCommands != null && gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Count > 0)
                {
                    gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Clear();
                }

                // Forward order matches the order in which the pairs were added, so each move sees
                // the list the earlier moves produced.
                for (int i = 0; i < NewCommands.Count; i++)
                {
                    gmasScriptManagerToolModel.ScriptModel.CommandList.Move(
                        NewCommands[i].OldIndex,
                        NewCommands[i].NewIndex
                        );

                    if (gmasScriptManagerToolModel.ScriptModel.SelectedCommands != null)
                    {
                        gmasScriptManagerToolModel.ScriptModel.SelectedCommands.Add(NewCommands[i]);
                    }
                }
            }
        }

        /// <summary>
        /// This method add command to the list 
        /// </summary>
        /// <param name="oldIndex">The old index of the command</param>
        /// <param name="newIndex">The new index of the command</param>
        public void AddCommandToList( int oldIndex, int newIndex)
        {
            if (NewCommands == null)
            {
                NewCommands = new List<ScriptCommandIndexes>();
            }

            // Only indexes are stored, with no command reference, so any other change to the list
            // between the moves and a replay makes the indexes point at other commands.
            NewCommands.Add(new ScriptCommandIndexes() { OldIndex = oldIndex, NewIndex = newIndex });
        }
    }
}
