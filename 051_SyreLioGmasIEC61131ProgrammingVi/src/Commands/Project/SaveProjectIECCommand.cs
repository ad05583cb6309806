namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;
    using SyreLio.Controller.Command;

    /// <summary>
    /// SaveProjectCommand Class.
    /// </summary>
    public class SaveProjectIECCommand : BaseCommandEx
    {
        #region BaseCommandEx members

        /// <summary>
        /// Executes logic.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        public override void Execute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return;
            }

            // If the parameter carries no project, the active project is used.
            var prj = this.GetProjectModel(parameter);
            if (prj == null)
            {
                prj = tool.ActiveProject;
                if (prj == null)
                {
                    return;
                }
            }

            // Read-only projects cannot be saved in place, so the save is redirected to the
            // copy-to-folder command when that command is registered.
            if (prj.ReadOnly)
            {
                var rawCommand = CommandRepository.Instance.GetCommand(typeof(SaveProjectAsDirIECCommand));
                if (rawCommand != null)
                {
                    rawCommand.Execute(parameter);
                    return;
                }
            }
            else
            {
                // This is reached only for writable projects.
                tool.FireProjectSave(prj);
            }
        }

        /// <summary>
        /// Determines whether a command can be executed in its current state.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>True if this command can be exectued otherwise false.</returns>
        public override bool CanExecute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }

            var prj = this.GetProjectModel(parameter);
            if (prj == null)
            {
                prj = tool.ActiveProject;
                if (prj == null)
                {
                    return false;
                }
            }

            // Saving requires an open project.
            if (!prj.IsProjectOpened)
            {
                return false;
            }

            // The connection check is made on the resolved project.
            return prj.IsProjectNotConnected;
        }
        #endregion
    }
}
