/*
 * Links the right-clicked project to a drive target picked from a modal list, replacing a project
 * already linked to that target after confirmation. Execute first rebuilds the relationship model
 * so it keeps only links to drive targets in the workspace, then shows the list, resolves the
 * active target, and refuses while the debugger runs on the chosen target. The final unlink and
 * link update the model and make the project the selected one.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.DriveProgramming.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using MessagePanel = SyreLio.Core.UI.DynamicDialog.MessagePanel;
using System.Windows.Forms;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Elements;
using SyreLio.ErrorProcessing;
using SyreLio.Controller.Command;

namespace SyreLio.DriveProgramming.Command
{
    public class AttachProjectCommand : CommandImpl
    {

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;

            DriveProjectModel project = toolModel.Solution.GetProjectByName(toolModel.RightClickSelectionResults.SelectedNodeName);

            if (project == null)
            {
                return;
            }
            ObservableStringListWithSelection listTarget = new ObservableStringListWithSelection();
            List<DriveProjectRelationshipModel> modelsToRelink = new List<DriveProjectRelationshipModel>(); //Relink previous connections

            DriveProjectRelationshipModel temp;
            // Only drive target types are offered; for each, any existing relationship is kept
            // aside so it survives the ClearModel call below.
            foreach (TargetModel target in toolModel.Workspace.Targets)
            {
                if (target.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                    target.TargetType == TargetType.DriveNGGMASNetwork ||
                    target.TargetType == TargetType.DriveSimpleIQ ||
                    target.TargetType == TargetType.DriveNG ||
                    target.TargetType == TargetType.DrivePlatinum ||
                    target.TargetType == TargetType.DriveNGGMASHost ||
                    target.TargetType == TargetType.DriveSimpleIQGMASHost)
                {
                    listTarget.Add(target.Name);
                    temp = toolModel.UserProgramModel.GetModelByTargetName(target.Name);
                    if (temp != null)
                    {
                        modelsToRelink.Add(temp);
                    }
                }

            }


            // Clearing and re-adding the kept relationships drops links to targets that are no
            // longer in the workspace or are not drive types; when none survive, the emptied model
            // is saved instead.
            toolModel.UserProgramModel.ClearModel();

            if (modelsToRelink.Count > 0)
            {
                foreach (DriveProjectRelationshipModel element in modelsToRelink)
                {
                    toolModel.UserProgramModel.AddTargetModelToRelationShipCollection(element);
                }
            }
            else
            {
                toolModel.UserProgramModel.SaveModel();
            }
            // Names are sorted and the first preselected; cancelling or an empty choice ends the
            // command after the relationships have already been rebuilt.
            listTarget.Sort();
            listTarget.FirstAsCurrent();

            if (!InputSimpleListPanel.ShowModal(listTarget, "Links", 280, 240))
            {
                return;
            }

            if (String.IsNullOrEmpty(listTarget.CurrentItem))
            {
                return;
            }

            // With no active target yet, the chosen one becomes active when a single-axis target
            // of that name exists; otherwise the command stops.
            if (toolModel.ActiveTarget == null)
            {
                TargetModel trgs = toolModel.Workspace.Targets.GetSingleAxisTargetByName(listTarget.CurrentItem);
                if (trgs != null)
                {
                    toolModel.ActiveTarget = trgs;
                }
            }


            if (toolModel.ActiveTarget == null)
            {
                return;
            }

            // A debug session running on the chosen target blocks relinking; the error names the
            // project currently linked to it.
            if (toolModel.DebugModel != null && toolModel.DebugModel.IsRunning() && toolModel.DebugModel.Target != null && toolModel.DebugModel.Target.Name == listTarget.CurrentItem)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ERROR, true, "projectUnableAttach", new string[] { toolModel.UserProgramModel.GetModelByTargetName(listTarget.CurrentItem).Project.ProjectName });
                return;
            }


            DriveProjectRelationshipModel oldModel = toolModel.UserProgramModel.GetModelByTargetName(listTarget.CurrentItem);

            // An existing link with a project needs OK confirmation before it is replaced; a
            // relationship without a project is replaced without asking.
            if (oldModel != null)
            {
                LinkToDriveProjectModel oldProject = oldModel.Project;
                if (oldProject != null)
                {
                    string oldProjectName = oldProject.ProjectName;
                    string question = String.Format(Properties.Resources.ReplaceProjectQuestion, listTarget.CurrentItem);

                    if (MessagePanel.ShowQuestionMessagePanel(Properties.Resources.Attach_Project_to_Target, question, MessageBoxButtons.OKCancel) != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                }
            }
            // Unlink runs before link so the target's old link, if any, is removed before the
            // project's link is added.
            toolModel.UserProgramModel.UnlinkProjectFromTarget(listTarget.CurrentItem);
            toolModel.UserProgramModel.LinkProjectToTarget(listTarget.CurrentItem, project.GetLink());
            toolModel.SelectedProject = project;
        }





        public override bool CanExecute(object parameter)
        {

            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null)
            {
                return false;
            }
            // Only a right-clicked project node enables the command, since Execute looks the
            // project up by that node's name.
            if ((toolModel.RightClickSelectionResults == null) || (toolModel.RightClickSelectionResults.SelectedNodeType != TreeNodeType.TreeNodeProjectItem))
            {
                return false;
            }
            return true;
        }

    }
}
