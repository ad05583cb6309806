/*
 * Links a project to a single target picked from the targets that GetLinkedTargetsEx reports as
 * not yet checked. It shows a message instead of the picker when there are none. CanExecute builds
 * the same list, so the command is enabled only when at least one free target exists. It is also
 * disabled whenever the active project is connected, whichever project the parameter names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class EditProjectLinksIECCommand : BaseCommandEx
    {
        public override void Execute(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return;
            }
            var project = GetProjectModel(parameter);
            if (project == null)
            {
                // if element not pointed then use active project
                project = tool.ActiveProject;
                if (project == null)
                {
                    return ;
                }
            }
            var linkedTargets = tool.GetLinkedTargetsEx(project);
            var ObservableListForPanel = new ObservableStringListWithSelection();
            // Offers only unchecked targets. For example, if A is checked and B and C are not, the
            // list is B and C.
            ObservableListForPanel.AddRange(
                    linkedTargets
                        .Where(target => (target.IsChecked == false))
                        .Select(target => target.Item)
                );
            if (ObservableListForPanel.Count == 0)
            {
                MessageModelHelper.ShowMessage(ViewModel.Properties.Resources.EditProjectLinksIECCommand_Execute_No_free_Maestro_targets, ViewModel.Properties.Resources.EditProjectLinksIECCommand_Execute_IEC61131_Project_Linking);
                return;
            }
            // Preselects the first entry, so pressing OK without choosing links that target.
            ObservableListForPanel.FirstAsCurrent();
            if (InputSimpleListPanel.ShowModal(ObservableListForPanel, string.Format(ViewModel.Properties.Resources.EditProjectLinksIECCommand_Execute_Link_to, project.Name), 280d, 240d) == false)
            {
                return ;
            }
            // Links the target, rebuilds the tree and lets pending messages be processed before
            // accessibility is updated.
            tool.LinkProjectToTarget(ObservableListForPanel.CurrentItem, project);
            tool.FireBuildTree();
            System.Windows.Forms.Application.DoEvents();
            tool.FireUpdateAccessibility();
        }
        public override Boolean CanExecute(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }
            // Checks the active project's connection, not the project resolved from the parameter.
            if (tool.ActiveProject != null && tool.ActiveProject.IsProjectConnected)
            {
                return false;
            }
            var project = GetProjectModel(parameter);
            if (project == null)
            {
                // if element not pointed then use active project
                project = tool.ActiveProject;
                if (project == null)
                {
                    return false;
                }
            }
            var linkedTargets = tool.GetLinkedTargetsEx(project);
            var ObservableListForPanel = new ObservableStringListWithSelection();
            ObservableListForPanel.AddRange(
                    linkedTargets
                        .Where(target => (target.IsChecked == false))
                        .Select(target => target.Item)
                );

            // Same filter as in Execute. Here only the count matters: it must be greater than
            // zero.
            return (ObservableListForPanel.Count > 0);
        }
    }
}
