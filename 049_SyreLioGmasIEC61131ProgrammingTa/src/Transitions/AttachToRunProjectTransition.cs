using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public class AttachToRunProjectTransition : AttachToProjectTransition
    {
        public AttachToRunProjectTransition(IOngoingStep nextStep)
            : base(nextStep)
        {
        }

        /// <summary>
        /// Only 15, the same code the base treats as running, lets this continue; a project at a
        /// breakpoint keeps waiting.
        /// </summary>
        protected override OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            if (context.Project.AppStatus != 15)
                return OngoingStatus.NeedToWait;
            return OngoingStatus.Continue;
        }
    }
}
