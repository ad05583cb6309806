/*
 * Decides whether the attach task may run by applying checks in a fixed order to the open project
 * and the selected target. The first failing check returns false. The null checks on the context
 * and the tool model come before any member access on them. When every check passes, the inherited
 * Execute looks up the task named by TaskName and starts it.
 */
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;

namespace SyreLio.GmasIEC61131Programming.Tasks.Commands
{
    public class AttachToProjectTaskCommand : OngoingTaskCommand
    {
        public override string TaskName
        {
            get { return "AttachToProjectTask"; }
        }

        public override bool CanExecute(OngoingTaskContext context)
        {
            if (context == null || context.HasInvalidArgs) return false;
            if (!context.Project.IsProjectOpened) return false;
            if (!context.Project.IsProjectCanBeConnected)return false;
            // Unlike the build command, attaching is refused for a project in Release
            // configuration.
            if (context.Project.ProjectConfiguration == Model.ProjectConfiguration.Release)	return false;
            if (context.Project.IsProjectConnected)	return false;

            var toolModel = context.EventPublisher as IToolModel;
            if (toolModel == null || toolModel.SelectedTarget == null) return false;

            if (MaestroHelper.IsGmasDisconnected(toolModel.SelectedTarget)) return false;

            // A target with enhanced runtime support allows attaching only while the running
            // runtime type is Straton; a target without that support skips this test.
            if (MaestroTargetHelper.IsEnhancedIECRuntimeSupported(toolModel.SelectedTarget)
                && MaestroTargetHelper.GetCurrentlyRunningIECRuntimeType(toolModel.SelectedTarget, false) != IECRuntimeType.Straton)
                return false;


            return true;
        }
    }
}
