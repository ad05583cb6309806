/*
 * Waits until the project reports that it is no longer connected, then continues. A missing
 * context, project or event publisher fails the transition at once without waiting.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public class CompileProjectTransition : OngoingTransition
    {
        public CompileProjectTransition(IOngoingStep nextStep) : base(nextStep)
        { 
        }
        public override OngoingStatus GetStatus(object data, int timeout)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return OngoingStatus.Failed;
            if (context.Project == null) return OngoingStatus.Failed;
            if (context.EventPublisher == null) return OngoingStatus.Failed;
            if (!context.Project.IsProjectNotConnected)
                return OngoingStatus.NeedToWait;
            return OngoingStatus.Continue;
        }
    }
}
