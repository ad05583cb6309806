/*
 * Removes a program from its project after a confirmation naming both the program and the project.
 * Execute resolves the tool, the program from GetProgramModel and the program's project, and
 * returns quietly if any of them is missing. It stops when the user declines. On a positive answer
 * it raises FireRemoveProjectsItem for the program and then FireUpdateAccessibility. CanExecute
 * enables the command only when the program's project exists, is writable and reports
 * IsProjectNotConnected.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;
    using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

    /// <summary>
    /// RemoveProgramIECCommand Class.
    /// </summary>
    public class RemoveProgramIECCommand : BaseCommandEx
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

            // GetProgramModel is used here, unlike the breakpoint command, which resolves programs
            // through GetProgramModelEx.
            var program = this.GetProgramModel(parameter);
            if (program == null)
            {
                return;
            }

            // The project is needed in Execute for its name in the question text.
            var project = program.Project;
            if (project == null)
            {
                return;
            }

            // The format arguments are the program name first and the project name second.
            var message = string.Format(Resources.RemoveProgramIECCommand_Execute_Do_you_really_want_to_remove_Program, program.Name, project.Name);
            var result = MessageModelHelper.ShowQuestionMessage(message, Resources.RemoveProgramIECCommand_Execute_Remove_Program);

            if (!result)
            {
                return;
            }

            // The program object itself is handed to the tool for removal, followed by an
            // accessibility refresh.
            tool.FireRemoveProjectsItem(program);
            tool.FireUpdateAccessibility();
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

            var program = this.GetProgramModel(parameter);
            if (program == null)
            {
                return false;
            }

            var project = program.Project;
            // Both a missing project and a read-only one disable the command before the connection
            // state is consulted.
            if (project == null || project.ReadOnly)
            {
                return false;
            }

            return project.IsProjectNotConnected;
        }

        #endregion
    }
}
