/*
 * Removes every breakpoint of the project shown on the breakpoints output page; enabled only when
 * that project has at least one breakpoint.
 */
namespace SyreLio.GmasIEC61131Programming.View.Output
{
    public class RemoveAllBreakpointsOutputIECCommand : BaseOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;
            var output = GetPageOutput(parameter) as TabPageOutputBreakpointsSimple;
            if (output == null || output.Project == null)
                return;

            // When IsProjectConnectionNoError is false, the project's breakpoint display is
            // refreshed explicitly. Accessibility is updated in every case so command states
            // follow the removal.
            output.Project.RemAllBreakpointsCrossThread(programming);
            if (!output.Project.IsProjectConnectionNoError)
                programming.FireShowAllProjectBreakpoints(output.Project);
            programming.FireUpdateAccessibility();
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;
            var output = GetPageOutput(parameter) as TabPageOutputBreakpointsSimple;
            if (output == null || output.Project == null || output.Project.Breakpoints == null)
                return false;

            return output.Project.Breakpoints.Count > 0;
        }
    }
}
