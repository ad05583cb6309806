namespace SyreLio.GmasScriptManager.Command.RunCommands
{
    using System;
    using System.Windows.Input;
    using System.Collections.Generic;
    using SyreLio.GmasScriptManager.Model;
    using SyreLio.GmasScriptManager.Model.Commands;

    /// <summary>
    /// Class RunSelectedScriptCommand.
    /// </summary>
    public class RunSelectedScriptCommand : ICommand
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
            var toolModel = parameter as SyreLio.GmasScriptManager.Model.GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                // Unlike the other run commands, the runtime target is not switched here. The
                // runtime simply takes the editor's script.
                toolModel.RuntimeModel.ScriptModel = toolModel.ScriptModel;
                var runtimeModel = toolModel.RuntimeModel;
                var scriptModel = toolModel.ScriptModel;

                List<int> selectedCommandsIndices = new List<int>();
                // At least one line must be selected. With an empty selection, the command
                // does not start the runtime.
                foreach (ScriptCommand cmd in scriptModel.SelectedCommands)
                {
                    selectedCommandsIndices.Add(scriptModel.CommandList.IndexOf(cmd));
                }

                if (selectedCommandsIndices.Count == 0)
                {
                    return;
                }

                // Since the selected commands might be orginisdet in a random way (as selected by the user)
                // we must perform a sort so that the runtime will start running from the first selected command it
                // finds in the list.
                selectedCommandsIndices.Sort();
                // Only the topmost selected line sets the start point. The rest of the selection
                // is not used after sorting.
                runtimeModel.CurrentCommandIndex = selectedCommandsIndices[0];
                // The editor's current line is kept in step with the runtime's start index.
                scriptModel.CurrentCommand = runtimeModel.GetCurrentCommand();

                runtimeModel.RunningState = GmasScriptRunningState.Run;
            }
        }
    }
}
