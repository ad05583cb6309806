/*
 * Allows the stop task for any connected project whose application reports that it can be stopped,
 * with no configuration or target checks. The static helpers start the same task outside the
 * command system. They build the context from a ProgrammingModel and its active project in the
 * same array order that IECCommandImpl uses.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Commands
{
    public class StopProjectTaskCommand : OngoingTaskCommand
    {
        public override string TaskName
        {
            get { return "StopProjectTask"; }
        }

        public override bool CanExecute(OngoingTaskContext context)
        {
            if (context == null || context.HasInvalidArgs) return false;
            if (context.Project.IsProjectNotConnected) return false;

            // Whether stopping is possible is decided entirely by the project's own
            // IsProjectApplicationCanBeStopped.
            return (context.Project.IsProjectApplicationCanBeStopped);
        }

        public static bool ExecuteForActiveProject()
        {
            ProgrammingModel workspacePrgModel = WorkspaceModelExtender.GetProgrammingModel();

            // Uses the workspace's programming model and returns false when there is none.
            return (workspacePrgModel != null && ExecuteForActiveProject(workspacePrgModel));
        }

        public static bool ExecuteForActiveProject(ProgrammingModel toolModel)
        {
            var task = TasksRepository.GetByName("StopProjectTask");
            if (task == null) return false;

            // Only a missing model, a missing active project or a disconnected project is rejected
            // here. The result is whatever task.Start reports.
            if (toolModel == null || toolModel.ActiveProject == null || toolModel.ActiveProject.IsProjectNotConnected) return false;

            var parameters = new object[] { toolModel, toolModel.ActiveProject };
            task.Activate(new OngoingTaskContext(parameters));
            return task.Start();
        }
    }
}
