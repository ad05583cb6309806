/*
 * Lists and manages recorder preset files stored in a folder under the local application data
 * path. The constructor chooses a subfolder from the tuner flag or the target type, creates it if
 * needed, and fills Presets with file names whose extension is .gcnf for GMAS or .rcnf otherwise.
 * Commands remove one preset or all of them, import a file by copying it into the folder, and
 * export the selected preset by copying it to a chosen path. A handler that runs only once records
 * the first change to the list. Exit or window closing then publishes that flag through
 * IsPresetsListChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using SyreLio.Recorder.Model;
using System.IO;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Forms = System.Windows.Forms;
using SyreLio.Core.Model;
using SyreLio.Recorder.ViewModel.Properties;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;

namespace SyreLio.Recorder.ViewModel
{
    public class ManagePresetViewModel : INotifyPropertyChanged,IHelpService
    {
        private ObservableCollection<string> _presets;
        /// <summary>
        /// Set to true by the first change to Presets after loading and never reset. It is copied
        /// into IsPresetsListChanged on exit.
        /// </summary>
        private bool _tempIsPresetsListChanged;
        private bool? _isPresetsListChanged;
        /// <summary>
        /// Set by InitPresets. It stays null if there is no tool model or selected target, and
        /// DeletePreset, LoadPresetExecute and SavePresetExecute all build their paths from it.
        /// </summary>
        private string _folder;
        public ManagePresetViewModel(RecorderToolModel toolModel)
        {
            ToolModel = toolModel;

            ExitCommand = new RelayCommand(ExitExecute);
            SavePresetCommand = new RelayCommand(SavePresetExecute);
            LoadPresetCommand = new RelayCommand(LoadPresetExecute);
            RemovePresetCommand = new RelayCommand(RemovePresetExecute);
            RemoveAllPresetsCommand = new RelayCommand(RemoveAllPresetsExecute);

            Presets = new ObservableCollection<string>();

            // Loading happens before the handler below is attached, so the initial Add calls do
            // not count as a user change.
            InitPresets();

            Presets.CollectionChanged += new NotifyCollectionChangedEventHandler(Presets_CollectionChanged);
        }

        public RecorderToolModel ToolModel { get; private set; }

        public ObservableCollection<string> Presets
        {
            get
            {
                return _presets;
            }
            private set {
                _presets = value;
                OnPropertyChanged("Presets");
                }
        }

        public bool? IsPresetsListChanged
        {
            get { return _isPresetsListChanged; }
            private set
            {
                _isPresetsListChanged = value;
                OnPropertyChanged("IsPresetsListChanged");
            }
        }

        public string SelectedPreset { get; set; }

        /// <summary>
        /// Builds the preset folder path, creates it if missing, and reloads Presets from the files
        /// in it.
        /// </summary>
        private void InitPresets()
        {

            if (ToolModel == null ||
                ToolModel.SelectedTarget == null)
                return;

            // Example: <LocalApplicationData>\SyreLio\Application Studio\RecorderPresets.
            // CreateDirectory also creates any missing parent folders.
            string rootdir = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                @"SyreLio\Application Studio\",
                @"RecorderPresets");
            if (!Directory.Exists(rootdir))
            {
                Directory.CreateDirectory(rootdir);
            }

            string folder = string.Empty;
            // The tuner flag is checked first, so a tuner always uses the VelPos Verification
            // folder whatever the target type is.
            if (ToolModel.IsTuner)
            {
                folder = Path.Combine(rootdir, @"VelPos Verification Presets");
            }
            else
            {
                switch (ToolModel.SelectedTarget.TargetType)
                {
                    case TargetType.DriveSimpleIQ:
                    case TargetType.DriveNG:
                    case TargetType.DrivePlatinum:
                    case TargetType.DriveNGGMASHost:
                    case TargetType.DriveSimpleIQGMASHost:
                        folder = Path.Combine(rootdir, @"DrivePresets");
                        break;

                    // GMAS
                    case TargetType.GMAS:
                    case TargetType.GMASCAN:
                    case TargetType.PMAS:
                    case TargetType.PMASCAN:
                        folder = Path.Combine(rootdir, @"GMASPresets");
                        break;
                }
            }

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            _folder = folder;

            string[] files = Directory.GetFiles(folder);
            Presets.Clear();
            // The extension test is an exact, case-sensitive string comparison, so a file named
            // "x.RCNF" is not listed.
            foreach (var file in files)
            {
                // In GMAS: only get the gcnf files with a different extension. don't take the rcnf files.
                string fileExt = Path.GetExtension(file);
                string extentionName = ".rcnf";
                if (ToolModel.IsGmas)
                {
                    extentionName = ".gcnf";
                }
                if (fileExt != extentionName)
                    continue;

                // Only the name without its extension is stored; the commands add the extension
                // back when they build paths.
                Presets.Add(Path.GetFileNameWithoutExtension(file));
            }
        }


        /// <summary>
        /// The handler removes itself after its first run. A new delegate for the same instance and
        /// method counts as equal, so the removal finds the one that was attached.
        /// </summary>
        private void Presets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _tempIsPresetsListChanged = true;

            // listen for a one time activity
            Presets.CollectionChanged -= new NotifyCollectionChangedEventHandler(Presets_CollectionChanged);
        }

        /// <summary>
        /// The name is removed from the list only after the file is deleted. An IOException is
        /// swallowed and leaves the name in the list. If no file matches, nothing changes.
        /// </summary>
        private void DeletePreset(string presetName)
        {
            string fileExt = ".rcnf";

            if (ToolModel.IsGmas)
            {
                fileExt = ".gcnf";
            }

            string FilePath = Path.Combine(_folder, presetName + fileExt);
            if (File.Exists(FilePath))
            {
                try
                {
                    File.Delete(FilePath);
                    Presets.Remove(presetName);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// CheckFileExists is false, so the dialog can return a path that does not exist, which
        /// LoadPresetExecute checks itself. It opens in the recorder settings folder saved in the
        /// application settings.
        /// </summary>
        private Forms.OpenFileDialog GetOpenFileDialog(RecorderToolModel toolModel)
        {
            var lastFolder = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.RecorderSettingsFolder;
            string filter = Resources.Recorder_Configuration_file;
            if (toolModel.IsGmas)
            {
                filter = Resources.Gmas_Recorder_Configuration_file;
            }

            var openFileDialog = new Forms.OpenFileDialog
            {
                Filter = filter,
                Title = Resources.LoadRecorderDialogTitle,
                DefaultExt = ".GallerexWS",
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false,
                InitialDirectory = lastFolder
            };
            return openFileDialog;
        }

        private Forms.SaveFileDialog GetSaveFileDialog(RecorderToolModel toolModel)
        {
            var lastFolder = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.RecorderSettingsFolder;
            string filter = Resources.Recorder_Configuration_file;
            if (toolModel.IsGmas)
            {
                filter = Resources.Gmas_Recorder_Configuration_file;
            }
            // The file name starts as the selected preset's name, and the filter follows the GMAS
            // flag in the same way as the open dialog.
            var saveFileDialog = new Forms.SaveFileDialog
            {
                Filter = filter,
                Title = Resources.SaveRecorderDialogTitle,
                DefaultExt = ".GallerexWS",
                FileName = SelectedPreset,
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false,
                InitialDirectory = lastFolder
            };
            return saveFileDialog;
        }

        public ICommand RemovePresetCommand { get; set; }

        /// <summary>
        /// Removes the selected preset
        /// </summary>
        private void RemovePresetExecute()
        {
            if (SelectedPreset != null)
                DeletePreset(SelectedPreset);
        }

        public ICommand RemoveAllPresetsCommand { get; set; }

        /// <summary>
        /// Removes all presets
        /// </summary>
        private void RemoveAllPresetsExecute()
        {
            // Iterates over a copy because DeletePreset removes items from Presets, and changing
            // an ObservableCollection while enumerating it throws.
            foreach (var preset in new List<string>(Presets))
                DeletePreset(preset);
        }

        public ICommand LoadPresetCommand { get; set; }

        /// <summary>
        /// Displays a load file dilog to get the file to load. Add it to 
        /// the presets folder and to the preset list box
        /// </summary>
        private void LoadPresetExecute()
        {
            Forms.OpenFileDialog dialog = GetOpenFileDialog(ToolModel);
            if (dialog.ShowDialog() != Forms.DialogResult.OK)
                return;

            string filepath = dialog.FileName;

            // Needed because the dialog does not check that the file exists. A missing file raises
            // a warning and stops.
            if (!File.Exists(filepath))
            {
                string[] formatArgs = { filepath };
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true,
                    "presetAddFileNotFound", formatArgs);
                return;
            }

            try
            {
                string filename = Path.GetFileNameWithoutExtension(filepath);
                // The destination keeps the source file name and extension. A duplicate is
                // detected by that full file name, and the user is warned before anything is
                // copied.
                string destFile = Path.Combine(_folder, Path.GetFileName(filepath));

                if (File.Exists(destFile))
                {
                    // handle dupplicates                    
                    string[] formatArgs = { filename };
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true,
                        "presetAddAlreadyExists", formatArgs);

                    return;
                }

                // Errors from the copy are swallowed by the bare catch below, and the name is
                // added only if the copy succeeds.
                File.Copy(filepath, destFile);
                Presets.Add(filename);
            }
            catch
            {
            }
        }

        public ICommand SavePresetCommand { get; set; }

        /// <summary>
        /// Displays a save file dialog to get the file path. Then it copies the 
        /// preset file there
        /// </summary>
        private void SavePresetExecute()
        {
            if (SelectedPreset == null)
                return;

            // Without a selected target the preset folder was never set, so the user is told to
            // select one and nothing is saved.
            if(ToolModel.SelectedTarget == null)
            {
                SaveRecorderConfiguratonAction.
                    SendMessageAndLog(
                    Action.Properties.Resources.Save_Recorder_Configuraton_Action,
                    Action.Properties.Resources.Please_select_target);
                
                return;
            }

            Forms.SaveFileDialog dialog = GetSaveFileDialog(ToolModel);            
            if (dialog.ShowDialog() != Forms.DialogResult.OK)
                return;

            string filepath = dialog.FileName;

            string fileDirectory = Path.GetDirectoryName(filepath);
            // GetDirectoryName returns null for a root path. In that case the existence check is
            // skipped and the copy is attempted directly.
            if(fileDirectory != null)
            {
                if (!Directory.Exists(fileDirectory))
                {
                    SaveRecorderConfiguratonAction.
                        SendMessageAndLog(
                        Action.Properties.Resources.Save_Recorder_Configuraton_Action,
                        Action.Properties.Resources.Invalid_path_);

                    return;
                } 
            }
           
            string fileExt = ".rcnf";

            if (ToolModel.IsGmas)
            {
                fileExt = ".gcnf";
            }

            string selectedPresetPath = Path.Combine(_folder, SelectedPreset + fileExt);
            // The overwrite flag is true, so an existing file at the chosen path is replaced
            // without a further prompt.
            File.Copy(selectedPresetPath, filepath, true);

        }

        public ICommand ExitCommand { get; set; }
        private void ExitExecute()
        {
            // The result is published on both exit and window closing, so the caller sees the same
            // flag either way.
            IsPresetsListChanged = _tempIsPresetsListChanged;
        }

        public ICommand WindowClosing
        {
            get
            {
                // Each read creates a new command. Its argument is not used, so closing is never
                // cancelled.
                return new RelayCommand<CancelEventArgs>(
                    args =>
                    {
                        IsPresetsListChanged = _tempIsPresetsListChanged;
                    }
                );
            }
        }
        public void OnPropertyChanged(string name)
        {
            // Raising the event is skipped when no handler is attached.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public string HelpKey
        {
            get
            {
                // A fixed key returned to the help service for this dialog.
                return "ManagePresetView";
            }
        }
    }
}
