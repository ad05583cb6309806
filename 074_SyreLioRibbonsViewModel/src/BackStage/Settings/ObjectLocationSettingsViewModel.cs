using System;
using System.IO;
using System.Windows.Forms;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Ribbons.ViewModel.Properties;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    /// <summary>
    /// This class implements the model for object location settings dialog
    /// </summary>
    public class ObjectLocationSettingsViewModel
    {
            #region <Data Members>
        /// <summary>
        /// this string represents the name of the dialog, it will be initialized 
        /// in the constructor.
        /// This string wiil be presented to the user in the GDI
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.DisplayName;

        #endregion

        #region <ctor>
        /// <summary>
        /// Constructor, copies the settings model to private member variables
        /// </summary>
        public ObjectLocationSettingsViewModel()
        {
            //receives the file locations settings model from the singleton
            FileLocationsSettings objectLocationSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings;
            //copy the file locations settings model
            Model = objectLocationSettingsModel.Clone() as FileLocationsSettings;
            // Commands are created after the clone so every command edits the copy, never the
            // shared settings.
            DSPCompiler = new RelayCommand(DSPCompilerExecute);
            DriveProgramLanguageDefinition = new RelayCommand(DriveProgramLanguageDefinitionExecute);
            OpenDriveProgramLanguageDefinitionLabel = new RelayCommand(OpenDriveProgramLanguageDefinitionLabelExecute);
        }
        #endregion

        #region <Properties>

        /// <summary>
        /// Object location settings model
        /// </summary>
        public FileLocationsSettings Model { get; set; }
        #region <Gdi visual properties>

        /// <summary>
        /// this string represents the name of the dialog.
        /// this string wiil be presented to the user in the GDI
        /// </summary>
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
        /// Creates the dialog for DSP Compiler path.
        /// </summary>
        public RelayCommand DSPCompiler { get; set; }

        public RelayCommand DriveProgramLanguageDefinition { get; set; }

        public RelayCommand OpenDriveProgramLanguageDefinitionLabel { get; set; }
        #endregion
        #endregion

        #region <Methods>
        /// <summary>
        /// Creates the dialog for DSP Compiler path.
        /// </summary>
        private void DSPCompilerExecute()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // DSPCompiler holds a folder, so the dialog opens on its parent folder rather than the
            // folder itself.
            if (Directory.Exists(Model.DSPCompiler))
            {
                dialog.SelectedPath = Path.GetDirectoryName(Model.DSPCompiler);
            }

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // A cancelled dialog keeps the current compiler path.
                Model.DSPCompiler = dialog.SelectedPath;
            }
        }

        private void DriveProgramLanguageDefinitionExecute()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = SettingsDialogResources.XMLFileFilter;
            dialog.Title = SettingsDialogResources.ObjectLocationSettingsDriveProgramLanguageDefinitionOpenFileDialogTiltle;
            // The path is split on the last backslash only; a path with no backslash or one at the
            // start leaves the dialog's default folder.
            int index = Model.DriveProgramLanguageDefinition.LastIndexOf('\\');
            if (index > 0 && Directory.Exists((Model.DriveProgramLanguageDefinition.Remove(index))))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(Model.DriveProgramLanguageDefinition);
            }

            // CheckPathExists is a dialog option, true by default, and is not a check of the
            // chosen file.
            if (dialog.ShowDialog() == DialogResult.OK
                && dialog.CheckPathExists)
            {
                Model.DriveProgramLanguageDefinition = dialog.FileName;
            }
        }
        private void OpenDriveProgramLanguageDefinitionLabelExecute()
        {
            // The file is opened in Notepad only if it exists; an empty or missing path does
            // nothing.
            if (Model.DriveProgramLanguageDefinition != string.Empty && File.Exists(Model.DriveProgramLanguageDefinition))
            {
                System.Diagnostics.Process.Start("notepad.exe", Model.DriveProgramLanguageDefinition);
            }

        }
        #endregion

        /// <summary>
        /// Save data to file locations setting singleton.
        /// </summary>
        public void SaveData()
        {
            // A null Model, from a failed clone cast, leaves the shared settings untouched.
            if (Model != null)
            {
                //return modified settings to the singleton
                EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings = Model;
            }
        }
    }
}
