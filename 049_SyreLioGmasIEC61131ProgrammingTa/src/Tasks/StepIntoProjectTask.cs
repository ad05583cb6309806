/*
 * Runs one step-into as a task. The graph is a single StepIntoProjectStep. SteppingProjectTask
 * supplies the start, success and failure handling, and this class gives the title used in its
 * messages.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Steps;
using SyreLio.GmasIEC61131Programming.Tasks.Transitions;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public class StepIntoProjectTask : SteppingProjectTask
    {

        public StepIntoProjectTask()
            : base(PrepareSteps())
        {
           
        }

        /// <summary>
        /// The base class formats this into its status message, so changing it changes text the
        /// user sees.
        /// </summary>
        public override string TaskTitle
        {
            get
            {
                return "step into";
            }
        }

        /// <summary>
        ///     Creates all steps, connects them together and return the first step
        /// </summary>
        private static IOngoingStep PrepareSteps()
        {
          
            // The only transition waits for the application status and names no next step.
            var stepIntoStep = new StepIntoProjectStep
                {
                    Transitions = new TransitionsList
                        {
                            new WaitForAppStatusAftreSteppingTransition(null)
                        }
                };
           
            return stepIntoStep;

        }

    }
}
