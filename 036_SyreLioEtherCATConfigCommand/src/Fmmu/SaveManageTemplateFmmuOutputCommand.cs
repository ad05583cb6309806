/*
 * Exports a stored .tmo template to a location the user picks. The source is the IOTemplates file
 * named by ManageUserInitModel.SelectedItems, and the destination comes from a SaveFileDialog. The
 * template folders are created when missing, so a first run reaches the existence check instead of
 * failing on the path. A missing source is reported through MessagePanel, while any exception is
 * only logged.
 */
namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Windows.Input;
    using Common.Logging;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.EtherCATConfig.Model;
    using SyreLio.Workspace.Model;

    public class SaveManageTemplateFmmuOutputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SaveManageTemplateFmmuOutputCommand));

        private ManageUserInitModel model;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                model = parameter as ManageUserInitModel;

                if (model == null)
                {
                    return;
                }
                const string Extension = ".tmo";
                // The dialog suggests the selected name as the file name, adds the extension when
                // the user leaves it out, and accepts a folder that does not exist yet.
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = string.Format(Properties.Resources.Fmmu_Output_file, Extension, Extension),
                    Title = Properties.Resources.Save_Template_Output_Init_Files,
                    FileName = model.SelectedItems,
                    AddExtension = true,
                    CheckPathExists = false
                };

                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                string folderTemplate = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                    @"SyreLio\Application Studio\",
                    "EtherCATTemplates");

                if (!Directory.Exists(folderTemplate))
                {
                    Directory.CreateDirectory(folderTemplate);
                }

                string folderIOTemplates = System.IO.Path.Combine(folderTemplate, "IOTemplates");
                if (!Directory.Exists(folderIOTemplates))
                {
                    Directory.CreateDirectory(folderIOTemplates);
                }

                // Only the final name component is checked here; the copy below uses the full path
                // from the dialog.
                string fileName2 = System.IO.Path.GetFileName(saveFileDialog.FileName);

                if (string.IsNullOrEmpty(fileName2))
                {
                    Log.Error("Selected file name is null");
                    return;
                }

                // Extension is appended after Combine, so a SelectedItems of "Axis1" gives
                // IOTemplates\Axis1.tmo. A null SelectedItems makes Path.Combine throw
                // ArgumentNullException, which the outer catch logs.
                string fileNameSource = System.IO.Path.Combine(folderIOTemplates, model.SelectedItems) + Extension;

                string message;
                if (!File.Exists(fileNameSource))
                {
                    message = string.Format(SyreLio.EtherCATConfig.Command.Properties.Resources.File__not__exists, fileName2);
                    MessagePanel.ShowErrorMessagePanel(SyreLio.EtherCATConfig.Command.Properties.Resources.Save_Fmmu_Output_File, message);
                    return;
                }

                FileSystemUtil.Copy(fileNameSource, saveFileDialog.FileName, true);
            }
            catch (Exception e)
            {
                Log.Error("Exception ", e);
            }
        }
    }
}
