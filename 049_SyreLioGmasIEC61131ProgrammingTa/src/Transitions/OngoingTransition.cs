/*
 * Base for transitions that hold the step to run next and judge status through GetStatus. A null
 * next step marks the transition as the last one, and ToString names the concrete class.
 */
namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public abstract class OngoingTransition : IOngoingTransition
    {
        public abstract OngoingStatus GetStatus(object data, int timeout);

        protected OngoingTransition(IOngoingStep nextStep)
        {
            NextStep = nextStep;
        }

        protected OngoingTransition() : this(null)
        {
        }

        public IOngoingStep NextStep { get; protected set; }

        public bool IsLastStep
        {
            get { return (NextStep == null); }
        }

        public override string ToString()
        {
            return string.Format("Transition {0}", GetType().Name);
        }
    }
}
