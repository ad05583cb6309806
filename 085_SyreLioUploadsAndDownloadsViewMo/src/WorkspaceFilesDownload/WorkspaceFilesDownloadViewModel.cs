/*
 * Coordinates a multi-page tool that configures workspace file downloads and keeps that
 * configuration in a .wfd XML file inside a settings folder. The constructor builds the model,
 * wires every page's tree-rebuild and download-running events back to this view model, and binds
 * the commands. The folder and file name live in a tool settings object that is fetched lazily
 * from the application-wide settings. Loading reads the file's root element and lets each page
 * reset itself and then read its part. Saving builds a fresh document in which each enabled page
 * writes its own part. CurrentPath and SettingFileName must be set before InitConfigurationFile or
 * SaveSettingsFile runs, because both work only through SettingFullPath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using System.Xml;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.CreateEnvironmentDialog;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.UploadsAndDownloads.Model;
using Microsoft.VisualBasic.FileIO;
using FileSystem = System.IO.File;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using System.Xml.Linq;
using SyreLio.ErrorProcessing;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    /// <summary>
    /// Signature of the pages' RebuildTreeEvent; the handler here ignores the page argument and
    /// rebuilds the whole tree.
    /// </summary>
    public delegate void RebuildTree(WFDPageVMBase pageModel);
    public enum SearchStatus
    {
        Unsearch,
        Search
    }

    /// <summary>
    /// The view model behind the download wizard window. It exposes the pages, the settings-file
    /// location and the commands, and it is the shared parent each WFDPageVMBase page receives
    /// through SetWFDViewModel.
    /// </summary>
    public class WorkspaceFilesDownloadViewModel : TreeWithPagesVMBase, INotifyPropertyChanged, IHelpService
    {
        /// <summary>
        /// Written as the root's version attribute on every save; on load, a file whose version is
        /// higher than this picks which error is shown when a page fails to read it.
        /// </summary>
        private const double CURRENT_VERSION = 1.0;
        #region Fields
        /// <summary>
        /// Starts true, so user actions stay enabled until the download page reports a running
        /// download.
        /// </summary>
        private bool _processNotRunning = true;
        /// <summary>
        /// Starts true; OpenSettingsFile and CreateEnvironment set it to true again after choosing
        /// or creating a file.
        /// </summary>
        private bool _settingsFileExist = true;

        #endregion
        public WorkspaceFilesDownloadViewModel()
        {
            // ToolModel must exist before RegisterPagesEvent, which walks its Pages list.
            ToolModel = new WorkspaceFilesDownloadModel();
            RegisterPagesEvent();

            DisplayPageCmd = new RelayCommand<string>(OnDisplayPageCmdChanged);
            ClearSettingsCmd = new RelayCommand(OnClearSettingsClicked);
            ClearAllCmd = new RelayCommand(OnClearAllClicked);
            NewEnvironmentCmd = new RelayCommand(OpenNewEnvironmentDialog);
            OpenSettingsFileCmd = new RelayCommand(OpenSettingsFile);
            SaveXMLCmd = new RelayCommand(SaveSettingsFile);
            CloseWindowCmd = new RelayCommand(CloseWindow);
            SaveAsEnvironmentCmd = new RelayCommand(OpenSaveAsEnvironmentDialog);

        }

        private void RegisterPagesEvent()
        {


            // Walks all pages, not only enabled ones, so a page that is enabled later is already
            // wired.
            foreach (var page in ToolModel.Pages)
            {
                var viewModel = page as WFDPageVMBase;
                if (viewModel != null)
                {
                    viewModel.RebuildTreeEvent += WorkspaceFilesDownloadViewModel_RebuildTreeEvent;
                    // Gives the page a back-reference so it can reach this view model's paths and
                    // state.
                    viewModel.SetWFDViewModel(this);
                    // Only the download page reports running state, and its changes are copied
                    // into ProcessNotRunning.
                    var downloadPageViewModel = viewModel as DownloadPageViewModel;
                    if (downloadPageViewModel != null)
                    {
                        ((DownloadPageViewModel)viewModel).IsDownloadRunningChanged += DownloadProcessRunningEvent;
                    }
                }
            }
        }

        private void DownloadProcessRunningEvent(object sender, ProcessRunningEventArgs e)
        {
            // Mirrors the download page's flag so bindings on ProcessNotRunning can disable
            // conflicting commands while a download runs.
            ProcessNotRunning = e.ProcessNotRunning;
        }

        void WorkspaceFilesDownloadViewModel_RebuildTreeEvent(WFDPageVMBase pageModel)
        {
            // Any page can ask for the tree to be rebuilt, for example after its Enabled flag
            // changes.
            InitializeTree();
        }


        #region Properties

        public IList<IPageModel> EnabledPages
        {
            // Returns null when ToolModel is not a WorkspaceFilesDownloadModel; otherwise it is
            // the subset that SaveSettingsFile writes.
            get { return WorkspaceFilesDownloadModel == null ? null : WorkspaceFilesDownloadModel.EnabledPages; }
        }
        /// <summary>
        /// All pages of the wizard, in their fixed order.
        /// </summary>
        public List<IPageModel> Pages
        {
            get { return WorkspaceFilesDownloadModel == null ? null : WorkspaceFilesDownloadModel.Pages; }
        }
        /// <summary>
        /// Typed view of ToolModel used throughout; null if ToolModel holds another model type.
        /// </summary>
        public WorkspaceFilesDownloadModel WorkspaceFilesDownloadModel { get { return ToolModel as WorkspaceFilesDownloadModel; } }
        /// <summary>
        /// bind the page change in the view-model to the current page in the model
        /// </summary>
        protected override void NotifyPageChanged()
        {
            // Only writes when the two differ, so setting the same page again does not touch the
            // model.
            if (WorkspaceFilesDownloadModel != null && WorkspaceFilesDownloadModel.CurrentPage != CurrentPage)
            {
                WorkspaceFilesDownloadModel.CurrentPage = CurrentPage;
            }
        }


        /// <summary>
        /// This class only resets it to false, after a successful save or load; CloseWindow reads
        /// it to decide whether to ask about saving.
        /// </summary>
        public bool IsDirty
        {
            get;
            set;
        }

        //When download process is already run , need to disable user actions like open new , clear settings, clear all.
        public bool ProcessNotRunning
        {
            get
            {
                return _processNotRunning;
            }
            set
            {
                // Raises PropertyChanged only on a real change.
                if (_processNotRunning != value)
                {
                    _processNotRunning = value;
                    RaisePropertyChanged("ProcessNotRunning");
                }
            }
        }
        public string CurrentPath
        {
            // Reading goes through SettingsModel, so the first read also creates or fetches the
            // tool settings.
            get { return SettingsModel.LoadSavePath; }
            set
            {
                // Silently ignores a path that is not an existing directory; CreateEnvironment
                // therefore creates the folder before assigning it, otherwise the old path would
                // stay.
                if (SettingsModel.LoadSavePath != value && Directory.Exists(value))
                {
                    SettingsModel.LoadSavePath = value;
                    RaisePropertyChanged("CurrentPath");
                    // SettingFullPath is derived from this value, so its binding is refreshed as
                    // well.
                    RaisePropertyChanged("SettingFullPath");
                }
            }
        }

        public string SettingFileName
        {
            // Reads the backing field directly, so SettingsModel must already have been read (for
            // example through CurrentPath), or _settingsModel is still null.
            get { return _settingsModel.SettingsFileName; }
            set
            {
                if (_settingsModel.SettingsFileName != value)
                {
                    _settingsModel.SettingsFileName = value;
                    RaisePropertyChanged("SettingFileName");
                    RaisePropertyChanged("SettingFullPath");
                }
            }
        }

        public string SettingFullPath
        {
            // CurrentPath is evaluated first, which also initializes the settings field used by
            // SettingFileName. Example: folder "C:\Env" and name "a.wfd" give "C:\Env\a.wfd"; if
            // either part is empty the result is an empty string.
            get { return (string.IsNullOrEmpty(CurrentPath) || string.IsNullOrEmpty(SettingFileName)) ? string.Empty : Path.Combine(CurrentPath, SettingFileName); }
        }
        //When open new wfd file we cant know if it exist. after the first load this must be true.
        public bool SettingsFileExist
        {
            get { return _settingsFileExist; }
            set
            {
                // Raises PropertyChanged only when the value actually changes.
                if (_settingsFileExist != value)
                {
                    _settingsFileExist = value;
                    RaisePropertyChanged("SettingsFileExist");
                }
            }
        }
        /// <summary>
        /// Both flags are bound to dialogs; the commands here only set them to true, and this class
        /// never sets them back to false.
        /// </summary>
        private bool _newEnvironmentIsOpen = false;
        private bool _saveAsEnvironmentIsOpen = false;

        /// <summary>
        /// Cached instance; it stays null until the first SettingsModel read.
        /// </summary>
        private WorkspaceFilesDownloadToolSettingsModel _settingsModel = null;
        public ToolSettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    // Looks up this tool's entry in the application-wide settings dictionary by
                    // its settings ID.
                    string key = WorkspaceFilesDownloadToolSettingsModel.SettingsID;
                    SettingsModel settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (settingsModel.ToolSettings.ContainsKey(key))
                    {
                        // If the stored entry has another type, the cast yields null and the
                        // lookup is repeated on the next read.
                        _settingsModel = settingsModel.ToolSettings[key] as WorkspaceFilesDownloadToolSettingsModel;
                    }
                    else
                    {
                        // When no entry exists, a new one is created with folders reset from the
                        // user file settings and registered, so later lookups share the same
                        // instance.
                        _settingsModel = new WorkspaceFilesDownloadToolSettingsModel();
                        _settingsModel.ResetFolders(settingsModel.UserFilesSettings);
                        settingsModel.ToolSettings[key] = _settingsModel;
                    }
                }
                return _settingsModel;
            }
            set
            {
                // A value of another type stores null, which makes the next get reload from the
                // application settings.
                _settingsModel = value as WorkspaceFilesDownloadToolSettingsModel;
            }
        }

        #endregion


        #region commands

        /// <summary>
        /// Gets or sets the DisplayPageCmd.
        /// </summary>
        public ICommand DisplayPageCmd
        {
            get;
            set;
        }

        /// <summary>
        /// Method to handle command DisplayPageCmd
        /// </summary>
        public void OnDisplayPageCmdChanged(string pageName)
        {
            var workspaceFilesDownloadModel = ToolModel as WorkspaceFilesDownloadModel;
            if (workspaceFilesDownloadModel != null)
            {
                // Toggles the Enabled flag of the first page whose Name matches; an unknown name
                // or a page that is not a WFDPageVMBase changes nothing.
                IPageModel page = workspaceFilesDownloadModel.Pages.FirstOrDefault(x => x.Name == pageName);
                var enHan = page as WFDPageVMBase;
                if (enHan != null) enHan.Enabled = !enHan.Enabled;
            }
        }

        /// <summary>
        /// Gets or sets the CloseWindowCommand.
        /// </summary>
        public ICommand CloseWindowCmd
        {
            get;
            set;
        }

        /// <summary>
        /// Method to handle command CloseWindowCmd
        /// </summary>
        public void CloseWindow()
        {
            // When nothing is dirty, no prompt is shown. Answering No skips saving. The method
            // itself does not close the window.
            if (IsDirty)
            {
                if (SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Resource.WFDTitle, Resource.WFD_SaveBeforeClose, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    SaveSettingsFile();
                }
            }
        }

        /// <summary>
        /// Gets or sets the SaveXMLCommand.
        /// </summary>
        public ICommand SaveXMLCmd
        {
            get;
            set;
        }

        public void SaveSettingsFile()
        {
            WorkspaceFilesDownloadModel model = ToolModel as WorkspaceFilesDownloadModel;
            if (model != null)
            {
                try
                {

                    // Starts a new document rather than editing the file on disk, so the file ends
                    // up holding only what the enabled pages write.
                    XDocument saveConfiguration = new XDocument();
                    saveConfiguration.Add(new XElement(Resource.RootXMLWFD, new XAttribute(Resource.Version, GetVersionString(CURRENT_VERSION))));

                    // Disabled pages contribute nothing, so their settings are dropped from the
                    // saved file.
                    foreach (IPageModel page in model.EnabledPages)
                    {
                        var viewModel = page as WFDPageVMBase;
                        if (viewModel != null) viewModel.SaveModelXML(saveConfiguration);

                    }

                    // Overwrites the file at SettingFullPath; IsDirty is cleared only when this
                    // succeeds.
                    saveConfiguration.Save(SettingFullPath);

                    IsDirty = false;
                }
                catch (Exception ex)
                {

                    // Any failure, in page serialization or in writing the file, is reported with
                    // the current folder and the exception text, and IsDirty stays unchanged.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.InformationMessage, true, "SaveEnvironmentFailed", CurrentPath, ex.Message);
                }
            }
        }


        /// <summary>
        /// Gets or sets the ClearSettingsCmd.
        /// </summary>
        public ICommand ClearSettingsCmd
        {
            get;
            set;
        }

        /// <summary>
        /// Method to handle command ClearSettingsCmd
        /// </summary>
        private void OnClearSettingsClicked()
        {
            // Only OK proceeds; the folders and files on disk are not touched, only the
            // configuration.
            if (Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Resource.WFDTitle, Resource.ClearSettingsMessage, MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
            {
                ClearConfiguration();
            }

        }

        /// <summary>
        /// Gets or sets the ClearAllCmd.
        /// </summary>
        public ICommand ClearAllCmd
        {
            get;
            set;
        }

        /// <summary>
        /// Method to handle command ClearAllCmd
        /// </summary>
        private void OnClearAllClicked()
        {
            // Runs only after the user confirms and only if CurrentPath is an existing directory.
            if (Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Resource.WFDTitle, Resource.ClearAllMessage, MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK && Directory.Exists(CurrentPath))
            {

                // Deletes every subfolder recursively. The first folder that fails shows an error
                // and ends the whole operation: folders deleted before it stay deleted, while the
                // files and configuration are left as they were.
                string[] folders = Directory.GetDirectories(CurrentPath);
                foreach (string folder in folders)
                {
                    try
                    {
                        Directory.Delete(folder, true);
                    }
                    catch (Exception e)
                    {
                        SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resource.WFDTitle, string.Format(Resource.ClaerAllMessage, Environment.NewLine, e.Message), MessageBoxButtons.OK);
                        return;
                    }
                }

                // Deletes every top-level file except the current settings file. The match is an
                // exact string comparison against SettingFullPath, which is captured before the
                // loop.
                string[] files = Directory.GetFiles(CurrentPath);
                string lastSettingsFilePath = SettingFullPath;
                foreach (string file in files)
                {
                    if (file != lastSettingsFilePath)
                    {
                        FileSystem.Delete(file);
                    }
                }

                // Afterwards the settings file itself is emptied and reloaded.
                ClearConfiguration();
            }
        }

        /// <summary>
        /// Gets or sets the OpenSettingsFileCommand.
        /// </summary>
        public ICommand OpenSettingsFileCmd
        {
            get;
            set;
        }

        private void OpenSettingsFile()
        {
            // FileSystem here is the alias for System.IO.File, but this dialog is the WPF file
            // dialog from Microsoft.Win32.
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = Resource.SettingsWFD_Filter;
            fileDialog.InitialDirectory = EASApplicationContext.GetExistingDirectoryName(CurrentPath);
            bool? dialogResult = fileDialog.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true counts as a chosen file.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // The chosen file's folder exists, so the CurrentPath setter accepts it. Both
                // values must be set before InitConfigurationFile reads SettingFullPath.
                CurrentPath = Path.GetDirectoryName(fileDialog.FileName);
                SettingFileName = Path.GetFileName(fileDialog.FileName);
                SettingsFileExist = true;
                InitConfigurationFile();
            }
        }

        /// <summary>
        /// Gets or sets the NewEnvironmentCmd.
        /// </summary>
        public ICommand NewEnvironmentCmd
        {
            get;
            set;
        }

        private void OpenNewEnvironmentDialog()
        {
            // Only raises the flag; the bound dialog is expected to call CreateEnvironment with
            // the user's choices.
            NewEnvironmentIsOpen = true;
        }
        /// <summary>
        /// Gets or sets the SaveAsEnvironmentCmd
        /// </summary>
        public ICommand SaveAsEnvironmentCmd
        {
            get;
            set;
        }

        private void OpenSaveAsEnvironmentDialog()
        {
            SaveAsEnvironmentIsOpen = true;
        }

        public bool NewEnvironmentIsOpen
        {
            get
            {
                return _newEnvironmentIsOpen;
            }
            set
            {
                if (_newEnvironmentIsOpen != value)
                {
                    _newEnvironmentIsOpen = value;
                    RaisePropertyChanged("NewEnvironmentIsOpen");
                }
            }
        }
        public bool SaveAsEnvironmentIsOpen
        {
            get
            {
                return _saveAsEnvironmentIsOpen;
            }
            set
            {
                if (_saveAsEnvironmentIsOpen != value)
                {
                    _saveAsEnvironmentIsOpen = value;
                    RaisePropertyChanged("SaveAsEnvironmentIsOpen");
                }
            }
        }

        #endregion

        private static XDocument LoadXmlFile(string path)
        {
            // DTDs are ignored and no resolver is set, so declarations and external references in
            // the file are not processed while loading.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(path, readerSettings))
            {
                return XDocument.Load(reader);
            }
        }

        private void ClearConfiguration()
        {
            // Does nothing if the settings file is missing or has no expected root element.
            if (FileSystem.Exists(SettingFullPath))
            {
                XDocument xmlFile = LoadXmlFile(SettingFullPath);
                if (xmlFile != null)
                {
                    XElement root = xmlFile.Element(Resource.RootXMLWFD);
                    if (root == null) return;

                    // Removes every child node of the root but keeps its attributes, such as the
                    // version.
                    root.RemoveNodes();
                    xmlFile.Save(SettingFullPath);

                    // Reloads the now-empty root with onClear set, so each page resets its GUI
                    // state without recreating physical files. SaveSettingsFile then rewrites the
                    // file from that reset state.
                    InitConfigurationFile(true);
                    SaveSettingsFile();
                }
            }
        }

        /// <summary>
        /// Open all of the configuration items by the configuration file (wfd)
        /// </summary>
        /// <param name="onClear">when open empty wfd file, we want to create the file and all of the folder.
        /// when press the clear settings, so we want just to reset the gui and not the physical files</param>
        public void InitConfigurationFile(bool onClear = false)
        {
            WorkspaceFilesDownloadModel model = ToolModel as WorkspaceFilesDownloadModel;

            // Silently does nothing unless the folder and the settings file both exist.
            if (model != null && Directory.Exists(CurrentPath) && FileSystem.Exists(SettingFullPath))
            {
                try
                {
                    XDocument xmlFile = LoadXmlFile(SettingFullPath);
                    if (xmlFile != null)
                    {
                        XElement root = xmlFile.Element(Resource.RootXMLWFD);
                        if (root != null)
                        {
                            double version;
                            // A missing or unparsable version attribute falls back to
                            // CURRENT_VERSION. Example: "2.0" parses to 2.0, which is greater than
                            // 1.0 and selects the version message if a page fails.
                            if (root.Attribute(Resource.Version) == null || !double.TryParse(xmlFile.Element(Resource.RootXMLWFD).Attribute(Resource.Version).Value, out version))
                            {
                                version = CURRENT_VERSION;
                            }

                            try
                            {
                                //initialize the configuration page and open relevant configuration by root.
                                foreach (IPageModel page in model.Pages)
                                {
                                    var viewModel = page as WFDPageVMBase;
                                    if (viewModel != null)
                                    {
                                        viewModel.WFDViewModel_Init(onClear);
                                        viewModel.OpenConfigurationXML(root);
                                    }
                                }

                                // Reached only when every page loaded without throwing.
                                IsDirty = false;
                            }
                            catch (Exception ex)
                            {
                                // If the file is newer than this code, the failure is reported as
                                // a version mismatch with both versions formatted; otherwise the
                                // raw exception message is shown.
                                if (version > CURRENT_VERSION)
                                {

                                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.InformationMessage, true, "UploadFailed", SettingFileName, GetVersionString(version), GetVersionString(CURRENT_VERSION));
                                }
                                else
                                {
                                    SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resource.WFDTitle, ex.Message, MessageBoxButtons.OK);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The outer handler covers failures in reading or parsing the XML, before any
                    // page is touched.
                    SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resource.WFDTitle, ex.Message, MessageBoxButtons.OK);
                }
            }
        }

        public bool CreateEnvironment(CreateEnvironmentDialogModel createEnvironmentModel)
        {
            try
            {
                //get the name without the wfd (in the xml we add it according to the rule of the wfd)
                string name = createEnvironmentModel.Name;

                // Strips a trailing ".wfd" so it is not doubled: "env.wfd" becomes "env" and the
                // file becomes "env.wfd". The check is case-sensitive, so "env.WFD" becomes
                // "env.WFD.wfd".
                if (name.EndsWith(".wfd"))
                {
                    name = name.Remove(name.LastIndexOf(".wfd"));
                }

                string newFolderPath = createEnvironmentModel.Folder;
                string newFilePath = Path.Combine(newFolderPath, name + ".wfd");


                //create the folder id the location not exist
                if (!Directory.Exists(newFolderPath))
                {
                    // The folder must exist before it is assigned to CurrentPath, whose setter
                    // rejects missing directories.
                    Directory.CreateDirectory(newFolderPath);
                }
                else
                {
                    // An existing file prompts only when the folder already existed. Answering No
                    // returns false with no state changed.
                    if (FileSystem.Exists(newFilePath) && SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Resource.WFDTitle, Resource.WFDFileExistsMessage, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                    {
                        return false;
                    }
                }

                // The previous folder is kept so a save-as can copy its files and folders from
                // there.
                string currentPath = CurrentPath;
                CurrentPath = newFolderPath;
                SettingFileName = name + ".wfd";
                if (createEnvironmentModel.IsNew)
                {
                    // New environment: writes a root with no content, loads it so every page
                    // resets, then saves, which adds the version attribute and each enabled page's
                    // current data.
                    XDocument newdoc = new XDocument();

                    newdoc.Add(new XElement(Resource.RootXMLWFD));
                    newdoc.Save(newFilePath);

                    SettingsFileExist = true;
                    InitConfigurationFile();
                    SaveSettingsFile();
                }
                else
                {
                    // Save-as: writes the current page state to the new path first. It then copies
                    // each listed file and folder that exists in the old folder. File.Copy does
                    // not overwrite, so an existing target throws and is reported by the handler
                    // below.
                    SaveSettingsFile(); //this function create the new xml file always. so we can create the new directory
                    foreach (string fileName in WFDEnvironmentMainItemsContext.GetAllFileNames())
                    {
                        if (FileSystem.Exists(Path.Combine(currentPath, fileName)))
                        {
                            FileSystem.Copy(Path.Combine(currentPath, fileName), Path.Combine(CurrentPath, fileName));
                        }
                    }

                    foreach (string folderName in WFDEnvironmentMainItemsContext.GetAllFolderNames())
                    {
                        string fullFolderPath = Path.Combine(currentPath, folderName);
                        if (Directory.Exists(fullFolderPath))
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(fullFolderPath, Path.Combine(CurrentPath, folderName));
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The message ID depends on whether a new environment was created or an existing
                // one was copied; both report the dialog's Location and return false.
                if (createEnvironmentModel.IsNew)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.InformationMessage, true, "CreateEnvironmentFailed", createEnvironmentModel.Location, ex.Message);
                }
                else
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.InformationMessage, true, "SaveEnvironmentFailed", createEnvironmentModel.Location, ex.Message);
                }
                return false;
            }
        }

        private string GetVersionString(double version)
        {
            // Uses invariant formatting so the separator is a dot. Example: 1.0 gives "1", which
            // has no dot, so it is reformatted as "1.0"; 1.5 gives "1.5" and is returned as is.
            var versionString = version.ToString(CultureInfo.InvariantCulture);
            if (versionString.ToString(CultureInfo.InvariantCulture).Split('.').Length < 2)
            {
                return version.ToString("0.0");
            }
            else
            {
                return versionString;
            }
        }

        // F1 Help
        public string HelpKey
        {
            get
            {
                // The help key is chosen from the type of the current page, checked in this order.
                // With no model, or a page type not listed, it falls back to the general
                // configuring key.
                WorkspaceFilesDownloadModel moduleModel = ToolModel as WorkspaceFilesDownloadModel;
                if (moduleModel != null)
                {
                    if (moduleModel.CurrentPage is GeneralSettingsViewModel)
                    {
                        return "WorkspaceFilesDownloadGeneralSettingsPage";
                    }
                    else if (moduleModel.CurrentPage is FirmwareViewModel)
                    {
                        return "WorkspaceFilesDownloadFirmwarePage";
                    }
                    else if (moduleModel.CurrentPage is ParametersHandlingViewModel)
                    {
                        return "WorkspaceFilesDownloadParameterHandlingPage";
                    }
                    else if (moduleModel.CurrentPage is UserProgramsViewModel)
                    {
                        return "WorkspaceFilesDownloadUserProgramsPage";
                    }
                    else if (moduleModel.CurrentPage is GMASUserFilesViewModel)
                    {
                        return "WorkspaceFilesDownloadGmasUserFilesPage";
                    }
                    else if (moduleModel.CurrentPage is DownloadPageViewModel)
                    {
                        return "WorkspaceFilesDownloadStatusPage";
                    }

                }
                return "WorkspaceFilesDownloadConfiguring";
            }
        }

    }


}
