/*
 * Attach transition that, after the base status checks pass, goes on only when the application
 * status equals APP_IN_BREAKPOINT. A project that is still running keeps it waiting.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public class AttachToSteppingProjectTransition : AttachToProjectTransition
    {
        public AttachToSteppingProjectTransition(IOngoingStep nextStep)
            : base(nextStep)
        {
        }

        protected override OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            if (context.Project.AppStatus != (uint)K5Constants.Application.APP_IN_BREAKPOINT)
                return OngoingStatus.NeedToWait;
            return OngoingStatus.Continue;
        }
    }
}
