/*
 * Imports a .srcx program into a project without a properties dialog. No destination name is
 * passed, so the name is not chosen by the user. The target project comes from the parameter, or
 * else from a selected folder or program, and the same selection decides the new program's tree
 * folder. The path comes from an open-file dialog that requires an existing file. A failed import
 * returns null with a message, which is shown while IsOk is cleared. Unlike
 * ImportProgramIECCommand, this command neither remembers the path nor sets a comment.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Actions;
using System.Windows;
using System.Windows.Input;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Imports a program from a source file keeping the name stored in the file. </summary>
    public class ImportProgramWithInnerNameIECCommand : BaseCommandEx
    {
        #region ICommand implementation

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }
            ProjectModel project = GetProjectModel(parameter);
            FolderModel folder = GetFolderModel(parameter);
            ProgramModel program = GetProgramModel(parameter);
            // An explicit project wins, then a folder's project, then a program's project. For
            // example, with only a program selected, that program's project receives the import.
            if (project == null)
            {
                if (folder != null)
                {
                    project = folder.Project;
                }
                else if (program != null)
                {
                    project = program.Project;
                }
                if (project == null)
                {
                    return;
                }
            }
            // An empty path means the dialog was cancelled, and the command ends silently.
            string importProgramPath = GetImportProgramPath(programmingModel);
            if (String.IsNullOrEmpty(importProgramPath))
            {
                return;
            }
            string message;
            // This overload takes no destination name. A null result means the import failed, with
            // message giving the reason.
            ProgramModel newProgram = project.ImportProgram(importProgramPath, out message, true);
            if (newProgram == null)
            {
                IsOk = false; 
                MessageModelHelper.ShowErrorMessage(message, "EAS II");
                return;
            }

            // With a folder selected, the program goes into it; with a program selected, it goes
            // into that program's folder; otherwise it gets no tree folder.
            if (folder != null)
            {
                newProgram.ProjectTreeFolder = folder;
            }
            else if (program != null)
            {
                newProgram.ProjectTreeFolder = program.ProjectTreeFolder;
            }
            else
            {
                newProgram.ProjectTreeFolder = null;
            }
            // Notifies the model so the new program can be inserted into the project tree.
            programmingModel.FireInsertProjectsItem(newProgram);
        }

        /// <summary>
        /// Method to determine if the command can be executed
        /// </summary>
        public override Boolean CanExecute(Object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return false;
            }
            ProjectModel project = GetProjectModel(parameter);
            FolderModel folder = GetFolderModel(parameter);
            ProgramModel program = GetProgramModel(parameter);
            if (project == null)
            {
                if (folder != null)
                {
                    project = folder.Project;
                }
                else if (program != null)
                {
                    project = program.Project;
                }
                if (project == null)
                {
                    return false;
                }
            }
            // Unlike ImportProgramIECCommand, ReadOnly is not checked here; only a not-connected
            // project is required.
            return project.IsProjectNotConnected;
        }

        /// <summary> Gets file path from where the program should be imported. </summary>
        private static string GetImportProgramPath(ProgrammingModel programmingModel)
        {
            // Filter and extension are fixed to .srcx here, and only the starting directory comes
            // from the model's last load/save location. CheckFileExists rejects paths to missing
            // files.
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "SRC files (*.srcx)|*.srcx",
                Title = Properties.Resources.ImportProgramWithInnerNameIECCommand_GetImportProgramPath_Import_Program,
                DefaultExt = "srcx",
                AddExtension = true,
                InitialDirectory = programmingModel.GetLoadSaveFileLocation(),
                CheckFileExists = true,
                CheckPathExists = true
            };
            // Any result other than OK yields an empty string, which Execute checks.
            string result = ofd.ShowDialog() == DialogResult.OK ? ofd.FileName : String.Empty;
            ofd.Dispose();
            return result;
        }
        #endregion // ICommand implementation
            
    }
}
