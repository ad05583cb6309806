/*
 * Runs the script one line at a time. UpdateCanExecute enables stepping when the target is
 * connected and operational, the script has lines, at most one line is selected, and the runtime
 * is stopped or bound to another target. Execute repeats the gating through CanExecute and moves
 * the runtime to the editor's target if needed. It then attaches the editor's script, makes the
 * first line current when nothing is selected, and sets the runtime state to Step.
 */
namespace SyreLio.GmasScriptManager.Command.RunCommands
{
    /// <summary>
    /// Class StepScriptCommand.
    /// </summary>
    public class StepScriptCommand : GmasScriptManagerCommand
    {
        /// <summary>
        /// Updates the can execute.
        /// </summary>
        protected override void UpdateCanExecute()
        {
            if (_toolModel == null)
            {
                CanExecuteProp = false;
                return;
            }

            bool isOperational = _toolModel.SelectedTarget != null &&
                                _toolModel.SelectedTarget.Connected &&
                                (_toolModel.SelectedTarget as SyreLio.Target.Model.TargetDevices.MaestroTargetModel).IsOperationalMode;

            int commandCount = _toolModel.ScriptModel.CommandList.Count;
            int selectedCommands = 0;
            if (_toolModel.ScriptModel.SelectedCommands != null)
            {
                selectedCommands = _toolModel.ScriptModel.SelectedCommands.Count;
            }

            SyreLio.GmasScriptManager.Model.GmasScriptRunningState runningState = _toolModel.RuntimeModel.RunningState;
            bool isStopped = _toolModel.SelectedGmasTarget == _toolModel.RuntimeModel.SelectedGmasTarget ? SyreLio.GmasScriptManager.Model.GmasScriptRuntimeModel.IsStoppedState(runningState) : true;
            // The check selectedCommands < 2 allows zero or one selected line; for example, three
            // selected lines disable stepping even when the runtime is stopped.
            CanExecuteProp = isOperational && (commandCount > 0) && (selectedCommands < 2) && isStopped;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                var toolModel = parameter as SyreLio.GmasScriptManager.Model.GmasScriptManagerToolModel;
                if (toolModel != null)
                {
                    var runtimeModel = toolModel.RuntimeModel;
                    if (runtimeModel.SelectedGmasTarget != toolModel.SelectedGmasTarget)
                    {
                        if (!CommonFunctions.ChangeRuntimeTarget(runtimeModel, toolModel))
                        {
                            return;
                        }
                    }

                    toolModel.RuntimeModel.ScriptModel = toolModel.ScriptModel;
                    var scriptModel = toolModel.ScriptModel;
                    
                    bool isEnable = toolModel.SelectedTarget.Connected;
                    // Here the stopped check reads the runtime's state directly, without the
                    // exception that UpdateCanExecute makes for a different target.
                    bool isStopped = SyreLio.GmasScriptManager.Model.GmasScriptRuntimeModel.IsStoppedState(runtimeModel.RunningState);

                    int commands = scriptModel.CommandList.Count;
                    int selectedCommands = 0;
                    if (scriptModel.SelectedCommands != null)
                    {
                        selectedCommands = scriptModel.SelectedCommands.Count;
                    }

                    // With no selection, the editor's current line becomes the first line of the
                    // script; the count check keeps an empty list from being indexed.
                    if (selectedCommands == 0 && scriptModel.CommandList != null && scriptModel.CommandList.Count > 0)
                    {
                        scriptModel.CurrentCommand = scriptModel.CommandList[0];
                    }

                    // Step is only requested when all three conditions hold; otherwise Execute
                    // ends with the script attached and perhaps the current line moved, but with
                    // the running state unchanged.
                    if (isEnable && (selectedCommands < 2) && isStopped)
                    {
                        runtimeModel.RunningState = SyreLio.GmasScriptManager.Model.GmasScriptRunningState.Step;
                    }
                }
            }
        }
    }
}
