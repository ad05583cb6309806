/*
 * Lets the user pick a parameters XML file from a subfolder of the workspace's current path,
 * import a file into that subfolder, and save or restore which source each target uses.
 * WFDViewModel_Init rebuilds the file list and selects its first entry. Every accepted selection
 * goes through ParameterFileExistAndLegall, which reinitializes SourceVM from the chosen file.
 * SaveModelXML writes the chosen file and each target's non-None source into the configuration.
 * OpenConfigurationXML selects the saved file first and then looks the saved targets up in
 * SourceVM.UpDownloadList. BrowseCmd runs CopyFile, which imports the file named by
 * SelectedFilePath and then selects it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using System.Windows.Input;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.Core.UI;
using SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using GalaSoft.MvvmLight.Command;
using System.Xml.Linq;
using System.Windows.Forms;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Strings;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    public class ParametersHandlingViewModel : WFDPageVMBase
    {
        #region Const
        /// <summary>
        /// The parameters handling page node name
        /// </summary>
        private const string PARAMETERS_HANDLING_PAGE = "Parameters_Handling_Page";

        /// <summary>
        /// The selected source
        /// </summary>
        private const string SELECTED_SOURCE = "selected-source";

        /// <summary>
        /// The type attribute name
        /// </summary>
        private const string TYPE_ATTRIBUTE = "type";

        /// <summary>
        /// The file name attribute name
        /// </summary>
        private const string NAME_ATTRIBUTE = "name";

        /// <summary>
        /// The parameters file name attribute name
        /// </summary>
        private const string PARAMETERS_FILE_ATTRIBUTE = "Parameters_File";

        /// <summary>
        /// The target element name
        /// </summary>
        private const string TARGET = "Target";
        #endregion

        #region Fields
        private ParametersHandlingModel _model;

        private DownloadHandlingParamsSourceVM _sourceVM;

        /// <summary>
        /// Full path of the file that CopyFile imports. The constructor seeds it from SourceVM's
        /// settings.
        /// </summary>
        private string _selectedFilePath = string.Empty;

        /// <summary>
        /// Holds only a file name, not a path, resolved against the parameters subfolder of
        /// WFDViewModel.CurrentPath. It is either the None entry or an XML file name, and it
        /// changes only when validation accepts the new value.
        /// </summary>
        private string _selectedParameterFileName = string.Empty;

        /// <summary>
        /// After SetDefaultPathAndNameAndReload, index 0 is the None entry, followed by the names
        /// of the XML files in the parameters subfolder.
        /// </summary>
        private List<string> _parametersFilesItemsSource;
        #endregion

        #region Ctor:
        public ParametersHandlingViewModel()
        {
            Model = new ParametersHandlingModel();
            Name = "ParametersHandling";

            // Assigned through the property rather than the field so that the DirtyChanged
            // subscription is made.
            SourceVM = new DownloadHandlingParamsSourceVM() { IsFromDownloadWorkspaceParameters = false };

            BrowseCmd = new RelayCommand(CopyFile);

            // Must run after SourceVM is assigned, because it reads SourceVM.SettingsModel.
            SelectedFilePath = SourceVM.SettingsModel.LoadSavePath;
        }
        #endregion

        #region Properties:

        public ParametersHandlingModel Model
        {
            get { return _model; }
            set
            {
                _model = value;

                OnPropertyChanged("Model", true);
            }
        }

        public DownloadHandlingParamsSourceVM SourceVM
        {
            get { return _sourceVM; }
            set
            {
                // The reference check keeps the handler from being attached twice. Detaching from
                // the old instance stops a replaced SourceVM from still marking this page dirty.
                if (!ReferenceEquals(_sourceVM, value))
                {
                    if (_sourceVM != null)
                    {
                        _sourceVM.DirtyChanged -= OnDirtyChanged;
                    }

                    _sourceVM = value;

                    if (_sourceVM != null)
                    {
                        _sourceVM.DirtyChanged += OnDirtyChanged;
                    }

                    OnPropertyChanged("SourceVM", true);
                }
            }
        }

        public string SelectedFilePath
        {
            get { return _selectedFilePath; }
            set
            {
                _selectedFilePath = value;

                OnPropertyChanged("SelectedFilePath", true);
            }
        }

        public string SelectedParameterFileName
        {
            get { return _selectedParameterFileName; }
            set
            {
                if (_selectedParameterFileName != value)
                {
                    // The check reinitializes SourceVM as a side effect, so it runs before the
                    // field changes. When it returns false, the old name is kept, but
                    // PropertyChanged is still raised below, so a binding that reads the value
                    // back gets the previous name.
                    if (ParameterFileExistAndLegall(value))
                    {
                        _selectedParameterFileName = value;

                        OnDirtyChanged();
                    }

                    OnPropertyChanged("SelectedParameterFileName", true);
                }
            }
        }

        public List<string> ParametersFilesItemsSource
        {
            get { return _parametersFilesItemsSource; }
            set
            {
                // Only a new list instance raises a notification. Items added to the current list,
                // as in CopyFile, raise none from here.
                if (!ReferenceEquals(_parametersFilesItemsSource, value))
                {
                    _parametersFilesItemsSource = value;

                    OnPropertyChanged("ParametersFilesItemsSource", true);
                }
            }
        }

        /// <summary>
        /// Browse commnad
        /// </summary>
        public ICommand BrowseCmd { get; set; }

        #endregion

        #region Public Methods:

        /// <summary>
        /// onClear is not used, so every call rebuilds the file list and resets the selection the
        /// same way.
        /// </summary>
        public override void WFDViewModel_Init(bool onClear = false)
        {
            SetDefaultPathAndNameAndReload();
        }

        public override void SaveModelXML(XDocument doc)
        {
            if (doc != null)
            {
                try
                {
                    // Nothing is written when the target list is null or empty, so no page element
                    // exists for OpenConfigurationXML to read.
                    if (SourceVM.UpDownloadList != null && SourceVM.UpDownloadList.Count > 0)
                    {
                        // Writes one page element carrying the selected file name, with one Target
                        // child per item whose source is not None. Each child stores the target
                        // name, the TargetType enum name and the source name. Omitted targets are
                        // left untouched when the configuration is loaded.
                        doc.Element(GetRootXMLXElementName()).Add(new XElement(PARAMETERS_HANDLING_PAGE,
                            new XAttribute(PARAMETERS_FILE_ATTRIBUTE, SelectedParameterFileName), SourceVM.UpDownloadList.Where(item => item != null && item.UpDownloadParamsModel != null && item.UpDownloadParamsModel.Source.Name != NotationConventions.None).Select(item => new XElement(TARGET, new XAttribute(NAME_ATTRIBUTE, item.UpDownloadParamsModel.Target.Name), new XAttribute(TYPE_ATTRIBUTE, (item.UpDownloadParamsModel.Target.TargetType).ToString()), new XAttribute(SELECTED_SOURCE, item.UpDownloadParamsModel.Source.Name)))));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public override void OpenConfigurationXML(XElement rootXElement)
        {
            try
            {
                var parametersHandlingPage = rootXElement.Element(PARAMETERS_HANDLING_PAGE);
                if (parametersHandlingPage != null && parametersHandlingPage.Attribute(PARAMETERS_FILE_ATTRIBUTE) != null)
                {
                    string parametersFile = parametersHandlingPage.Attribute(PARAMETERS_FILE_ATTRIBUTE).Value;
                    // A file that was not in the list at the last reload is ignored, even if it
                    // exists on disk.
                    if (parametersFile != NotationConventions.None && ParametersFilesItemsSource.Any(x => x == parametersFile.ToString()))
                    {
                        string folderPath = Path.Combine(WFDViewModel.CurrentPath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.ParametersHandling));
                        string filePath = Path.Combine(folderPath, parametersFile);

                        if (File.Exists(filePath))
                        {
                            // Setting the name reinitializes SourceVM from this file before the
                            // targets are matched below. If the same name is already selected, the
                            // setter does nothing.
                            SelectedParameterFileName = ParametersFilesItemsSource.FirstOrDefault(x => x == parametersFile.ToString());

                            // The query is lazy and runs in the foreach. A child missing any of
                            // the three attributes throws there and is caught below, which stops
                            // the remaining targets from being processed.
                            var sourceTargets = parametersHandlingPage.Elements().Select(item => new { TargetName = item.Attribute(NAME_ATTRIBUTE).Value, TargetType = item.Attribute(TYPE_ATTRIBUTE).Value, SelectedSource = item.Attribute(SELECTED_SOURCE).Value });
                            if (sourceTargets != null)
                            {
                                foreach (var item in sourceTargets)
                                {
                                    TargetType type;
                                    // The TryParse result is not checked. On failure, type keeps
                                    // default(TargetType), and that value is used in the match
                                    // below.
                                    Enum.TryParse(item.TargetType, out type);

                                    // A target matches only when both its name and its type are
                                    // equal to the saved ones.
                                    UploadDownloadViewModel target = SourceVM.UpDownloadList.FirstOrDefault(x => x.UpDownloadParamsModel.Target.Name == item.TargetName && x.UpDownloadParamsModel.Target.TargetType == type);
                                    if (target != null && !string.IsNullOrEmpty(item.SelectedSource))
                                    {
                                        if (item.SelectedSource == NotationConventions.None)
                                        {
                                            // A saved None selects the first entry of the target's
                                            // Sources.
                                            target.UpDownloadParamsModel.Source = target.UpDownloadParamsModel.Sources[0];
                                        }
                                        else
                                        {
                                            var sourceDammet = target.UpDownloadParamsModel.Sources.FirstOrDefault(x => x.Name == item.SelectedSource);
                                            // A saved source name that is not in Sources leaves
                                            // the target's current source unchanged.
                                            if (sourceDammet != null) target.UpDownloadParamsModel.Source = sourceDammet;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Methods:

        /// <summary>
        /// Check if the param file exist and legal?!
        /// if all legal, init the DataSource behind.
        /// </summary>
        private bool ParameterFileExistAndLegall(string fileName)
        {
            // A null or empty name is rejected without touching SourceVM.
            if (!string.IsNullOrEmpty(fileName))
            {
                if (fileName == NotationConventions.None)
                {
                    // The None choice clears the target list, turns off source matching and passes
                    // the None text itself, not a path, to InitDataSource. It is always accepted.
                    SourceVM.FindMatchSourceToTargets = false;

                    SourceVM.UpDownloadList = null;

                    SourceVM.InitDataSource(fileName);

                    return true;
                }
                else
                {
                    string folderPath = WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.ParametersHandling);
                    string subDirPath = Path.Combine(WFDViewModel.CurrentPath, folderPath);
                    // For example, a current path of C:\Work and a file a.xml give
                    // C:\Work\<parameters folder>\a.xml.
                    string filePath = Path.Combine(subDirPath, fileName);

                    if (Directory.Exists(subDirPath) && File.Exists(filePath))
                    {
                        SourceVM.FindMatchSourceToTargets = true;

                        // Acceptance depends on InitDataSource's result, with matching already
                        // turned on beforehand.
                        return SourceVM.InitDataSource(filePath);
                    }
                }
            }

            return false;
        }

        private string SetDefaultPathAndNameAndReload()
        {
            // A new instance is created so that the property's reference check raises a change
            // notification.
            ParametersFilesItemsSource = new List<string>();

            ParametersFilesItemsSource.Add(NotationConventions.None);

            string folderPath = WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.ParametersHandling);
            string subDirPath = Path.Combine(WFDViewModel.CurrentPath, folderPath);

            if (System.IO.Directory.Exists(subDirPath))
            {
                DirectoryInfo di = new DirectoryInfo(subDirPath);
                foreach (var directoryFile in di.GetFiles("*.xml"))
                {
                    ParametersFilesItemsSource.Add(directoryFile.Name);
                }
            }

            // Index 0 is always the None entry. If None is already selected, the setter does
            // nothing, so SourceVM is not reinitialized.
            SelectedParameterFileName = ParametersFilesItemsSource[0];

            // The caller in WFDViewModel_Init ignores this return value.
            return WFDViewModel.CurrentPath;
        }

        public void CopyFile()
        {
            // Nothing happens unless a source path is set and the workspace folder exists. The
            // parameters subfolder is created on demand.
            if (!string.IsNullOrEmpty(SelectedFilePath) && System.IO.Directory.Exists(WFDViewModel.CurrentPath))
            {
                string folderPath = WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.ParametersHandling);
                string subDirPath = Path.Combine(WFDViewModel.CurrentPath, folderPath);

                if (!System.IO.Directory.Exists(subDirPath)) System.IO.Directory.CreateDirectory(subDirPath);

                bool copyCreated = false;

                // The copy keeps the original file name, so an existing file with that name is a
                // conflict.
                var copyPath = Path.Combine(subDirPath, Path.GetFileName(SelectedFilePath));
                if (File.Exists(copyPath))
                {
                    // Answering No leaves copyCreated false, so neither the list nor the selection
                    // changes.
                    if (MessagePanel.ShowQuestionMessagePanel(Resource.ImportParametersFileTitle, string.Format(Resource.ImportParametersFileMessage, Path.GetFileName(SelectedFilePath)), MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // Paths are compared case-insensitively. When the chosen file is already
                        // the file in the subfolder, delete and copy are skipped, because deleting
                        // it first would remove the file being copied.
                        if (!string.Equals(Path.GetFullPath(SelectedFilePath), Path.GetFullPath(copyPath), StringComparison.OrdinalIgnoreCase))
                        {
                            File.Delete(copyPath);
                            File.Copy(SelectedFilePath, copyPath);
                        }
                        copyCreated = true;
                    }
                }
                else
                {
                    File.Copy(SelectedFilePath, copyPath);
                    copyCreated = true;
                }

                if (copyCreated)
                {
                    string fileNameImported = Path.GetFileName(SelectedFilePath);

                    // The name is added to the existing list instance only when it is not already
                    // there, so re-importing a file creates no duplicate entry.
                    if (!ParametersFilesItemsSource.Any(x => x == fileNameImported))
                        ParametersFilesItemsSource.Add(fileNameImported);

                    // If the imported name is already selected, the setter would ignore it, so
                    // validation is called directly to reload the overwritten file into SourceVM.
                    // Otherwise, setting the name selects and loads the file.
                    if (SelectedParameterFileName == fileNameImported) ParameterFileExistAndLegall(fileNameImported);
                    else SelectedParameterFileName = ParametersFilesItemsSource.FirstOrDefault(x => x == fileNameImported);
                }
            }
        }
        #endregion
    }
}
