/*
 * Backs a settings pane that edits where user files and folders live. It works on a clone of the
 * application's current UserFilesModel, so edits stay local until SaveData, ResetToFactoryDefault
 * or ApplyForAllTools write them out. InitDataGridData builds one UserFileModel row per entry in
 * Model.PropertiesResourceName, and each row reads and writes its model property through
 * reflection via its PropertyInfo. Rows report check changes through CheckedPath, which keeps a
 * running count and the tri-state header IsChecked. Select-all sets InSelectedAll so that those
 * per-row notifications are ignored while it loops. The commands open folder dialogs, validate or
 * create folders, and report failures through ErrorDispatchingService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using SyreLio.Core.Base.Utils;
using SyreLio.ErrorProcessing;
using SyreLio.Core.Model;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class UserFileSettingsViewModel : INotifyPropertyChanged
    {
        #region members

        private UserFilesModel model;
        private ObservableCollection<UserFileModel> userFileSorce = new ObservableCollection<UserFileModel>();
        /// <summary>
        /// Running count of checked rows, raised and lowered only by UserFileModel_CheckedPath.
        /// </summary>
        private int userFilesChecked;
        /// <summary>
        /// Header state: false when no row is checked, true when all are, null when only some are.
        /// </summary>
        private bool? isChecked = false;
        /// <summary>
        /// True only while SelectAllCheckBoxExecute is setting every row, so that row callbacks
        /// skip counting.
        /// </summary>
        private bool inSelectedAll;
        /// <summary>
        /// Read once from the live settings when the view model is created.
        /// </summary>
        string name = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.DisplayName;
        #endregion


        public UserFileSettingsViewModel()
        {
            UserFilesModel userFiles = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings;
            // Cloning keeps pane edits off the shared settings until they are explicitly saved.
            Model = userFiles.Clone() as UserFilesModel;
            SelectAllCheckBox = new RelayCommand(SelectAllCheckBoxExecute);
            UserFilesPathBrowses = new RelayCommand(UserFilesPathBrowsesExecute);
            ChangeSelected = new RelayCommand(ChangeSelectedExecute);
            CellContent = new RelayCommand<UserFileModel>(CellContentExecute);
            ResetToFactoryDefault = new RelayCommand(ResetToFactoryDefaultExecute);
            ApplyForAllTools = new RelayCommand(ApplyForAllToolsExecute);
            CreateFolders = new RelayCommand(CreateFoldersExecute);
            // Must follow the Model assignment, because InitDataGridData builds nothing while
            // Model is null.
            InitDataGridData();

            // Pending root path, kept apart from Model.UserFilesPath until ChangeSelected or
            // SaveData copies it in.
            UserFilesPath = Model.UserFilesPath;
        }

        #region properties

        public ObservableCollection<UserFileModel> UserFileSorce
        {
            get
            {
                return userFileSorce;
            }
            set
            {
                userFileSorce = value;
                OnPropertyChanged("UserFileSorce");
            }
        }

        public UserFilesModel Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
                OnPropertyChanged("Model");
            }
        }

        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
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
                // Unlike the notifying setters, this raises no PropertyChanged, so bound views are
                // not refreshed.
                name = value;
            }
        }

        public int UserFilesChecked
        {
            get
            {
                return userFilesChecked;
            }
            set
            {
                userFilesChecked = value;
            }
        }

        public bool InSelectedAll
        {
            get
            {
                return inSelectedAll;
            }
            set
            {
                inSelectedAll = value;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets or sets SelectAll command
        /// </summary>
        public RelayCommand SelectAllCheckBox { get; set; }

        /// <summary>
        /// ExecutableMethod for SelectAllCheckBox command
        /// </summary>
        private void SelectAllCheckBoxExecute()
        {
            // Suppresses the per-row CheckedPath handling for the whole loop below.
            InSelectedAll = true;

            bool? checkedState = IsChecked;

            // A null (mixed) header state leaves the rows as they are.
            if (checkedState != null)
            {
                bool isChecked = (bool)IsChecked;
                foreach (UserFileModel userFile in UserFileSorce)
                {
                    userFile.IsChecked = isChecked;
                }
            }

            InSelectedAll = false;
        }
        private string _userFilesPath;
        public string UserFilesPath
        {
            get
            {
                return _userFilesPath;
            }
            set
            {
                _userFilesPath = value;
                OnPropertyChanged("UserFilesPath");
            }
        }
        /// <summary>
        /// Gets or sets UserFilesPathBrowses command
        /// </summary>
        public RelayCommand UserFilesPathBrowses { get; set; }

        /// <summary>
        /// ExecutableMethod for UserFilesPathBrowses command
        /// </summary>
        private void UserFilesPathBrowsesExecute()
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();

            // The dialog starts at the parent of the current root, for example C:\Data for
            // C:\Data\UserFiles; a missing root leaves the dialog's default start folder.
            if (Directory.Exists(Model.UserFilesPath))
            {
                folderDialog.SelectedPath = Path.GetDirectoryName(Model.UserFilesPath);
            }

            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                // Only the pending path changes; Model keeps its old root until a later command
                // copies it.
                UserFilesPath = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Gets or sets ChangeSelected command
        /// </summary>
        public RelayCommand ChangeSelected { get; set; }

        /// <summary>
        /// ExecutableMethod for ChangeSelected command
        /// </summary>
        private void ChangeSelectedExecute()
        {
            // Checked before anything is written, so an invalid root leaves Model and the rows
            // untouched.
            if (!DirectoryHelper.IsValidDirectoryName(UserFilesPath))
            {
                var message = "InvalidPathWithParam";

                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, message, UserFilesPath);
                return;
            }

            Model.UserFilesPath = UserFilesPath;
            foreach (UserFileModel userFile in UserFileSorce)
            {
                if (userFile.IsChecked)
                {
                    // For each checked row the model property is cleared with null, then read
                    // back, so the row shows whatever the model yields for that property under the
                    // new root.
                    userFile.FilePropertyInfo.SetValue(Model, null, null);
                    userFile.Path = userFile.FilePropertyInfo.GetValue(Model, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets CellContent command
        /// </summary>
        public RelayCommand<UserFileModel> CellContent { get; set; }

        /// <summary>
        /// ExecutableMethod for CellContent command
        /// </summary>
        /// <param name="userFileModel">
        /// The user file model.
        /// </param>
        private void CellContentExecute(UserFileModel userFileModel)
        {
            if (userFileModel != null)
            {
                string existsParetnPath;
                // The return value is ignored; only the out value is used, as the dialog's
                // starting folder.
                DirectoryHelper.DirectoryOrItsParentsExists(userFileModel.Path.ToString(), out existsParetnPath);

                FolderBrowserDialog folderDialog = new FolderBrowserDialog();
                folderDialog.SelectedPath = existsParetnPath;
                folderDialog.Description = SettingsDialogResources.SelectUserFilePath;
                folderDialog.ShowNewFolderButton = true;

                if (folderDialog.ShowDialog() == DialogResult.OK)
                {
                    // Only the row changes; the model receives it later through SaveData or
                    // ApplyForAllTools.
                    userFileModel.Path = folderDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Gets or sets ResetToFactoryDefault command
        /// </summary>
        public RelayCommand ResetToFactoryDefault { get; set; }

        /// <summary>
        /// ExecutableMethod for ResetToFactoryDefault command
        /// </summary>
        private void ResetToFactoryDefaultExecute()
        {
            Model = new UserFilesModel(FileSystemUtility.Instance.DefaultUserFilesLocation);

            // Unlike other edits, the defaults go into the application settings at once, and the
            // pane now edits that same instance rather than a clone.
            EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings = Model;
           
            UserFilesPath = Model.UserFilesPath;

            // Rebuilds the rows so they show the default paths.
            InitDataGridData();
        }

        /// <summary>
        /// Gets or sets ApplyForAllTools command
        /// </summary>
        public RelayCommand ApplyForAllTools { get; set; }

        /// <summary>
        /// ExecutableMethod for ApplyForAllTools command
        /// </summary>
        private void ApplyForAllToolsExecute()
        {
            // A single missing folder aborts before anything is written.
            if (!CheckUserFilesPath())
            {
                return;
            }

            // Copies the row paths into the pane's model, which each tool then uses to reset its
            // folders.
            SaveUserFilesPath();

            var toolSettings = EASApplicationContext.Instance.CurrentSettingsModel.ToolSettings;
            foreach (var toolSetting in toolSettings.Values)
            {
                toolSetting.ResetFolders(Model);
            }            
        }

        private bool CheckUserFilesPath()
        {
            foreach (UserFileModel userFile in UserFileSorce)
            {
                // Path is held as object and cast here; a non-string value would throw.
                var path = (string)userFile.Path;

                if (!DirectoryHelper.IsDirectoryExists(path))
                {
                    var message = "InvalidDirectory";

                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, message, path);
                    // Stops at the first missing folder, so only one error is shown.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets or sets CreateFolders command
        /// </summary>
        public RelayCommand CreateFolders { get; set; }

        /// <summary>
        /// ExecutableMethod for CreateFolders command
        /// </summary>
        private void CreateFoldersExecute()
        {
            String errorMessage = string.Empty;
            // Accepts a drive letter such as C: or a leading backslash, then either a lone
            // backslash or segments that each start with a backslash and a non-backslash character
            // and exclude / : * ? < > " |. C:\Data\Files matches; Data\Files and C:\a:b do not.
            Regex regex = new Regex(@"^(([a-zA-Z]\:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$");

            foreach (var userFile in UserFileSorce)
            {
                // Doubled backslashes collapse to one, so \\server\share becomes \server\share
                // before checking.
                string path = userFile.Path.ToString().Replace(@"\\", @"\");
                DirectoryInfo directoryInfo = null;

                try
                {
                    directoryInfo = new DirectoryInfo(path);
                }
                catch (Exception ex)
                {
                    // A malformed path shows its own message and ends the command, dropping any
                    // errors already gathered.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "ExceptionInCreateFolder", path, ex.Message);
                    return;
                }

                // Paths that fail the pattern are listed as failures and never created.
                if (!regex.IsMatch(path))
                {
                    errorMessage += "\n" + path;
                    continue;
                }

                if (!directoryInfo.Exists)
                {
                    bool createFolderFaild = false;
                    try
                    {
                        directoryInfo.Create();
                        // Lets the row re-evaluate its own validity now that the folder exists.
                        userFile.UpdateIsPathValid();
                    }
                    catch (Exception)
                    {
                        errorMessage += "\n" + path;
                        createFolderFaild = true;
                    }

                    if (!createFolderFaild)
                    {
                        // DirectoryInfo caches Exists, so Refresh is needed before re-checking
                        // that the folder really appeared.
                        directoryInfo.Refresh();
                        if (!directoryInfo.Exists)
                        {
                            errorMessage += "\n" + path;
                        }
                    }
                }
            }

            // All failures are reported together in one message.
            if (errorMessage != string.Empty)
            {
                errorMessage += "\n\n";
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "canNotCreateFolder", errorMessage);
            }
        }
        #endregion

        #region functions

        /// <summary>
        /// This function initialize datagrid , according to parameter model
        /// </summary> 
        public void InitDataGridData()
        {
            if (Model != null)
            {
                // Assigning a new collection raises UserFileSorce, so a bound grid rebinds to it.
                UserFileSorce = new ObservableCollection<UserFileModel>();
                UserFileSorce.Clear();

                foreach (KeyValuePair<PropertyInfo, string> userFileNameAndDescription in Model.PropertiesResourceName)
                {
                    UserFileModel userFileModel = new UserFileModel()
                    {
                        Descripition = userFileNameAndDescription.Value,
                        Path = userFileNameAndDescription.Key.GetValue(Model, null),
                        FilePropertyInfo = userFileNameAndDescription.Key 
                    };
                    
                    // Each row's check changes feed the counter and header state.
                    userFileModel.CheckedPath += UserFileModel_CheckedPath;
                    UserFileSorce.Add(userFileModel);
                }

                // Resets the header to unchecked after a rebuild.
                IsChecked = false;
            }
        }
        
        /// <summary>
        /// initialize the model according to DataGrid content
        /// </summary>
        public void SetModelByDataGrid()
        {
            foreach (UserFileModel userFile in UserFileSorce)
            {
                // Stores the text form of each path; a null Path would throw here.
                userFile.FilePropertyInfo.SetValue(Model, userFile.Path.ToString(), null);
            }
        }

        /// <summary>
        /// UserFileModel_CheckedPath
        /// </summary>
        void UserFileModel_CheckedPath(bool value)
        {
            // During select-all the rows are set in bulk, so this per-row handling is skipped.
            if (InSelectedAll)
            {
                return;
            }

            if (value)
            {
                UserFilesChecked += 1;
            }
            else
            {
                UserFilesChecked -= 1;
            }

            // With three rows, one checked gives null, three give true and none gives false.
            if (UserFilesChecked == 0)
            {
                IsChecked = false;
            }
            else if (UserFilesChecked == UserFileSorce.Count)
            {
                IsChecked = true;
            }
            else
            {
                IsChecked = null;
            }
        }

        private void SaveUserFilesPath()
        {
            foreach (UserFileModel userFile in UserFileSorce)
            {
                // Unlike SetModelByDataGrid, this passes the path object as-is instead of its
                // ToString.
                userFile.FilePropertyInfo.SetValue(Model, userFile.Path, null);
            }
        }

        /// <summary>
        /// this function save the data that input to this Pane
        /// </summary>
        public void SaveData()
        {
            // The root is written before the row paths; the model then replaces the application's
            // user-files settings.
            if (Model != null)
            {
                // Set user files path
                Model.UserFilesPath = UserFilesPath;

                // Set all file/folder paths according to model
                SetModelByDataGrid();


                // Save model
                EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings = Model;
            }
        }

        public bool IsValid(out string error)
        {
            // error always ends up holding the message, even when every folder exists, so callers
            // must go by the return value.
            error = null;

            var isValid = true;
            var message = SettingsDialogResources.InvalidPathMessage;

            foreach (UserFileModel userFile in this.UserFileSorce)
            {
                // A non-string Path becomes null through "as", and Directory.Exists(null) returns
                // false, so such rows count as invalid.
                if (!Directory.Exists(userFile.Path as string))
                {
                    // Each missing folder adds a new line with its description, e.g. the base
                    // message then "-" and the row's description.
                    message += Environment.NewLine + "-" + userFile.Descripition;
                    isValid = false;
                }
            }

            error = message;

            return isValid;
        }	
        #endregion

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property when any handler is attached.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }


}
