/*
 * Clears every breakpoint of the current project through its project model, then asks the
 * programming model to refresh command accessibility.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class RemoveAllBreakpointsIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel vm = GetProgrammingModel(parameter);

            if (vm == null)
            {
                return;
            }

            ProjectModel project = GetProjectModelEx(parameter);

            if (project == null)
            {
                return;
            }

            // Accessibility is refreshed after the removal so that this command, whose CanExecute
            // needs a non-empty breakpoint list, can disable itself.
            project.RemAllBreakpointsCrossThread(vm);
            vm.FireUpdateAccessibility();
        }

        public override bool CanExecute(object parameter)
        {
            ProgrammingModel vm = GetProgrammingModel(parameter);

            if (vm == null)
            {
                return false;
            }

            ProjectModel project = GetProjectModelEx(parameter);

            // The command is disabled when the breakpoint list is null or empty, because there is
            // nothing to remove.
            if (project == null || project.Breakpoints == null || project.Breakpoints.Count == 0)
            {
                return false;
            }

            return true;
        }
    }
}
