/*
 * Attach transition that, after the base status checks pass, goes on only while the application
 * status equals APP_IN_RUN. A project halted at a breakpoint keeps it waiting.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public class AttachToRunProjectTransition : AttachToProjectTransition
    {
        public AttachToRunProjectTransition(IOngoingStep nextStep)
            : base(nextStep)
        {
        }

        protected override OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            if (context.Project.AppStatus != (uint)K5Constants.Application.APP_IN_RUN)
                return OngoingStatus.NeedToWait;
            return OngoingStatus.Continue;
        }
    }
}
