/*
 * Asks the project to refresh its status across threads, wrapped in overridable before and after
 * hooks. Execute chains the three stages with &&, so a false from any stage skips the rest and
 * fails the step.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
    public class RefreshProjectStatusStep : OngoingStep
    {
        public RefreshProjectStatusStep(int timeout)
            : base(timeout)
        {
        }

        /// <summary>
        /// Uses a zero timeout, so if this step's transitions ever report NeedToWait,
        /// OngoingTask.StartTimer fails the task at once instead of waiting.
        /// </summary>
        public RefreshProjectStatusStep()
            : this(0)
        {
        }

        public override bool Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null || context.Project == null || context.EventPublisher == null) return false;

            return BeforeRefreshStatus(context) && PerformRefreshStatus(context) && AfterRefreshStatus(context);
        }

        protected virtual bool PerformRefreshStatus(OngoingTaskContext context)
        {
            context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
            return true;
        }

        protected virtual bool BeforeRefreshStatus(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }

        protected virtual bool AfterRefreshStatus(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }
    }
}
