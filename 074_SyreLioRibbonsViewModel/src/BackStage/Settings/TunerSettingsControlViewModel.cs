/*
 * Edits tuner settings on a copy: the constructor clones the TuningWizardToolSettings held by the
 * application context into Model, and the commands act on that copy. Nothing reaches the context
 * until SaveData stores the copy back and calls OnSettingsSaved on it, which the settings dialog
 * does when its save runs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using SyreLio.Core.Model;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Settings.Model.ToolSettings;

using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class TunerSettingsControlViewModel : INotifyPropertyChanged
    {
        #region Constructor

        public TunerSettingsControlViewModel()
        {
            var settings = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings;
            // The as cast yields null if Clone returns another type; SaveData then writes nothing
            // back.
            Model = settings.Clone() as TuningWizardToolSettingsModel;
            ResetToFactoryDefaults = new RelayCommand(ResetToFactoryDefaultsExecute);
            BrowseFolder = new RelayCommand(BrowseFolderExecute);
        }

        #endregion

        #region TuningWizardToolSettingsModel

        private TuningWizardToolSettingsModel model;
        
        public TuningWizardToolSettingsModel Model
        {
            get { return model; }
            set
            {
                model = value;
                OnPropertyChanged("Model");
            }
        }

        #endregion

        #region PropertyChangedEventHandler
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// Read once, from TunerSettings rather than the object cloned into Model, when this view
        /// model is created; the setter raises no notification.
        /// </summary>
        private string name=EASApplicationContext.Instance.CurrentSettingsModel.TunerSettings.DisplayName;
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

        /// <summary>
        /// Afterwards Model is the very object stored in the context, so any further edits through
        /// this view model change the live settings directly.
        /// </summary>
        public void SaveData()
        {
            if (Model != null)
            {
                EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings = Model;
                Model.OnSettingsSaved();
            }
        }

        #region Command

        public RelayCommand ResetToFactoryDefaults { get; set; }

        private void ResetToFactoryDefaultsExecute()
        {
            model.ResetToFactoryDefaults(EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings);
        }

        public RelayCommand BrowseFolder { get; set; }
        private void BrowseFolderExecute()
        {
            var dialog = new FolderBrowserDialog();
            string defaultPath;
            // GetDirectoryName throws on some malformed paths, and any exception starts the dialog
            // from an empty path. For example, an AutoSavePath of C:\Logs\run.dat starts the
            // dialog in C:\Logs.
            try
            {
                defaultPath = Path.GetDirectoryName(Model.AutoSavePath);
            }
            catch (Exception)
            {
                defaultPath = string.Empty;
            }

            dialog.SelectedPath = defaultPath;
            dialog.Description = SettingsDialogResources.SelectUserFilePath;
            dialog.ShowNewFolderButton = true;
            // Show the FolderBrowserDialog.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                model.AutoSavePath = dialog.SelectedPath;
            }
        }
        #endregion
    }
}
