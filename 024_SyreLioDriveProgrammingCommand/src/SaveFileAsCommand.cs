#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.Interface;
    using SyreLio.DriveProgramming.Model.SolutionTree;

    /// <summary>
    /// Writes a program file under a name the user chooses: the right-clicked program node's file,
    /// else the editor on top. The text written is the editor's, unsaved changes included (the file
    /// as it is on disk when no editor has it open). The new file then takes the old one's tab; the
    /// old file and the project that holds it stay as they were last saved.
    /// </summary>
    public class SaveFileAsCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            string oldPath = GetSourcePath(toolModel);
            IProgramEditorModel editor = toolModel.GetProgramEditorModel(oldPath);

            string newPath;
            using (var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true
            })
            {
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(oldPath);
                saveFileDialog.FileName = Path.GetFileName(oldPath);
                saveFileDialog.DefaultExt = ".ehl";
                saveFileDialog.Filter = Properties.Resources.GallerexDriveProgramFileFilter;
                saveFileDialog.AutoUpgradeEnabled = false;
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                newPath = saveFileDialog.FileName;
            }

            toolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(newPath);

            if (string.Equals(Path.GetFullPath(newPath), Path.GetFullPath(oldPath), StringComparison.OrdinalIgnoreCase))
            {
                if (editor != null)
                {
                    editor.Save();
                }
                return;
            }

            if (editor != null)
            {
                File.WriteAllText(newPath, editor.EditorContent ?? string.Empty);
                toolModel.CloseBeforeRemove(oldPath);
            }
            else
            {
                File.Copy(oldPath, newPath, true);
            }
            toolModel.Call_AddFile(newPath);
        }

        /// <summary>
        /// Needs a program file (a right-clicked program node or an editor on top) and no debug
        /// session.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            var toolModel = parameter as DriveUPtoolModel;
            return toolModel != null && !toolModel.DebugModel.IsRunning() && !string.IsNullOrEmpty(GetSourcePath(toolModel));
        }

        private static string GetSourcePath(DriveUPtoolModel toolModel)
        {
            SolutionTreeNodeModel node = toolModel.RightClickSelectionResults != null ? toolModel.RightClickSelectionResults.NodeModel as SolutionTreeNodeModel : null;
            if (node != null && !string.IsNullOrEmpty(node.ProgramPath))
            {
                return node.ProgramPath;
            }
            return toolModel.ActiveEditorModel != null ? toolModel.ActiveEditorModel.FilePath : null;
        }
    }
}
