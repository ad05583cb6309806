/*
 * Exports one program of an opened project to a .srcx file chosen in a save dialog. Execute first
 * saves the program through the model and asks for the target path. It then deletes any existing
 * file at that path and calls the project's ExportProgram, showing an error when that returns
 * false. CanExecute needs a program whose project is opened.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Forms;
using SyreLio.Core.UI.Actions;
using System.Windows;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Exports a program to a source file. </summary>
    public class ExportProgramIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter) 
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }
            ProgramModel program = GetProgramModel(parameter);
            if (program != null)
            {
                //Save
                programmingModel.FireSaveFile(program);
                // An empty path means the dialog was cancelled, and Execute stops without
                // exporting.
                string programPath = GetExportProgramPath(programmingModel, program);
                if (String.IsNullOrEmpty(programPath))
                {
                    return;
                }
                // Any existing file is removed first, so a failed export leaves no old file at the
                // chosen path.
                if (File.Exists(programPath)) File.Delete(programPath);
                if (!program.Project.ExportProgram(program, programPath))
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.ExportProgramIECCommand_Execute_Cannot_export_program, program.Name, programPath), "EAS II");
                }
            }
        }

        public override Boolean CanExecute(Object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return false;
            }
            ProgramModel program = GetProgramModel(parameter);
            if (program == null || program.Project == null)
                return false;
            // A program with no project, or whose project is not opened, cannot be exported.
            return program.Project.IsProjectOpened;
        }

        /// <summary> Gets file path where the program should be exported. </summary>
        private string GetExportProgramPath(ProgrammingModel programmingModel, ProgramModel program)
        {
            // CheckFileExists is false because the export target may not exist yet. AddExtension
            // appends .srcx to a name typed without one. The dialog starts in the model's last
            // load/save location and proposes the program name.
            SaveFileDialog ofd = new SaveFileDialog
            {
                Filter = Properties.Resources.ExportProgramIECCommand_GetExportProgramPath_SRC_files_filter,
                Title = Properties.Resources.ExportProgramIECCommand_GetExportProgramPath_Export_Program,
                DefaultExt = "srcx",
                AddExtension = true,
                InitialDirectory = programmingModel.GetLoadSaveFileLocation(),
                FileName = program.Name,
                CheckFileExists = false,
                CheckPathExists = true
            };
            // Any result other than OK yields an empty string; the dialog is disposed before
            // returning.
            string result = ofd.ShowDialog() != DialogResult.OK ? String.Empty : ofd.FileName;
            ofd.Dispose();
            return result;
        }
    }
}
