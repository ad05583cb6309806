/*
 * Starts the application in one of four ways chosen by two project flags: CycleSteppingMode picks
 * the cycle-by-cycle calls, and LoadRetainVariables picks warm over cold. A build message first
 * names the chosen mode.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
	public class StartProjectStep : BaseStartProjectStep
	{
		protected override bool StartApplication(OngoingTaskContext context)
		{
			context.PrintBuildMessage(string.Format(Resources.Steps_Application_will_be_started_with,
				context.Project.CycleSteppingMode ? Resources.Steps_in_Cycle_Stepping_Mode : string.Empty,
				context.Project.LoadRetainVariables ? Resources.Steps_with : Resources.Steps_without));

			if (context.Project.CycleSteppingMode)
			{
				if (!context.Project.LoadRetainVariables)
				{
					return context.Project.StartApplicationColdCycleByCycleThreadSafe(context.EventPublisher);
				}
				{
					return context.Project.StartApplicationWarmCycleByCycleThreadSafe(context.EventPublisher);
				}
			}

			if (!context.Project.LoadRetainVariables)
			{
				return context.Project.StartApplicationColdThreadSafe(context.EventPublisher);
			}
			{
				return context.Project.StartApplicationWarmThreadSafe(context.EventPublisher);
			}
		}
	}
}
