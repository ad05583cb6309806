#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.IO;
    using System.Windows.Forms;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.ErrorProcessing;

    /// <summary>
    /// Lets the user pick a drive project file, loads it and adds it to the solution. A file that
    /// is already in the solution is only selected.
    /// </summary>
    public class OpenProjectCommand : CommandImpl
    {
        private const string ProjectFileFilter = "*.GallerexPRJ|*.GallerexPRJ";

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            string path;
            using (var openFileDialog = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true
            })
            {
                openFileDialog.InitialDirectory = toolModel.SettingsModel.LoadSavePath;
                openFileDialog.DefaultExt = ".GallerexPRJ";
                openFileDialog.Filter = ProjectFileFilter;
                openFileDialog.AutoUpgradeEnabled = false;
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                path = openFileDialog.FileName;
            }

            toolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(path);

            DriveProjectModel project = toolModel.Solution.GetProjectByPath(path);
            if (project != null)
            {
                toolModel.SelectedProject = project;
                return;
            }

            project = DriveProjectModel.LoadDriveProjectModel(path);
            if (project == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "nullprojectReferencet", path);
                return;
            }

            if (toolModel.Solution.GetProjectByName(project.ProjectName) != null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "projectAlreadyExist", project.ProjectName);
                return;
            }

            project.ProjectPath = path;
            NewProjectCommand.AddToSolution(toolModel, project);
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is DriveUPtoolModel;
        }
    }
}
