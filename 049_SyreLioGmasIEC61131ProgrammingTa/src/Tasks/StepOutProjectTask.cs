/*
 * Runs one step-out as a task. The graph is a single StepOutProjectStep. SteppingProjectTask
 * handles the start, success and failure reporting using the title given here.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Steps;
using SyreLio.GmasIEC61131Programming.Tasks.Transitions;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public class StepOutProjectTask : SteppingProjectTask
    {
        public StepOutProjectTask()
            : base(PrepareSteps())
        {
           
        }

        /// <summary>
        /// The base class inserts this title into its status-after message when the status is
        /// unexpected or the step fails.
        /// </summary>
        public override string TaskTitle
        {
            get
            {
                return "step out";
            }
        }

        /// <summary>
        ///     Creates all steps, connects them together and return the first step
        /// </summary>
        private static IOngoingStep PrepareSteps()
        {
            
            // The only transition waits for the application status and passes null as the next
            // step.
            var stepOutStep = new StepOutProjectStep
                {
                    Transitions = new TransitionsList
                        {
                            new WaitForAppStatusAftreSteppingTransition(null)
                        }
                };

           return stepOutStep;

        }
    }
}
