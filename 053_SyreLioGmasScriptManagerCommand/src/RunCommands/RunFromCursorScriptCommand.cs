namespace SyreLio.GmasScriptManager.Command.RunCommands
{
    using System;
    using System.Windows.Input;
    using SyreLio.GmasScriptManager.Model;

    /// <summary>
    /// Class RunFromCursorScriptCommand.
    /// </summary>
    public class RunFromCursorScriptCommand : ICommand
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

            if (toolModel!=null)
            {
                var runtimeModel = toolModel.RuntimeModel;

                // When ChangeRuntimeTarget reports failure, the command stops without touching the
                // runtime script or its state.
                if (runtimeModel.SelectedGmasTarget != toolModel.SelectedGmasTarget)
                {
                    if (!Command.CommonFunctions.ChangeRuntimeTarget(runtimeModel, toolModel))
                    {
                        return;
                    }
                }
                else
                {
                    // The start point is the editor's current line, found by its position in the
                    // editor's script list.
                    runtimeModel.CurrentCommandIndex = toolModel.ScriptModel.CommandList.IndexOf(toolModel.ScriptModel.CurrentCommand);
                }

                toolModel.RuntimeModel.ScriptModel = toolModel.ScriptModel;
                // Execution is started by the state change alone. CommonFunctions.RunScript is not
                // called here, unlike in RunScriptCommand.
                runtimeModel.RunningState = SyreLio.GmasScriptManager.Model.GmasScriptRunningState.Run;
            }
        }
    }
}
