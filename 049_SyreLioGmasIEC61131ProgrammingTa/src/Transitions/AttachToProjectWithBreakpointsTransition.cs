/*
 * Attach transition that, once the project is running or at a breakpoint, goes on only if the
 * project holds at least one breakpoint. Otherwise it keeps waiting, and a null breakpoint list
 * counts as zero.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public class AttachToProjectWithBreakpointsTransition : AttachToProjectTransition
    {
        public AttachToProjectWithBreakpointsTransition(IOngoingStep nextStep)
            : base(nextStep)
        {
        }

        protected override OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            int count = (context.Project.Breakpoints != null ? context.Project.Breakpoints.Count : 0);
            if (count > 0)
                return OngoingStatus.Continue;
            return OngoingStatus.NeedToWait;
        }
    }
}
