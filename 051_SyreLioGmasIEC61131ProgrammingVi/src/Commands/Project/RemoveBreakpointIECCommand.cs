/*
 * Removes the breakpoint attached to the program given by the command parameter, reading the
 * breakpoint context from a different place depending on the program language. Execute resolves
 * the tool, the project and the program from the parameter. A non-ST program's BreakpointContext
 * is removed from the project returned by GetProjectModelEx. An ST program instead goes through
 * GetProgramContainer and uses the container's own project and program. In both branches
 * FireShowAllProgramBreakpoints is raised only when IsProjectConnectionNoError is false.
 * CanExecute uses the same language split, and it also requires a non-Release project with at
 * least one breakpoint.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;

    /// <summary>
    /// RemoveBreakpointCommand Class.
    /// </summary>
    public class RemoveBreakpointIECCommand : BaseCommandEx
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

            var prj = this.GetProjectModelEx(parameter);
            if (prj == null)
            {
                return;
            }

            var program = this.GetProgramModelEx(parameter);
            if (program == null)
            {
                return;
            }

            // Non-ST programs use the context of the program from GetProgramModelEx; ST programs
            // take the else branch, where project and program both come from the container.
            if (program.ProgramLanguage != ProgramLanguage.ST)
            {
                prj.RemBreakpoint(program.BreakpointContext);

                // Only a project whose IsProjectConnectionNoError is false gets the breakpoint
                // list re-shown for this program.
                if (!prj.IsProjectConnectionNoError)
                {
                    tool.FireShowAllProgramBreakpoints(program);
                }
            }
            else
            {
                var programContainer = this.GetProgramContainer(parameter);
                // Any missing link in the container chain ends Execute silently, which also skips
                // the FireUpdateAccessibility call at the end.
                if (programContainer == null || programContainer.Project == null || programContainer.Program == null || programContainer.Program.BreakpointContext == null)
                {
                    return;
                }

                // The removal targets the container's project, which is not necessarily the object
                // GetProjectModelEx returned above.
                programContainer.Project.RemBreakpoint(programContainer.Program.BreakpointContext);

                if (!programContainer.Project.IsProjectConnectionNoError)
                {
                    tool.FireShowAllProgramBreakpoints(programContainer.Program);
                }
            }

            // Reached by both branches unless the ST container check returned early.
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

            var prj = this.GetProjectModelEx(parameter);
            // The command stays disabled when the project has no breakpoints or is a Release
            // configuration.
            if (prj == null || prj.Breakpoints == null || prj.Breakpoints.Count == 0 || prj.ProjectConfiguration == ProjectConfiguration.Release)
            {
                return false;
            }

            var program = this.GetProgramModelEx(parameter);
            if (program == null)
            {
                return false;
            }

            if (program.ProgramLanguage != ProgramLanguage.ST)
            {
                // A non-ST program enables the command only when its context exists and actually
                // holds a breakpoint.
                return program.BreakpointContext != null && program.BreakpointContext.Breakpoint != null;
            }

            // ST programs are judged on the container's program, as in Execute, while the
            // breakpoint count and Release checks above were made on the GetProjectModelEx
            // project.
            var programContainer = this.GetProgramContainer(parameter);
            if (programContainer == null || programContainer.Program == null)
            {
                return false;
            }

            return programContainer.Program.BreakpointContext != null && programContainer.Program.BreakpointContext.Breakpoint != null;
        }

        #endregion
    }
}
