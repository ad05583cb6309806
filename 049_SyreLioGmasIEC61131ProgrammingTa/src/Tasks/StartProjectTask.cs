/*
 * Runs the project without debugging. The start hook saves the project first. The step graph then
 * either resumes an application held by stepping or compiles, optionally starts the runtime,
 * connects, optionally stops the running application with confirmation, downloads and starts it.
 * Success prints the started message and switches the UI to running. Failure disconnects if
 * connected, clears conditional points and returns to editing. Up to the download the graph
 * matches StartDebuggingProjectTask; after it there is one plain StartProjectStep.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Steps;
using SyreLio.GmasIEC61131Programming.Tasks.Transitions;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public class StartProjectTask : OngoingTask
    {
        public StartProjectTask():base(PrepareSteps())
        {
                        
        }
 
        /// <summary>
        ///  Creates all steps, connects them together and return the first step
        /// </summary>
        private static IOngoingStep PrepareSteps()
        {
            // Steps are created first because connectToTargetStep and downloadProjectStep are each
            // targets of two transitions.
            var refreshProjectStatus = new RefreshProjectStatusStep();
            var resumeProjectStep = new ResumeProjectStep();
            var compileProject = new CompileProjectStep();
            var startRuntimeStep = new StartRuntimeStep();
            var waitForStartedStep = new RuntimeStartedStep();
            var connectToTargetStep = new ConnectToTargetStep();
            var stopProjectWithConfirmationStep = new StopProjectWithConfirmationStep();

            var downloadProjectStep = new DownloadProjectStep();
            var startProjectStep = new StartProjectStep();

            // The resume branch goes to a plain ResumeProjectStep and then ends, so on that path
            // no compile or download step runs.
            refreshProjectStatus.Transitions = new TransitionsList
                {
                    new ResumeProjectAfterSteppingTransition(resumeProjectStep),
                    new CompileProjectTransition(compileProject)
                };

            resumeProjectStep.Transitions = new TransitionsList
                {
                    new StartProjectTransition(null)
                };

             // The graph either starts and waits for a runtime or goes straight to connecting.
             compileProject.Transitions = new TransitionsList
                {
                    new StartRuntimeTransition(startRuntimeStep),
                    new ConnectToTargetTransition(connectToTargetStep)
                };

            startRuntimeStep.Transitions = new TransitionsList
                {
                    new WaitForRuntimeTransition(waitForStartedStep)
                };

            waitForStartedStep.Transitions = new TransitionsList
                {
                    new ConnectToTargetTransition(connectToTargetStep)
                };

            // Connecting leads either to a confirmed stop followed by download, or to download
            // directly.
            connectToTargetStep.Transitions = new TransitionsList
                {
                    new StopProjectTransition(stopProjectWithConfirmationStep),
                    new DownloadProjectTransition(downloadProjectStep)
                };

            stopProjectWithConfirmationStep.Transitions = new TransitionsList
                {
                    new DownloadProjectTransition(downloadProjectStep)
                };
            // After the download, a normal start step replaces the suspended start used when
            // debugging.
            downloadProjectStep.Transitions = new TransitionsList
                {
                    new AfterDownloadProjectTransition(startProjectStep)
                };

            // Both the resume branch and the start branch end with StartProjectTransition and a
            // null next step.
            startProjectStep.Transitions = new TransitionsList
                {
                    new StartProjectTransition(null)
                };

            return refreshProjectStatus;
        }


        public override void OnTaskStarted()
        {
            // Skipped without a project or publisher. Otherwise the order is: building event, save
            // started, save event, WaitForSaving(100), saved event, then the base hook.
            if (Project != null && EventPublisher != null)
            {
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectBuilding);
                Project.StartSaving();
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectSave,Project);
                Project.WaitForSaving(100);
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectSaved, Project);
            }

            base.OnTaskStarted();
        }

        public override void OnTaskSucceeded()
        {
            if (Project != null && EventPublisher != null)
            {
                // This uses PrintBuildMessage, where the debugging tasks print to runtime output.
                Context.PrintBuildMessage(Resources.Tasks_Application_started);
                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectRunning);
            }

            base.OnTaskSucceeded();
        }

        public override void OnTaskFailed()
        {
            if (Project != null && EventPublisher != null)
            {

                // Disconnecting only when connected lets failures before or after connecting share
                // this path.
                if (Project.IsProjectConnected)
                {
                    Project.DisconnectProjectCrossThread(EventPublisher);
                }
                // Unlike the debugging tasks, this does not call SetForceToStopDebugging; it only
                // clears conditional points with false.
                Context.FireEventCrossThread(ProgrammingModelEventType.SetConditionalPoints, false);

                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);
                Context.PrintBuildMessage(Resources.Tasks_Application_start_failed);

            }

            base.OnTaskFailed();
        }

    }
}
