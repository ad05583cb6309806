/*
 * Exports the template selected in the model to a location chosen in a save-file dialog. The
 * dialog is pre-filled with the selected name. Execute builds the source path from the template
 * folder under local application data and SelectedItems plus ".tmic", checks that file exists, and
 * copies it to the chosen path, overwriting any file already there. A missing source shows an
 * error panel, and exceptions are only logged.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Workspace.Model;
using DialogResult=System.Windows.Forms.DialogResult;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class SaveManageTemplateUserInitCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Set at the start of Execute; SelectedItems is read from it for both the dialog's default
        /// name and the source path.
        /// </summary>
        private ManageUserInitModel _model;
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoadManageTemplateUserInitCommand));

        #endregion

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                _model = parameter as ManageUserInitModel;
                if (_model == null)
                    return;

                var dot = ".tmic";
                // Configure save file dialog box 
                var dlg = new SaveFileDialog
                {
                    // Set filter for file extension and default file extension
                    Filter = string.Format(Resources.User_Init_file, dot, dot),
                    Title = Resources.Save_Template_User_Init_Files,
                    FileName = _model.SelectedItems,
                    AddExtension = true,
                    CheckPathExists = false
                };

                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var templatePath = Path.Combine(localApplicationData, "SyreLio\\Application Studio\\", "EtherCATTemplates");
                // The folders are created if absent, so an empty setup leads to the missing-file
                // message rather than an exception.
                if (!Directory.Exists(templatePath))
                    Directory.CreateDirectory(templatePath);

                string commandTemplatePath = Path.Combine(templatePath, "InitCommandTemplates");
                if (!Directory.Exists(commandTemplatePath))
                    Directory.CreateDirectory(commandTemplatePath);

                // Only used for the empty check and the message text; the source is taken from
                // SelectedItems, not from this name.
                string fileName = Path.GetFileName(dlg.FileName);
                if (string.IsNullOrEmpty(fileName))
                {
                    Log.Error("Selected file name is null");
                    return;
                }
                // Example: SelectedItems "Axis1" gives the template folder\Axis1.tmic; a null
                // SelectedItems makes Path.Combine throw, and the catch logs it.
                string selectedFileItem = Path.Combine(commandTemplatePath, _model.SelectedItems) + dot;
                if (!File.Exists(selectedFileItem))
                {
                    // The message is formatted with the file name chosen in the dialog.
                    var msg = string.Format(Resources.File__not__exists, fileName);
                    Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resources.Save_User_Init_File, msg, MessageBoxButtons.OK);
                    return;
                }
                // The true argument lets the copy replace an existing destination file, which the
                // save dialog may already have asked the user about.
                FileSystemUtil.Copy(selectedFileItem, dlg.FileName, true);
            }
            catch (Exception ex)
            {
                Log.Error("Exception ", ex);
            }
        }

        #endregion
    }
}
