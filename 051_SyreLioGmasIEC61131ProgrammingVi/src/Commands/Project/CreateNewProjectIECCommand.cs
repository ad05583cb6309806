using System;
using System.Windows;
using System.Windows.Interop;
using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Creates a project from a template: the user picks a folder or XML template and sets the new
    /// project's name, folder, configuration and comment; the project is created there, added and
    /// made active.
    /// </summary>
    public class CreateNewProjectIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);
            if (pm == null)
                return;

            var properties = ShowNewProjectDialog(pm);
            if (properties == null || String.IsNullOrEmpty(properties.Name) || String.IsNullOrEmpty(properties.RootFolder))
                return;

            string error;
            if (!ProjectModel.ValidateProjectName(properties.Name, out error))
            {
                MessageModelHelper.ShowErrorMessage(Resources.Invalid_project_name + properties.Name + "\n" + Resources.ValidateName_Note + error, "EAS II");
                return;
            }
            if (pm.ContainsProject(properties.Name))
            {
                MessageModelHelper.ShowErrorMessage(String.Format(Resources.Project_with_name_already_exist, properties.Name), "EAS II");
                return;
            }

            var project = properties.FromTemplate
                ? ProjectModel.ImportProjectFromTemplate(pm.Handle, properties.Folder, properties.TemplateFolder, properties.TemplateComment, properties.Configuration)
                : ProjectModel.ImportProjectFromXML(pm.Handle, properties.Folder, properties.SourceFile, properties.TemplateComment, properties.Configuration);
            if (project == null)
            {
                MessageModelHelper.ShowErrorMessage(Resources.CreateNewProjectIECCommand_CreateFromXML_Can_t_create_IEC61131_Project + properties.Folder, "EAS II");
                return;
            }

            pm.AddProject(project, true);
            pm.SetLoadSaveFile(project.ProjectFilePath);
            pm.ActiveProjectName = project.Name;
            pm.FireBuildTree();
        }

        public override bool CanExecute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);
            if (pm == null)
                return false;
            // Not while the active project is connected.
            return pm.ActiveProject == null || !pm.ActiveProject.IsProjectConnected;
        }

        /// <summary>
        /// The new project's properties, or null when the dialog was cancelled or no template was
        /// chosen.
        /// </summary>
        private static NewProjectProperties ShowNewProjectDialog(ProgrammingModel pm)
        {
            const double width = 640d;
            const double height = 480d;
            using (var control = new NewProjectControl(pm) { Width = (int)width, Height = (int)height })
            {
                var window = new WfControlHostWindow(control, Resources.ShowModal_Cancel, Resources.ShowModal_OK, string.Empty, false, MessageResult.OK)
                {
                    Title = Resources.CreateNewProjectIECCommand_ShowNewProjectDialog_Create_New_Project,
                    Width = width,
                    Height = height,
                    ApplyHostedControlSize = false,
                    ResizeMode = ResizeMode.CanResizeWithGrip
                };

                var mainWindow = MainWindowHolder.Instance.MainWindow;
                if (mainWindow != null)
                {
                    new WindowInteropHelper(window) { Owner = new WindowInteropHelper(mainWindow).Handle };
                }

                window.ShowDialog();
                return window.Result == MessageResult.OK ? control.NewProjectProperties : null;
            }
        }
    }
}
