/*
 * Removes a project from the tool and, depending on the dialog result, also deletes its folder
 * from disk. Execute takes the project from the parameter, or the active project when the
 * parameter has none, and asks through ShowMessage. A No result aborts. Any other result closes
 * the project's editors, unlinks it from targets, removes it, activates the first remaining
 * project and rebuilds the tree. DeleteProject is additionally called only for a Cancel result.
 * CanExecute only checks that the resolved project is not connected.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using System.Windows.Forms;

    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.GmasIEC61131Programming.Helper.Tools;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;
    using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

    /// <summary>
    /// RemoveProjectIECCommand Class.
    /// </summary>
    public class RemoveProjectIECCommand : BaseCommandEx
    {
        #region Static Methods

        /// <summary>
        /// Deletes specified project.
        /// </summary>
        /// <param name="prj">Project.</param>
        private static void DeleteProject(ProjectModel prj)
        {
            // A true result from DeleteFolder ends here with no message; only a failed delete
            // reaches the error dialog.
            if (FileHelper.DeleteFolder(prj.Folder))
            {
                return;
            }

            // This error dialog offers a single close button, and its Result is preset to No.
            var message = new MessageModel
                            {
                                Text = string.Format(Resources.RemoveProjectIECCommand_DeleteProject_Cannot_remove_project_from_Hard_Disk, prj.Name),
                                Icon = MessageIcon.Error,
                                Title = Resources.RemoveProjectIECCommand_DeleteProject_Remove_Project,
                                Result = MessageResult.No,
                                Buttons = new[] { Resources.ShowModal_Close }
                            };

            MessageModelHelper.Show(message);
        }

        /// <summary>
        /// Shows message.
        /// </summary>
        /// <param name="prj">Project.</param>
        /// <returns>Message Result</returns>
        private static MessageResult ShowMessage(ProjectModel prj)
        {
            // Result starts as Yes and is read back after Show, so Execute acts on whatever value
            // the message holds after the dialog.
            var message = new MessageModel
                            {
                                Text = string.Format(Resources.RemoveProjectIECCommand_ShowMessage_Would_you_like_to_remove_the_project, prj.Name),
                                Icon = MessageIcon.Question,
                                Title = Resources.RemoveProjectIECCommand_DeleteProject_Remove_Project,
                                Result = MessageResult.Yes,
                                Buttons = new[] { Resources.ShowMessage_No, Resources.RemoveProjectIECCommand_ShowMessage_Yes }
                            };

            MessageModelHelper.Show(message);
            return message.Result;
        }

        #endregion

        #region BaseCommandEx members

        /// <summary>
        /// Executes logic.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        public override void Execute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return;
            }

            // The parameter's project takes priority; the active project is used only when
            // GetProjectModel returns null.
            var prj = this.GetProjectModel(parameter) ?? tool.ActiveProject;
            if (prj == null)
            {
                return;
            }

            var result = ShowMessage(prj);

            // Only No aborts; Yes and Cancel both go on to remove the project from the tool.
            if (result == MessageResult.No)
            {
                return;
            }

            // Editors are closed and pending UI messages are processed before the project is
            // unlinked and removed. SetFirstProjectAsActive runs after RemProject, so the removed
            // project is no longer in the list when a new active project is chosen.
            tool.FireCloseAllProjectEditors(prj);
            Application.DoEvents();
            tool.UnlinkProjectFromTargets(prj);
            tool.RemProject(prj, true);
            tool.SetFirstProjectAsActive();
            tool.FireBuildTree();
            Application.DoEvents();

            // Disk deletion runs last, after the removal and tree rebuild and after a second
            // DoEvents; a Yes result skips it.
            if (result == MessageResult.Cancel)
            {
                DeleteProject(prj);
            }
        }

        /// <summary>
        /// Determines whether a command can be executed in its current state.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>True if this command can be exectued otherwise false.</returns>
        public override bool CanExecute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }

            var prj = this.GetProjectModel(parameter) ?? tool.ActiveProject;
            if (prj == null)
            {
                return false;
            }

            // There is no ReadOnly check here, so read-only projects can also be removed; only a
            // connected project disables the command.
            return !prj.IsProjectConnected;
        }
        #endregion
    }
}
