/*
 * Builds and downloads the project by wiring eight steps into a graph and handing the first one,
 * the compile step, to the base task. From compile, the chain either starts the runtime and waits
 * for it or goes straight to connecting. It then may stop the running application, downloads, may
 * stop again, and ends at a disconnect step. The start, success and failure hooks wrap the run
 * with access and editing events and build messages before calling the base hooks.
 */
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Steps;
using SyreLio.GmasIEC61131Programming.Tasks.Transitions;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
	public class BuildProjectTask : OngoingTask
	{
		public BuildProjectTask()
			: base(PrepareSteps())
		{
		}

		private static IOngoingStep PrepareSteps()
		{
			CompileProjectStep compileProject = new CompileProjectStep();
			StartRuntimeStep startRuntime = new StartRuntimeStep();
			RuntimeStartedStep runtimeStarted = new RuntimeStartedStep();
			ConnectToTargetStep connectToTarget = new ConnectToTargetStep();
			StopProjectWithConfirmationStep stopProject = new StopProjectWithConfirmationStep();
			DownloadProjectStep downloadProject = new DownloadProjectStep();
			StopProjectWithoutBreakpointsStep stopProjectWithoutBreakpoints = new StopProjectWithoutBreakpointsStep();
			DisconnectFromAnyTargetStep disconnect = new DisconnectFromAnyTargetStep();

			// Compile can lead either to starting the runtime or directly to connecting.
			compileProject.Transitions = new TransitionsList
			{
				new StartRuntimeTransition(startRuntime),
				new ConnectToTargetTransition(connectToTarget)
			};
			startRuntime.Transitions = new TransitionsList
			{
				new WaitForRuntimeTransition(runtimeStarted)
			};
			runtimeStarted.Transitions = new TransitionsList
			{
				new ConnectToTargetTransition(connectToTarget)
			};
			connectToTarget.Transitions = new TransitionsList
			{
				new StopProjectTransition(stopProject),
				new DownloadProjectTransition(downloadProject)
			};
			stopProject.Transitions = new TransitionsList
			{
				new DownloadProjectTransition(downloadProject)
			};
			// After download, the graph either stops the application again or disconnects
			// directly.
			downloadProject.Transitions = new TransitionsList
			{
				new StopAfterDownloadProjectTransition(stopProjectWithoutBreakpoints),
				new DisconnectAfterDownloadProjectTransition(disconnect)
			};
			stopProjectWithoutBreakpoints.Transitions = new TransitionsList
			{
				new DisconnectFromTargetTransition(disconnect)
			};
			// Null transitions leave disconnect with no way onward, making it the last step.
			disconnect.Transitions = null;

			return compileProject;
		}

		public override void OnTaskStarted()
		{
			// Without a project or publisher, only the base hook runs.
			if (Project != null && EventPublisher != null)
			{
				Context.FireEventCrossThread(ProgrammingModelEventType.AccessDenied);

				Project.StartSaving();
				Context.FireEventCrossThread(ProgrammingModelEventType.ProjectSave, Project);
				Project.WaitForSaving(100);

				Context.FireEventCrossThread(ProgrammingModelEventType.ProjectBuilding, Project);
			}
			base.OnTaskStarted();
		}

		public override void OnTaskSucceeded()
		{
			if (Project != null && EventPublisher != null)
			{
				// Disconnects only if still connected, then restores the access and editing state.
				if (Project.IsProjectConnected)
				{
					Project.DisconnectProjectCrossThread(EventPublisher);
				}
				Context.FireEventCrossThread(ProgrammingModelEventType.AccessAllowed);
				Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);
				Context.PrintBuildMessage(Resources.Tasks_Build_successful);
			}
			base.OnTaskSucceeded();
		}

		public override void OnTaskFailed()
		{
			if (Project != null && EventPublisher != null)
			{
				// Same cleanup as on success; only the closing build message differs.
				if (Project.IsProjectConnected)
				{
					Project.DisconnectProjectCrossThread(EventPublisher);
				}
				Context.FireEventCrossThread(ProgrammingModelEventType.AccessAllowed);
				Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);
				Context.PrintBuildMessage(Resources.Tasks_Build_failed);
			}
			base.OnTaskFailed();
		}
	}
}
