/*
 * Lets the user choose, through a check box list, which targets a project is linked to. Execute
 * takes the project from the parameter, or else uses the active one. It fills the list from the
 * model's current links and shows it modally. It then uses CheckLinks to find checked targets that
 * are already linked to a different project folder. If there are any, the user must confirm before
 * LinkProjectToTarget applies the selection and the tree and accessibility are refreshed.
 * CanExecute requires an opened project that is not connected.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using SyreLio.Core.UI.Actions;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Edits the links between a project and its targets using a check box list. </summary>
    public class EditProjectLinksWithCheckBoxesIECCommand : BaseCommandEx
    {
        #region ICommand implementation

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
                return;
            
            // A project carried by the parameter takes precedence over the active project.
            ProjectModel project = GetProjectModel(parameter) ?? programmingModel.ActiveProject;
            if (project == null)
            {
                return;
            }
            CheckedStringCollection result = programmingModel.GetLinkedTargetsEx(project);
            // Cancelling the check box dialog leaves every link unchanged.
            if (!InputListPanel.ShowModal(result, String.Format(Properties.Resources.EditProjectLinksWithMultiSelectIECCommand_EditLinks_Links, project.Name), 280, 240))
            {
                return;
            }
            string message;
            // The question is only asked when CheckLinks returns false; declining it aborts
            // without changing any link.
            if (!CheckLinks(programmingModel, result, project.Folder, out message) && !MessageModelHelper.ShowQuestionMessage(message, Properties.Resources.EditProjectLinksIECCommand_Execute_IEC61131_Project_Linking))
                return;

            programmingModel.LinkProjectToTarget(result, project);
            programmingModel.FireBuildTree();
            // DoEvents pumps pending Windows Forms messages after the tree rebuild and before
            // accessibility is updated.
            System.Windows.Forms.Application.DoEvents();
            programmingModel.FireUpdateAccessibility();
        }

        /// <summary>
        /// Method to determine if the command can be executed
        /// </summary>
        public override Boolean CanExecute(Object parameter)
        {
            ProgrammingModel programModel = GetProgrammingModel(parameter);
            if (programModel == null)
            {
                return false;
            }

            ProjectModel project = GetProjectModel(parameter) ?? programModel.ActiveProject;
            if (project == null)
            {
                return false;
            }

            // Links may only be edited on a project that is opened and not connected.
            return project.IsProjectOpened && project.IsProjectNotConnected;
        }
        
        public bool CheckLinks(ProgrammingModel toolModel, CheckedStringCollection targets, string project, out string message)
        {
            bool isOk = true;
            // The message always starts with the change question, but callers use it only when the
            // result is false.
            message = Properties.Resources.EditProjectLinksWithMultiSelectIECCommand_CheckLinks_Do_you_want_to_change;
            // With no link map, no target can conflict and the result stays true.
            if (toolModel.LinksToTargets != null)
            {
                foreach (CheckedString i in targets)
                {
                    // Unchecked targets and targets missing from LinksToTargets are ignored.
                    if (i.IsChecked && toolModel.LinksToTargets.ContainsKey(i.Item))
                    {
                        string p = toolModel.LinksToTargets[i.Item];
                        // Paths are compared ignoring case, so a target linked to the same folder
                        // spelled with other letter case is not a conflict.
                        if (0 != String.Compare(project, p, StringComparison.InvariantCultureIgnoreCase))
                        {
                            isOk = false;
                            // Each conflict appends one line naming the target and the last folder
                            // name of the path it is currently linked to.
                            message += "\n" + String.Format(Properties.Resources.EditProjectLinksWithCheckBoxesIECCommand_CheckLinks_Maestro_linked_with_project, i.Item, new System.IO.DirectoryInfo(p).Name);
                        }
                    }
                }
            }
            return isOk;
        }
        #endregion // ICommand implementation
            
    }
}
