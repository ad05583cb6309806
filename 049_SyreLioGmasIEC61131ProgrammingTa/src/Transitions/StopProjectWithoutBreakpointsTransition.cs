/*
 * Fails when the application cannot be stopped. It continues unless the application runs in debug
 * with breakpoints set, in which case it waits. The refresh comes first so the stop and debug
 * flags are current.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	internal class StopProjectWithoutBreakpointsTransition : OngoingTransition
	{
		public StopProjectWithoutBreakpointsTransition(IOngoingStep nextStep) : base(nextStep)
		{
		}

		public override OngoingStatus GetStatus(object data, int timeout)
		{
			OngoingTaskContext context = data as OngoingTaskContext;
			if (context == null || context.Project == null || context.EventPublisher == null)
			{
				return OngoingStatus.Failed;
			}

			context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
			if (!context.Project.IsProjectApplicationCanBeStopped)
			{
				return OngoingStatus.Failed;
			}

			if (!(context.Project.IsProjectApplicationRunDebug && context.Project.IsProjectHaveBreakpoints()))
			{
				return OngoingStatus.Continue;
			}

			return OngoingStatus.NeedToWait;
		}
	}
}
