/*
 * Parses a parameters XML file into a two-level tree: DisplayData holds one type header per device
 * family, and each type header holds one header per system node. The same system headers are also
 * added flat to Model.Data. Parsing runs from SetPersonalityListCommand, either on Return or with
 * no key event, and only when the file name has changed since the last parse. Each system gets a
 * personality path: if its file version is missing or is not a known personality for its device
 * type, the latest known one is substituted and a notice follows. CheckParametersFile later
 * rejects the load if any system still has an empty personality path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using SyreLio.Core.UI.WPF.TreeGrid;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using DraleLix.Common.EASComponents.Personality;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
   public class LoadSystemParametersViewModel : LoadParametersBaseVM
    {
        #region  Constructors

        public LoadSystemParametersViewModel()
        {
            Model = new SystemFileParametersModel("");
            SetPersonalityListCommand = new RelayCommand<KeyEventArgs>(SetPersonalityListExecute);
            _filterParametersFile = ".xml";
            // The model starts with an empty name, so the first parse happens only once the name
            // differs from "".
            lastFileName = Model.FileName;
        }

        #endregion
        /// <summary>
        /// Compared in SetPersonalityListExecute so the same file is not parsed twice in a row.
        /// </summary>
        private string lastFileName;
        #region  public fields

        /// <summary>
        /// The parser clears and adds to this instance in place; replacing it through the setter
        /// raises the change notification.
        /// </summary>
        private ObservableCollection<IChildrenContainer> displayData = new RangeObservableCollection<IChildrenContainer>();

        public ObservableCollection<IChildrenContainer> DisplayData
        {
            get { return displayData; }
            set
            {
                displayData = value;
                OnPropertyChanged("DisplayData"); 
            }
        }

        protected override string FileName
        {
            get { return Model.FileName; }
        }

        /// <summary>
        /// GetPersonalityPath indexes this by device type, so a device type with no entry throws,
        /// and the parser's catch reports that as a read failure.
        /// </summary>
        public Dictionary<DeviceType, ObservableCollection<KeyValuePair<string, string>>> Personalities
        {
            get { return _personalities; }
        }
        private SystemFileParametersModel _model;
        public SystemFileParametersModel Model
        {
            get { return _model; }
            set { _model = value; }
        }
        public override string RequeredPersonalityType
        {
            get { return Resource.AnyType; }
        }

        #endregion

        #region  Public Commands
        public ICommand SetPersonalityListCommand { get; set; }

        #endregion

        #region  Functions

        /// <summary>
        /// A null argument, meaning the command ran without a key event, parses at once; a key
        /// event parses only when the key is Return.
        /// </summary>
        private void SetPersonalityListExecute(KeyEventArgs e)
        {
            if(e != null && e.Key != Key.Return)
                return;
            if (lastFileName == Model.FileName)
                return;
            // The name is recorded before the existence check, so entering the same missing path
            // again does nothing.
            lastFileName = Model.FileName;
            if (File.Exists(Model.FileName))
            {
                bool displayDefualtMsg = false;
                // Both collections are emptied first; if parsing throws partway, they keep only
                // the systems read before the failing node.
                Model.Data.Clear();
                DisplayData.Clear();
                var xmlDoc = new XmlDocument();
                // A null resolver stops the document from fetching external resources such as DTDs
                // while loading.
                xmlDoc.XmlResolver = null;
                try
                {
                    xmlDoc.Load(Model.FileName);
                    // If there is no Parameters-file element, the [0] index yields null and the
                    // ChildNodes access throws into the catch. Each child is treated as a system
                    // element, so a child with no Type or Name attribute also aborts the whole
                    // load.
                    foreach (XmlNode networkNode in xmlDoc.GetElementsByTagName("Parameters-file")[0].ChildNodes)
                    {
                        var isDefault = false;
                        // GMAS systems keep their Version attribute as-is as the requested
                        // personality path, with no sub-version stripping.
                        if (networkNode.Attributes["Type"].InnerText == "GMAS")
                        {
                            var systemName = networkNode.Attributes["Name"].InnerText;
                            var systemModel = new FileParametersModel(Model.FileName,true)
                            { DeviceType = DeviceType.GMAS, PersonalityPath = networkNode.Attributes["Version"].InnerText };
                            var systemHeader = new SystemParametersExplorerHeader(){Loaded = true,Name = systemName,Model = systemModel};
                            var gmasSysHeader = systemHeader;
                            var gmasTypeHeader = GetTypeHeader(Resource.GmasHeader);
                            systemModel.PersonalityPath = GetPersonalityPath(systemModel.PersonalityPath, DeviceType.GMAS, out isDefault);
                            systemModel.IsDefualt = isDefault;
                            Model.Data.Add(gmasSysHeader);
                            gmasTypeHeader.Children.Add(gmasSysHeader);
                        }
                        else
                        {
                            var systemName = networkNode.Attributes["Name"].InnerText;
                            var parent = networkNode.Attributes["Parent"];
                            var parentName = default(string);
                            if (parent != null)
                                parentName = parent.InnerText;
                            var networkId = networkNode.Attributes["NetworkID"];
                            var networkID = default(string);
                            if (networkId != null)
                                networkID = networkId.InnerText;
                            var networkType = networkNode.Attributes["NetworkType"];
                            var networkT = default(string);
                            if (networkType != null)
                                networkT = networkType.InnerText;
                            var systemType = networkNode.Attributes["Type"].InnerText;
                            // GoldDrive and DriveGold both map to DG, TitanDrive maps to
                            // TitanDrive, and any other type falls through to ST.
                            var deviceType = systemType == "GoldDrive" || systemType == "DriveGold" ? DeviceType.DG : systemType == "TitanDrive" ? DeviceType.TitanDrive : DeviceType.ST;
                            // Only the text after the first space is kept as the version, for
                            // example "A 1.2" becomes "1.2"; a version with no space becomes empty
                            // and so forces the default personality.
                            var version = GetSubVersion(networkNode.Attributes["Version"].InnerText);
                            var systemModel = new FileParametersModel(Model.FileName,false)
                            { DeviceType = deviceType, PersonalityPath = version, ParentName = parentName, NetworkID = networkID, NetworkType = networkT };
                            var systemHeader = new SystemParametersExplorerHeader() {Loaded = true,Name = systemName, Model = systemModel};
                            var driveSysHeader = systemHeader;
                    // Picks the family header to match the device type; GetTypeHeader reuses an
                    // existing header, so drives of one family share a single parent.
                    var typeHeader = deviceType == DeviceType.DG
                        ? GetTypeHeader(Resource.GoldHeader)
                        : deviceType == DeviceType.TitanDrive
                            ? GetTypeHeader(Resource.PlatDriveHeader)
                            : GetTypeHeader(Resource.SimpliqHeader);
                            systemModel.PersonalityPath = GetPersonalityPath(systemModel.PersonalityPath, deviceType,out isDefault);
                            systemModel.IsDefualt = isDefault;
                            Model.Data.Add(driveSysHeader);
                            typeHeader.Children.Add(driveSysHeader);
                        }
                        // Set after each node that parses; a file whose Parameters-file element
                        // has no children leaves the previous value in place.
                        parametersFileValid = true;
                        // Any defaulted system raises one flag, so the notice appears once however
                        // many systems fell back.
                        if (isDefault)
                        {
                            displayDefualtMsg = true;
                        }
                    }
                }
                catch
                {
                    // Any exception in the loop lands here, marks the file invalid and shows the
                    // read-failure message.
                    parametersFileValid = false;
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tool, true, "ReadParametersFileFailed");
                }
                // This can also follow a read failure if a node before the failing one was
                // defaulted.
                if (displayDefualtMsg)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tool,false, "UsedDefaultPersonality");
                }
            }
        }

        /// <summary>
        /// Finds the family header by name in DisplayData or creates and appends it, so each family
        /// appears once, in the order its first system occurs.
        /// </summary>
        private IChildrenContainer GetTypeHeader(string name)
        {
            var typeHeader = DisplayData.FirstOrDefault(x => x.Name == name);
            if (typeHeader == null)
            {
                typeHeader = new ParametersExplorerHeader()
                             {Loaded = true, Name = name, Children = new ObservableCollection<IChildrenContainer>() };
                DisplayData.Add(typeHeader);
            }
            return typeHeader;
        }

        /// <summary>
        /// Null or empty input is returned unchanged; other input is cut after the first space or
        /// emptied.
        /// </summary>
        private static string GetSubVersion(string version)
        {
            if (!string.IsNullOrEmpty(version))
            {
                var ind = version.IndexOf(' ');
                if (ind != -1)
                {
                    version = version.Substring(ind+1);
                }
                else
                {
                    version = string.Empty;
                }
            }
            return version;
        }
        /// <summary>
        /// Keeps the requested path when it is a known key for the device type. Otherwise it asks
        /// PersonalitiesRepository for the latest of the known keys and sets isDefualt.
        /// ToDictionary throws if the known list repeats a key.
        /// </summary>
        private string GetPersonalityPath(string personalityPath, DeviceType deviceType,out bool isDefualt)
        {
            isDefualt = false;
            if (string.IsNullOrEmpty(personalityPath) || !Personalities[deviceType].Any(per => per.Key == personalityPath))
            {
                var personalities = Personalities[deviceType].ToDictionary(x => x.Key, x => x.Value).Keys.ToList();
                isDefualt = true;
                return PersonalitiesRepository.Instance.GetLastVersionPersonality(personalities, deviceType);
                
            }
            return personalityPath;
        }

        protected override string GetKey(string fileName)
        {
            // For example, a path ending in "abc.xml" yields "abc", which is then passed through
            // GetFileNameWithoutPrefix.
            var fileNameWitheOutExtention = Path.GetFileNameWithoutExtension(fileName);
            return GetFileNameWithoutPrefix(fileNameWitheOutExtention);
        }


        /// <summary>
        /// Adds a check to the base validation: the first system header with an empty personality
        /// path reports its name and fails the load. The casts hold because the parser adds only
        /// these header types.
        /// </summary>
        protected override bool CheckParametersFile()
        {
            if (base.CheckParametersFile())
            {
                // DisplayData holds the type headers, and each one's children are the device
                // headers added by the parser.
                foreach (ParametersExplorerHeader editHeader in DisplayData)
                {
                    foreach (SystemParametersExplorerHeader systemHeader in editHeader.Children)
                    {
                        if (string.IsNullOrEmpty(systemHeader.Model.PersonalityPath))
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tool, true, "PersonalityEmpty", systemHeader.Name);
                            return false;
                        }
                        
                    }
                }
                return true;
            }
            return false;
        }

        #endregion

    }
}
