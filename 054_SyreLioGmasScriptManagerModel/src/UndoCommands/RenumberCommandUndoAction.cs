using SyreLio.Core.Base.Undo;
using SyreLio.GmasScriptManager.Model.Commands;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// This class responsible for "Renumber"  undo/redo action
    /// </summary>
    public class RenumberCommandUndoAction : IUndoableAction
    {
        public List<JunctionCommandWhithOldCounter> NewCommands { get; set; }

        /// <summary>
        /// This method performs the undo action
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            UndoAndRedo(parameter);
        }

        /// <summary>
        /// This method performs the redo action
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            UndoAndRedo(parameter);
        }

        /// <summary>
        /// Swaps each junction command's CommandCounter with the stored one. The same method serves
        /// undo and redo, so calls must alternate.
        /// </summary>
        public void UndoAndRedo(object parameter)
        {
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;

            if (gmasScriptManagerToolModel != null && NewCommands != null)
            {
                foreach (JunctionCommandWhithOldCounter junctionCommand in NewCommands)
                {
                    // The current counter is saved first so the next call can restore it. Example:
                    // a live counter of 7 with a stored 3 becomes 3, and 7 is kept.
                    int TempCommandCounter = junctionCommand.JunctionCommand.CommandCounter;

                    junctionCommand.JunctionCommand.CommandCounter = junctionCommand.OldCommandCounter;
                    junctionCommand.OldCommandCounter = TempCommandCounter;
                }
            }
        }

        /// <summary>
        /// This method add command to the list 
        /// </summary>
        /// <param name="junctionCommand">The junction command</param>
        /// <param name="oldCommandCounter">The old command counter</param>
        public void AddCommandToList(JunctionCommand junctionCommand, int oldCommandCounter)
        {
            // Call once per renumbered junction, passing its counter from before the renumbering.
            if (NewCommands == null)
            {
                NewCommands = new List<JunctionCommandWhithOldCounter>();
            }

            NewCommands.Add(new JunctionCommandWhithOldCounter() { JunctionCommand = junctionCommand, OldCommandCounter = oldCommandCounter });
        }

    }
}
