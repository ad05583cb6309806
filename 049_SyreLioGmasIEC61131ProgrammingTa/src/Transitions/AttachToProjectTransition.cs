/*
 * Polls the target for the project's communication and application status and decides whether
 * attaching can go on, must wait or has failed. Each failure writes its reason to the build
 * output. Once the project is opened and either running or halted at a breakpoint, a virtual check
 * that subclasses narrow has the final word.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public class AttachToProjectTransition : OngoingTransition
    {
        public AttachToProjectTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        public override OngoingStatus GetStatus(object data, int timeout)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return OngoingStatus.Failed;
            if (context.Project == null) return OngoingStatus.Failed;
            if (context.EventPublisher == null) return OngoingStatus.Failed;
            // The refresh comes first so the status fields read below reflect the target now
            // rather than the previous poll.
            context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
            switch (context.Project.ComStatus)
            {
                case 8://Project is opened.
                    switch (context.Project.AppStatus)
                    {
                        case 0x11: // Project is still downloading. Waitng.
                            break;
                        case 0x0f: // Project is running. Run over. Checking.
                            context.PrintBuildMessage(Resources.Transitions_Project_is_running);
                            return CheckStatus(context);
                        case 0x3b: // Project is break. Run over. Checking.
                            context.PrintBuildMessage(Resources.Transitions_Project_is_stoped_on_a_breakpoint);
                            return CheckStatus(context);
                        case 0x10:
                        case 0x12: // Project is stopped or crashed. Run over. Fail.
                            context.PrintBuildMessage(Resources.Transitions_Attachment_failed_Project_is_stoped_or_crashed);
                            return OngoingStatus.Failed;
                        case 0x13:
                            // For this status the result depends on the timeout argument: 100 or
                            // less continues and anything larger waits. For example, timeout 80
                            // gives Continue and 500 gives NeedToWait.
                            return ((timeout <= 100) ? OngoingStatus.Continue : OngoingStatus.NeedToWait);
                    }
                    // Any other application status of an opened project falls through to waiting.
                    break;
                case 13://Another project is opened.
                    context.PrintBuildMessage(Resources.Transitions_Attachment_failed_Another_project_is_running);
                    return OngoingStatus.Failed;
                case 12://Project is closed.
                    context.PrintBuildMessage(Resources.Transitions_Attachment_failed_Project_is_not_running);
                    return OngoingStatus.Failed;
                case 14://Communication error. Possible IEC Runtime is not work.
                    context.PrintBuildMessage(Resources.Transitions_Communication_error_Possible_IEC_Runtime_is_not_work);
                    return OngoingStatus.Failed;
            }
            // Communication statuses not listed above also end here, and they wait rather than
            // fail.
            return OngoingStatus.NeedToWait;
        }

        /// <summary>
        /// The base check accepts the running or halted project at once.
        /// </summary>
        protected virtual OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            return OngoingStatus.Continue;
        }
    }
}
