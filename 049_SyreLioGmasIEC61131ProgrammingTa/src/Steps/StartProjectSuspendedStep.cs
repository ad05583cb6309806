/*
 * Always starts the application cycle-by-cycle, warm when LoadRetainVariables is set and cold
 * otherwise. The printed message still reflects CycleSteppingMode, although that flag does not
 * choose the call here.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
	public class StartProjectSuspendedStep : BaseStartProjectStep
	{
		protected override bool StartApplication(OngoingTaskContext context)
		{
			context.PrintBuildMessage(string.Format(Resources.Steps_Application_will_be_started_with,
				context.Project.CycleSteppingMode ? Resources.Steps_in_Cycle_Stepping_Mode : string.Empty,
				context.Project.LoadRetainVariables ? Resources.Steps_with : Resources.Steps_without));

			if (!context.Project.LoadRetainVariables)
			{
				return context.Project.StartApplicationColdCycleByCycleThreadSafe(context.EventPublisher);
			}
			{
				return context.Project.StartApplicationWarmCycleByCycleThreadSafe(context.EventPublisher);
			}
		}
	}
}
