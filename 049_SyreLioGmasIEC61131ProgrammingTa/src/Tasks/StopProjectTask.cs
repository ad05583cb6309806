/*
 * Stops the application and disconnects from the target. The graph first forces debugging off,
 * then stops either with breakpoints, waiting on them, or without breakpoints. Both branches end
 * at the same disconnect step, which has no transitions. The start hook announces the stop with
 * the project name. Success and failure both reset the step position and return the UI to editing;
 * failure also disconnects if a connection is still open.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Steps;
using SyreLio.GmasIEC61131Programming.Tasks.Transitions;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public class StopProjectTask : OngoingTask
    {
        public StopProjectTask()
            : base(PrepareSteps())
        {
        }



        /// <summary>
        ///  Creates all steps, connects them together and return the first step
        /// </summary>
        private static IOngoingStep PrepareSteps()
        {
            // Both stop branches converge on one disconnect step.
            var forceToStopDebugging = new ForceToStopDebuggingStep();
            var stopProjectNoBreakPoints = new StopProjectWithoutBreakpointsStep();
            var stopProjectWithBreakpointsStep = new StopProjectWithBreakpointsStep();
            var disconnectFromTargetStep = new DisconnectFromTargetWithoutBreakpointsStep();

            
            // The first step branches on breakpoints, to the with-breakpoints stop or the plain
            // stop.
            forceToStopDebugging.Transitions = new TransitionsList
                {
                    new StopProjectWithBreakpointsTransition(stopProjectWithBreakpointsStep),
                    new StopProjectWithoutBreakpointsTransition(stopProjectNoBreakPoints)
                };

            // With breakpoints, disconnection comes only through WaitForBreakpointsTransition.
            stopProjectWithBreakpointsStep.Transitions = new TransitionsList
                {
                    new WaitForBreakpointsTransition(disconnectFromTargetStep)
                };


            stopProjectNoBreakPoints.Transitions = new TransitionsList
                {
                    new DisconnectFromTargetTransition(disconnectFromTargetStep)
                };

            // A null transition list leaves nothing after the disconnect.
            disconnectFromTargetStep.Transitions=null;

            return forceToStopDebugging;
        }

        public override void OnTaskStarted()
        {
            if (Project!=null && EventPublisher != null)
            {
                // UpdateAccessibility fires here as well as at the end, so the controls change as
                // soon as the stop begins.
                Context.PrintRuntimeMessage(string.Format(Resources.Tasks_Project_was_forced_to_begin_stop_sequence, Project.Name));
                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);
            }

            base.OnTaskStarted();
        }

        public override void OnTaskSucceeded()
        {
            if(Project!=null && EventPublisher!=null)
            {
                Context.PrintRuntimeMessage(Resources.Tasks_Application_stopped);
                // The step position is reset after the stop succeeds.
                Project.FireProjectStatusEventResetStepPos();
                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);

                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);
            }

            base.OnTaskSucceeded();
        }

        public override void OnTaskFailed()
        {

            if (Project != null && EventPublisher != null)
            {
                // The possibly-stopped message is printed before any cleanup, and disconnection
                // happens only if a connection remains.
                Context.PrintRuntimeMessage(Resources.Tasks_Application_possibly_stopped);

                if (Project.IsProjectConnected)
                {
                    Project.DisconnectProjectCrossThread(EventPublisher);
                }
                
                // As on success, the step position is reset and the UI returns to editing even
                // though the stop failed.
                Project.FireProjectStatusEventResetStepPos();
                Context.FireEventCrossThread(ProgrammingModelEventType.UpdateAccessibility);
                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);

                Context.FireEventCrossThread(ProgrammingModelEventType.ProjectEditing);

            }
            base.OnTaskFailed();
        }
    }
}
