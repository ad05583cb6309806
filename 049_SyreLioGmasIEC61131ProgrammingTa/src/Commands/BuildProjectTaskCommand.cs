/*
 * Allows the build task for an open, connectable project that is not yet connected and whose
 * selected target is reachable. It applies the same runtime-type gate as attaching, but does not
 * reject the Release configuration. When every check passes, the base Execute resolves
 * "BuildProjectTask" from the task repository and starts it.
 */
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;

namespace SyreLio.GmasIEC61131Programming.Tasks.Commands
{
    public class BuildProjectTaskCommand : OngoingTaskCommand
    {
        public override string TaskName
        {
            get { return "BuildProjectTask"; }
        }

        public override bool CanExecute(OngoingTaskContext context)
        {
            if (context == null || context.HasInvalidArgs) return false;
            if (!context.Project.IsProjectOpened) return false;
            if (!context.Project.IsProjectCanBeConnected) return false;
            if (context.Project.IsProjectConnected) return false;

            // The event publisher doubles as the tool model, so any publisher that is not an
            // IToolModel disables the command.
            var toolModel = context.EventPublisher as IToolModel;
            if (toolModel == null || toolModel.SelectedTarget == null) return false;

            if (MaestroHelper.IsGmasDisconnected(toolModel.SelectedTarget)) return false;

            if (MaestroTargetHelper.IsEnhancedIECRuntimeSupported(toolModel.SelectedTarget)
                && MaestroTargetHelper.GetCurrentlyRunningIECRuntimeType(toolModel.SelectedTarget, false) != IECRuntimeType.Straton)
                return false;

            return true;
        }
    }
}
