/*
 * Connects the context's project to its target through the event publisher, writing a start
 * message and, if the connect call reports failure, an error message with the target address to
 * the build output. It returns false without connecting when the context, project or publisher is
 * missing.
 */
using System;

using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
    public class ConnectToTargetStep : OngoingStep
    {
        public ConnectToTargetStep() : base(5000)
        {
        }

        public override Boolean Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return false;
            if (context.Project == null) return false;
            if (context.EventPublisher == null) return false;

            context.PrintBuildMessage(string.Format(Resources.Steps_Connecting_with_Target_started, context.Project.TargetAddress));
            if (!context.Project.ConnectProjectCrossThread(context.EventPublisher))
            {
                context.PrintBuildMessage(string.Format(Resources.Steps_Cannot_connect_with_Target, context.Project.TargetAddress));
                return false;
            }
            return true;
        }
    }
}
