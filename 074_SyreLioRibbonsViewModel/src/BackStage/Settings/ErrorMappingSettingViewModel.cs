/*
 * Lets a settings page edit a copy of the error-mapping tool settings, taken from the application
 * context when the view model is built. The copy is written back only when SaveData is called, so
 * edits are dropped if it never is. The folder-browse command changes the copy's auto-save path.
 */
using SyreLio.Core.Model;
using SyreLio.Settings.Model.ToolSettings;
using GalaSoft.MvvmLight.Command;
using SyreLio.Settings.Model;
using SyreLio.Core.Base.Utils;
using SyreLio.Ribbons.ViewModel.Properties;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class ErrorMappingSettingViewModel
    {
        public ErrorMappingSettingViewModel()
        {
            ErrorMappingToolSettingsModel showModel = EASApplicationContext.Instance.CurrentSettingsModel.ErrorMappingToolSettings;
            // The 'as' cast gives null if Clone returns another type, and SaveData checks for
            // that; working on the clone leaves the live settings untouched until saving.
            Model = showModel.Clone() as ErrorMappingToolSettingsModel;
            BrowseFolder = new RelayCommand(BrowseFolderExecute);
        }

        public ErrorMappingToolSettingsModel Model { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so this is read first, and it comes
        /// from the ErrorMappingSettings entry, not from the tool settings that Model copies.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.ErrorMappingSettings.DisplayName;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }

        public void SaveData()
        {
            if (Model != null)
            {
                // Swaps in the edited copy as the context's object rather than copying values into
                // the existing one.
                EASApplicationContext.Instance.CurrentSettingsModel.ErrorMappingToolSettings = Model;
            }
        }
        
        public RelayCommand BrowseFolder { get; set; }

        private void BrowseFolderExecute()
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            string tmpPath;
            // The return value is ignored; only the out path is used, as the folder the dialog
            // starts in.
            DirectoryHelper.DirectoryOrItsParentsExists(Model.AutoSavePath, out tmpPath);
            folderBrowserDialog.SelectedPath = tmpPath;
            folderBrowserDialog.Description = SettingsDialogResources.SelectUserFilePath;
            folderBrowserDialog.ShowNewFolderButton = true;

            // On cancel the path is left as it was; on OK only the copy changes until SaveData
            // runs.
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                Model.AutoSavePath = folderBrowserDialog.SelectedPath;
        }
    }
}
