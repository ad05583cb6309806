using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;

namespace SyreLio.GmasScriptManager.Command.RunCommands
{
    /// <summary>
    /// Represents the stop script command that is used to stop the execution of gmas script
    /// </summary>
    public class StopScriptCommand : GmasScriptManagerCommand
    {
        #region Methods

        /// <summary>
        /// Updates the can execute state of the command
        /// </summary>
        protected override void UpdateCanExecute()
        {
            // Without a tool model there is nothing to stop, so the command stays disabled.
            if (_toolModel == null)
            {
                CanExecuteProp = false;
                return;
            }

            GmasScriptRunningState runningState = _toolModel.RuntimeModel.RunningState;
            // A run can only be stopped from the same target the runtime is running on.
            bool canExecute = _toolModel.SelectedGmasTarget == _toolModel.RuntimeModel.SelectedGmasTarget &&
                              GmasScriptRuntimeModel.IsRunningState(runningState);
            CanExecuteProp = canExecute;
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter">the parameter of the command</param>
        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;
                if (toolModel != null)
                {
                    GmasScriptRuntimeModel runtimeModel = toolModel.RuntimeModel;
                    // Each loop-on-axes step has its old target values set from the full command
                    // list before the state changes to stopped.
                    foreach (ScriptCommand scriptCommand in toolModel.RuntimeModel.ScriptModel.CommandList)
                    {
                        if (scriptCommand is LoopOnAxesCommand)
                        {
                            ((LoopOnAxesCommand)scriptCommand).SetOldTargetsValues(toolModel.RuntimeModel.ScriptModel.CommandList);
                        }
                    }
                    // The state is checked again here because Execute receives the model as a
                    // parameter, which can differ from the one CanExecute looked at.
                    bool isRunning = GmasScriptRuntimeModel.IsRunningState(runtimeModel.RunningState);
                    if (isRunning)
                    {
                        runtimeModel.RunningState = GmasScriptRunningState.Stop;
                    }
                }
            }
        }

        #endregion
    }
}
