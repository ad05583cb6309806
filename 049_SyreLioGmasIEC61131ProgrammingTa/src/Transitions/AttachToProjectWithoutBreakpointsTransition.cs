/*
 * Attach transition that, once the project is running or at a breakpoint, goes on only when the
 * project holds no breakpoints, with a null list counting as none. Otherwise it keeps waiting.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public class AttachToProjectWithoutBreakpointsTransition : AttachToProjectTransition
    {
        public AttachToProjectWithoutBreakpointsTransition(IOngoingStep nextStep)
            : base(nextStep)
        {
        }

        protected override OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            int count = (context.Project.Breakpoints != null ? context.Project.Breakpoints.Count : 0);
            if (count == 0)
                return OngoingStatus.Continue;
            return OngoingStatus.NeedToWait;
        }
    }
}
