/*
 * Loads a parameters file into selectable download sources and pairs each workspace target with
 * one of them, then runs the downloads. Each child of the file's first Parameters-file element
 * becomes a source, and its first child is copied to an MMCParameters.xml file in that source's
 * own temp folder. Targets are collected when IsFromDownloadWorkspaceParameters is set or
 * TargetCollection is assigned. InitDataSource then builds one row per target, preselecting a
 * source by name suffix or network ID. Download starts every non-Maestro row at once and runs
 * Maestro rows one at a time; each completion under RowSyncObject starts the next Maestro row,
 * using DownloadGmasProgressAmount as a countdown and index.
 */
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.ErrorMapping.ViewModel;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.ViewModel;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.ProductInfo;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Controller.Command;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using Resource = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource;
using SyreLio.Core.Base.Strings;
using System.IO;

namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
    /// <summary>
    /// ViewModel for DownloadHandling
    /// </summary>
    public class DownloadHandlingParamsSourceVM : INotifyPropertyChanged, INotifyDirtyChanged
    {
        /// <summary>
        /// Bound to the source combobox of a row; it receives that row and runs
        /// SourceChangedExecute, which re-matches the row's gateway nodes.
        /// </summary>
        public RelayCommand<UploadDownloadViewModel> SourceChangedCommand { get; set; }

        public DownloadHandlingParamsSourceVM()
        {
            SourceChangedCommand = new RelayCommand<UploadDownloadViewModel>(SourceChangedExecute);
        }

        /// <summary>
        /// workers for managing progress.
        /// </summary>
        public List<UploadDownloadWorker> WorkersList = new List<UploadDownloadWorker>();

        /// <summary>
        /// While false, FindMatchSource skips matching entirely and every row starts on the None
        /// source at index 0 of its list.
        /// </summary>
        public bool FindMatchSourceToTargets = false;

        /// <summary>
        /// Number of Maestro rows not yet completed in the current download. Download sets it to
        /// the row count and each completion lowers it by one. StartDownloadGmasWorker uses Count
        /// minus this value as the index of the next row to run.
        /// </summary>
        public int DownloadGmasProgressAmount = 0;
        /// <summary>
        /// Set to false at the start of Download, and set to true only when at least one connected
        /// row with a displayed source is about to be started.
        /// </summary>
        public bool HadParametersDownloaded { get; set; }

        // list for GMAS upload
        private List<UploadDownloadViewModel> _gmasUpDownloadList = new List<UploadDownloadViewModel>();
        /// <summary>
        /// Maestro rows of the current download, in the order they are run; Download replaces it
        /// each time.
        /// </summary>
        public List<UploadDownloadViewModel> GmasUpDownloadList
        {
            get { return _gmasUpDownloadList; }
            set { _gmasUpDownloadList = value; }
        }

        #region parameters file fields for resource keys

        /// <summary>
        /// Name of XML file element that holds the parameters info
        /// </summary>
        public const string PARAMETERS_FILE = "Parameters-file";

        /// <summary>
        /// Name of parameters file XML attribute - type
        /// </summary>
        public const string TYPE = "Type";

        /// <summary>
        /// Name of parameters file XML attribute - name
        /// </summary>
        public const string NAME = "Name";

        /// <summary>
        /// Name of parameters file XML attribute - parent name
        /// </summary>
        public const string PARENT_NAME = "Parent";

        /// <summary>
        /// Name of parameters file XML attribute - network ID
        /// </summary>
        public const string NETWORKID = "NetworkID";

        /// <summary>
        /// Name of parameters file XML attribute - version
        /// </summary>
        public const string VERSION = "Version";


        #endregion

        // list to populate the sources combobox
        public Dictionary<DeviceType, List<SourceDownloadParamsModel>> SourceByDeviceType;

        /// <summary>
        /// Flag which is set when showing downloads from file
        /// </summary>
        private bool _isFromDownloadWorkspaceParameters;

        public bool IsFromDownloadWorkspaceParameters
        {
            get { return _isFromDownloadWorkspaceParameters; }
            // Setting the flag also rebuilds the target lists, because SetCommunication filters by
            // connection and hardware type only while the flag is true.
            set
            {
                _isFromDownloadWorkspaceParameters = value;

                SetTargetsByDeviceType();
            }
        }

        public ToolSettingsModel SettingsModel
        {
            // Loaded lazily from the current application settings by the parameters tool ID. When
            // the settings hold no such entry, a new model is created with folders reset from the
            // user file settings and stored back, so later reads share the same instance.
            get
            {
                if (_settingsModel == null)
                {
                    var settings = EASApplicationContext.Instance.CurrentSettingsModel;
                    string settingsID = ApplicationParametersToolSettingsModel.SettingsID;
                    if (settings.ToolSettings.ContainsKey(settingsID))
                    {
                        _settingsModel = settings.ToolSettings[settingsID] as ApplicationParametersToolSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new ApplicationParametersToolSettingsModel();
                        _settingsModel.ResetFolders(settings.UserFilesSettings);
                        settings.ToolSettings[settingsID] = _settingsModel;
                    }
                }
                return _settingsModel;
            }
            // The value is cast with 'as', so assigning a model of another type stores null and
            // the next read looks it up again.
            set { _settingsModel = value as ApplicationParametersToolSettingsModel; }
        }

        public ApplicationParametersToolSettingsModel _settingsModel;

        /// <summary>
        /// Targets that get rows in the grid; filled only through SetCommunication.
        /// </summary>
        public TargetModelsCollection targetCollection = new TargetModelsCollection();


        public TargetModelsCollection TargetCollection
        {
            get
            {
                return targetCollection;
            }
            set
            {
                // Assigning does not replace the collection: the given targets pass through the
                // same filtering and are appended to the existing one.
                SetCommunication(value, targetCollection);
            }

        }


        /// <summary>
        /// One list per DeviceType value, each starting with a None placeholder followed by the
        /// targets of that type; rebuilt by SetTargetsByDeviceType.
        /// </summary>
        private readonly Dictionary<DeviceType, List<TargetModel>> _targetsByDeviceType = new Dictionary<DeviceType, List<TargetModel>>();

        /// <summary>
        /// All connected targets
        /// </summary>
        public TargetModelsCollection gmasAndSingleAxisConnectedTargets = new TargetModelsCollection();

        /// <summary>
        /// All connected targets
        /// </summary>
        public ListCollectionView LcvSourceTargetList
        {
            get
            {
                return lcvSourceTargetList;
            }
            set
            {
                lcvSourceTargetList = value;
                OnPropertyChanged("LcvSourceTargetList");
            }
        }

        ListCollectionView lcvSourceTargetList;

        public bool GatewayAutomaticMatchingByID
        {
            get { return _gatewayAutomaticMatchingByID; }
            // Only a real change is acted on: it is stored in the tool settings, the source of
            // every gateway node row is matched again, and the view is refreshed so the grid shows
            // the new picks.
            set
            {
                if (_gatewayAutomaticMatchingByID != value)
                {
                    _gatewayAutomaticMatchingByID = value;
                    _settingsModel.GatewayAutomaticMatchingByID = _gatewayAutomaticMatchingByID;
                    RefreshGatwayMatchSource();
                    LcvSourceTargetList.Refresh();
                    OnPropertyChanged("GatewayAutomaticMatchingByID");
                }
            }
        }
        private bool _gatewayAutomaticMatchingByID = false;

        /// <summary>
        /// NotifyDirtyCollection List includes all the device parameter models
        /// </summary>
        public NotifyDirtyCollection<UploadDownloadViewModel> UpDownloadList
        {
            get { return _upDownloadList; }
            set
            {
                // Handlers are moved from the old collection to the new one so that dirty
                // notifications only come from the list in use. Replacing the list raises
                // DirtyChanged even when no item inside it has changed.
                if (_upDownloadList != value)
                {
                    if (_upDownloadList != null)
                        _upDownloadList.DirtyChanged -= OnDirtyChanged;

                    _upDownloadList = value;

                    if (_upDownloadList != null)
                        _upDownloadList.DirtyChanged += OnDirtyChanged;

                    OnDirtyChanged();

                    OnPropertyChanged("UpDownloadList");
                }
            }
        }
        private NotifyDirtyCollection<UploadDownloadViewModel> _upDownloadList;

        public List<SourceDownloadParamsModel> DownloadSourcesList { get; set; }

        /// <summary>
        /// Raised with the target just before each drive or Maestro worker is started.
        /// </summary>
        public event EventHandler<TargetModel> StartDownloadDeviceEvent;

        /// <summary>
        /// Raised after every source change in a row, including after the gateway-node re-matching.
        /// </summary>
        public EventHandler SourcesCmbSelectedChangedEvent;

        #region Automatic Match - Targets to Sources

        /// <summary>
        /// set all connected targets to combobox,in search is maestro or single axis is connected (when download component direct)
        /// </summary>
        private void SetTargetsByDeviceType()
        {
            // Clear the list before start
            _targetsByDeviceType.Clear();
            // A fresh collection is made on each call so that targets found by an earlier call do
            // not remain in it. Every DeviceType key is created up front, so the type lookup below
            // always finds a list.
            gmasAndSingleAxisConnectedTargets = new TargetModelsCollection();
            foreach (DeviceType deviceType in Enum.GetValues(typeof(DeviceType)).Cast<DeviceType>())
            {
                var targetsList = new List<TargetModel>();
                targetsList.Add(new SingleAxisTargetModel { Name = NotationConventions.None });
                _targetsByDeviceType.Add(deviceType, targetsList);
            }
            DeviceType deviceTypeTarget;
            WorkspaceModel workspace = MainModel.Instance.Workspace;
      
            // For workspace parameters, a workspace helper supplies the Maestro and single-axis
            // targets. Otherwise every workspace target that is Maestro or a SingleAxisTargetModel
            // is taken, whether or not it is connected.
            if (IsFromDownloadWorkspaceParameters)
            {
                workspace.Targets.GetMaestroAndSingleAxisTargetsConnected(ref gmasAndSingleAxisConnectedTargets);
            }
            else
            {

                foreach (TargetModel targetModel in  workspace.Targets.Where(model => model.IsMaestro() || model is SingleAxisTargetModel))
                {
                    gmasAndSingleAxisConnectedTargets.Add(targetModel);
                }
            }
            //add gmas and single axis connected targets
            if (gmasAndSingleAxisConnectedTargets != null && gmasAndSingleAxisConnectedTargets.Count != 0)
                SetCommunication(gmasAndSingleAxisConnectedTargets.Where(t => !targetCollection.Contains(t)), targetCollection);
            // Every target kept in TargetCollection, including ones added earlier through the
            // property setter, is grouped under its device type.
            foreach (TargetModel target in TargetCollection)
            {
                // set all connected targets to combobox
                deviceTypeTarget = target.GetTargetDeviceType();
                _targetsByDeviceType[deviceTypeTarget].Add(target);
            }
        }

        /// <summary>
        /// To set Communication for fill device version,connection status.
        /// only maestro connected target show  in binder download from file.
        /// </summary>
        public void SetCommunication(IEnumerable<TargetModel> targetCollection1, TargetModelsCollection targetCollection)
        {
            // Appends targets to the given collection. Outside workspace mode every target is
            // added unchanged. In workspace mode a disconnected target is skipped, and the switch
            // decides the rest: 'break' leaves the switch and reaches the Add, while 'continue'
            // skips to the next target.
            ProductInfoLoadErrors availableErrors;
            GallerexProductInfo productInfo;
            foreach (TargetModel target in targetCollection1)
            {
                if (IsFromDownloadWorkspaceParameters)
                {
                    if (!target.Connected)
                        continue;
                    switch (target.TargetType)
                    {
                        // GMAS and PMAS targets, with or without CAN, are kept only when their
                        // communication object implements the GMAS interface.
                        case TargetType.GMAS:
                        case TargetType.GMASCAN:
                        case TargetType.PMAS:
                        case TargetType.PMASCAN:
                            if (target.Communication is IGMASCommunication)
                                break;
                            else
                                continue;
                        case TargetType.SingleAxis:
                            // A single-axis target is kept only if its product info reports
                            // Maestro hardware. No product info, or any other hardware type, drops
                            // it.
                            productInfo = (target.Communication as ISingleAxisCommunication).GetProductInfo(out availableErrors);
                            if (productInfo != null && productInfo.HardwareType == DriveHardwareType.Maestro)
                                break;
                            else
                                continue;
                        case TargetType.DriveNG:
                        case TargetType.DriveSimpleIQ:
                        case TargetType.DrivePlatinum:
                            // Drive targets are kept only when their product info reports Drive
                            // hardware.
                            productInfo = (target.Communication as ISingleAxisCommunication).GetProductInfo(out availableErrors);
                            if (productInfo == null || productInfo.HardwareType != DriveHardwareType.Drive)
                                continue;
                            break;
                        // Target types not listed above are added without any check.
                        default:
                            break;
                    }
                }

                targetCollection.Add(target);
            }
        }

        /// <summary>
        /// Initialize DataSource For Grid and sources combobox 
        /// </summary>
        /// <param name="selectedFilePath">Path of the selected file that contains the device parameters</param>
        public bool InitDataSource(string selectedFilePath)
        {
            // Returns the result of loading the file. In file mode a failed load keeps the
            // existing rows, unless none have been built yet. In workspace mode the rows are
            // always rebuilt, using whatever sources the failed load left behind, which may be
            // only the None entry.
            bool result = true;
            result = SetSourcesList(selectedFilePath);
            if (result || IsFromDownloadWorkspaceParameters || UpDownloadList == null)
            {
                // One row is created per target in TargetCollection. Each row's source list comes
                // from SourceByDeviceType, so that map must be rebuilt from the new
                // DownloadSourcesList first.
                UpDownloadList = new NotifyDirtyCollection<UploadDownloadViewModel>() { NotifyOnCollectionChanged = false };
                SetSourcesByDeviceType();
                foreach (TargetModel target in TargetCollection)
                {
                    AddItemToUpDownloadList(target);
                }
                // A new view is created over the new list because the old view still wraps the
                // previous collection. Its setter raises PropertyChanged so the grid rebinds.
                LcvSourceTargetList = new ListCollectionView(_upDownloadList);
                if (LcvSourceTargetList != null)
                {
                    if (LcvSourceTargetList.CustomSort == null)
                        LcvSourceTargetList.CustomSort = new SortCustom();
                    LcvSourceTargetList.Filter = null;
                    LcvSourceTargetList.Refresh();
                }

                if (InitDataChangedEvent != null)
                    InitDataChangedEvent(this, EventArgs.Empty);
            }
            return result;
        }

        /// <summary>
        /// Handler for  'Source combobox changed'. If clear was selected and a GMAS was selected, it recursively does the same for all the device nodes.
        /// </summary>
        /// <param name="model"></param>
        private void SourceChangedExecute(UploadDownloadViewModel model)
        {
            // Only a row whose chosen source is a GMAS cascades. Each row whose target names this
            // row's target as its parent gateway is matched again, using only the sources whose
            // ParentName equals the chosen source's name.
            var selectedModel = model.UpDownloadParamsModel;
            if (selectedModel != null && selectedModel.Source != null && selectedModel.Source.Type == DeviceType.GMAS)
            {
                foreach (var node in UpDownloadList.Where(x => x.UpDownloadParamsModel.Target.ParentGMASName == selectedModel.Target.Name))
                {
                    var param = node.UpDownloadParamsModel;
                    node.UpDownloadParamsModel.Source = FindMatchSource(param.Target, param.TargetID, param.Sources, selectedModel.Source.Name);
                }
            }           
            if (SourcesCmbSelectedChangedEvent != null)
                SourcesCmbSelectedChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Get all sources fron dictionary by target device type.
        /// </summary>
        public void SetSourcesByDeviceType()
        {
            // Rebuilt from scratch on each call. Every DeviceType key gets a list whose index 0 is
            // a None entry of Unknown type, which FindMatchSource returns when nothing matches.
            // Each loaded source is then appended under its own Type.
            SourceByDeviceType = new Dictionary<DeviceType, List<SourceDownloadParamsModel>>();
            foreach (DeviceType deviceType in Enum.GetValues(typeof(DeviceType)).Cast<DeviceType>())
            {
                SourceByDeviceType.Add(deviceType, new List<SourceDownloadParamsModel> { new SourceDownloadParamsModel { Name = NotationConventions.None, Type = DeviceType.Unknown } });
            }
            foreach (var item in DownloadSourcesList)
            {
                SourceByDeviceType[item.Type].Add(item);
            }
        }

        /// <summary>
        /// Refresh source combobox for devices that their Gateway is GMAS.
        /// According to checkbox that indicate for // matching by ID
        /// </summary>
        public void RefreshGatwayMatchSource()
        {

            // Re-matches the source of every gateway node row. If the parent gateway's row has a
            // real source selected, children are matched among that source's children. If it is
            // still on None, the target's own parent name is used instead.
            foreach (var downloadViewModel in UpDownloadList)
            {
                var downloadModel = downloadViewModel.UpDownloadParamsModel;
                if (!string.IsNullOrEmpty(downloadModel.Target.ParentGMASName))
                {
                    var parentGmasName = downloadModel.Target.ParentGMASName;
                    var parentGmasParam = UpDownloadList.FirstOrDefault(x => x.UpDownloadParamsModel.Target.Name == downloadModel.Target.ParentGMASName);
                    if (parentGmasParam != null && parentGmasParam.UpDownloadParamsModel.Source.Type != DeviceType.Unknown)
                        parentGmasName = parentGmasParam.UpDownloadParamsModel.Source.Name;
                    downloadViewModel.UpDownloadParamsModel.Source = FindMatchSource(downloadModel.Target, downloadModel.TargetID, downloadModel.Sources, parentGmasName);
                }
            }
            // Rows without a parent gateway keep their current source.
            return;

        }

        /// <summary>
        /// Add the relevant item to list
        /// </summary>
        private void AddItemToUpDownloadList(TargetModel target)
        {
            // Every row of the same device type shares the same list instance from
            // SourceByDeviceType as its combobox items.
            var deviceType = target.GetTargetDeviceType();
            var sources = SourceByDeviceType[deviceType];

            //Get the target ID
            var targetID = GetTargetId(target);

            // The initial source uses the target's own parent gateway name.
            // RefreshGatwayMatchSource and SourceChangedExecute later switch to the name of the
            // source chosen for the parent row.
            UpDownloadList.Add(new UploadDownloadViewModel()
            {
                UpDownloadModel = new UpDownloadHandlingParamsModel(),
                UpDownloadParamsModel = new DownloadParamsModel()
                {
                    TargetID = targetID,
                    Target = target,
                    Source = FindMatchSource(target, targetID, sources, target.ParentGMASName),
                    Sources = sources,

                    // First try to use the device version that is saved in the target model (that was taken from the workspace - if file wasn't imported)
                    // or the version that was given in the file - if the file was imported and device is None - don't try to get version
                    DeviceVersion = target.Name != NotationConventions.None ? GetDeviceVersion(target) : ""
                }
            });
        }

        /// <summary>
        /// For a gateway node, looks up the workspace GMASNetworkTargetModel with the same parent
        /// gateway and the same name after the last dot, and returns its ID. For example, a target
        /// named "A.B" is compared by "B". Targets without a parent gateway, or with no such model,
        /// get an empty string.
        /// </summary>
        private string GetTargetId(TargetModel target)
        {
            if (!string.IsNullOrEmpty(target.ParentGMASName))
            {
                // Need to find the node ID
                var parentTarget =
                    MainModel.Instance.Workspace.Targets.FirstOrDefault(
                        x =>
                        x.Name == target.Name.Split('.').Last() && x.ParentGMASName == target.ParentGMASName &&
                        x is GMASNetworkTargetModel);

                if (parentTarget != null)
                    return parentTarget.ID.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// get device verion
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private string GetDeviceVersion(TargetModel target)
        {
            // Find version from target model, otherwise - use unknown 
            if (target != null && !String.IsNullOrWhiteSpace(target.Version))
                return target.Version;

            // Used when the target model has no version text or only whitespace.
            return Resource.UnknownTargetVersion;
        }

        /// <summary>
        /// Automatic Correspond Matching Targets to their Sources
        /// </summary>
        /// <param name="target">TargetModel</param>
        /// <param name="targetID">When we download from WS this param contain TargetID to corresponding matching. (or null).</param>
        /// <param name="sources">List of DownloadSources .</param>
        /// <param name="parentGmasName">Target Model parent gmas name.</param>
        /// <returns></returns>
        public SourceDownloadParamsModel FindMatchSource(TargetModel target, string targetID, List<SourceDownloadParamsModel> sources, string parentGmasName)
        {
            // Matching by ID applies only to gateway nodes, and only while the option is on. For
            // gateway nodes the candidates are narrowed to sources whose ParentName equals
            // parentGmasName.
            bool matchingById = GatewayAutomaticMatchingByID;
            List<SourceDownloadParamsModel> downloadSources = sources;
            if (string.IsNullOrEmpty(target.ParentGMASName))
                matchingById = false;
            else
            {
                // Filter out gateway nodes that don't belong to the given gmas
                downloadSources = downloadSources.Where(x => x.ParentName == parentGmasName).ToList();
            }
            var source = (SourceDownloadParamsModel)null;

            // Names are compared by the text after the last dot, or the whole name when there is
            // no dot. For example, "Net.Axis3" and "Axis3" both reduce to "Axis3" and match. The
            // first match in list order wins.
            if (FindMatchSourceToTargets)
            {
                if (matchingById)
                    source = downloadSources.FirstOrDefault(x => x.ID == targetID);
                else
                    //source : Drive.1 > destination : Drive
                    source = downloadSources.FirstOrDefault(x => x.Name.Substring(x.Name.LastIndexOf('.') + 1) == target.Name.Substring(target.Name.LastIndexOf('.') + 1));
            }
            // The fallback takes index 0 of the unfiltered list, which is the None entry placed
            // there by SetSourcesByDeviceType.
            if (source == null)
                source = sources[0];
            return source;
        }

        /// <summary>
        /// Load SourcesList from xml file (exists only WorkSpace/Drive/GMAS Parameters)
        /// </summary>
        /// <param name="selectedFilePath"> selectedFilePath -path of the selected file that contains the device parameters.</param>
        /// <returns>true if was succeeded</returns>
        public bool SetSourcesList(string selectedFilePath)
        {
            // The list is reset with a None entry first on every call, so a failed or missing file
            // leaves only None, or None plus the sources read before the failure. A missing file
            // returns false without showing any message.
            DownloadSourcesList = new List<SourceDownloadParamsModel>();
            DownloadSourcesList.Add(new SourceDownloadParamsModel { Name = NotationConventions.None, Type = DeviceType.Unknown });
            var filePath = selectedFilePath;

            //check path is not null and file is exist
            if (File.Exists(filePath))
            {
                var xd = new XmlDocument();
                // With no resolver, the document loads without fetching any external DTDs or
                // entities the file refers to.
                xd.XmlResolver = null;
                xd.Load(filePath);

                XmlNodeList listOfNodes = xd.GetElementsByTagName(PARAMETERS_FILE);
                //if Element contains childs
                if (listOfNodes.Count > 0)
                {
                    try
                    {
                        // Only the first Parameters-file element is read, and each of its child
                        // nodes becomes one source.
                        var sources = xd.GetElementsByTagName(PARAMETERS_FILE)[0].ChildNodes;
                        foreach (XmlNode item in sources)
                        {
                            var source = new SourceDownloadParamsModel();
                            // Each missing attribute becomes an empty string, except Parent, which
                            // becomes null. A source with no Type attribute keeps the model's
                            // default type.
                            source.ID = item.Attributes[NETWORKID] != null ? item.Attributes[NETWORKID].Value : ""; //NetworkID V2.2.1.5
                            source.Version = item.Attributes[VERSION] != null ? item.Attributes[VERSION].Value : "";
                            source.Name = item.Attributes[NAME] != null ? item.Attributes[NAME].Value : "";
                            source.ParentName = item.Attributes[PARENT_NAME] != null ? item.Attributes[PARENT_NAME].Value : null;

                            // Parsing ignores case. A value that names no DeviceType member
                            // throws, and the catch below reports the file and returns false.
                            if (item.Attributes[TYPE] != null)
                                source.Type = (DeviceType)Enum.Parse(typeof(DeviceType), item.Attributes[TYPE].Value, true);

                            // The folder is derived from the source name, so sources with the same
                            // name share a folder and the same MMCParameters.xml path. The later
                            // source rewrites the file.
                            var TempDir = GetSourceTempFolder(source.Name);
                            if (!Directory.Exists(TempDir))
                            {
                                Directory.CreateDirectory(TempDir);
                            }

                            // The path is stored on the source as its Path, so the workers read
                            // the parameters from this file.
                            var MMCfilePath = Path.Combine(TempDir, "MMCParameters.xml");

                            // Write MMCParameters.xml in temp folder from values in root folder
                            XmlTextWriter docWriter = new XmlTextWriter(MMCfilePath, Encoding.UTF8);
                            docWriter.Formatting = Formatting.Indented;
                            // Only GMAS sources get an XML declaration at the top. For other types
                            // only the content is written.
                            if (source.Type == DeviceType.GMAS)
                            {
                                docWriter.WriteStartDocument();
                            }

                            // Only the first child node is copied; a source element without
                            // children produces a file with no content, or only the declaration
                            // for GMAS.
                            if (item.ChildNodes.Count > 0)
                            {
                                item.ChildNodes[0].WriteTo(docWriter);
                            }

                            docWriter.Flush();
                            docWriter.Close();

                            source.Path = MMCfilePath;
                            DownloadSourcesList.Add(source);


                        }
                        return true;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading attributes, creating folders or writing files
                        // ends here, including a source name rejected by GetSourceTempFolder.
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Message, true, "loadParamsFile", selectedFilePath);
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // The file exists but contains no Parameters-file element.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Message, true, "loadParamsFile", selectedFilePath);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the folder under the temp folder that holds the files of the given source
        /// </summary>
        private static string GetSourceTempFolder(string sourceName)
        {
            // The temp root is normalized and given a trailing separator before the prefix test.
            // Without it, a sibling folder such as "Temp2" would pass a check against "Temp".
            // Names such as "..\x" or an absolute path resolve outside the root and throw.
            var tempRoot = Path.GetFullPath(Path.GetTempPath());
            if (!tempRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                tempRoot += Path.DirectorySeparatorChar;
            var folder = Path.GetFullPath(Path.Combine(tempRoot, sourceName));
            if (!folder.StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Source name does not denote a folder inside the temp folder: " + sourceName);
            return folder;
        }

        #endregion

        #region Download
        /// <summary>
        /// Download all devices with Selected source
        /// </summary>
        public bool Download()
        {
            // Returns false only when the user answers No to the mismatch warning. It returns true
            // even when there is nothing to download, so callers should check
            // HadParametersDownloaded to see whether any worker was started.
            HadParametersDownloaded = false;

            //We need to ensure the user wants to downlaod the parameters although there is a mismatch in versions.
            //This doesn't occurr always - since we can import a file with old firmware version when the version is unknown (doesn't have file or device)
            #region Ensure versions mismatch

            StringBuilder strMismatchDownload = new StringBuilder();

            // Only connected targets whose row shows a source are checked, which is the same set
            // that the download below starts.
            foreach (var viewModel in UpDownloadList.Where(x => x.UpDownloadParamsModel.Target != null && x.UpDownloadParamsModel.Target.Connected && x.IsSourceForDisplay))
            {
                var param = viewModel.UpDownloadParamsModel;
                var sourceVersion = param.Source.Version;
                var targetVersion = param.Target.Version;

                //Take only the first 5 chars from the full SingleAxis version.
                if (param.Target is SingleAxisTargetModel)
                {
                    // For single-axis targets both sides are compared in firmware-version form.
                    // The source version is converted with the target-model utility and the
                    // target's FirmwareVersion property is used.
                    sourceVersion = TargetModelUtils.GetSingleAxisFirmwareVersionByVersion(sourceVersion);
                    targetVersion = ((SingleAxisTargetModel)param.Target).FirmwareVersion;
                }

                if (!targetVersion.Equals(sourceVersion))
                    strMismatchDownload.AppendLine(String.Format(Resource.ParametrHandlingVersionMismatchTarget, param.Target.Name, targetVersion, sourceVersion));
            }

            // All mismatches are shown in one Yes/No warning. Answering No returns before any
            // worker is started.
            if ((strMismatchDownload.Length > 0) && (MessagePanel.ShowWarningMessagePanel(Resource.ParametrHandlingVersionMismatchTitle, string.Format(Resource.ParametrHandlingVersionMismatchDetails, strMismatchDownload), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No))
                return false;

            #endregion

            #region Normal Download

            // Rows are split by whether the target is a Maestro. Each drive row gets its own
            // worker started right away, while Maestro rows go through the sequential chain in
            // StartDownloadGmasWorker.
            var DriveUpDownloadList = UpDownloadList.Where(x => x.UpDownloadParamsModel.Target != null && x.UpDownloadParamsModel.Target.Connected
                                                    && x.IsSourceForDisplay && !x.UpDownloadParamsModel.Target.IsMaestro()).ToList();

            GmasUpDownloadList = UpDownloadList.Where(x => x.UpDownloadParamsModel.Target != null && x.UpDownloadParamsModel.Target.Connected
                                                    && x.IsSourceForDisplay && x.UpDownloadParamsModel.Target.IsMaestro()).ToList();
            //to control  GMAS worker
            DownloadGmasProgressAmount = GmasUpDownloadList.Count;


            if (DriveUpDownloadList.Count > 0 || GmasUpDownloadList.Count > 0)
            {
                HadParametersDownloaded = true;
            }

            //create worker for targets that is not gmas.
            foreach (var upDownloadHandlingParamsVM in DriveUpDownloadList)
            {
                // The row's cancel flag, progress model and failure texts are reset so that
                // results from a previous run do not show.
                upDownloadHandlingParamsVM.IsCancelProgress = false;
                upDownloadHandlingParamsVM.UpDownloadModel = new UpDownloadHandlingParamsModel();
                upDownloadHandlingParamsVM.UploadFailedMessage = "";
                upDownloadHandlingParamsVM.ExpandFailedMessage = "";

                var worker1 = new DriveDownloadWorker();
                worker1.UploadHandlingParamsVM = upDownloadHandlingParamsVM;
                // These handlers are removed again in DownloadWorkerCompleted, so a reused row is
                // not hooked up twice.
                worker1.UploadWorkerCompleted += DownloadWorkerCompleted;
                worker1.WorkerCheckErrorEvent += WorkerCheckErrorEvent;
                worker1.DownloadInProgress += DriveDownloadInProgress;

                WorkersList.Add(worker1);
                if (upDownloadHandlingParamsVM != null && StartDownloadDeviceEvent != null)
                {
                    var eventSelection = StartDownloadDeviceEvent;
                    eventSelection(this, upDownloadHandlingParamsVM.UpDownloadParamsModel.Target);
                }
                worker1.startWorker();
            }

            //create worker for gmas targets

            foreach (var upDownloadHandlingParamsVM in GmasUpDownloadList)
            {
                // All Maestro rows show progress at zero right away, even though only the first
                // one starts now.
                upDownloadHandlingParamsVM.IsProgressVisible = true;
                upDownloadHandlingParamsVM.UpDownloadModel = new UpDownloadHandlingParamsModel();
                upDownloadHandlingParamsVM.UpDownloadModel.Progress = 0;
            }
            // Starts only the first Maestro row; each completion then starts the next.
            StartDownloadGmasWorker();

            return true;
            #endregion
        }

        private void DriveDownloadInProgress(object sender, EventArgs e)
        {
            if (DriveDownloadInProgressEvent != null)
                DriveDownloadInProgressEvent(sender, e);
        }

        /// <summary>
        /// Runs the next Maestro row. With 3 rows and 3 remaining, the index is 0; after one
        /// completion, 2 remain and the index is 1. At 0 remaining nothing starts, which ends the
        /// chain.
        /// </summary>
        private void StartDownloadGmasWorker()
        {
            GMASDownloadWorker workerGMAS;
            if (GmasUpDownloadList.Count > 0 && DownloadGmasProgressAmount > 0)
            {
                var upDownloadHandlingParamsVM = GmasUpDownloadList[GmasUpDownloadList.Count - DownloadGmasProgressAmount];
                upDownloadHandlingParamsVM.IsCancelProgress = false;
                workerGMAS = new GMASDownloadWorker();
                workerGMAS.UploadHandlingParamsVM = upDownloadHandlingParamsVM;
                // The worker's flag is the inverse of IsFromDownloadWorkspaceParameters, so it is
                // set only for downloads from a file.
                workerGMAS.IsFromWFD = !IsFromDownloadWorkspaceParameters; // if from download WFD put it to 1 
                workerGMAS.UploadHandlingParamsVM.UploadFailedMessage = "";
                workerGMAS.UploadHandlingParamsVM.ExpandFailedMessage = "";
                workerGMAS.UploadWorkerCompleted += DownloadWorkerCompleted;
                workerGMAS.WorkerCheckErrorEvent += WorkerCheckErrorEvent;
                if (upDownloadHandlingParamsVM != null && StartDownloadDeviceEvent != null)
                {
                    var eventSelection = StartDownloadDeviceEvent;
                    eventSelection(this, upDownloadHandlingParamsVM.UpDownloadParamsModel.Target);
                }
                WorkersList.Add(workerGMAS);
                workerGMAS.startWorker();
            }
        }
        #endregion

        /// <summary>
        /// handler to worker finish work - UploadWorkerCompleted.
        /// </summary>
        private void DownloadWorkerCompleted(object sender, EventArgs e)
        {
            // Completions from several workers are handled one at a time under RowSyncObject, so
            // the countdown and the progress updates do not interleave. The next Maestro worker is
            // also started while the lock is held.
            lock (RowSyncObject)
            {
                var worker = sender as UploadDownloadWorker;
                if (worker != null)
                {
                    // Handlers are detached so that the finished worker no longer holds this view
                    // model and cannot raise events into it again.
                    worker.UploadWorkerCompleted -= DownloadWorkerCompleted;
                    worker.WorkerCheckErrorEvent -= WorkerCheckErrorEvent;
                    var worker2 = worker as DriveDownloadWorker;
                    if (worker2 != null)
                        worker2.DownloadInProgress -= DriveDownloadInProgress;
                    if (worker.UploadHandlingParamsVM.UpDownloadParamsModel.Target.IsMaestro())
                    {
                        // Unfinished Maestro rows share one progress value, using integer
                        // division. With 3 rows, 100 / 3 = 33, so the rows show 33 after the first
                        // completion and 66 after the second. When none remain, they show 100.
                        DownloadGmasProgressAmount--;
                        var indexProgress = GmasUpDownloadList.Count - DownloadGmasProgressAmount;
                        foreach (var gmasUpDownloadVM in GmasUpDownloadList)
                        {
                            if (gmasUpDownloadVM.UpDownloadModel.Status != UpDownloadStaus.Success
                                && gmasUpDownloadVM.UpDownloadModel.Status != UpDownloadStaus.Failure)
                            {
                                // Still need to update ProgressAmount
                                if (DownloadGmasProgressAmount > 0)
                                    gmasUpDownloadVM.UpDownloadModel.Progress = (100 / GmasUpDownloadList.Count) * indexProgress;
                                else
                                    gmasUpDownloadVM.UpDownloadModel.Progress = 100;

                            }
                        }

                        StartDownloadGmasWorker();
                    }

                    // Drive and Maestro workers both leave WorkersList here, so the list holds
                    // only workers that are still running.
                    if (WorkersList.Contains(worker))
                        WorkersList.Remove(worker);

                    if (WorkerCompletedEvent != null)
                        WorkerCompletedEvent(sender, e);
                }
            }
        }

        /// <summary>
        /// Lock object for completion handling; it is public, so outside code can take the same
        /// lock.
        /// </summary>
        public object RowSyncObject = new object();
        public EventHandler InitDataChangedEvent;

        /// <summary>
        /// Needed when some validation error has occured during editing the fields
        /// </summary>
        public EventHandler WorkerCompletedEvent;

        /// <summary>
        /// Worker completed with cancel or succeeded or failed reason, show download device errors.
        /// </summary>
        public EventHandler<UploadDownloadErrorEventArgs> DownloadErrorEvent;

        public EventHandler DriveDownloadInProgressEvent;

        /// <summary>
        /// Error reports from workers are forwarded to DownloadErrorEvent; null arguments are
        /// dropped.
        /// </summary>
        private void WorkerCheckErrorEvent(object sender, UploadDownloadErrorEventArgs e)
        {
            if (e != null && DownloadErrorEvent != null)
            {
                DownloadErrorEvent(sender, e);
            }
        }

        #region INotifyDirtyChanged

        /// <summary>
        /// Raised when IsDirty property of the ViewModel changes
        /// </summary>
        public event Action DirtyChanged;

        /// <summary>
        /// Callback method for NotifyDirtyCollection.DirtyChanged event; Also triggers DirtyChanged
        /// </summary>
        private void OnDirtyChanged()
        {
            // Raised both when the row collection reports a dirty change and when UpDownloadList
            // is replaced.
            if (DirtyChanged != null)
                DirtyChanged();
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Raises PropertyChanged with the given name; only LcvSourceTargetList,
        /// GatewayAutomaticMatchingByID and UpDownloadList call it.
        /// </summary>
        public void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
