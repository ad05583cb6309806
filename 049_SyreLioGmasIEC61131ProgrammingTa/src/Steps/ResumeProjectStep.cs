/*
 * Resumes the application on the target through three chained stages (before, perform and after),
 * where a false from any stage skips the rest. A failed resume prints a message and disconnects
 * the project. Two variants change the before stage. One subscribes to breakpoints first and skips
 * the resume itself in cycle stepping mode. The other resets the step position through a project
 * status event.
 */
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
    public class ResumeProjectStep : OngoingStep
    {
        public ResumeProjectStep()
            : base(5000)
        {
        }

        public override bool Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null || context.Project == null || context.EventPublisher == null) return false;

            return BeforeResuming(context) && PerformResuming(context) && AfterResuming(context);
        }

        protected virtual bool PerformResuming(OngoingTaskContext context)
        {
            context.PrintMessage(Resources.Steps_Application_resuming, ProgrammingModelEventType.BuildOutputMessage);
            if (!context.Project.ResumeApplicationThreadSafe(context.EventPublisher))
            {
                context.PrintMessage(Resources.Steps_Application_can_t_be_resumed, ProgrammingModelEventType.BuildOutputMessage);
                // On failure the step disconnects the project before returning false, so the task
                // fails with the connection already torn down.
                context.Project.DisconnectProjectCrossThread(context.EventPublisher);
                return false;
            }

            return true;
        }

        protected virtual bool BeforeResuming(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }

        protected virtual bool AfterResuming(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }
    }

    internal class ResumeProjectWithoutBreakpointsStep : ResumeProjectStep
    {
        protected override bool BeforeResuming(OngoingTaskContext context)
        {
            context.Project.SubscribeToBreakpointsCrossThread(context.EventPublisher);
            return base.BeforeResuming(context);
        }

        protected override bool PerformResuming(OngoingTaskContext context)
        {
            // In cycle stepping mode resuming is skipped and reported as success, so the step's
            // transitions are still checked.
            if (context.Project.CycleSteppingMode)
                return true;
            return base.PerformResuming(context);
        }
    }

    internal class ResumeProjectAfterBreakpointStep : ResumeProjectStep
    {
        protected override bool BeforeResuming(OngoingTaskContext context)
        {
            // Fires before base.BeforeResuming, so the reset happens ahead of the resume request.
            context.Project.FireProjectStatusEventResetStepPos();
            return base.BeforeResuming(context);
        }
    }
}
