/*
 * Performs one debugger stepping action on the application and reports whether it worked. The
 * abstract base runs before, perform and after stages chained with &&. The before stage copies the
 * project's current AppStatus into each transition that implements IAppStatusOwner. The perform
 * stage calls the project method chosen by the subclass and prints a runtime message built from
 * StepTitle. Four subclasses differ only in that method and title: single cycle, step over, step
 * into and step out.
 */
using System;
using System.Linq;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Transitions;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
    public abstract class SteppingProjectStep : OngoingStep
    {
        /// <summary>
        /// Uses a 500 ms timeout, so after the step the task waits at most about that long for a
        /// transition to report Continue before failing.
        /// </summary>
        protected SteppingProjectStep() : base(500) { }
        protected abstract Func<IProgrammingModelEventPublisher, bool> SteppingFunc(OngoingTaskContext context);
        public abstract string StepTitle { get; }

        public override bool Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null || context.Project == null || context.EventPublisher == null) return false;

            return BeforeStepping(context) && PerformStepping(context) && AfterStepping(context);
        }

        protected virtual bool PerformStepping(OngoingTaskContext context)
        {
            // SteppingFunc returns a method group bound to the current project, so the call runs
            // against context.Project with the publisher as its only argument.
            var stepFunc = SteppingFunc(context);
            bool result = stepFunc(context.EventPublisher);
            string message = string.Format(Resources.Steps_Stepping_Application,
                                            StepTitle, 
                                            result ? Resources.Steps_is_performed : Resources.Steps_is_failed);
            context.PrintRuntimeMessage(message);

            // A false result fails the task before any transition is checked.
            return result;
        }

        protected virtual bool BeforeStepping(OngoingTaskContext context)
        {
            if (Transitions != null)
            {
                // AppStatus is read once before stepping, so every owner gets the same value from
                // before the step runs.
                var appStatus = context.Project.AppStatus;
                foreach (var owner in Transitions.OfType<IAppStatusOwner>())
                {
                    owner.AppStatus = appStatus;
                }
            }

            return true;
        }

        protected virtual bool AfterStepping(OngoingTaskContext context)
        {
            // for inheritance needs
            return true;
        }
    }

    public class SingleCycleProjectStep : SteppingProjectStep
    {
        protected override Func<IProgrammingModelEventPublisher, bool> SteppingFunc(OngoingTaskContext context)
        {
            return context.Project.ApplicationSingleCycleStepThreadSafe;
        }

        public override string StepTitle
        {
            get { return "single cycle step"; }
        }
    }

    public class StepOverProjectStep : SteppingProjectStep
    {
        protected override Func<IProgrammingModelEventPublisher, bool> SteppingFunc(OngoingTaskContext context)
        {
            return context.Project.ApplicationStepOverThreadSafe;
        }

        public override string StepTitle
        {
            get { return "step over"; }
        }
    }

    public class StepIntoProjectStep : SteppingProjectStep
    {
        protected override Func<IProgrammingModelEventPublisher, bool> SteppingFunc(OngoingTaskContext context)
        {
            return context.Project.ApplicationStepIntoThreadSafe;
        }

        public override string StepTitle
        {
            get { return "step into"; }
        }
    }

    public class StepOutProjectStep : SteppingProjectStep
    {
        protected override Func<IProgrammingModelEventPublisher, bool> SteppingFunc(OngoingTaskContext context)
        {
            return context.Project.ApplicationStepOutThreadSafe;
        }

        public override string StepTitle
        {
            get { return "step out"; }
        }
    }
}
