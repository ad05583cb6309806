/*
 * Adds an existing .srcx program to a project after the user fills in ImportProgramProperties in a
 * modal property grid. The project comes from the parameter, or else from a selected folder or
 * program. The new program is placed in that folder, in the selected program's folder, or in no
 * tree folder. On success the source path is stored as the last load/save file and the model is
 * told to insert the item. On failure IsOk is cleared and the message from ImportProgram is shown.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Drawing.Design;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Actions;
using System.Windows;
using System.Windows.Input;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Model;
using System.Windows.Forms;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Adds an existing program to a project from a source file. </summary>
    public class ImportProgramIECCommand : BaseCommandEx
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
            // Precedence is an explicit project first, then the folder's project, then the
            // program's project.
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
            // The grid starts with the model's last Program file, using .srcx as the default
            // extension. Setting SourceFile in the constructor already fills the default name,
            // parameter counts and destination name.
            ImportProgramProperties ip = new ImportProgramProperties(project, programmingModel.GetLoadSaveFileExt("Program", ".srcx"));

            // IsOk keeps the dialog result; a cancelled grid leaves it false and nothing is
            // imported.
            IsOk = PropertyGridControl.ShowModal(ip, Properties.Resources.ImportProgramIECCommand_Execute_Add_Existing_Program, 640, 400);
            if (!IsOk)
            {
                return;
            }
            string message;
            // The user's destination name is passed with the source path. A null result means
            // failure, and message carries the reason.
            ProgramModel newProgram = project.ImportProgram(ip.SourceFile, ip.DestinationName, out message, true);
            if (newProgram == null)
            {
                IsOk = false;
                MessageModelHelper.ShowErrorMessage(message, "EAS II");
                return;
            }
            // The comment defaults to an "Added" timestamp unless the user edits it in the grid.
            newProgram.Comment = ip.DestinationComment;

            // The same selection that located the project decides the tree folder, so importing
            // from a program places the new one beside it.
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
            // Remembers the source file so the next import dialog starts from it.
            programmingModel.SetLoadSaveFile(ip.SourceFile);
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
            // Read-only projects cannot receive programs; otherwise the project must also be not
            // connected.
            if (project.ReadOnly)
                return false;
            return project.IsProjectNotConnected;
        }

        #endregion // ICommand implementation
            
    }
}
