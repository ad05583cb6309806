/*
 * Exports the input template selected in the model to a location the user picks. Execute proposes
 * the selected name in a save dialog started at the remembered FmmuTemplatePath. It then copies
 * `<IOTemplates>\<selection>.tmi` from the local application data EtherCATTemplates directory to
 * the chosen path, overwriting any file there. If the stored template is missing, a message panel
 * reports it; exceptions are only logged.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Common.Logging;
using System.Windows.Input;
using SyreLio.Workspace.Model;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.Settings.Model.ToolSettings;

namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class SaveManageTemplateFmmuInputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SaveManageTemplateFmmuInputCommand));
        private ManageUserInitModel model;

        #region ICommand Members

        /// <summary>
        /// Always allows execution
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            try
            {
                model = parameter as ManageUserInitModel;
                if (model == null)
                    return;
                EtherCATConfigToolSettingsModel settingsModel = (EtherCATConfigToolSettingsModel)model.EtherCATConfigToolModel.SettingsModel;

                if (settingsModel == null) 
                {
                    Log.Error(" EtherCATConfigToolSettingsModel == null");
                    return;
                }

                string ext = ".tmi";
                // AddExtension appends .tmi when the user types a bare name, and with
                // CheckPathExists false the dialog does not check that the chosen folder exists.
                SaveFileDialog saveFileDialog = new SaveFileDialog()
                {
                    Filter = string.Format(Resources.Fmmu_Input_file, ext, ext),
                    Title = Resources.Save_Template_Fmmu_Init_Files,
                    FileName = model.SelectedItems,           
                   InitialDirectory = settingsModel.FmmuTemplatePath,
                    AddExtension = true,
                    CheckPathExists = false


                };

                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                    return;

                string pp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "EtherCATTemplates");
                if (!Directory.Exists(pp))
                {
                    Directory.CreateDirectory(pp);
                }

                // Creating the folders here only prepares the lookup below; a freshly created
                // folder holds no template and leads to the missing-file message.
                string pt = Path.Combine(pp, "IOTemplates");
                if (!Directory.Exists(pt))
                {
                    Directory.CreateDirectory(pt);
                }

                string fileName = System.IO.Path.GetFileName(saveFileDialog.FileName);
                if (String.IsNullOrEmpty(fileName))
                {
                    Log.Error("Selected file name is null");
                    return;
                }

                // The source is built from SelectedItems, not from the dialog's name: the
                // selection "Drive1" reads "<IOTemplates>\Drive1.tmi" even if the user saves as
                // "Copy.tmi".
                string file_path = Path.Combine(pt, model.SelectedItems) + ext;

                if (!File.Exists(file_path))
                {
                    string message = string.Format(Resources.File__not__exists, fileName);
                    MessagePanel.ShowErrorMessagePanel(Resources.Save_Fmmu_Input_File, message, MessageBoxButtons.OK);
                    return;
                }

                // Overwrite is allowed; by default SaveFileDialog asks the user to confirm before
                // returning an existing path. The folder is remembered only after the copy
                // succeeds.
                FileSystemUtil.Copy(file_path, saveFileDialog.FileName, true);
                settingsModel.FmmuTemplatePath = Path.GetDirectoryName(saveFileDialog.FileName);


            }
            catch (Exception ex)
            {
                Log.Error("Exception ", ex);
            }
        }

        #endregion
    }
}
