/*
 * Creates a new drive program file and, when a project is in context, makes it that project's
 * program. Execute asks for a file name with a save dialog, remembers its folder in
 * SettingsModel.LoadSavePath, and fills the file from the UPTemplates template next to the
 * application or, failing that, from a built-in skeleton. The target project is the right-clicked
 * project node or else the selected project. An existing program there is removed only after the
 * user confirms, and project change events are raised for both the removal and the addition. The
 * default entry point is then set through SetPoint, and the file is finally handed to Call_AddFile
 * even when no project was found.
 */
#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using System.Windows.Forms;
    using SyreLio.Core.UI.Tree;
    using SyreLio.DriveProgramming.Model.SolutionTree;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.ErrorProcessing;
    using SyreLio.Core.Programs;

    public class NewProgramCommand : NoneRuntimeCommand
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

            var editorModel = parameter as DriveUPtoolModel;
            if (editorModel == null)
            {
                return;
            }

            var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true
            };

            // A right-clicked solution-tree node opens the dialog in its project's directory.
            if (editorModel.RightClickSelectionResults != null && editorModel.RightClickSelectionResults.NodeModel != null)
            {
                SolutionTreeNodeModel tn = editorModel.RightClickSelectionResults.NodeModel as SolutionTreeNodeModel;
                if (tn != null)
                {
                    saveFileDialog.InitialDirectory = tn.Model.ProjectDirectory;
                }
            }

            // Falls back to the last used load/save folder when no node supplied a directory or
            // that directory was empty.
            if (string.IsNullOrEmpty(saveFileDialog.InitialDirectory))
            {
                saveFileDialog.InitialDirectory = editorModel.SettingsModel.LoadSavePath;   
            }

            saveFileDialog.DefaultExt = ".ehl";
            saveFileDialog.Filter = Properties.Resources.GallerexDriveProgramFileFilter;
            saveFileDialog.Title = Properties.Resources.New_Drive_Program;
            saveFileDialog.AutoUpgradeEnabled = false;
            var result = saveFileDialog.ShowDialog();
            if (result != DialogResult.OK)
            {
                return;
            }

            // The folder is stored before the file is written, so the next open or save dialog
            // starts there even if later steps return early.
            editorModel.SettingsModel.LoadSavePath = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);

            // The template path is built relative to DriveUPtoolModel.GetLocation.
            var templateLocation = System.IO.Path.Combine(DriveUPtoolModel.GetLocation(), @"UPTemplates\DriveProgramTemplate.txt");
            if (System.IO.File.Exists(templateLocation))
            {
                try
                {
                    // File.Copy without overwrite throws if the chosen file already exists, as
                    // when the user picked an existing file and accepted the dialog's overwrite
                    // prompt. The catch then deletes that file, so the skeleton below is written
                    // in its place; a partially copied file is removed the same way.
                    System.IO.File.Copy(templateLocation, saveFileDialog.FileName);
                }
                catch
                {
                    // Worst case.. we still have the default copy code afterwards
                    if (System.IO.File.Exists(saveFileDialog.FileName))
                    {
                        System.IO.File.Delete(saveFileDialog.FileName);   
                    }
                }
            }

            // This is reached when there was no template or the copy failed. If no template exists
            // and the user chose an existing file, that file is kept unchanged.
            if (!System.IO.File.Exists(saveFileDialog.FileName))
            {
                var fs = System.IO.File.Create(saveFileDialog.FileName);
                // The built-in skeleton holds a commented auto-exec block calling main, a main
                // function that serves as the default entry point, and commented AUTO_ handler
                // blocks, all with CRLF line endings.
                const string stringToCopy =  "/*\r\n#@AUTOEXEC\r\n// Call your Auto Exec Function Here\r\nmain()\r\n\r\n*/\r\n"
                                      + "//---------------------------------------------------------------------\r\n"
                                      + "// Global Variables\r\n"
                                      + "\r\n"
                                      + "//---------------------------------------------------------------------\r\n"
                                      + "// Main Function (also the default entry point)\r\n"
                                      + "function main()\r\n"
                                      + "// Enter your code here\r\n"
                                      + "return\r\n"
                                      + "\r\n"
                                      + "//---------------------------------------------------------------------\r\n"
                                      + "// User Functions\r\n"
                                      + "\r\n"
                                      + "\r\n"
                                      + "\r\n"
                                      + "//---------------------------------------------------------------------\r\n"
                                      + "//AUTO ROUTINES Functions\r\n"
                                      + "/*\r\n#@AUTO_I1\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_I2\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_I3\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_I4\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_I5\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_I6\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "//---------------------------------------------------------------------\r\n"
                                      + "/*\r\n#@AUTO_ER\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_STOP\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_BG\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_RLS\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_FLS\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_ENA\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_HM\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n"
                                      + "/*\r\n#@AUTO_PERR\r\n// Enter your code here\r\nreturn\r\n*/\r\n"
                                      + "\r\n";

                // Each char is cast to one byte, which reproduces the text exactly because the
                // skeleton holds only ASCII characters.
                var arrayToCopy = new byte[stringToCopy.Length];
                for (int i = 0; i < arrayToCopy.Length; i++)
                {
                    arrayToCopy[i] = (byte)stringToCopy[i];
                }
                fs.Write(arrayToCopy, 0, arrayToCopy.Length);
                fs.Close();    
            }

            DriveProjectModel project = null;
            // A right-clicked Project node wins over SelectedProject. The node name is looked up
            // as the project name, so a name with no match leaves project null.
            if (editorModel.RightClickSelectionResults != null && editorModel.RightClickSelectionResults.SelectedNodeType == TreeNodeType.Project)
            {
                project = editorModel.Solution.GetProjectByName(editorModel.RightClickSelectionResults.SelectedNodeName);
            }
            else
            {
                project = editorModel.SelectedProject;
            }
            if (project != null)
            {
                // Replacing requires OK. Otherwise the command returns with the file already
                // created on disk, without attaching it to the project or calling Call_AddFile.
                if (!string.IsNullOrEmpty(project.ActiveProgramPath))
                {
                    string msg = string.Format(Properties.Resources.ProjectAlreadyContainesProgramQuestion, project.ProjectName);
                    var ret = MessagePanel.ShowQuestionMessagePanel(Properties.Resources.AddProgramToProject, msg, MessageBoxButtons.OKCancel);

                    if (ret != DialogResult.OK)
                    {
                        return;
                    }

                    // The removal is announced before AddProgram runs, so change listeners receive
                    // RemoveProgram before AddProgram.
                    project.RemoveProgram(project.ActiveProgramPath);
                    editorModel.Solution.InvokeProjectChangeEvent(TypeOfChanges.RemoveProgram, project);
                }

                project.AddProgram(saveFileDialog.FileName);
                editorModel.Solution.InvokeProjectChangeEvent(TypeOfChanges.AddProgram, project);

                // set the default entry point of the project
                SetPoint(project);

            }

            // This runs whether or not a project was found, so the created file is passed on once
            // this point is reached.
            editorModel.Call_AddFile(saveFileDialog.FileName);

        }

    
        /// <summary>
        /// sets the entry point to a selected project
        /// </summary>
        /// <param name="dpr">the drive project</param>
        private void SetPoint(DriveProjectModel dpr)
        {
            // The default entry point comes from ChangeEntryPointCommand.GetDefaultEntryPoint. A
            // null or empty result clears EntryPoint and shows the "notValidEntryPoint" error
            // instead of keeping the previous value.
            string entryPoint = ChangeEntryPointCommand.GetDefaultEntryPoint(dpr);
            if (string.IsNullOrEmpty(entryPoint))
            {
                dpr.EntryPoint = string.Empty;
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "notValidEntryPoint");
            }
            else
            {
                dpr.EntryPoint = entryPoint;
            }
        }
    }
}
