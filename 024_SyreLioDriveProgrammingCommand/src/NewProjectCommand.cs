#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.IO;
    using System.Windows;
    using SyreLio.Core.Base;
    using SyreLio.Core.Programs;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.Interface;
    using SyreLio.ErrorProcessing;
    using SyreLio.Settings.Model.ToolSettings;

    /// <summary>
    /// Shows the new project dialog, creates the project in the chosen folder (with an empty program
    /// when asked), adds it to the solution and selects it.
    /// </summary>
    public class NewProjectCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            INewProjectViewModel dialog = ShowProjectDialog(toolModel, toolModel.SettingsModel.LoadSavePath, null, CompilationMode.Development, false);
            if (dialog == null)
            {
                return;
            }

            CreateNewProject(toolModel, dialog);
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is DriveUPtoolModel;
        }

        /// <summary>
        /// Creates the project that the created dialog describes, with its empty program when asked,
        /// writes it and adds it to the solution. Returns null when the project is refused.
        /// </summary>
        public static DriveProjectModel CreateNewProject(DriveUPtoolModel toolModel, INewProjectViewModel dialog)
        {
            DriveProjectModel project = CreateProject(toolModel, dialog, null);
            if (project == null)
            {
                return null;
            }

            if (dialog.CreateEmptyProgram)
            {
                if (!File.Exists(dialog.ProgramPath))
                {
                    File.Create(dialog.ProgramPath).Close();
                }
                project.AddProgram(dialog.ProgramPath);
            }

            project.SaveModel();
            AddToSolution(toolModel, project);
            return project;
        }

        /// <summary>
        /// Shows the project dialog (NewProjectView over NewProjectViewModel from the object
        /// definitions) and returns its model when the user created, or null when cancelled. The
        /// chosen folder and the create-folder choice are remembered in the tool settings.
        /// </summary>
        internal static INewProjectViewModel ShowProjectDialog(DriveUPtoolModel toolModel, string location, string projectName, CompilationMode mode, bool saveAs)
        {
            var view = ClassFactory.Instance.GetObject("NewProjectView") as Window;
            var dialog = ClassFactory.Instance.GetObject("NewProjectViewModel") as INewProjectViewModel;
            var settings = toolModel.SettingsModel as DriveProgrammingSettingsModel;

            dialog.ModeSaveAs = saveAs;
            dialog.Location = location;
            if (settings != null)
            {
                dialog.CreateFolder = settings.NewProjectCreateFolder;
            }
            if (!string.IsNullOrEmpty(projectName))
            {
                dialog.ProjectName = projectName;
            }
            dialog.CompilationMode = mode;
            dialog.CreateEmptyProgram = !saveAs;

            view.DataContext = dialog;
            view.ShowDialog();
            if (!dialog.Created)
            {
                return null;
            }

            toolModel.SettingsModel.LoadSavePath = dialog.Location;
            if (settings != null)
            {
                settings.NewProjectCreateFolder = dialog.CreateFolder;
            }
            return dialog;
        }

        /// <summary>
        /// Makes the project the dialog describes (its folder is created). A project of the same name
        /// already in the solution, other than the one being saved as, is refused with an error.
        /// </summary>
        internal static DriveProjectModel CreateProject(DriveUPtoolModel toolModel, INewProjectViewModel dialog, DriveProjectModel replaced)
        {
            DriveProjectModel existing = toolModel.Solution.GetProjectByName(dialog.ProjectName);
            if (existing != null && existing != replaced)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "projectAlreadyExist", dialog.ProjectName);
                return null;
            }

            var project = new DriveProjectModel(dialog.ProjectName, dialog.ProjectFolder);
            project.Mode = dialog.CompilationMode;
            project.ProjectPath = Path.Combine(project.ProjectDirectory, project.ProjectName + ".GallerexPRJ");
            return project;
        }

        /// <summary>
        /// Adds the project to the solution (its program opens in a tab), selects it and writes the
        /// solution's project list.
        /// </summary>
        internal static void AddToSolution(DriveUPtoolModel toolModel, DriveProjectModel project)
        {
            toolModel.Solution.AddProject(project);
            toolModel.Solution.InvokeProjectChangeEvent(TypeOfChanges.Added, project);
            toolModel.SelectedProject = project;
            toolModel.Solution.SaveModel();
        }
    }
}
