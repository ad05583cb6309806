using System;
using System.IO;
using System.Windows.Input;
using SyreLio.Core.Base;
using SyreLio.Core.Programs;
using SyreLio.DriveProgramming.Command;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.DriveProgramming.ViewModel;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.DriveProgramming
{
    /// <summary>
    /// The new project command of the drive programming ribbon. Its dialog (NewProjectView) is a WPF
    /// window that can't open under Mono: the test fills in the dialog's view model, from the
    /// definitions, as the user does, runs its Create (with no window to close), and hands it to
    /// the command as the command does once the dialog has closed.
    /// </summary>
    public class NewProjectTests
    {
        [Fact]
        public void ANewProjectIsWrittenInItsOwnFolderWithItsEmptyProgram()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "new-project-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var tool = (DriveUPtoolModel)ToolModelFactory.Instance.GetToolModel("DriveUPToolModel");
                var dialog = (NewProjectViewModel)ClassFactory.Instance.GetObject("NewProjectViewModel");
                dialog.Location = folder;
                dialog.CreateFolder = true;
                dialog.CreateEmptyProgram = true;
                dialog.CompilationMode = CompilationMode.Release;
                dialog.ProjectName = "Axis";
                ICommand create = dialog.cmdCreate;
                Assert.True(create.CanExecute(null));
                create.Execute(null);
                Assert.True(((INewProjectViewModel)dialog).Created);

                var project = NewProjectCommand.CreateNewProject(tool, dialog);

                string program = Path.Combine(folder, "Axis", "Axis.ehl");
                Assert.True(File.Exists(program));
                Assert.Same(project, tool.SelectedProject);
                Assert.Same(project, tool.Solution.GetProjectByName("Axis"));
                var written = DriveProjectModel.LoadDriveProjectModel(Path.Combine(folder, "Axis", "Axis.GallerexPRJ"));
                Assert.Equal("Axis", written.ProjectName);
                Assert.Equal(CompilationMode.Release, written.Mode);
                Assert.Equal(program, written.ActiveProgramPath);
            }
            finally { Directory.Delete(folder, true); }
        }
    }
}
