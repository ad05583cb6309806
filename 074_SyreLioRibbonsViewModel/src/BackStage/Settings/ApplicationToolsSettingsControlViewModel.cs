/*
 * Lets a backstage settings page edit a private copy of the application-tools settings rather than
 * the shared object. The constructor clones the shared settings from the application context, and
 * bindings work against Model. SaveData installs the edited object as the shared settings,
 * notifies it, and starts a new clone. The reset command replaces the copy with a model rebuilt
 * from the user-files settings. The browse command writes a chosen folder into the copy's
 * auto-save path.
 */
using SyreLio.Core.Model;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Settings.Model.ToolSettings;
using GalaSoft.MvvmLight.Command;
using System;
using System.IO;
using System.Windows.Forms;
using SyreLio.Settings.Model;


namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class ApplicationToolsSettingsControlViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private ApplicationToolsToolSettingsModel _model;

        /// <summary>
        /// Read once when the view model is built, from the application-tools settings display
        /// name; setting Name raises no change notification.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.ApplicationToolsSettings.DisplayName;

        public ApplicationToolsSettingsControlViewModel()
            : base()
        {
            var settings = EASApplicationContext.Instance.CurrentSettingsModel.ApplicationToolsToolSettings;

            // Cloning keeps edits out of the shared settings until SaveData runs; if Clone returns
            // another type, the as cast yields null and SaveData then does nothing.
            Model = settings.Clone() as ApplicationToolsToolSettingsModel;

            ResetToFactoryDefaults = new RelayCommand(ResetToFactoryDefaultsExecute);

            BrowseFolder = new RelayCommand(BrowseFolderExecute);
        }

        public ApplicationToolsToolSettingsModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public void SaveData()
        {
            if (Model != null)
            {
                // The saved object becomes the shared settings; the page then continues on a fresh copy.
                EASApplicationContext.Instance.CurrentSettingsModel.ApplicationToolsToolSettings = Model;
                Model.OnSettingsSaved();
                // Edits made after a save therefore stay unsaved until SaveData runs again.
                Model = Model.Clone() as ApplicationToolsToolSettingsModel;
            }
        }

        public RelayCommand ResetToFactoryDefaults { get; set; }

        private void ResetToFactoryDefaultsExecute()
        {
            // Assigning through Model raises the change notification; the reset only touches the
            // working copy, so the shared settings keep their values until SaveData.
            Model = new ApplicationToolsToolSettingsModel(EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings);
            _model.ResetToFactoryDefaults(EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings);
        }

        public RelayCommand BrowseFolder { get; set; }

        private void BrowseFolderExecute()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            string directory;
            try
            {
                // The dialog opens at the parent of the stored path: "C:\Data\AutoSave" gives
                // "C:\Data". If GetDirectoryName throws, the empty fallback lets the dialog use
                // its default start folder.
                directory = Path.GetDirectoryName(Model.AutoSavePath);
            }
            catch (Exception)
            {
                directory = string.Empty;
            }
            dialog.SelectedPath = directory;
            dialog.Description = SettingsDialogResources.SelectUserFilePath;
            dialog.ShowNewFolderButton = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Stores the chosen folder itself in the working copy; it reaches the shared
                // settings only through SaveData.
                _model.AutoSavePath = dialog.SelectedPath;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
