/*
 * Resolves and caches the folder paths in which each tool keeps its user files. Each folder
 * property builds its default from UserFilesPath the first time it is read while its field is
 * null, then keeps that string. UserFilesPath should therefore be set before any folder is read if
 * the folders are to follow it. UserFilesPath itself defaults to the documents folder joined with
 * FileSystemUtility.Instance.FilePathInMyDocumentsFolder. The error mapping, tuning wizard and
 * application tools folders also publish their path through Prism events on Messenger when they
 * are first defaulted or changed. Copies come from the copy constructor, which goes through the
 * properties, or from Clone, which copies fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Settings.Model.Properties;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace SyreLio.Settings.Model
{
    public class UserFilesModel : ISerializable, ICloneable
    {
        #region private properties

        /// <summary>
        /// A null folder field means "use the default built from UserFilesPath", so assigning null
        /// to a folder property makes the next read rebuild and cache that default.
        /// </summary>
        private string _terminalFolder;
        private string _statusMonitorFolder;
        private string _recorderSettingsFolder;
        private string _multiAxesMotionFolder;
        private string _modbusConfigurationFolder;
        private string _gmasAxesMotionFolder;
        private string _driveCommandMacrosFolder;
        private string _driveParametersFolder;
        private string _driveUserProjectsFolder;
        private string _gmasParametersFolder;
        private string _applicationParametersFolder;
        private string _gmasScriptsFolder;
        private string _workspaceFilesDownloadFolder;
        private string _workspaceFilesExportFolder;
        /// <summary>
        /// Filled on the first read of PropertiesResourceName and reused afterwards; it is never
        /// rebuilt.
        /// </summary>
        private Dictionary<PropertyInfo, string> _propertiesResourceName;
        private string _errorMappingFolder;
        private string _ecamTableEditorFolder;
        private string _iec61131ProjectsFolder;
        private string _recorderFolder;
        private string _tuningWizardFolder;
        /// <summary>
        /// DisplayName, Description and ID are public fields, not properties, so
        /// PropertiesResourceName never lists them, and XmlIgnore keeps them out of XML output; ID
        /// starts as "UserFiles".
        /// </summary>
        [XmlIgnore]
        public string DisplayName;
        [XmlIgnore]
        public string Description;
        [XmlIgnore]
        public string ID = "UserFiles";
        private string _applicationToolsFolder;
        private string _workspacesFolder;

        /// <summary>
        /// Set to true by every assignment to UserFilesPath, including one that repeats the current
        /// value.
        /// </summary>
        private bool _isUserFilesPathChanged;
        private string _userFilesPath;
        /// <summary>
        /// Holds the handlers added through the private IsUserFilesPathChanged event.
        /// </summary>
        private EventHandler _userFilesPathChangedHandler;

        private string _etherCATConfigSettingsFolder;
        private string _maestroEventLoggerSettingsFolder;
        private string _moveAndSettleFolder;
        private string _automatedIdentificationFolder;
        private string _pathEditorFolder;
        private string _etherCATSlaveUserLibrary;
        /// <summary>
        /// Starts as an empty string, not null. Its getter tests IsNullOrEmpty, so both empty and
        /// null fall back to the default, whereas the other folder properties keep an assigned
        /// empty string as it is.
        /// </summary>
        private string _maestroStatusViewerFolder = string.Empty;



        #endregion private properties

        #region constructors
        /// <summary>
        /// Leaves every folder null, so each one resolves its default on first read.
        /// </summary>
        public UserFilesModel()
        {
        }

        /// <summary>
        /// Copies the path settings of another model; a null argument gives the same state as the
        /// parameterless constructor.
        /// </summary>
        public UserFilesModel(UserFilesModel userFilesModel)
        {
            if (userFilesModel != null)
            {
                // The field is copied instead of the property, so a source with no UserFilesPath
                // leaves the copy unset too, rather than fixing the documents default into it.
                _userFilesPath = userFilesModel._userFilesPath;
                // Each folder is read through the source's getter, so a folder still unset there
                // is defaulted and cached in the source, and the copy gets that fixed string.
                // ErrorMappingFolder and TuningWizardFolder are assigned through setters that
                // publish their events, because the new instance's fields start null.
                // ECAMTableEditorFolder, ApplicationToolsFolder, AutomatedIdentificationFolder,
                // PathEditorFolder and ToolUserSettingsFolders are not copied, so the first three
                // and PathEditorFolder resolve again from the copied UserFilesPath.
                EtherCATSlaveUserLibrary = userFilesModel.EtherCATSlaveUserLibrary;
                MoveAndSettleFolder = userFilesModel.MoveAndSettleFolder;
                EtherCATConfigSettingsFolder = userFilesModel.EtherCATConfigSettingsFolder;
                DriveParametersFolder = userFilesModel.DriveParametersFolder;
                DriveUserProjectsFolder = userFilesModel.DriveUserProjectsFolder;
                GmasParametersFolder = userFilesModel.GmasParametersFolder;
                GmasScriptsFolder = userFilesModel.GmasScriptsFolder;
                WorkspaceFilesDownloadFolder = userFilesModel.WorkspaceFilesDownloadFolder;
                WorkspaceFilesExportFolder = userFilesModel.WorkspaceFilesExportFolder;
                ErrorMappingFolder = userFilesModel.ErrorMappingFolder;
                IEC61131ProjectsFolder = userFilesModel.IEC61131ProjectsFolder;
                RecorderFolder = userFilesModel.RecorderFolder;
                TuningWizardFolder = userFilesModel.TuningWizardFolder;
                WorkspacesFolder = userFilesModel.WorkspacesFolder;
                DriveCommandMacrosFolder = userFilesModel.DriveCommandMacrosFolder;
                GmasAxesMotionFolder = userFilesModel.GmasAxesMotionFolder;
                ModbusConfigurationFolder = userFilesModel.ModbusConfigurationFolder;
                MultiAxesMotionFolder = userFilesModel.MultiAxesMotionFolder;
                RecorderSettingsFolder = userFilesModel.RecorderSettingsFolder;
                StatusMonitorFolder = userFilesModel.StatusMonitorFolder;
                TerminalFolder = userFilesModel.TerminalFolder;
                Description = userFilesModel.Description;
                DisplayName = userFilesModel.DisplayName;
                ID = userFilesModel.ID;
                ApplicationParametersFolder = userFilesModel.ApplicationParametersFolder;
                MaestroEventLoggerSettingsFolder = userFilesModel.MaestroEventLoggerSettingsFolder;
                MaestroStatusViewerFolder = userFilesModel.MaestroStatusViewerFolder;
            }
        }
        #endregion //constructors

        #region Properties
        /// <summary>
        /// Maps each public string property except UserFilesPath to the SettingsModelResources
        /// string of the same name, e.g. the TerminalFolder property to the resource named
        /// TerminalFolder. The type test compares only the short type name "String". Public fields
        /// such as DisplayName, and the private ToolUserSettingsFolders, are not returned by
        /// GetProperties, so they never appear.
        /// </summary>
        [XmlIgnore]

        public Dictionary<PropertyInfo, string> PropertiesResourceName
        {
            get
            {
                // The empty dictionary is stored before the loop runs, so if a lookup throws,
                // later reads return the entries added so far instead of trying again.
                if (_propertiesResourceName == null)
                {
                    _propertiesResourceName = new Dictionary<PropertyInfo, string>();
                    PropertyInfo[] propertyInfoArr = GetType().GetProperties();
                    foreach (PropertyInfo  propertyInfo in propertyInfoArr)
                    {
                        if (propertyInfo.PropertyType.Name == "String" && propertyInfo.Name != "UserFilesPath")
                        {
                            try
                                {
                                    // ResourceManager.GetString returns null for a name that has
                                    // no resource, so such a property is added with a null value;
                                    // only an exception from the lookup or from Add reaches the
                                    // catch.
                                    string resourceString = SettingsModelResources.ResourceManager.GetString(
                                        propertyInfo.Name);
                                    _propertiesResourceName.Add(propertyInfo, resourceString);

                            }
                            catch (Exception ex)
                            {
                                // Rethrows with SettingsModelResources.MissingVar formatted with
                                // the property name, keeping the original exception as the inner
                                // one.
                                throw new Exception(string.Format(SettingsModelResources.MissingVar, propertyInfo.Name, propertyInfo.Name), ex);
                            }
                        }
                    }
                }
                return _propertiesResourceName;
            }
        }

        /// <summary>
        /// Tool folders such as this one sit under UserFilesPath\Tool Settings: with UserFilesPath
        /// "D:\Data" the default is "D:\Data\Tool Settings\Terminal". The separator is a literal
        /// backslash, so a UserFilesPath that already ends in one gives "D:\Data\\Tool
        /// Settings\Terminal".
        /// </summary>
        public string TerminalFolder
        {
            get
            {
                if (_terminalFolder == null)
                {
                    // Goes through UserFilesPath, so the default documents path is filled in first
                    // if none was set.
                    _terminalFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "Terminal");
                }

                return _terminalFolder;
            }
            set
            {
                _terminalFolder = value;
            }
        }

        public string StatusMonitorFolder
        {
            get
            {
                if (_statusMonitorFolder == null)
                {
                    _statusMonitorFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "Status Monitor");
                }

                return _statusMonitorFolder;
            }
            set
            {
                _statusMonitorFolder = value;
            }
        }

        public string RecorderSettingsFolder
        {
            get
            {
                if (_recorderSettingsFolder == null)
                {
                    _recorderSettingsFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "Recorder Settings");
                }

                return _recorderSettingsFolder;
            }
            set
            {
                _recorderSettingsFolder = value;
            }
        }

        public string MultiAxesMotionFolder
        {
            get
            {
                if (_multiAxesMotionFolder == null)
                {
                    _multiAxesMotionFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "Multi Axes Motion");
                }

                return _multiAxesMotionFolder;
            }
            set
            {
                _multiAxesMotionFolder = value;
            }
        }

        public string ModbusConfigurationFolder
        {
            get
            {
                if (_modbusConfigurationFolder == null)
                {
                    _modbusConfigurationFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "Modbus Configuration");
                }

                return _modbusConfigurationFolder;
            }
            set
            {
                _modbusConfigurationFolder = value;
            }
        }

        public string GmasAxesMotionFolder
        {
            get
            {
                if (_gmasAxesMotionFolder == null)
                {
                    _gmasAxesMotionFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "GMAS Axes Motion");
                }

                return _gmasAxesMotionFolder;
            }
            set
            {
                _gmasAxesMotionFolder = value;
            }
        }

        public string DriveCommandMacrosFolder
        {
            get
            {
                if (_driveCommandMacrosFolder == null)
                {
                    _driveCommandMacrosFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "Drive Command Macros");
                }

                return _driveCommandMacrosFolder;
            }
            set
            {
                _driveCommandMacrosFolder = value;
            }
        }

        /// <summary>
        /// Unlike the Tool Settings folders, this one sits directly under UserFilesPath: "D:\Data"
        /// gives "D:\Data\Drive Parameters".
        /// </summary>
        public string DriveParametersFolder
        {
            get
            {
                if (_driveParametersFolder == null)
                {
                    _driveParametersFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Drive Parameters");
                }
                return _driveParametersFolder;
            }
            set
            {
                _driveParametersFolder = value;
            }
        }

        public string DriveUserProjectsFolder
        {
            get
            {
                if (_driveUserProjectsFolder == null)
                {
                    _driveUserProjectsFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Drive User Projects");
                }
                return _driveUserProjectsFolder;
            }
            set
            {
                _driveUserProjectsFolder = value;
            }
        }

        public string GmasParametersFolder
        {
            get
            {
                if (_gmasParametersFolder == null)
                {
                    _gmasParametersFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "GMAS Parameters");
                }
                return _gmasParametersFolder;
            }
            set
            {
                _gmasParametersFolder = value;
            }
        }

        /// <summary>
        /// The default folder name is "Workspace Parameters", not one taken from the property name.
        /// </summary>
        public string ApplicationParametersFolder
        {
            get
            {
                if (_applicationParametersFolder == null)
                {
                    // Goes through UserFilesPath, so the default documents path is filled in first
                    // if none was set.
                    _applicationParametersFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Workspace Parameters");
                }
                return _applicationParametersFolder;
            }
            set
            {
                _applicationParametersFolder = value;
            }
        }

        public string GmasScriptsFolder
        {
            get
            {
                if (_gmasScriptsFolder == null)
                {
                    _gmasScriptsFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "GMAS Scripts");
                }
                return _gmasScriptsFolder;
            }
            set
            {
                _gmasScriptsFolder = value;
            }
        }
        public string WorkspaceFilesDownloadFolder
        {
            get
            {
                if (_workspaceFilesDownloadFolder == null)
                {
                    _workspaceFilesDownloadFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Workspace Files Download");
                }
                return _workspaceFilesDownloadFolder;
            }
            set
            {
                _workspaceFilesDownloadFolder = value;
            }
        }
        public string WorkspaceFilesExportFolder
        {
            get
            {
                if (_workspaceFilesExportFolder == null)
                {
                    _workspaceFilesExportFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Workspace Files Download");
                }
                return _workspaceFilesExportFolder;
            }
            set
            {
                _workspaceFilesExportFolder = value;
            }
        }
        /// <summary>
        /// Besides caching the path, this property announces it: subscribers to
        /// ErrorMappingFolderEvent receive the default the first time it is built, and each later
        /// value that differs from the stored one.
        /// </summary>
        public string ErrorMappingFolder
        {
            get
            {
                if (_errorMappingFolder == null)
                {
                    _errorMappingFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Error Mapping");
                    // Publishing happens inside the getter, so the first read from anywhere sends
                    // the event, including reads made by the copy constructor and GetObjectData.
                    Messenger.Instance.GetEvent<ErrorMappingFolderEvent>().Publish(new FolderEventData(_errorMappingFolder));
                }
                return _errorMappingFolder;
            }
            set
            {
                // Strings compare by value, so assigning the same path again publishes nothing.
                // Assigning null publishes a FolderEventData whose Path is null, and the next read
                // then publishes the rebuilt default.
                if (_errorMappingFolder != value)
                {
                    _errorMappingFolder = value;
                    Messenger.Instance.GetEvent<ErrorMappingFolderEvent>().Publish(new FolderEventData(_errorMappingFolder));
                }
            }
        }
        public string ECAMTableEditorFolder
        {
            get
            {
                if (_ecamTableEditorFolder == null)
                {
                    _ecamTableEditorFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "ECAM Table Editor");
                }
                return _ecamTableEditorFolder;
            }
            set
            {
                // No event is published for this folder, either when the default is built or when
                // the value changes.
                if (_ecamTableEditorFolder != value)
                {
                    _ecamTableEditorFolder = value;
                }
            }
        }

        public string IEC61131ProjectsFolder
        {
            get
            {
                if (_iec61131ProjectsFolder == null)
                {
                    _iec61131ProjectsFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "IEC61131 Projects");
                }
                return _iec61131ProjectsFolder;
            }
            set
            {
                _iec61131ProjectsFolder = value;
            }
        }

        public string RecorderFolder
        {
            get
            {
                if (_recorderFolder == null)
                {
                    _recorderFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Recorder");
                }
                return _recorderFolder;
            }
            set
            {
                _recorderFolder = value;
            }
        }
        /// <summary>
        /// Follows the same publishing rules as ErrorMappingFolder, but through TuningFolderEvent.
        /// </summary>
        public string TuningWizardFolder
        {
            get
            {
                if (_tuningWizardFolder == null)
                {
                    _tuningWizardFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Tuning Wizard");
                    Messenger.Instance.GetEvent<TuningFolderEvent>().Publish(new FolderEventData(_tuningWizardFolder));
                }
                return _tuningWizardFolder;
            }
            set
            {
                if (_tuningWizardFolder != value)
                {
                    _tuningWizardFolder = value;
                    Messenger.Instance.GetEvent<TuningFolderEvent>().Publish(new FolderEventData(_tuningWizardFolder));
                }
            }
        }

        /// <summary>
        /// Sending the path to the Messenger
        /// </summary>
        public string ApplicationToolsFolder
        {
            // The default is published through ApplicationToolsFolderEvent only at the moment it
            // is first built; the setter publishes only when the new value differs.
            get
            {
                if (_applicationToolsFolder == null)
                {
                    _applicationToolsFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Application Tools");
                    Messenger.Instance.GetEvent<ApplicationToolsFolderEvent>().Publish(new FolderEventData(_applicationToolsFolder));
                }
                return _applicationToolsFolder;
            }
            set
            {
                if (_applicationToolsFolder != value)
                {
                    _applicationToolsFolder = value;
                    Messenger.Instance.GetEvent<ApplicationToolsFolderEvent>().Publish(new FolderEventData(_applicationToolsFolder));
                }
            }
        }

        public string WorkspacesFolder
        {
            get
            {
                if (_workspacesFolder == null)
                {
                    _workspacesFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Workspaces");
                }
                return _workspacesFolder;
            }
            set
            {
                _workspacesFolder = value;
            }
        }


        /// <summary>
        /// Base of every default folder. When unset, it becomes the documents folder
        /// (Environment.SpecialFolder.Personal) joined by a backslash with
        /// FileSystemUtility.Instance.FilePathInMyDocumentsFolder, and that result is cached.
        /// </summary>
        public string UserFilesPath
        {
            get
            {
                if (_userFilesPath == null)
                {
                    _userFilesPath = string.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.Personal),
           FileSystemUtility.Instance.FilePathInMyDocumentsFolder);
                }

                return _userFilesPath;
            }
            set
            {
                // The setter does not clear folder fields that are already cached, so folders read
                // before this assignment keep the old base; only folders that are still null pick
                // up the new one.
                _userFilesPath = value;
                _isUserFilesPathChanged = true;
            }
        }

        /// <summary>
        /// Adding and removing handlers combines and removes delegates on
        /// _userFilesPathChangedHandler.
        /// </summary>
        private event EventHandler IsUserFilesPathChanged
        {

            add { _userFilesPathChangedHandler += value; }
            remove { _userFilesPathChangedHandler -= value; }


        }
        public string MaestroStatusViewerFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_maestroStatusViewerFolder))
                {
                    _maestroStatusViewerFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "Maestro Status Viewer");
                }
                return _maestroStatusViewerFolder;
            }
            set { _maestroStatusViewerFolder = value; }
        }

        /// <summary>
        /// This dictionary contains the User Settings folder for each tool (those tools that aren't predefined above in this class)
        /// </summary>
        private Dictionary<string, string> ToolUserSettingsFolders { get; set; }

        public string EtherCATConfigSettingsFolder
        {
            get
            {
                if (_etherCATConfigSettingsFolder == null)
                {
                    _etherCATConfigSettingsFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "EtherCAT Configuration");
                }

                return _etherCATConfigSettingsFolder;
            }
            set
            {
                _etherCATConfigSettingsFolder = value;
            }
        }

        public string MaestroEventLoggerSettingsFolder
        {
            get
            {
                if (_maestroEventLoggerSettingsFolder == null)
                {
                    _maestroEventLoggerSettingsFolder = string.Format("{0}\\{1}\\{2}", UserFilesPath,
                        "Tool Settings", "Maestro Event Logger");
                }

                return _maestroEventLoggerSettingsFolder;
            }
            set
            {
                _maestroEventLoggerSettingsFolder = value;
            }
        }

        public string MoveAndSettleFolder
        {
            get
            {
                if (_moveAndSettleFolder == null)
                {
                    _moveAndSettleFolder = string.Format("{0}\\{1}", UserFilesPath, "Move & Settle");
                }
                return _moveAndSettleFolder;
            }
            set
            {
                _moveAndSettleFolder = value;
            }
        }

        public string AutomatedIdentificationFolder
        {
            get
            {
                if (_automatedIdentificationFolder == null)
                {
                    _automatedIdentificationFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Automated Identification");
                }
                return _automatedIdentificationFolder;
            }
            set
            {
                _automatedIdentificationFolder = value;
            }
        }
        public string PathEditorFolder
        {
            get
            {
                if (_pathEditorFolder == null)
                {
                    _pathEditorFolder = string.Format("{0}\\{1}", UserFilesPath,
                        "Path Editor");
                }
                return _pathEditorFolder;
            }
            set
            {
                _pathEditorFolder = value;
            }
        }

        public string EtherCATSlaveUserLibrary
        {
            get
            {
                if (_etherCATSlaveUserLibrary == null)
                {
                    _etherCATSlaveUserLibrary = string.Format("{0}\\{1}", UserFilesPath,
                        "EtherCAT Slave User Library");
                }
                return _etherCATSlaveUserLibrary;
            }
            set
            {
                _etherCATSlaveUserLibrary = value;
            }
        }

        #endregion //Properties
        #region IClonable

        /// <returns>A new object which is a copy of the current object</returns>
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy: every field, including unset nulls and
            // _isUserFilesPathChanged, is copied as it is without calling any getter. So, unlike
            // the copy constructor, it computes no defaults and publishes no events. The
            // _propertiesResourceName and ToolUserSettingsFolders dictionaries are shared with the
            // original, while the immutable path strings behave as independent values.
            return (UserFilesModel)MemberwiseClone();
        }
        #endregion //IClonable

        /// <summary>
        /// Joins UserFilesPath with the relative folder stored for toolID, e.g. entry "A" under
        /// "D:\Data" gives "D:\Data\A". It returns null when the dictionary is unset or has no such
        /// key. The base is read at call time, so unlike the cached folder properties this result
        /// follows later changes to UserFilesPath. A null toolID throws ArgumentNullException from
        /// ContainsKey when the dictionary exists.
        /// </summary>
        public string GetToolUserSettingsFolder(string toolID)
        {
            if (ToolUserSettingsFolders != null && ToolUserSettingsFolders.ContainsKey(toolID))
                return string.Format("{0}\\{1}", UserFilesPath, ToolUserSettingsFolders[toolID]);
            return null;
        }

        #region ISerializable Members
        /// <summary>
        /// Writes nine folder paths, each through its getter, so unset folders are defaulted,
        /// cached and written as full paths, and a first read of ErrorMappingFolder or
        /// TuningWizardFolder publishes its event. UserFilesPath, the remaining folders,
        /// DisplayName, Description and ID are not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DriveParametersFolder", DriveParametersFolder);
            info.AddValue("DriveUserProjectsFolder", DriveUserProjectsFolder);
            info.AddValue("GmasParametersFolder", GmasParametersFolder);
            info.AddValue("IEC61131ProjectsFolder", IEC61131ProjectsFolder);
            info.AddValue("RecorderFolder", RecorderFolder);
            info.AddValue("TuningWizardFolder", TuningWizardFolder);
            info.AddValue("WorkspacesFolder", WorkspacesFolder);
            info.AddValue("ErrorMappingFolder", ErrorMappingFolder);
            info.AddValue("MaestroStatusViewerFolder", MaestroStatusViewerFolder);        }
        #endregion
    }

    /// <summary>
    /// Payload of the three folder events; Path holds the folder string as stored, which is null
    /// when a setter was given null.
    /// </summary>
    public class FolderEventData
    {
        public FolderEventData(string path)
        {
            Path = path;
        }
        public string Path { get; set; }
    }

    /// <summary>
    /// Prism events that carry FolderEventData; listeners get them through
    /// Messenger.Instance.GetEvent&lt;T&gt;() and subscribe there, and UserFilesModel publishes
    /// them from the matching folder properties.
    /// </summary>
    public class TuningFolderEvent : CompositePresentationEvent<FolderEventData> { }
    public class ErrorMappingFolderEvent : CompositePresentationEvent<FolderEventData> { }


    public class ApplicationToolsFolderEvent : CompositePresentationEvent<FolderEventData> { }
}
