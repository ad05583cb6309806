/*
 * Fails when the application cannot be stopped. It continues only when the application runs in
 * debug with breakpoints set, and otherwise waits. Its wait and continue cases are the reverse of
 * StopProjectWithoutBreakpointsTransition.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	internal class StopProjectWithBreakpointsTransition : OngoingTransition
	{
		public StopProjectWithBreakpointsTransition(IOngoingStep nextStep) : base(nextStep)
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
				return OngoingStatus.NeedToWait;
			}

			return OngoingStatus.Continue;
		}
	}
}
