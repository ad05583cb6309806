/*
 * Stops the application on the target through before, perform and after stages chained with &&,
 * and disconnects the project when the stop fails. One variant sets the force-disconnect and
 * force-stop-debugging flags before stopping. Another can ask the user for confirmation when the
 * application looks running, and it aborts the task if the user says no. ForceToStopDebuggingStep
 * only sets the force-stop-debugging flag and fires ChangingApplicationStatusSucceeded with false,
 * without stopping anything.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
    public class StopProjectWithoutBreakpointsStep : OngoingStep
    {
        public StopProjectWithoutBreakpointsStep()
            : base(5000)
        {
        }

        public override bool Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null || context.Project == null || context.EventPublisher == null) return false;

            return BeforeStopping(context) && PerformStopping(context) && AfterStopping(context);
        }

        protected virtual bool PerformStopping(OngoingTaskContext context)
        {
            bool result = context.Project.StopApplicationThreadSafe(context.EventPublisher);
            if (!result)
            {
                context.PrintRuntimeMessage(Resources.Steps_Application_can_t_be_stopped);
                // A failed stop both disconnects the project and returns false, which fails the
                // task.
                context.Project.DisconnectProjectCrossThread(context.EventPublisher);
            }

            return result;
        }

        protected virtual bool BeforeStopping(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }

        protected virtual bool AfterStopping(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }
    }

    public class StopProjectWithBreakpointsStep : StopProjectWithoutBreakpointsStep
    {
        protected override bool BeforeStopping(OngoingTaskContext context)
        {
            // Both flags are set unconditionally and base.BeforeStopping is not called; the stop
            // itself still runs afterwards.
            context.Project.SetForceToDisconnect();
            context.Project.SetForceToStopDebugging();

            return true;
        }
    }

    public class StopProjectWithConfirmationStep : StopProjectWithoutBreakpointsStep
    {
        public StopProjectWithConfirmationStep()
        {
            // Off by default, so unless a caller sets NeedQuestion the step stops without asking.
            NeedQuestion = false;
        }

        public bool NeedQuestion { get; set; }

        protected override bool BeforeStopping(OngoingTaskContext context)
        {
            if (NeedQuestion && IsAppRunning(context.Project))
            {
                // If the publisher cannot show questions, no question is asked and stopping goes
                // ahead.
                var msgModel = context.EventPublisher as IMessageModelConsumerCrossThread;
                if (msgModel != null &&
                    !msgModel.ShowQuestionCrossThread(
                        Resources.Steps_Do_you_want_to_stop_the_Application,
                        string.Format(Resources.Steps_Target_, context.Project.TargetAddress)))
                {
                    context.PrintMessage(Resources.Steps_Task_aborted, ProgrammingModelEventType.BuildOutputMessage);
                    context.Project.DisconnectProjectCrossThread(context.EventPublisher);

                    // Returning false short-circuits Execute, so PerformStopping never runs after
                    // the user declines.
                    return false;
                }
            }

            return true;
        }

        private bool IsAppRunning(ProjectModel project)
        {
            // Counts as running for ComStatus 13 with any AppStatus, or for ComStatus 8 with
            // AppStatus 15 or 59. For example, ComStatus 8 with AppStatus 14 returns false and
            // skips the question.
            switch (project.ComStatus)
            {
                case 8:
                    switch (project.AppStatus)
                    {
                        case 15:
                            return true;

                        case 59:
                            return true;

                        default:
                            return false;
                    }

                case 13:
                    return true;

                default:
                    return false;
            }
        }
    }

    public class ForceToStopDebuggingStep : OngoingStep
    {
        /// <summary>
        /// A zero timeout means a waiting transition would fail the task immediately.
        /// </summary>
        public ForceToStopDebuggingStep()
            : base(0)
        {
        }

        public override bool Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null || context.Project == null || context.EventPublisher == null) return false;

            context.Project.SetForceToStopDebugging();
            context.FireEventCrossThread(ProgrammingModelEventType.ChangingApplicationStatusSucceeded, false);

            return true;
        }
    }
}
