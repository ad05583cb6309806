/*
 * Opens an existing drive program file and makes it the program of the project in context. After
 * the user picks a file, its folder becomes SettingsModel.LoadSavePath. An existing program in the
 * project is replaced only after confirmation, and it is closed in the editor before it is removed
 * from the project. Removal and addition each raise a project change event, the default entry
 * point is recomputed, and the project becomes the selected one.
 */
#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.Windows.Forms;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Core.UI.DynamicDialog;
    using System.IO;
    using SyreLio.Core.Programs;
    using SyreLio.ErrorProcessing;

    public class OpenProgramCommand : NoneRuntimeCommand
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var workSpaceModel = parameter as DriveUPtoolModel;
            // CheckFileExists makes the dialog accept only files that already exist.
            var openFileDialog = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true
            };

            openFileDialog.InitialDirectory = workSpaceModel.SettingsModel.LoadSavePath;
            openFileDialog.DefaultExt = ".ehl";
            openFileDialog.Filter = Properties.Resources.GallerexDriveProgramFileFilter;
            openFileDialog.Title = Properties.Resources.Open_Drive_Program;
            openFileDialog.AutoUpgradeEnabled = false;
            
            var result = openFileDialog.ShowDialog();
            if (result != DialogResult.OK)
            {
                openFileDialog.Dispose();
                return;
            }

            workSpaceModel.SettingsModel.LoadSavePath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
            // The project is resolved from the workspace; if there is none, the chosen file only
            // updates the remembered folder.
            var project = DriveProgrammingUtils.GetProjectModel(workSpaceModel);
            if (project != null)
            {
                if (!string.IsNullOrEmpty(project.ActiveProgramPath))
                {
                    var msg = string.Format(Properties.Resources.Project_Replace_Question, project.ProjectName);
                    var answer = MessagePanel.ShowQuestionMessagePanel(Properties.Resources.AddProgramToProject, msg, MessageBoxButtons.OKCancel);
                    if (answer != DialogResult.OK)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(project.ActiveProgramPath))
                    {
                        // The open editor for the old program is closed before that program is
                        // removed from the project.
                        workSpaceModel.CloseBeforeRemove(project.ActiveProgramPath);
                        project.RemoveProgram(project.ActiveProgramPath);
                        workSpaceModel.Solution.InvokeProjectChangeEvent(TypeOfChanges.RemoveProgram, project);
                    }
                }

                project.AddProgram(openFileDialog.FileName);
                workSpaceModel.Solution.InvokeProjectChangeEvent(TypeOfChanges.AddProgram, project);
                openFileDialog.Dispose();

                // Uses the same entry-point rule as NewProgramCommand.SetPoint: an empty result
                // clears EntryPoint and shows "notValidEntryPoint".
                var entryPoint = ChangeEntryPointCommand.GetDefaultEntryPoint(project);
                if (string.IsNullOrEmpty(entryPoint))
                {
                    project.EntryPoint = string.Empty;
                    ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "notValidEntryPoint");
                }
                else
                {
                    project.EntryPoint = entryPoint;
                }

                // SelectedProject is assigned only when it differs from this project.
                if (project != workSpaceModel.SelectedProject)
                {
                    workSpaceModel.SelectedProject = project;
                }
            }

        }
    }
}
