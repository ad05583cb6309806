namespace SyreLio.GmasScriptManager.Command
{
    using System;
    using System.Linq;
    using System.Windows.Input;
    using SyreLio.Tools.Model;
    using SyreLio.GmasScriptManager.Model;
    using SyreLio.GmasScriptManager.Model.UndoCommands;
    using SyreLio.GmasScriptManager.Model.Commands;

    /// <summary>
    /// Class RenumberScriptCommandCommand.
    /// </summary>
    public class RenumberScriptCommandCommand : ICommand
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
            GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                // One undo action is made and registered for each counted type, even when no line
                // of that type is in the script.
                foreach (Type commandType in toolModel.ScriptModel.CommandCounters.Keys)
                {
                    RenumberCommandUndoAction renumberGroup = new RenumberCommandUndoAction();
                    toolModel.ScriptModel.UndoRedoManager.AddUndoCommand(renumberGroup);
                    
                    // Numbering restarts at 1 for each type and follows list order. Example: three
                    // lines of one type at positions 0, 4 and 9 get 1, 2 and 3.
                    int counter = 1;
                    // The match is on the exact type, so subclasses of a counted type are not
                    // numbered with it.
                    foreach (ScriptCommand motionCommand in toolModel.ScriptModel.CommandList.Where(x => x.GetType() == commandType))
                    {
                        // Every type keyed in CommandCounters is treated as a JunctionCommand. The
                        // old counter is recorded before it is overwritten, so undo can restore
                        // it.
                        renumberGroup.AddCommandToList(motionCommand as JunctionCommand, (motionCommand as JunctionCommand).CommandCounter);
                        (motionCommand as JunctionCommand).CommandCounter = counter++;
                    }
                }
            }
        }
    }
}
