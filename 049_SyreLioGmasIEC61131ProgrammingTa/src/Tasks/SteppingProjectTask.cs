/*
 * Shared behaviour for the stepping commands. Subclasses pass a one-step graph and a title. Before
 * the step runs, this class resets the step position. Afterwards it refreshes the application
 * status and raises a debugging or stepping event, or prints the status when it is none of the
 * expected ones.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public abstract class SteppingProjectTask : OngoingTask
    {

        /// <summary>
        /// Used only in the Tasks_Application_status_after message, on an unexpected status or on
        /// failure.
        /// </summary>
        public abstract string TaskTitle { get; }

        protected SteppingProjectTask(IOngoingStep firstStep)
            : base(firstStep)
        {

        }


        public override void OnTaskStarted()
        {
            if (Project != null && EventPublisher != null)
            {
                // The previous step position is cleared before the new step runs.
                Project.FireProjectStatusEventResetStepPos();
            }

            base.OnTaskStarted();
        }

        public override void OnTaskSucceeded()
        {

            if (Project != null && EventPublisher != null)
            {
                // The status is refreshed before the switch so it reflects the state after
                // stepping.
                Project.RefreshProjectStatusCrossThread(EventPublisher);
                // Run raises ProjectDebugging with null. Breakpoint and suspended both raise
                // ProjectStepping with SetStepPos and an empty string. Any other status prints the
                // title, for example "step into", with the parsed status.
                switch (Project.AppStatus)
                {
                    case (uint)K5Constants.Application.APP_IN_RUN:
                        EventPublisher.FireProgrammingModelEventCrossThread(ProgrammingModelEventType.ProjectDebugging, null, true);
                        break;

                    case (uint)K5Constants.Application.APP_IN_BREAKPOINT:
                        EventPublisher.FireProgrammingModelEventCrossThread(ProgrammingModelEventType.ProjectStepping, new DebuggingParams(DebuggingEvent.SetStepPos, string.Empty), true);
                        break;

                    case (uint)K5Constants.Application.APP_SUSPENDED:
                        EventPublisher.FireProgrammingModelEventCrossThread(ProgrammingModelEventType.ProjectStepping, new DebuggingParams(DebuggingEvent.SetStepPos, string.Empty), true);
                        break;

                    default:
                        Context.PrintRuntimeMessage(string.Format(Resources.Tasks_Application_status_after, TaskTitle, ProgrammingControl.ParseAppStatus(Project.AppStatus)));
                        break;
                }


            }


            base.OnTaskSucceeded();
        }

        public override void OnTaskFailed()
        {
            if (Project != null && EventPublisher != null)
            {
                // No refresh is made here, unlike the success path.
                Context.PrintRuntimeMessage(string.Format(Resources.Tasks_Application_status_after, TaskTitle, ProgrammingControl.ParseAppStatus(Project.AppStatus)));
            }
            base.OnTaskFailed();
        }
    }
}
