/*
 * Starts the runtime on the project's target and then marks it as started. StartRuntimeStep
 * resolves the target from the project through the ProgrammingModel behind the event publisher,
 * gets its communication object and requests a runtime start, optionally with a "/wait" argument.
 * RuntimeStartedStep looks up the same target, sets its runtime status and fires refresh events
 * for accessibility and the targets tree.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.Target.Model;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
    public class StartRuntimeStep : OngoingStep
    {
        public StartRuntimeStep()
            : base(5000)
        {
            // Defaults to true, so unless a caller clears it the start request carries the "/wait"
            // argument.
            StartSuspemded = true;
        }

        public bool StartSuspemded { get; set; }

        public override bool Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null || context.Project == null || context.EventPublisher == null) return false;

            // Only a ProgrammingModel publisher can resolve targets; any other publisher fails the
            // step.
            var progModel = context.EventPublisher as ProgrammingModel;
            if (progModel == null) return false;

            var target = progModel.GetRelevantTargetByAddress(context.Project);
            if (target == null) return false;

            var gmasCom = MaestroHelper.GetGmasCommunicationFromTarget(target);
            if (gmasCom == null) return false;

            context.PrintBuildMessage(string.Format(Resources.Steps_Runtime_starting_for_Target, context.Project.TargetAddress));
            // A false result is returned as it is, failing the task after the failure message is
            // printed.
            var result = MaestroHelper.StartRuntime(gmasCom, StartSuspemded ? "/wait" : string.Empty);
            if (!result)
                context.PrintBuildMessage(string.Format(Resources.Steps_Runtime_can_not_be_started_for_Target, context.Project.TargetAddress));
            return result;
        }
    }

    public class RuntimeStartedStep : OngoingStep
    {
        public RuntimeStartedStep()
            : base(5000)
        {
        }

        public override bool Execute(object data)
        {
            var context = data as OngoingTaskContext;
            if (context == null || context.Project == null || context.EventPublisher == null) return false;

            var progModel = context.EventPublisher as ProgrammingModel;
            if (progModel == null) return false;

            var target = progModel.GetRelevantTargetByAddress(context.Project);
            if (target == null) return false;

            // The status is written before the events fire, so handlers that refresh accessibility
            // and the tree item read the new value.
            target.Parameters.RuntimeStatus = 1;
            progModel.FireUpdateAccessibility();
            progModel.FireRefreshTargetsTreeItem(target);
            context.PrintBuildMessage(string.Format(Resources.Steps_Runtime_successfully_started_for_Target, context.Project.TargetAddress));
            return true;
        }
    }
}
