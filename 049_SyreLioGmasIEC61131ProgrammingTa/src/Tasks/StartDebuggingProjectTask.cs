/*
 * Starts debugging the project. The graph first refreshes the project status, then either resumes
 * an application held after a breakpoint or takes the full path: compile, optional runtime start
 * and wait, connect, optional stop with confirmation, download, start suspended, then resume with
 * or without breakpoints. The graph is built by the static PrepareSteps and passed to OngoingTask.
 * This class overrides no start hook, so it does not save the project itself. Success reports
 * either a resumed breakpoint state or debugging started. Failure disconnects, forces debugging
 * off and returns to editing.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Steps;
using SyreLio.GmasIEC61131Programming.Tasks.Transitions;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;


namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public class StartDebuggingProjectTask : OngoingTask
    {
        public StartDebuggingProjectTask():base(PrepareSteps())
        {
            
        }

        /// <summary>
        ///  Creates all steps, connects them together and return the first step
        /// </summary>
        private static IOngoingStep PrepareSteps()
        {
            // All steps exist before wiring because several are reached from more than one place:
            // connectToTargetStep from compiling and from the runtime wait, and
            // downloadProjectStep from connecting and from the confirmed stop.
            var refreshProjectStatus = new RefreshProjectStatusStep();
            var resumeProjectStep = new ResumeProjectAfterBreakpointStep();
            var compileProject = new CompileProjectStep();
            var startRuntimeStep = new StartRuntimeStep();
            var waitForStartedStep = new RuntimeStartedStep();
            var connectToTargetStep = new ConnectToTargetStep();
            var stopProjectWithConfirmationStep = new StopProjectWithConfirmationStep();

            var downloadProjectStep = new DownloadProjectStep();
            var startProjectSuspendedStep = new StartProjectSuspendedStep();
            // This is a different step type from resumeProjectStep above. It is reached only after
            // breakpoints are activated on the downloaded project.
            var resumeProjectDownloadedStep = new ResumeProjectStep();
            var resumeWithoutBreakpointsStep = new ResumeProjectWithoutBreakpointsStep();
            var waitForBreakpointsStep = new ActivateBreakpointsStep();

            // The entry branch either goes to the resume-after-breakpoint step, skipping
            // compilation and download, or starts compiling.
            refreshProjectStatus.Transitions = new TransitionsList
                {
                    new ResumeProjectAfterBreakpointTransition(resumeProjectStep),
                    new CompileProjectTransition(compileProject)
                };

            // The shortcut ends here, naming no next step.
            resumeProjectStep.Transitions = new TransitionsList
                {
                    new StartDebuggingProjectTransition(null)
                };
            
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

            // Once connected, the graph either stops the application with confirmation and then
            // downloads, or downloads directly; both paths join at downloadProjectStep.
            connectToTargetStep.Transitions = new TransitionsList
                {
                    new StopProjectTransition(stopProjectWithConfirmationStep),
                    new DownloadProjectTransition(downloadProjectStep)
                };

            stopProjectWithConfirmationStep.Transitions = new TransitionsList
                {
                    new DownloadProjectTransition(downloadProjectStep)
                };

            downloadProjectStep.Transitions = new TransitionsList
                {
                    new AfterDownloadProjectTransition(startProjectSuspendedStep)
                };

            // After a suspended start, the with-breakpoints branch activates breakpoints and waits
            // for them before resuming. The without-breakpoints branch resumes at once. Both end
            // with StartDebuggingProjectTransition and a null next step.
            startProjectSuspendedStep.Transitions = new TransitionsList
                {
                    new ResumeDebugProjectWithBreakpointsTransition(waitForBreakpointsStep),
                    new ResumeDebugProjectWithoutBreakpointsTransition(resumeWithoutBreakpointsStep)
                };

            resumeWithoutBreakpointsStep.Transitions = new TransitionsList
                {
                    new StartDebuggingProjectTransition(null)
                };

            waitForBreakpointsStep.Transitions = new TransitionsList
                {
                    new WaitForBreakpointsTransition(resumeProjectDownloadedStep)
                };

            resumeProjectDownloadedStep.Transitions = new TransitionsList
                {
                    new StartDebuggingProjectTransition(null)
                };

            // The entry step is the status refresh, not compilation as in AttachToProjectTask.
            return refreshProjectStatus;
        }


        public override void OnTaskSucceeded()
        {
            if (Project != null && EventPublisher != null)
            {
                // The status is refreshed before AppStatus is compared, so the branch sees the
                // state after the steps ran.
                Project.RefreshProjectStatusCrossThread(EventPublisher);
                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);

                // At a breakpoint the stepping event is fired with 500 and "resumed" is printed.
                // Otherwise ProjectDebugging is fired. Both messages go to the runtime output
                // event type.
                if (Project.AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT )
                {
                    Project.FireProjectStatusEventSteppingEx(500);
                    Context.PrintMessage(Resources.Tasks_Application_resumed,ProgrammingModelEventType.RuntimeOutputMessage);
                }
                else
                {
                    Context.FireEventCrossThread(ProgrammingModelEventType.ProjectDebugging);
                    Context.PrintMessage(Resources.Tasks_Application_debugging_started,ProgrammingModelEventType.RuntimeOutputMessage);
                }
            }
            base.OnTaskSucceeded();
        }

        public override void OnTaskFailed()
        {
            if (Project != null && EventPublisher != null)
            {

                // The connection check lets this cleanup run no matter which step failed.
                if (Project.IsProjectConnected)
                {
                    Project.DisconnectProjectCrossThread(EventPublisher);
                }
                // Debugging is forced off and conditional points are cleared before accessibility
                // is updated and the UI returns to editing.
                Project.SetForceToStopDebugging();
                Context.FireEventCrossThread(ProgrammingModelEventType.SetConditionalPoints, false);
                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);


                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);

                // This failure text takes no project name.
                Context.PrintMessage(Resources.Tasks_Application_debugging_failed, ProgrammingModelEventType.RuntimeOutputMessage);

            }

            base.OnTaskFailed();
        }

    }
}
