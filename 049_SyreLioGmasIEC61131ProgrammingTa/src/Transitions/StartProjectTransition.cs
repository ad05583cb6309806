/*
 * Waits until the started application is seen running. With a good link it continues once
 * IsProjectRunning agrees; a communication error prints a message and fails; any other status
 * waits. IsProjectRunning is virtual, so subclasses can widen what counts as running.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	public class StartProjectTransition : OngoingTransition
	{
		public StartProjectTransition(IOngoingStep nextStep)
			: base(nextStep)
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
			switch (context.Project.ComStatus)
			{
				case (uint)K5Constants.CommunicationLinkStatus.CNX_OK:
					if (!IsProjectRunning(context))
					{
						// A good link with the application not yet running is a wait, not a
						// failure.
						return OngoingStatus.NeedToWait;
					}
					return OngoingStatus.Continue;
				case (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR:
					context.PrintMessage(Resources.Transitions_Communication_error_Possible_IEC_Runtime_is_not_work, ProgrammingModelEventType.OutputMessage);
					return OngoingStatus.Failed;
				default:
					return OngoingStatus.NeedToWait;
			}
		}

		protected virtual bool IsProjectRunning(OngoingTaskContext context)
		{
			// With CycleSteppingMode set, APP_SUSPENDED counts as running; without it, only
			// APP_IN_RUN does.
			if (context.Project.CycleSteppingMode && (context.Project.AppStatus == (uint)K5Constants.Application.APP_SUSPENDED))
				return true;
			
			return (context.Project.AppStatus == (uint)K5Constants.Application.APP_IN_RUN);
		}
	}
}
