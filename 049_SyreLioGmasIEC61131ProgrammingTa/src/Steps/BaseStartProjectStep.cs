/*
 * Shared start step: Execute checks the task context, then fires the debugging-enable event twice
 * across threads, first with false and then with true. It then asks the subclass to start the
 * application on the target. When that start fails, it prints a build message naming the project
 * and the target address and fails the step.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
	public abstract class BaseStartProjectStep : OngoingStep
	{
		protected BaseStartProjectStep()
			: base(5000)
		{
		}

		public override bool Execute(object data)
		{
			OngoingTaskContext context = data as OngoingTaskContext;
			// If any of these is missing, the step fails before any event fires.
			if (context == null || context.Project == null || context.EventPublisher == null)
			{
				return false;
			}

			context.FireEventCrossThread(ProgrammingModelEventType.EnableDebuggingProject, false);
			context.FireEventCrossThread(ProgrammingModelEventType.EnableDebuggingProject, true);

			if (!StartApplication(context))
			{
				context.PrintBuildMessage(string.Format(Resources.Steps_Application_can_not_be_started_on_the_Target, context.Project.Name, context.Project.TargetAddress));
				return false;
			}

			return true;
		}

		protected abstract bool StartApplication(OngoingTaskContext context);
	}
}
