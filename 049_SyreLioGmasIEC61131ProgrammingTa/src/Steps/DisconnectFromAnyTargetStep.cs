/*
 * Three steps that drop the project's connection to its target and differ only in which project
 * call they make: a plain disconnect, a disconnect with breakpoints, or a disconnect without them.
 * Each takes an OngoingTaskContext as its data. Each returns false without calling the project
 * when the context, project or event publisher is missing, and returns true otherwise.
 */
using System;

using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
    public class DisconnectFromAnyTargetStep : OngoingStep
    {
        public DisconnectFromAnyTargetStep() : base(5000)
        {
        }

        public override Boolean Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return false;
            if (context.Project == null) return false;
            if (context.EventPublisher == null) return false;
            // Unlike the connect step, no outcome is checked here, so the step reports success as
            // soon as the call returns.
            context.Project.DisconnectProjectCrossThread(context.EventPublisher);
            return true;
        }
    }

    public class DisconnectFromTargetWithBreakpointsStep : OngoingStep
    {
        public DisconnectFromTargetWithBreakpointsStep() : base(5000)
        {
        }
        public override Boolean Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return false;
            if (context.Project == null) return false;
            if (context.EventPublisher == null) return false;
            context.Project.DisconnectProjectWithBreakpointsCrossThread(context.EventPublisher);
            return true;
        }
    }

    public class DisconnectFromTargetWithoutBreakpointsStep : OngoingStep
    {
        public DisconnectFromTargetWithoutBreakpointsStep() : base(5000)
        {
        }

        public override Boolean Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return false;
            if (context.Project == null) return false;
            if (context.EventPublisher == null) return false;
            context.Project.DisconnectProjectWithoutBreakpointsCrossThread(context.EventPublisher);
            return true;
        }
    }
}
