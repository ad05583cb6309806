/*
 * Attaches the debugger to the project on the target. It builds a graph of steps joined by
 * transitions: compile, then either start and wait for a runtime or go straight to connecting,
 * then activate breakpoints or resume. The graph is handed to OngoingTask as its first step. The
 * start hook saves the project before calling the base hook. The success hook reports whether the
 * application is held at a breakpoint or being debugged. The failure hook disconnects and returns
 * the UI to editing.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Steps;
using SyreLio.GmasIEC61131Programming.Tasks.Transitions;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public class AttachToProjectTask : OngoingTask
    {
        /// <summary>
        /// The step graph comes from the static PrepareSteps because a base constructor argument
        /// cannot use instance members.
        /// </summary>
        public AttachToProjectTask()
            : base(PrepareSteps())
        {
        }

        /// <summary>
         ///  Creates all steps, connects them together and return the first step
         /// </summary>
        private static IOngoingStep PrepareSteps()
        {
            // Every step is created before any transitions are set, because transitions point at
            // steps declared later. For example, connectToTargetStep is the target of both the
            // compile branch and the wait-for-runtime branch.
            var compileProject = new CompileProjectStep();
            var startRuntimeStep = new StartRuntimeStep();
            var waitForStartedStep = new RuntimeStartedStep();
            var connectToTargetStep = new ConnectToTargetStep();
            var activateBreakpointsAfterAttachingStep = new ActivateBreakpointsAfterAttachingStep();
            // This has the same type as the step above but is a separate instance, so the
            // with-breakpoints and without-breakpoints branches each keep their own transition
            // list.
            var activateBreakpointsWithStepAfterAttachingStep = new ActivateBreakpointsAfterAttachingStep();
            var resumeCommandAfterAttachingStep = new ResumeProjectStep();
            // After compiling, the graph either goes through runtime start and wait or connects
            // directly. Which transition applies is decided inside the transition classes.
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

            // Once connected, AttachToProjectWithBreakpointsTransition leads to the first
            // activation step and AttachToProjectWithoutBreakpointsTransition leads to the second
            // instance.
            connectToTargetStep.Transitions = new TransitionsList
                {
                    new AttachToProjectWithBreakpointsTransition(activateBreakpointsAfterAttachingStep),
                    new AttachToProjectWithoutBreakpointsTransition(activateBreakpointsWithStepAfterAttachingStep)
                };

            // The run transition passes null as its next step. The stepping transition joins the
            // shared resume step, which the other branch also reaches.
            activateBreakpointsAfterAttachingStep.Transitions = new TransitionsList
                {
                    new WaitForBreakpointsAndRunTransition(null),
                    new WaitForBreakpointsAndSteppingTransition(resumeCommandAfterAttachingStep)
                };

            activateBreakpointsWithStepAfterAttachingStep.Transitions = new TransitionsList
                {
                    new AttachToRunProjectTransition(null),
                    new AttachToSteppingProjectTransition(resumeCommandAfterAttachingStep)
                };

            // Both stepping paths end here with a transition that names no next step.
            resumeCommandAfterAttachingStep.Transitions = new TransitionsList
                {
                    new StartDebuggingProjectTransition(null)
                };

            return compileProject;
        }

        /// <summary>
        /// The whole sequence is skipped when Project or EventPublisher is unset, but the base hook
        /// still runs.
        /// </summary>
        public override void OnTaskStarted()
        {
            if (Project != null && EventPublisher != null)
            {
                // The order is: building event, save started, save event, WaitForSaving(100),
                // saved event. The saved event therefore fires only after the wait returns.
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectBuilding);
                Project.StartSaving();
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectSave,Project);
                Project.WaitForSaving(100);
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectSaved,Project);
            }

            base.OnTaskStarted();
        }

        public override void OnTaskSucceeded()
        {
            if (Project != null && EventPublisher != null)
            {
                // The status is refreshed first so that the AppStatus check below reads the state
                // after attaching.
                Project.RefreshProjectStatusCrossThread(EventPublisher);
                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);

                // An application at a breakpoint is reported as resumed through the stepping
                // status event, which is given 500. Any other status is reported as debugging
                // started.
                if (Project.AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT)
                {
                    Project.FireProjectStatusEventSteppingEx(500);
                    Context.PrintRuntimeMessage(Resources.Tasks_Application_resumed);
                }
                else
                {
                    Context.FireEventCrossThread(ProgrammingModelEventType.ProjectDebugging);
                    Context.PrintRuntimeMessage(Resources.Tasks_Application_debugging_started);

                }
            }

            base.OnTaskSucceeded();
        }

        public override void OnTaskFailed()
        {
            if (Project != null && EventPublisher != null)
            {

                // Disconnecting only when connected lets the same cleanup serve a failure at any
                // step of the graph.
                if (Project.IsProjectConnected)
                {
                    Project.DisconnectProjectCrossThread(EventPublisher);
                }
                // Debugging is forced off and conditional points are cleared with false before the
                // UI is moved back to editing. The failure text includes the project name.
                Project.SetForceToStopDebugging();
                Context.FireEventCrossThread(ProgrammingModelEventType.SetConditionalPoints, false);

                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);

                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);

                Context.PrintMessage(string.Format(Resources.Tasks_Attachment_failed, Project.Name),ProgrammingModelEventType.RuntimeOutputMessage);

            }

            base.OnTaskFailed();
        }
    }
}
