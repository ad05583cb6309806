using System;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Sets the cycle of the runtime that runs the selected or active project to the project's
    /// cycle timing (in whole milliseconds, at least 1).
    /// </summary>
    public class CycleTimingRuntimeIECCommand : BaseCommandEx
    {
        public override void Execute(Object parameter)
        {
            var project = GetProject(parameter);
            if (project == null || !project.IsProjectConnected)
            {
                return;
            }

            project.InitCycleTimingRuntime();
            project.ApplyCycleTimingRuntime();
        }

        public override Boolean CanExecute(Object parameter)
        {
            var project = GetProject(parameter);
            return project != null && project.IsProjectConnected;
        }

        private ProjectModel GetProject(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return null;
            }
            return GetProjectModel(parameter) ?? tool.ActiveProject;
        }
    }
}
