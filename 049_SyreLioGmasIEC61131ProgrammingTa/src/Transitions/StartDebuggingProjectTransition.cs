/*
 * Start transition that also treats an application halted at a breakpoint as running, and falls
 * back to the base checks for run and cycle-stepping suspension.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	public class StartDebuggingProjectTransition : StartProjectTransition
	{
		public StartDebuggingProjectTransition(IOngoingStep nextStep)
			: base(nextStep)
		{
		}

		protected override bool IsProjectRunning(OngoingTaskContext context)
		{
			if (context.Project.AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT)
				return true;

			return base.IsProjectRunning(context);
		}
	}
}
