/*
 * Opens a modal editor for the project's cycle settings. After the editor closes, it asks the tool
 * to update accessibility and to refresh the tree item of each program in the project. It is
 * enabled only for a project that is not read-only and not connected.
 */
using System;
using System.Linq;
using SyreLio.Core.UI;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class EditProjectCycleIECCommand : BaseCommandEx
    {
        public override void Execute(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return ;
            }
            var project = GetProjectModel(parameter) ?? tool.ActiveProject;
            // A null Programs collection stops the command, because the refresh loop below
            // enumerates it.
            if (project == null || project.Programs == null)
            {
                return ;
            }
            // The editor's result is ignored, so the refreshes below run whether the user
            // confirmed or cancelled.
            ProjectCycleView.ShowModal(project.Cycle, ViewModel.Properties.Resources.EditProjectCycleIECCommand_Execute_Project_Cycle, 380d, 320d);
            tool.FireUpdateAccessibility();

            // Refreshes only the entries whose value reports IsProgram.
            foreach (var program in project.Programs.Where(pair => pair.Value.IsProgram()))
            {
                tool.FireRefreshProjectsTreeItem(program.Value);
            }
        }
        public override Boolean CanExecute(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }
            var project = GetProjectModel(parameter) ?? tool.ActiveProject;
            if (project == null || project.ReadOnly)
            {
                return false;
            }
            return project.IsProjectNotConnected;
        }
    }
}
