/*
 * Starts a full script run. UpdateCanExecute enables it only when the selected target is connected
 * and in operational mode, the script has at least one line, and the runtime is stopped if it is
 * bound to the editor's target. Execute checks that flag, hands the editor's script to the
 * runtime, switches the runtime to the editor's target when they differ, and starts the run
 * through CommonFunctions.RunScript.
 */
namespace SyreLio.GmasScriptManager.Command.RunCommands
{
    /// <summary>
    /// Class RunScriptCommand.
    /// </summary>
    public class RunScriptCommand : GmasScriptManagerCommand
    {
        /// <summary>
        /// Updates the can execute.
        /// </summary>
        protected override void UpdateCanExecute()
        {
            if (_toolModel == null)
            {
                this.CanExecuteProp = false;
                return;
            }

            SyreLio.GmasScriptManager.Model.GmasScriptRunningState runningState = _toolModel.RuntimeModel.RunningState;
            // When the runtime's target differs from the editor's, the runtime's state does not
            // block the run; for example, target A running while target B is selected still gives
            // true here.
            bool canExecute = _toolModel.RuntimeModel.SelectedGmasTarget == _toolModel.SelectedGmasTarget ? SyreLio.GmasScriptManager.Model.GmasScriptRuntimeModel.IsStoppedState(runningState) : true;
            int commandCount = _toolModel.ScriptModel.CommandList.Count;
            bool isOperational = _toolModel.SelectedTarget != null &&
                                _toolModel.SelectedTarget.Connected &&
                                (_toolModel.SelectedTarget as SyreLio.Target.Model.TargetDevices.MaestroTargetModel).IsOperationalMode;

            CanExecuteProp = isOperational && (commandCount > 0) && canExecute;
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
                    // The runtime receives the editor's script before any target switch, so it
                    // stays attached even when ChangeRuntimeTarget fails and the method returns
                    // early.
                    toolModel.RuntimeModel.ScriptModel = toolModel.ScriptModel;

                    var runtimeModel = toolModel.RuntimeModel;
                    if (runtimeModel.SelectedGmasTarget != toolModel.SelectedGmasTarget)
                    {
                        if (!CommonFunctions.ChangeRuntimeTarget(runtimeModel, toolModel))
                        {
                            return;
                        }
                    }

                    toolModel.IsRunning = true;

                    CommonFunctions.RunScript(toolModel.RuntimeModel);
                }
            }
        }
    }
}
