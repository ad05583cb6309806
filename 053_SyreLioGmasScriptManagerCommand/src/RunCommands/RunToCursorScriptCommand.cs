namespace SyreLio.GmasScriptManager.Command.RunCommands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Class RunToCursorScriptCommand.
    /// </summary>
    public class RunToCursorScriptCommand : ICommand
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
            SyreLio.GmasScriptManager.Model.GmasScriptManagerToolModel toolModel = parameter as SyreLio.GmasScriptManager.Model.GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                var runtimeModel = toolModel.RuntimeModel;
                if (runtimeModel.SelectedGmasTarget != toolModel.SelectedGmasTarget)
                {
                    // The target is switched before the checks below, so it changes even when
                    // those checks then block the run.
                    if (!CommonFunctions.ChangeRuntimeTarget(runtimeModel, toolModel))
                    {
                        return;
                    }
                }

                toolModel.RuntimeModel.ScriptModel = toolModel.ScriptModel;
                bool canExecute = runtimeModel.GMASCommunication != null;

                // Paused is excluded on purpose, so run-to-cursor never resumes a paused script.
                bool isStopped = SyreLio.GmasScriptManager.Model
                                                  .GmasScriptRuntimeModel
                                                  .IsStoppedState(runtimeModel.RunningState) &&
                                               !(runtimeModel.RunningState == SyreLio.GmasScriptManager.Model
                                                                                               .GmasScriptRunningState
                                                                                               .Pause);

                // Exactly one selected line is needed, because that line is where the run stops.
                bool single = toolModel.ScriptModel.SelectedCommands != null && 
                              toolModel.ScriptModel.SelectedCommands.Count == 1;

                // The selected line is where the run stops; it must not be the first line.
                var selected = single ? toolModel.ScriptModel.SelectedCommands[0] as SyreLio.GmasScriptManager.Model.Commands.ScriptCommand : null;
                bool notFirst = toolModel.ScriptModel.CommandList.IndexOf(selected) > 0;
                if (canExecute && single && notFirst && isStopped)
                {
                    // The pause point is set before the run starts, so the runtime can stop on it.
                    runtimeModel.CommandToPauseOn = selected;
                    if (runtimeModel.RunningState ==SyreLio.GmasScriptManager.Model.GmasScriptRunningState.Stop ||
                        runtimeModel.RunningState == SyreLio.GmasScriptManager.Model.GmasScriptRunningState.Error ||
                        toolModel.ScriptModel.CurrentCommand == null)
                    {
                        runtimeModel.CurrentCommandIndex = 0;
                        toolModel.ScriptModel.CurrentCommand = runtimeModel.GetCurrentCommand();
                    }

                    runtimeModel.RunningState = SyreLio.GmasScriptManager.Model.GmasScriptRunningState.Run;
                }
            }
        }
    }
}
