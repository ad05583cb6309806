/*
 * Pauses a running script. The enable check allows pausing only when the runtime is in a running
 * state and is bound to the same GMAS target the editor has selected. Execute then switches the
 * runtime's state to Pause.
 */
namespace SyreLio.GmasScriptManager.Command.RunCommands
{
    /// <summary>
    /// Class PauseScriptCommand.
    /// </summary>
    public class PauseScriptCommand : GmasScriptManagerCommand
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
            // If the editor's selected target is not the runtime's target, the command is disabled
            // whatever the running state is.
            bool canExecute = _toolModel.SelectedGmasTarget == _toolModel.RuntimeModel.SelectedGmasTarget ? SyreLio.GmasScriptManager.Model.GmasScriptRuntimeModel.IsRunningState(runningState) : false;

            CanExecuteProp = canExecute;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            var toolModel = parameter as SyreLio.GmasScriptManager.Model.GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                var runtimeModel = toolModel.RuntimeModel;
                // Execute checks the state again rather than relying on the enable flag, so a call
                // when nothing is running leaves the state unchanged.
                if (SyreLio.GmasScriptManager.Model.GmasScriptRuntimeModel.IsRunningState(runtimeModel.RunningState))
                {
                    runtimeModel.RunningState = SyreLio.GmasScriptManager.Model.GmasScriptRunningState.Pause;
                }
            }
        }
    }
}
