using SyreLio.Core.WPF;
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Adds a breakpoint at the current editor position. For SFC programs, the breakpoint
    /// context comes from the program container instead of the program model.
    /// </summary>
    public class AddBreakpointIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            ProjectModel project = GetProjectModelEx(parameter);
            if (project == null)
                return;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null)
                return;                    

            if (program.ProgramLanguage != ProgramLanguage.SFC)
            {
                project.AddBreakpoint(BreakpointType.Breakpoint, program.BreakpointContext);
                // The program's breakpoints are shown only when the connection reports a problem,
                // so the user can still see the breakpoint that was set.
                if (!project.IsProjectConnectionNoError)
                    programming.FireShowAllProgramBreakpoints(program);
            }
            else
            {
                ProgramContainer pc = GetProgramContainer(parameter);
                if (pc == null|| pc.Project == null || pc.Program == null || pc.Program.BreakpointContext == null)
                    return ;

                pc.Project.AddBreakpoint(BreakpointType.Breakpoint, pc.Program.BreakpointContext);
                if (!pc.Project.IsProjectConnectionNoError)
                    programming.FireShowAllProgramBreakpoints(pc.Program);
            }
            // Accessibility is refreshed because the breakpoint count decides whether this command
            // stays enabled.
            programming.FireUpdateAccessibility();
        }

        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            ProjectModel project = GetProjectModelEx(parameter);
            // New breakpoints are refused once 16 exist, and Release projects do not support them.
            // The check is for exactly 16, so a count above 16 is not blocked.
            if (project == null || project.Breakpoints == null || project.Breakpoints.Count == 16 ||
                project.ProjectConfiguration == ProjectConfiguration.Release)
                return false;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null) 
                return false;

            // For languages other than SFC, the program's own breakpoint context must be valid.
            if (program.ProgramLanguage != ProgramLanguage.SFC)
                return program.BreakpointContext != null && program.BreakpointContext.IsValid;
            ProgramContainer pc = GetProgramContainer(parameter);
            
            if (pc == null || pc.Program == null) 
                return false;

            return pc.Program.BreakpointContext != null && pc.Program.BreakpointContext.IsValid;
        }
    }
}
