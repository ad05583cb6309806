/*
 * Removes a breakpoint from the program named in the breakpoints output list, taking the name from
 * the text before the first colon. The breakpoint removed is that program's current
 * BreakpointContext, not something else parsed from the line.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
    public class RemoveBreakpointOutputIECCommand : BaseOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;
            var output = GetPageOutput(parameter) as TabPageOutputBreakpointsSimple;
            if (output == null || output.Project == null || output.Project.Breakpoints == null ||
                output.Project.Breakpoints.Count == 0 || output.InnerList == null)
                return;

            // Returns early when no program matches the text or the program has no breakpoint
            // context.
            var program = FindProgram(output);
            if (program == null || program.BreakpointContext == null)
                return;

            output.Project.RemBreakpoint(program.BreakpointContext);
            // Same refresh rule as remove-all, limited to this program's breakpoints.
            if (!output.Project.IsProjectConnectionNoError)
                programming.FireShowAllProgramBreakpoints(program);
            programming.FireUpdateAccessibility();
        }

        /// <summary>
        /// Trims the text and takes what comes before the first colon as the program name; for
        /// example "  Main: 12 " gives "Main". Blank text, no colon, or a colon at index 0 gives
        /// null, and an unknown name is left to Project.GetProgram.
        /// </summary>
        private static ProgramModel FindProgram(TabPageOutputBreakpointsSimple page)
        {
            string line = ListBoxEx.GetListBoxText(page.InnerList.Handle);
            if (string.IsNullOrWhiteSpace(line))
                return null;

            line = line.Trim();
            var delimterPos = line.IndexOf(':');
            if (delimterPos >= 1)
            {
                string programName = line.Substring(0, delimterPos);
                return page.Project.GetProgram(programName);
            }
            return null;
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;
            var output = GetPageOutput(parameter) as TabPageOutputBreakpointsSimple;
            if (output == null || output.Project == null || output.Project.Breakpoints == null ||
                output.Project.Breakpoints.Count == 0 || output.InnerList == null)
                return false;

            // Enabled whenever the list text is non-blank; if FindProgram still finds no program,
            // Execute does nothing.
            return !string.IsNullOrWhiteSpace(ListBoxEx.GetListBoxText(output.InnerList.Handle));
        }
    }
}
