/*
 * Edits a project's target links in a multi-select list. The user checks or unchecks any number of
 * targets. If a checked target is already linked to a different project folder, the user is asked
 * to confirm before the change is applied. The whole edited collection is then passed to
 * LinkProjectToTarget, the tree is rebuilt and accessibility is updated.
 */
using System;
using System.Linq;
using System.Windows;
using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class EditProjectLinksWithMultiSelectIECCommand : BaseCommandEx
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
            CheckedStringCollection targets;
            if (EditLinks(tool, project, out targets) == false)
            {
                return ;
            }
            string message;
            // A conflict doesn't block the link by itself. Only a negative answer to the question
            // cancels it.
            if (CheckLinks(tool, targets, project.Folder, out message) == false)
            {
                if (MessageModelHelper.ShowQuestionMessage(message, ViewModel.Properties.Resources.EditProjectLinksIECCommand_Execute_IEC61131_Project_Linking) == false)
                {
                    return ;
                }
            }
            tool.LinkProjectToTarget(targets, project);
            tool.FireBuildTree();
            System.Windows.Forms.Application.DoEvents();
            tool.FireUpdateAccessibility();
        }
        public override bool CanExecute(object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }
            var project = GetProjectModel(parameter);
            if (project == null)
            {
                project = tool.ActiveProject;
                if (project == null)
                {
                    return false;
                }
            }
            // Unlike the single-select command, this one needs the project itself to be opened and
            // not connected. It does not depend on whether free targets exist.
            return project.IsProjectOpened && project.IsProjectNotConnected;
        }
        /// <summary>
        /// Builds the full target list and the currently checked subset and shows them in the
        /// multi-select panel. It then writes the selection back into the same linkedTargets items,
        /// so the out parameter carries the edited checks. Example: with A checked and the user
        /// selecting B and C, A becomes false and B and C become true. It returns false for a null
        /// collection or a cancelled panel, and a cancel leaves the items unchanged.
        /// </summary>
        private static bool EditLinks(ProgrammingModel toolModel, ProjectModel project, out CheckedStringCollection linkedTargets)
        {
            linkedTargets = toolModel.GetLinkedTargetsEx(project);
            if (linkedTargets == null)
            {
                return false;
            }
            StringCollection allTargets = new StringCollection();
            ObservableStringCollection selectedTargets = new ObservableStringCollection();
            foreach (CheckedListItem<string> target in linkedTargets)
            {
                allTargets.Add(target.Item);
                if (target.IsChecked)
                {
                    selectedTargets.Add(target.Item);
                }
            }
            MultiSelectStringCollectionView availableTargets = new MultiSelectStringCollectionView(allTargets, selectedTargets);
            if (InputSimpleListMSPanel.ShowModal(availableTargets, string.Format(ViewModel.Properties.Resources.EditProjectLinksWithMultiSelectIECCommand_EditLinks_Links, project.Name), 280d, 240d) == false)
            {
                return false;
            }
            foreach (CheckedListItem<string> target in linkedTargets)
            {
                target.IsChecked = availableTargets.SelectedItems.Contains(target.Item);
            }
            return true;
        }
        /// <summary>
        /// The method check the project share the target with other project
        /// </summary>
        /// <param name="toolModel">IEC programming model</param>
        /// <param name="targets">The list of project targets</param>
        /// <param name="project">The project's folder to check</param>
        /// <param name="message">The message that present the projects that share targets.</param>
        /// <returns>true if no other which project use the same targets</returns>
        public Boolean CheckLinks(ProgrammingModel toolModel, CheckedStringCollection targets, String project, out String message)
        {
            Boolean result = true;
            // The message starts with the question text, and each conflicting target adds one line
            // to it.
            message = ViewModel.Properties.Resources.EditProjectLinksWithMultiSelectIECCommand_CheckLinks_Do_you_want_to_change;
            if (toolModel.LinksToTargets != null)
            {
                foreach (CheckedString target in targets)
                {
                    if (target.IsChecked && toolModel.LinksToTargets.ContainsKey(target.Item))
                    {
                        String project_property = toolModel.LinksToTargets[target.Item];
                        // LinksToTargets maps a target to a project folder. Only a checked target
                        // mapped to a different folder, compared without case, counts as a
                        // conflict; unmapped targets and targets of this project pass.
                        if (String.Compare(project, project_property, StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            result = false;
                            message += "\n"
                                    + string.Format(ViewModel.Properties.Resources.EditProjectLinksWithMultiSelectIECCommand_CheckLinks_Maestro_linked_with_project, target.Item, new System.IO.DirectoryInfo(project_property).Name);
                        }
                    }
                }
            }
            return result;
        }
    }
}
