/*
 * Lets the download step run once the refreshed link status shows no application on the target. A
 * communication error prints a build message and fails, and any other status keeps waiting.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	public class DownloadProjectTransition : OngoingTransition
	{
		public DownloadProjectTransition(IOngoingStep nextStep) : base(nextStep)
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
				case (uint)K5Constants.CommunicationLinkStatus.CNX_NOAPP:
					return OngoingStatus.Continue;
				case (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR:
					context.PrintBuildMessage(Resources.Transitions_Communication_error_Possible_IEC_Runtime_is_not_work);
					return OngoingStatus.Failed;
				// Statuses such as CNX_OK or CNX_OTHERAPP land here, so polling goes on until one
				// of the two cases above appears.
				default:
					return OngoingStatus.NeedToWait;
			}
		}
	}
}
