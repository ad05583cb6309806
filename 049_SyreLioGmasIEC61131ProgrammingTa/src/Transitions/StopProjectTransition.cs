/*
 * Decides whether the stop step must run after connecting, using the refreshed link and
 * application statuses to choose continue, wait or fail.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	/// <summary>
	/// Continues while a running, breakpoint or cycle-stepping application exists, or when another
	/// project's application is on the target.
	/// </summary>
	public class StopProjectTransition : OngoingTransition
	{
		public StopProjectTransition(IOngoingStep nextStep) : base(nextStep)
		{
		}

		public override OngoingStatus GetStatus(object data, int timeout)
		{
			OngoingTaskContext context = data as OngoingTaskContext;
			if (context == null || context.Project == null || context.EventPublisher == null)
			{
				return OngoingStatus.Failed;
			}

			// Refreshing first makes both switches read current statuses.
			context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
			switch (context.Project.ComStatus)
			{
				case (uint)K5Constants.CommunicationLinkStatus.CNX_OK:
                    switch (context.Project.AppStatus)
					{
						case (uint)K5Constants.Application.APP_IN_RUN:
						case (uint)K5Constants.Application.APP_IN_BREAKPOINT:
						case (uint)K5Constants.Application.APP_SUSPENDED:
							return OngoingStatus.Continue;
                        case (uint)K5Constants.Application.APP_STOPPED:
							// A stopped application continues only once the timeout argument is at
							// most 100: 5000 waits, 100 continues.
							if (timeout <= 100)
							{
								return OngoingStatus.Continue;
							}
							return OngoingStatus.NeedToWait;
					}
					// Any other application status on a good link falls out of the inner switch
					// and waits below.
					break;
				case (uint)K5Constants.CommunicationLinkStatus.CNX_OTHERAPP:
					return OngoingStatus.Continue;
				case (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR:
					// A communication error fails at once with a build message.
					context.PrintBuildMessage(Resources.Transitions_Communication_error_Possible_IEC_Runtime_is_not_work);
					return OngoingStatus.Failed;
			}
			// Unlisted link statuses, including CNX_NOAPP, wait here.
			return OngoingStatus.NeedToWait;
		}
	}
}
