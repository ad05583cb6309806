using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.UI.DynamicDialog;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    public class ImportEnvironmentDialogVM : INotifyPropertyChanged, IHelpService
    {
        private string _zipFilePath;
        /// <summary>
        /// zip file path
        /// </summary>
        public string ZipFilePath
        {
            get { return _zipFilePath; }
            set {
                if (_zipFilePath != value)
                {
                    _zipFilePath = value;
                    OnPropertyChanged("ZipFilePath");
                }
            }
        }
        private string _targetLocation;
        /// <summary>
        /// target location
        /// </summary>
        public string TargetLocation
        {
            get { return _targetLocation; }
            set {
                if (_targetLocation != value)
                {
                    _targetLocation = value;
                    OnPropertyChanged("TargetLocation");
                }
            }
        }
        private bool _importSucceeded;
        /// <summary>
        /// Property indicate the import success or not.
        /// </summary>
        public bool ImportSucceeded
        {
            get { return _importSucceeded; }
            set {
                if (_importSucceeded != value)
                {
                    _importSucceeded = value;
                    OnPropertyChanged("ImportSucceeded");
                }
            }
        }
        /// <summary>
        /// The workspace files download view model.
        /// </summary>
        public WorkspaceFilesDownloadViewModel WFD_VM { get; set; }
        /// <summary>
        /// import environment command.
        /// </summary>
        public System.Windows.Input.ICommand ImportEnvironmentCmd { get; set; }
        /// <summary>
        /// Browse zip file command.
        /// </summary>
        public System.Windows.Input.ICommand BrowseZipFileCmd { get; set; }
        /// <summary>
        /// Browse target location file command.
        /// </summary>
        public System.Windows.Input.ICommand BrowseTargetLocationCmd { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ImportEnvironmentDialogVM()
        {
            BrowseZipFileCmd = new RelayCommand(BrowseZipFile);
            BrowseTargetLocationCmd = new RelayCommand(BrowseTargetLocation);
            // The command parameter must be the dialog window, because a successful import closes
            // it by setting DialogResult.
            ImportEnvironmentCmd = new RelayCommand<Window>(ImportEnvironment);
        }
        /// <summary>
        /// Import environment.
        /// </summary>
        /// <param name="window">the dialog(window) that hold import UI </param>
        private void ImportEnvironment(Window window)
        {
            // An empty tempFile means no backup was taken. The finally block restores only when
            // this holds a path.
            string tempFile = string.Empty;
            try
            {
                // if the specified zip does not exsit, then show error dialog.
                if (!File.Exists(ZipFilePath))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true,
                        "ZipFileNotExist", ZipFilePath);
                    return;
                }

                // if target location directory not exsit, then create a new directory
                if (!Directory.Exists(TargetLocation))
                {
                    // Creating the folder first lets the emptiness check below list its contents
                    // without throwing on a missing directory.
                    Directory.CreateDirectory(TargetLocation);
                }

                // if the directory of zip located in target locaton, show message box.
                if (Path.GetDirectoryName(ZipFilePath).StartsWith(TargetLocation))
                {
                    // A non-empty target is deleted before extraction, so a zip inside it would be
                    // deleted before it could be read.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true,
                        "ZipLocatedUnderTarget");
                    return;
                }

                // if the target folder is not empty, then backup it
                if (Directory.GetDirectories(TargetLocation).Length > 0 ||
                    Directory.GetFiles(TargetLocation).Length > 0)
                {
                    // if not continue to import, then ignore 
                    if (MessagePanel.ShowQuestionMessagePanel(Properties.Resource.WFDTitle,
                        Properties.Resource.ImportFolderNotEmpty, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                        return;

                    // delete the temp folder if exist
                    string backupFolder = Path.Combine(Path.GetTempPath(),
                        Path.GetFileName(TargetLocation.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
                    // The backup is named after the target's last path segment, so C:\Work\Env is
                    // saved to Env under the temp path. An older backup with that name is
                    // replaced.
                    if (Directory.Exists(backupFolder))
                    {
                        Directory.Delete(backupFolder, true);
                    }

                    // copy the folder and its all items to temp folder
                    CopyFolder(TargetLocation, backupFolder);
                    tempFile = backupFolder;

                    // delete the target folder
                    Directory.Delete(TargetLocation, true);
                }

                // Extraction throws if a file it writes already exists. The target here is either
                // newly created, already empty, or deleted after its backup.
                System.IO.Compression.ZipFile.ExtractToDirectory(ZipFilePath, TargetLocation);

                // Only the top level is searched. If several .wfd files exist, the first one
                // returned is used.
                string[] settingFiles = Directory.GetFiles(TargetLocation, "*.wfd");
                if (settingFiles.Length > 0)
                {
                    WFD_VM.CurrentPath = TargetLocation;
                    WFD_VM.SettingFileName = Path.GetFileName(settingFiles[0]);
                    // This closes the dialog with a positive result, so the caller picks up the
                    // CurrentPath and SettingFileName set above.
                    window.DialogResult = true;
                    if (string.IsNullOrEmpty(tempFile) == false)
                    {
                        Directory.Delete(tempFile, true);
                    }
                    // This must be true before the finally block runs, or the old contents would
                    // be copied back over the imported files.
                    ImportSucceeded = true;
                    return;
                }
                else
                {
                    // Because ImportSucceeded is still false, the finally block replaces the
                    // extracted files with the backup, if one was taken.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "SettingFileNotExist");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any I/O error ends here. The finally block still runs and restores the backup if
                // one was taken.
                MessagePanel.ShowErrorMessagePanel(Properties.Resource.WFDTitle, ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
            }
            finally
            {
                // if import failed and the target location folder saved in temp before, then restore it
                if (ImportSucceeded == false && string.IsNullOrEmpty(tempFile) == false && Directory.Exists(tempFile))
                {
                    // This runs after an exception and after the early returns alike.
                    if (Directory.Exists(TargetLocation))
                    {
                        Directory.Delete(TargetLocation, true);
                    }
                    CopyFolder(tempFile, TargetLocation);
                    Directory.Delete(tempFile, true);
                }
            }
        }
        /// <summary>
        /// Copy a source folder to anothe folder
        /// </summary>
        /// <param name="sourceFolder">source folder</param>
        /// <param name="destFolder">destination folder</param>
        private void CopyFolder(string sourceFolder, string destFolder)
        {
            // if not exist, then create it
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }
            // get all the files under current folder.
            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                // copy the file to destination folder.
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                // File.Copy without overwrite throws if the file already exists in the
                // destination.
                File.Copy(file, dest);
            }
            // get all the sub folders under current folder.
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                // copy sub folder and its items to destination folder.
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                // Recursion goes as deep as the folder nesting. Each level creates its own
                // destination folder first.
                CopyFolder(folder, dest);
            }
        }

        /// <summary>
        /// Browse zip file
        /// </summary>
        private void BrowseZipFile()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Zip *.zip|*.zip";
            dialog.InitialDirectory = SyreLio.Core.Model.EASApplicationContext.GetExistingDirectoryName(ZipFilePath);
            bool? result = dialog.ShowDialog();
            if(result.HasValue && result.Value)
            {
                // The chosen zip's folder is stored in the settings model. The cast throws if
                // SettingsModel is a different type.
                ZipFilePath = dialog.FileName;
                ((SyreLio.Settings.Model.ToolSettings.WorkspaceFilesDownloadToolSettingsModel)WFD_VM.SettingsModel).ExportImportFolder = Path.GetDirectoryName(ZipFilePath);
            }
        }

        /// <summary>
        /// Browse target location.
        /// </summary>
        private void BrowseTargetLocation()
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
            try
            {
                if (Directory.Exists(TargetLocation))
                {
                    dlg.InitialDirectory = TargetLocation;
                }
                else if (!string.IsNullOrWhiteSpace(TargetLocation))
                {
                    // A path that does not exist yet opens the picker at its parent, so
                    // C:\Work\New starts at C:\Work.
                    dlg.InitialDirectory = Path.GetDirectoryName(TargetLocation);
                }
            }
            catch
            {
                // If the path cannot be parsed, the picker opens at its default location.
                dlg.InitialDirectory = string.Empty;
            }

            dlg.IsFolderPicker = true;
            // Only existing folders can be returned.
            dlg.EnsurePathExists = true;
            if (dlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                TargetLocation = dlg.FileName;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged (string PropertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        public string HelpKey
        {
            get
            {
                return "WorkspaceFilesDownloadRibbon";
            }
        }
    }
}
