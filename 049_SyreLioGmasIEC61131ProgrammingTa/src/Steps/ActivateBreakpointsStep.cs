/*
 * Runs a debugging step that either arms the project's breakpoints or, when there are none, only
 * subscribes to breakpoint notifications. Virtual hooks run before and after this work. Execute
 * checks the context, calls BeforeActivation, picks a path by breakpoint count, and then returns
 * AfterActivation's result. The attaching variant first fires two status events, so the
 * application is reported as not running before the same activation runs.
 */
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
    public class ActivateBreakpointsStep : OngoingStep
    {
        public ActivateBreakpointsStep()
            : base(5000)
        {
        }

        public override bool Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null || context.Project == null || context.EventPublisher == null) return false;

            // A false hook result stops the step before any breakpoint work, and the task then
            // treats the step as failed.
            if (!BeforeActivation(context)) return false;

            // A null Breakpoints collection counts as zero, so it takes the subscribe-only path.
            int bkpNum = BreakpointsNumber(context);
            if (bkpNum == 0)
                ActivateWithoutBreakpoints(context);
            else
                ActivateWithBreakpoints(context, bkpNum);

            return AfterActivation(context);
        }

        protected virtual bool BeforeActivation(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }

        protected virtual bool AfterActivation(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }

        private static void ActivateWithBreakpoints(OngoingTaskContext context, int bkpNum)
        {
            // The noun follows the count: 1 gives Steps_Breakpoint, and 3 gives Steps_Breakpoints.
            context.PrintBuildMessage(string.Format(Resources.Steps_Trying_to_activate, bkpNum, bkpNum == 1 ? Resources.Steps_Breakpoint : Resources.Steps_Breakpoints));
            context.Project.SetBreakpointsActivation();
            context.Project.ActivateBreakpointsCrossThread(context.EventPublisher);
            context.PrintBuildMessage(Resources.Steps_Wait_for_breakpoints_activation);
        }

        private void ActivateWithoutBreakpoints(OngoingTaskContext context)
        {
            context.Project.SubscribeToBreakpointsCrossThread(context.EventPublisher);
        }

        private int BreakpointsNumber(OngoingTaskContext context)
        {
            if (context.Project.Breakpoints == null) return 0;
            return context.Project.Breakpoints.Count;
        }
    }

    public class ActivateBreakpointsAfterAttachingStep : ActivateBreakpointsStep
    {
        protected override bool BeforeActivation(OngoingTaskContext context)
        {
            // Both events go out before base.BeforeActivation, so listeners see the status change
            // even though the base hook adds nothing.
            context.FireEventCrossThread(ProgrammingModelEventType.IsApplicationRunning, false);
            context.FireEventCrossThread(ProgrammingModelEventType.ChangingApplicationStatusSucceeded, true);
            return base.BeforeActivation(context);
        }
    }
}
