namespace SyreLio.GmasScriptManager.Command.RunCommands
{
    using System;
    using System.Windows.Input;
    using SyreLio.GmasScriptManager.Model;

    /// <summary>
    /// Class RestartRunScriptCommand.
    /// </summary>
    public class RestartRunScriptCommand : ICommand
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
        /// Handles the ResetCompletedEvent event of the runtimeModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void runtimeModel_ResetCompletedEvent(object sender, EventArgs e)
        {
            GmasScriptRuntimeModel runtimeModel = sender as GmasScriptRuntimeModel;
            if (runtimeModel != null)
            {
                // The handler detaches itself before running. Otherwise every restart would leave
                // one more subscription, and a later reset would start the script again.
                runtimeModel.ResetCompletedEvent -= new EventHandler(runtimeModel_ResetCompletedEvent);
                Command.CommonFunctions.RunScript(runtimeModel);
            }
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            var toolModel = parameter as SyreLio.GmasScriptManager.Model.GmasScriptManagerToolModel;
            if (toolModel!=null)
            {
                var runtimeModel = toolModel.RuntimeModel;
                
                // Paused also counts here, so a paused script can be restarted. In any other
                // state, restart does nothing.
                bool isRunning = GmasScriptRuntimeModel.IsRunningState(runtimeModel.RunningState) || runtimeModel.RunningState == GmasScriptRunningState.Pause;
                if (isRunning)
                {
                    // The handler is attached before the state changes, so it is already in place
                    // if the reset completes while the new state is being set.
                    runtimeModel.ResetCompletedEvent += new EventHandler(runtimeModel_ResetCompletedEvent);
                    runtimeModel.RunningState = GmasScriptRunningState.Stop;
                }
            }
        }
    }
}
