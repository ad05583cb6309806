/*
 * Compile step: saves the project, compiles it into the publisher's build output, and turns the
 * compilation result into an event and a step result. A zero is passed to the base constructor. OK
 * and UpToDate both count as success.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
	public class CompileProjectStep : OngoingStep
	{
		public CompileProjectStep() : base(0)
		{
		}

		public override bool Execute(object data)
		{
			OngoingTaskContext context = data as OngoingTaskContext;
			if (context == null || context.Project == null || context.EventPublisher == null)
			{
				return false;
			}

			context.Project.StartSaving();
			context.FireEventCrossThread(ProgrammingModelEventType.ProjectSave, context.Project);
			// Saving is started, announced and waited on, bounded by 100, before compiling, so the
			// compile follows the save request.
			context.Project.WaitForSaving(100);

			IOutputOwner outputOwner = context.EventPublisher as IOutputOwner;
			if (outputOwner != null)
			{
				switch (context.Project.CompileProject(((IOutputOwner)context.EventPublisher).OutputBuildHandle))
				{
					case CompilationResult.Failed:
						context.FireEventCrossThread(ProgrammingModelEventType.ProjectCompilationFailed);
						return false;
					case CompilationResult.OK:
						context.FireEventCrossThread(ProgrammingModelEventType.ProjectCompilationSucceeded);
						return true;
					case CompilationResult.UpToDate:
						context.FireEventCrossThread(ProgrammingModelEventType.ProjectUpToDate);
						return true;
				}
			}
			// Reached when the publisher is not an IOutputOwner or the result matches none of the
			// three cases.
			return false;
		}
	}
}
