/*
 * Polls the project status and continues once the link reports no application. A communication
 * error prints a message and fails, and any other status keeps waiting.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	public class DisconnectFromTargetTransition : OngoingTransition
	{
		public DisconnectFromTargetTransition(IOngoingStep nextStep) : base(nextStep)
		{
		}

		public override OngoingStatus GetStatus(object data, int timeout)
		{
			OngoingTaskContext context = data as OngoingTaskContext;
			if (context == null || context.Project == null || context.EventPublisher == null)
			{
				return OngoingStatus.Failed;
			}

			// Refreshing first makes ComStatus below reflect the target's current state.
			context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
			switch (context.Project.ComStatus)
			{
				case (uint)K5Constants.CommunicationLinkStatus.CNX_NOAPP:
					return OngoingStatus.Continue;
				case (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR:
					// Unlike DownloadProjectTransition, this writes through PrintMessage with the
					// output-message event type.
					context.PrintMessage(Resources.Transitions_Communication_error, ProgrammingModelEventType.OutputMessage);
					return OngoingStatus.Failed;
				default:
					return OngoingStatus.NeedToWait;
			}
		}
	}
}
