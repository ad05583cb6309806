/*
 * Holds the state and per-mode rules behind one upload or download dialog. A single
 * UploadDownloadWorkingMode value, set at construction, decides the caption, file filters, help
 * key, window behaviour and which tool-settings entry is used. Setting Path runs PathValidation,
 * which checks existence, extension and file-name length according to PathType. It then updates
 * IsPathValid and ContainerDialogError, and writes accepted paths back to the shared
 * ToolSettingsModel as LoadSavePath. TargetsData holds the per-target ProcessStatus entries; for
 * GMAS firmware downloads, any change to it re-runs validation, because the first target decides
 * the allowed extension. The view learns of changes only through PartChanged, while
 * OperationStarted and StopButtonPressed just relay requests to their subscribers.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model.Properties;
using DraleLix.Drive.EASComponents;

using SyreLio.Main.Model;
#endregion

namespace SyreLio.UploadsAndDownloads.Model
{
    /// <summary>
    /// Nearly every behaviour is decided here by switching on the working mode. Subclasses can
    /// refine the file check by overriding IsFileCorrupted, and can react to a new target list by
    /// overriding AvailableTargetsInit.
    /// </summary>
    public class UpDownloadModelBase : INotifyCollectionChanged
    {
        /// <summary>
        /// Per-type logger, written to only when a GetProcessStatus lookup finds no matching entry.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(UpDownloadModelBase));

        #region Ctor

        /// <summary>
        /// The mode must be assigned before Path, because reading ToolSettingsModel resolves its
        /// settings id from the mode. The Path assignment validates the saved path straight away
        /// unless it is null, since the field starts as null and the setter only acts on a change.
        /// At this point TargetsData is still empty, so a GMAS firmware download accepts either
        /// firmware extension.
        /// </summary>
        public UpDownloadModelBase(UploadDownloadWorkingMode uploadDownloadWorkingMode)
        {
            UploadDownloadWorkingMode = uploadDownloadWorkingMode;
            Path = ToolSettingsModel.LoadSavePath;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Backing field for the mode; IsOperationRequireDisconnect and IsOperationRequireReconnect
        /// read it directly rather than through the property.
        /// </summary>
        private UploadDownloadWorkingMode uploadDownloadWorkingMode;

        /// <summary>
        /// The setter only stores the value. It neither revalidates Path nor drops the cached
        /// ToolSettingsModel, which was resolved from the mode in force at its first access.
        /// </summary>
        public UploadDownloadWorkingMode UploadDownloadWorkingMode
        {
            get { return uploadDownloadWorkingMode; }
            set
            {
                uploadDownloadWorkingMode = value;
            }
        }

        private bool isWindowVisible;

        /// <summary>
        /// PartChanged fires with Visibility on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsWindowVisible
        {
            get { return isWindowVisible; }
            set
            {
                isWindowVisible = value;
                FirePartChangedEvent(LogicPartToRefresh.Visibility);
            }
        }

        /// <summary>
        /// Localized dialog title for the current mode. The Gold and Simpliq variants of the
        /// textual and binary parameter modes share one caption each. A mode not listed yields an
        /// empty string.
        /// </summary>
        public string Caption
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                        return Resources.Caption_DownloadGmasUserFile;
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                        return Resources.Caption_DownloadGmasFirmware;
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                        return Resources.Caption_DownloadGmasParameters;
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                        return Resources.Caption_DownloadFoeFirmware;
                    case UploadDownloadWorkingMode.DownloadFoePal:
                        return Resources.Caption_DownloadFoePal;
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                        return Resources.Caption_DowloadDriveFirmwareGold;
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                        return Resources.Caption_DowloadDriveFirmwareSimpliq;
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                        return Resources.Caption_DowloadDrivePal;
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                        return Resources.Caption_DowloadDriveParametersTextual;
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                        return Resources.Caption_DowloadDriveParametersBinary;
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                        return Resources.Caption_UploadGmasUserFile;
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                        return Resources.Caption_UploadGmasParameters;
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                        return Resources.Caption_UploadDriveParametersTextual;
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                        return Resources.Caption_UploadDriveParametersBinary;
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                        return Resources.Caption_UploadDivePersonalityGold;
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return Resources.Caption_UploadDivePersonalitySimpliq;
                    default:
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// Builds the "description|pattern" pairs used by file dialogs, one pair per allowed file
        /// type. For example, a GMAS firmware download with no targets yet offers both the .pms and
        /// the .gms pair. Once targets exist, only the type matching the first target is offered.
        /// GMAS user files allow any file.
        /// </summary>
        public string FileExtensionFilter
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                        return String.Format("{0} (*.*)|*.*", Resources.AllFilesFilter);
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                        // Only the first entry of TargetsData is consulted, so a mixed list of
                        // targets still yields a single file type.
                        if (TargetsData == null || TargetsData.Count == 0)
                            return String.Format("PMS {0} (*.pms)|*.pms|GMS {1} (*.gms)|*.gms", Resources.FileExtensionTxt, Resources.FileExtensionTxt);
                        else if (TargetsData[0].Target.IsPMAS())
                            return String.Format("PMS {0} (*.pms)|*.pms", Resources.FileExtensionTxt);
                        else
                            return String.Format("GMS {0} (*.gms)|*.gms", Resources.FileExtensionTxt);
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                        return String.Format("ABS {0} (*.abs)|*.abs", Resources.FileExtensionTxt);
                    case UploadDownloadWorkingMode.DownloadFoePal:
                        return String.Format("PBIN {0} (*.pbin)|*.pbin", Resources.FileExtensionTxt);
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                        return "Drive FW GOLD (*.gabs)|*.gabs";
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                        return "Drive FW Simpliq (*.abs)|*.abs";
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                        return "Drive PAL (*.gabs)|*.gabs";
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return "XML (*.xml)|*.xml";
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                        return "GPRM (*.gprm)|*.gprm";
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                        return "GIMG (*.gimg)|*.gimg";
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                        return "SPRM (*.sprm)|*.sprm";
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                        return "SIMG (*.simg)|*.simg";
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                        return String.Format("MPRM {0} (*.mprm)|*.mprm", Resources.FileExtensionTxt);
                    default:
                        return "*.*";
                }
            }
        }

        /// <summary>
        /// Single extension, including its dot, that PathValidation compares against the chosen
        /// file. An empty result (GMAS user files, or an unlisted mode) lets a download accept any
        /// extension.
        /// </summary>
        public string FileExtensionFilterShort
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                        return String.Empty;
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                        // With no targets this yields ".pms". PathValidation handles that case
                        // separately, so both .gms and .pms are still accepted there.
                        if (TargetsData == null || TargetsData.Count == 0 || TargetsData[0].Target.IsPMAS())
                            return ".pms";
                        else
                            return ".gms";
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                        return ".abs";
                    case UploadDownloadWorkingMode.DownloadFoePal:
                        return ".pbin";
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                        return ".gabs";
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                        return ".abs";
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                        return ".gabs";
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return ".xml";
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                        return ".gprm";
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                        return ".gimg";
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                        return ".sprm";
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                        return ".simg";
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                        return ".mprm";
                    default:
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// True only for the drive parameter modes (textual and binary, in both directions) and the
        /// two personality uploads. All firmware, PAL and GMAS operations report no cancelation
        /// support.
        /// </summary>
        public bool IsSupportCancelation
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                    case UploadDownloadWorkingMode.DownloadFoePal:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                        return false;
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Cached once on first access to ToolSettingsModel and never cleared afterwards.
        /// </summary>
        private ToolSettingsModel _toolSettingsModel;

        /// <summary>
        /// Returns the settings entry for this mode from the application's current settings model,
        /// creating and registering a default entry when none exists yet. Several modes share one
        /// id, so they also share one entry and one LoadSavePath.
        /// </summary>
        public ToolSettingsModel ToolSettingsModel
        {
            get
            {
                if (_toolSettingsModel == null)
                {
                    // The application's current settings model is read only on the first access;
                    // later accesses return the cached entry.
                    SettingsModel settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    // The id is recomputed for each lookup, and its value depends only on the
                    // working mode.
                    if (settingsModel.ToolSettings.ContainsKey(GetSettingsModelId()))
                        _toolSettingsModel = settingsModel.ToolSettings[GetSettingsModelId()];
                    else
                    {
                        // A new entry has its folders reset from the user-file settings before it
                        // is stored, so the first dialog in a mode starts from those default
                        // folders.
                        _toolSettingsModel = CreateSettingsModel();
                        // Set default settings
                        _toolSettingsModel.ResetFolders(settingsModel.UserFilesSettings);
                        // Storing the entry under the id means any later instance with a mode that
                        // maps to the same id picks up this same object, including paths it saves.
                        settingsModel.ToolSettings[GetSettingsModelId()] = _toolSettingsModel;
                    }
                }
                return _toolSettingsModel;
            }
        }

        /// <summary>
        /// Key under which a mode's tool settings are stored. Upload and download of the same
        /// parameter format map to one key. For example, DowloadDriveParametersTextualGold and
        /// UploadDriveParametersTextualGold both use "DriveGoldTxtParametersSettings", so a file
        /// saved by an upload becomes the starting path for the matching download.
        /// </summary>
        public string GetSettingsModelId()
        {
            switch (UploadDownloadWorkingMode)
            {
                case UploadDownloadWorkingMode.UploadGmasUserFile:
                    return "UploadGmasUserFiles";
                case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    return "DownloadGmasUserFiles";
                case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    return "GmasFirmware";
                case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                // Drive PAL downloads share the Gold firmware key, and so the same remembered
                // path.
                case UploadDownloadWorkingMode.DownloadDrivePal:
                    return "DriveGoldFirmware";
                case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    return "DriveSimplIQFirmware";
                case UploadDownloadWorkingMode.DownloadGmasParameters:
                    return "GmasParametersDownloadSettings";
                case UploadDownloadWorkingMode.DownloadFoePal:
                    return "DrivePalFoe";
                case UploadDownloadWorkingMode.DownloadFoeFirmware:
                    return "DriveFirmwareFoe";
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    return "DriveGoldTxtParametersSettings";
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                    return "DriveSimpliqTxtParametersSettings";
                case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    return "DriveGoldBinParametersSettings";
                case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    return "DriveSimpliqBinParametersSettings";
                case UploadDownloadWorkingMode.UploadGmasParameters:
                    return "GmasParametersUploadSettings";
                case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                    return "UploadDrivePersonalitySettings";
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Creates a fresh, unregistered settings object matching the mode's settings id. It is
        /// called from the ToolSettingsModel getter only when the id is not yet present.
        /// </summary>
        public ToolSettingsModel CreateSettingsModel()
        {
            switch (UploadDownloadWorkingMode)
            {
                case UploadDownloadWorkingMode.UploadGmasUserFile:
                    return new UploadGmasUserFilesToolSettingsModel();
                case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    return new DownloadGmasUserFilesToolSettingsModel();
                case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    return new GmasFirmwareToolSettingsModel();
                case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    return new DriveSimplIQFirmwareToolSettingsModel();
                case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    return new DriveGoldFirmwareToolSettingsModel();
                case UploadDownloadWorkingMode.DownloadGmasParameters:
                    return new GmasParametersDownloadToolSettingsModel();
                case UploadDownloadWorkingMode.DownloadFoePal:
                    return new DrivePalFoeToolSettingsModel();
                case UploadDownloadWorkingMode.DownloadFoeFirmware:
                    return new DriveFirmwareFoeToolSettingsModel();
                // Uses the Gold firmware settings type, consistent with DownloadDrivePal sharing
                // the "DriveGoldFirmware" id.
                case UploadDownloadWorkingMode.DownloadDrivePal:
                    return new DriveGoldFirmwareToolSettingsModel();
                case UploadDownloadWorkingMode.UploadGmasParameters:
                    return new GmasParametersUploadToolSettingsModel();
                // All four binary parameter modes share one settings type, though Gold and Simpliq
                // are stored under different ids.
                case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    return new DriveBinParametersSettingsModel();
                case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                    return new UploadDrivePersonalityToolSettingsModel();
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                    return new DriveParametersToolSettingsModel();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Tells PathValidation what Path must name. Upload modes name a file to be written, so the
        /// file may not exist yet. Download modes name an existing file to be read.
        /// UploadGmasUserFile and unlisted modes name a folder.
        /// </summary>
        public PathType PathType
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return PathType.FileToUpload;
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                    case UploadDownloadWorkingMode.DownloadFoePal:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                        return PathType.FileToDownload;
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                        return PathType.Folder;
                    default:
                        return PathType.Folder;
                }

            }
        }


        /// <summary>
        /// Raw path text; the Path setter reads and writes it, and PathValidation and
        /// IsFileCorrupted read it.
        /// </summary>
        private string path;

        /// <summary>
        /// Assigning a different value triggers validation. Assigning the same text again does
        /// nothing, so changes on disk are not rechecked until the path changes or, for GMAS
        /// firmware, the targets change.
        /// </summary>
        public string Path
        {
            get { return path; }
            set
            {
                if (path != value)
                {
                    path = value;
                    PathValidation();
                }
            }
        }

        /// <summary>
        /// Recomputes IsPathValid and ContainerDialogError for the current path according to
        /// PathType. Only paths that pass are written to ToolSettingsModel.LoadSavePath. Any
        /// exception raised while inspecting the path is turned into an invalid state, with the
        /// exception's message shown.
        /// </summary>
        private void PathValidation()
        {
            try
            {
                // The extension includes the leading dot. For example, "C:\fw\Main.GMS" gives
                // ".GMS", which the comparisons below match ignoring case.
                string extension = System.IO.Path.GetExtension(path);
                // A download file must already exist, carry the expected extension and then pass
                // ApplyPath's corruption check.
                if (PathType == PathType.FileToDownload)
                {
                    if (File.Exists(path))
                    {
                        // While no targets are known, a GMAS firmware download cannot tell which
                        // of its two formats applies, so either extension is accepted here.
                        if (UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadGmasFirmware && (TargetsData == null || TargetsData.Count == 0))
                        {
                            // Case-insensitive comparison, so "Main.PMS" and "main.pms" are both
                            // accepted.
                            if (String.Compare(extension, ".gms", StringComparison.InvariantCultureIgnoreCase) == 0 || String.Compare(extension, ".pms", StringComparison.InvariantCultureIgnoreCase) == 0)
                                ApplyPath();
                            else
                            {
                                IsPathValid = false;
                                ContainerDialogError = String.Format(Resources.FileSystem_WrongExtension, ".gms | .pms");
                            }
                        }
                        else if (String.IsNullOrWhiteSpace(FileExtensionFilterShort) || (String.Compare(extension, FileExtensionFilterShort, StringComparison.InvariantCultureIgnoreCase) == 0))
                            ApplyPath();
                        else
                        {
                            // Existing file with the wrong extension: the message names the single
                            // expected extension, for example ".gprm".
                            IsPathValid = false;
                            ContainerDialogError = String.Format(Resources.FileSystem_WrongExtension, FileExtensionFilterShort);
                        }
                    }
                    else
                    {
                        // A download path that is not an existing file is rejected before its
                        // extension is checked.
                        IsPathValid = false;
                        ContainerDialogError = Resources.FileSystem_FileNotExist;
                    }
                }
                else if (PathType == PathType.FileToUpload)
                {
                    // An upload path without an extension is treated as a folder only. That is
                    // never a complete target, and the message depends on whether the folder
                    // exists.
                    if (String.IsNullOrWhiteSpace(extension))
                    {
                        string directory = System.IO.Path.GetDirectoryName(path);
                        if (!Directory.Exists(directory))
                        {
                            IsPathValid = false;
                            ContainerDialogError = Resources.FileSystem_FolderNotExist;
                        }
                        else
                        {
                            IsPathValid = false; //this is allways false, since without file name the path is not valid
                            ContainerDialogError = Resources.SelectFileDialogMessage;
                        }
                    }
                    else
                    {
                        // The extension must match the mode's single short extension. For example,
                        // "D:\out\Params.GPRM" matches ".gprm" for textual Gold parameter modes,
                        // while "Params.txt" is rejected with ".gprm" named in the message.
                        if (String.Compare(extension, FileExtensionFilterShort, StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            IsPathValid = false;
                            ContainerDialogError = String.Format(Resources.FileSystem_WrongExtension, FileExtensionFilterShort);
                        }
                        else
                        {
                            // The file itself may be missing, but its folder must exist. A bare
                            // name such as "Params.gprm" has an empty directory part, which
                            // Directory.Exists reports as missing, so the path is rejected.
                            string directory = System.IO.Path.GetDirectoryName(path);
                            if (!Directory.Exists(directory))
                            {
                                IsPathValid = false;
                                ContainerDialogError = Resources.FileSystem_FolderNotExist;
                            }
                            else
                            {
                                // Accepted upload target: the error is cleared and the path is
                                // remembered for the next dialog in any mode sharing this settings
                                // id.
                                IsPathValid = true;
                                ContainerDialogError = String.Empty;
                                ToolSettingsModel.LoadSavePath = path;
                            }
                        }
                    }
                }
                else
                {
                    // Folder mode accepts any existing directory and rejects everything else.
                    if (Directory.Exists(path))
                    {
                        IsPathValid = true;
                        ContainerDialogError = String.Empty;
                        ToolSettingsModel.LoadSavePath = path;
                    }
                    else
                    {
                        IsPathValid = false;
                        ContainerDialogError = Resources.FileSystem_FolderNotExist;
                    }
                }
            }
            catch (Exception e)
            {
                // Path inspection methods can throw on malformed text, for example illegal
                // characters. The exception text becomes the visible error instead of escaping
                // from the Path setter.
                IsPathValid = false;
                ContainerDialogError = e.Message;
            }
            // The IsPathValid and ContainerDialogError setters fire only on a change, so this
            // final notification refreshes the view even when neither value changed.
            FirePartChangedEvent(LogicPartToRefresh.GlobalProperties);
        }
        
        /// <summary>
        /// Last step for an existing download file with an acceptable extension. It asks
        /// IsFileCorrupted for a verdict and either accepts the path, persisting it, or marks it
        /// invalid.
        /// </summary>
        private void ApplyPath()
        {
            // Clearing the error first lets IsFileCorrupted leave its own specific message. An
            // empty error afterwards means no specific reason was given.
            ContainerDialogError = String.Empty;
            if (!IsFileCorrupted())
            {
                IsPathValid = true;
                // The persisted LoadSavePath is updated only for accepted files.
                ToolSettingsModel.LoadSavePath = path;
            }
            else
            {
                IsPathValid = false;
                // A generic corruption message is used only when IsFileCorrupted returned true
                // without setting a message of its own.
                if (ContainerDialogError == String.Empty)
                    ContainerDialogError = Resources.FileSystem_FileCorrupted;
            }

        }
        
        /// <summary>
        /// Base check limits only the length of the file name, extension included, not the full
        /// path. It returns true and sets a too-long message when the limit is exceeded. Modes not
        /// listed are never reported as corrupted here, and overrides can add content checks.
        /// </summary>
        protected virtual bool IsFileCorrupted()
        {
            switch (UploadDownloadWorkingMode)
            {
                case UploadDownloadWorkingMode.DownloadGmasUserFile:
                case UploadDownloadWorkingMode.UploadGmasUserFile:
                    // GMAS user files allow at most 30 characters. For example,
                    // "a_very_long_user_program_name.txt" has 33 and is rejected.
                    if (System.IO.Path.GetFileName(path).Length > 30)
                    {
                        ContainerDialogError = Resources.FileSystem_FileTooLong;
                        return true;
                    }
                    return false;
                case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    // GMAS firmware file names may have up to 199 characters.
                    if (System.IO.Path.GetFileName(path).Length > 199)
                    {
                        ContainerDialogError = Resources.FileSystem_FileTooLong;
                        return true;
                    }
                    return false;
                case UploadDownloadWorkingMode.DownloadFoeFirmware:
                case UploadDownloadWorkingMode.DownloadFoePal:
                    // Both FoE firmware and FoE PAL file names may have up to 255 characters.
                    if (System.IO.Path.GetFileName(path).Length > 255)
                    {
                        ContainerDialogError = Resources.FileSystem_FileTooLong;
                        return true;
                    }
                    return false;
                case UploadDownloadWorkingMode.DownloadGmasParameters:
                    // GMAS parameter files have no length rule here; control falls through to the
                    // final false.
                    break;
            }
            return false;

        }
        
        /// <summary>
        /// Starts false, so a dialog whose saved path is null stays invalid until a path passes
        /// validation.
        /// </summary>
        private bool isPathValid;

        /// <summary>
        /// Notifies GlobalProperties only when the value actually changes.
        /// </summary>
        public bool IsPathValid
        {
            get { return isPathValid; }
            set
            {
                if (isPathValid != value)
                {
                    isPathValid = value;
                    FirePartChangedEvent(LogicPartToRefresh.GlobalProperties);
                }
            }
        }

        public string TmpPath { get; set; }

        
        /// <summary>
        /// Starts null; PathValidation sets it to an empty string once a path is accepted.
        /// </summary>
        private string containerDialogError;

        /// <summary>
        /// Text shown to the user for the last validation result. An empty string means no error,
        /// and PartChanged fires only when the text actually changes.
        /// </summary>
        public string ContainerDialogError
        {
            get { return containerDialogError; }
            set
            {
                if (containerDialogError != value)
                {
                    containerDialogError = value;
                    FirePartChangedEvent(LogicPartToRefresh.GlobalProperties);
                }
            }
        }


        /// <summary>
        /// Suggested name, without extension, for files produced by upload modes. Personality
        /// uploads append the first target's Version, for example "Gold_" plus a Version of "2.1"
        /// gives "Gold_2.1". Without a usable first target the name is empty.
        /// </summary>
        protected string DefaultUploadedFileName
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                        // Each link is checked in turn, so an empty list, a null entry or a null
                        // target all yield an empty name rather than an exception.
                        if (TargetsData != null && TargetsData.Count > 0 && TargetsData[0] != null && TargetsData[0].Target != null)
                            return "Gold_" + TargetsData[0].Target.Version;
                        else
                            return String.Empty;
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        if (TargetsData != null && TargetsData.Count > 0 && TargetsData[0] != null && TargetsData[0].Target != null)
                            return "SimplIQ_" + TargetsData[0].Target.Version;
                        else
                            return String.Empty;
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                        return "FlashImage";
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                        return "Parameters";
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                        return "MMCParameters";
                    default:
                        return String.Empty;
                }
            }
        }

        private string uploadedFileName;

        /// <summary>
        /// Name chosen for the uploaded file, falling back to the mode's default.
        /// </summary>
        public string UploadedFileName
        {
            get
            {
                // Null, empty or whitespace-only names are replaced by DefaultUploadedFileName, so
                // clearing the field restores the suggestion.
                if (String.IsNullOrWhiteSpace(uploadedFileName))
                    return DefaultUploadedFileName;
                else
                    return uploadedFileName;
            }
            set
            {
                uploadedFileName = value;
            }
        }

        public Object SettingsObject { get; set; }

        /// <summary>
        /// True only for drive firmware and drive PAL downloads.
        /// </summary>
        public bool IsOperationRequireDisconnect
        {
            get
            {
                switch (uploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                        return true;
                    default:
                        return false;
                }
            }
        }
        
        /// <summary>
        /// True only for a Gold drive firmware download to a target that reports itself as a
        /// Platinum drive. The target is dereferenced only after the mode test passes, so a null
        /// target is harmless for every other mode.
        /// </summary>
        public bool IsOperationRequireReconnect(TargetModel target)
        {
            return uploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadDriveFirmwareGold && target.IsPlatinumDrive();
        }
        
        /// <summary>
        /// Upload modes are single-action dialogs; every download mode and any unlisted mode are
        /// not.
        /// </summary>
        public bool IsSingleActionDialog
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return true;
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                    case UploadDownloadWorkingMode.DownloadFoePal:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Upload dialogs for GMAS user files, GMAS parameters, binary drive parameters and
        /// personality files are fixed in size. Every other mode, unlisted ones included, can be
        /// resized with a grip.
        /// </summary>
        public ResizeMode ResizeMode
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return ResizeMode.NoResize;
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                    case UploadDownloadWorkingMode.DownloadFoePal:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                        return ResizeMode.CanResizeWithGrip;
                    default:
                        return ResizeMode.CanResizeWithGrip;
                }
            }

        }
        

        /// <summary>
        /// True for every drive firmware, PAL, parameter and personality mode. GMAS and FoE
        /// operations address non-drive devices and return false.
        /// </summary>
        public bool IsDevicesAreDrives
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                    case UploadDownloadWorkingMode.DownloadFoePal:
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                        return false;
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return true;
                    default:
                        return false;
                }
            }
        }
        
        #endregion

        #region Devices Selector
      
        /// <summary>
        /// Starts null until a caller assigns a list.
        /// </summary>
        private List<TargetModel> _availableTargets = null;

        /// <summary>
        /// Every assignment, including null or the same list again, calls the AvailableTargetsInit
        /// hook right after storing the value.
        /// </summary>
        public List<TargetModel> AvailableTargets
        {
            get { return _availableTargets; }
            set
            {
                _availableTargets = value;
                AvailableTargetsInit();
            }
        }

        /// <summary>
        /// Empty by default; subclasses override it to rebuild their selection state from
        /// AvailableTargets.
        /// </summary>
        protected virtual void AvailableTargetsInit()
        { }

        private TargetModel _workspaceSelectedTarget = null;

        public TargetModel WorkspaceSelectedTarget
        {
            get { return _workspaceSelectedTarget; }
            set
            {
                _workspaceSelectedTarget = value;
            }
        }
        /// <summary>
        /// Per-target progress entries, created lazily by the TargetsData getter.
        /// </summary>
        private ObservableCollection<ProcessStatus> _targetsData;

        /// <summary>
        /// The getter never returns null. The setter moves the change subscription from the old
        /// collection to the new one, so only the current collection can trigger revalidation.
        /// </summary>
        public ObservableCollection<ProcessStatus> TargetsData
        {
            get
            {
                // Creating the collection through the setter, not the field, ensures
                // OnTargetsDataChanged is attached to it.
                if (_targetsData == null)
                    TargetsData = new ObservableCollection<ProcessStatus>();
                return _targetsData;
            }
            set
            {
                // Detaching first stops a replaced collection from still revalidating this model
                // when it changes.
                if (_targetsData != null)
                    _targetsData.CollectionChanged -= OnTargetsDataChanged;

                // Replacing the collection does not itself revalidate Path; only later changes to
                // the new collection do.
                _targetsData = value;
                if (_targetsData != null)
                    _targetsData.CollectionChanged += OnTargetsDataChanged;
            }
        }

        /// <summary>
        /// Only GMAS firmware validation depends on the targets. For example, "Main.gms" accepted
        /// while the list was empty becomes a wrong-extension error once a first target that
        /// reports PMAS is added.
        /// </summary>
        private void OnTargetsDataChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadGmasFirmware)
                PathValidation();
        }
        
        #endregion Devices Selector

        /// <summary>
        /// Finds the first entry whose Target equals the given target. Returns null and logs an
        /// error when there is no match. Every entry is expected to have a non-null Target, since
        /// each is dereferenced during the search.
        /// </summary>
        public ProcessStatus GetProcessStatus(TargetModel trg)
        {
            ProcessStatus retVal = TargetsData.Where(x => x.Target.Equals(trg)).FirstOrDefault();
            if (retVal == null)
            {
                log.Error("the target " + trg.Name + " not found in TargetData collection");
            }
            return retVal;
        }

        /// <summary>
        /// Matches on the drive connection's CommunicationInfo. A communication without info
        /// returns null immediately and logs nothing; an unmatched one returns null after logging.
        /// </summary>
        public ProcessStatus GetProcessStatus(IDriveCommunication communication)
        {
            if (communication.CommunicationInfo != null)
            {
                ProcessStatus retVal = TargetsData.Where(x => x.driveConnection.CommunicationInfo.Equals(communication.CommunicationInfo)).FirstOrDefault();
                if (retVal == null)
                {
                    log.Error("the target.Communication " + communication.CommunicationInfo.ToString() + ".  not found in TargetData collection");
                }
                return retVal;
            }
            else
                return null;
        }

        /// <summary>
        /// Matches each entry's target CommunicationInfo against the info the communication
        /// reports. Returns the first match, or null after logging an error.
        /// </summary>
        public ProcessStatus GetProcessStatus(ICommunication communication)
        {
            ProcessStatus retVal = TargetsData.Where(x => x.Target.CommunicationInfo.Equals(communication.GetInfo())).FirstOrDefault();
            if (retVal == null)
            {
                log.Error("the target.Communication " + communication.GetInfo().ToString() + ".  not found in TargetData collection");
            }
            return retVal;
        }

        #region Part Changed

        /// <summary>
        /// Refresh data for the cntrol. 
        /// You should use this property(in conjunction with FirePartChangedEvent() method)
        /// in order to fire notifacation event to the view when ever some properties in the model were changed by the model.
        /// </summary>
        private RefreshPartEventArgs refreshPart;
        /// <summary>
        /// Event arguments created on first use and passed through ChangeValues for every
        /// PartChanged notification.
        /// </summary>
        public RefreshPartEventArgs RefreshPart
        {
            get
            {
                if (refreshPart == null)
                    refreshPart = new RefreshPartEventArgs();
                return refreshPart;
            }
            set { refreshPart = value; }
        }

        /// <summary>
        /// Main channel through which the view learns that model-driven state changed; the args say
        /// which logical part to refresh.
        /// </summary>
        public event EventHandler<RefreshPartEventArgs> PartChanged;

        /// <summary>
        /// Raises PartChanged with the given part and optional tag; with no subscribers nothing
        /// happens.
        /// </summary>
        protected void FirePartChangedEvent(LogicPartToRefresh logicPartToRefresh, object tag = null)
        {
            if (PartChanged != null)
                PartChanged(this, RefreshPart.ChangeValues(logicPartToRefresh, tag));
        }
        
        #endregion

        /// <summary>
        /// Public entry point for announcing that the operation has begun; it only raises
        /// OperationStarted.
        /// </summary>
        public void OperationStartedUpdate()
        {
            FireOperationStartedtEvent();
        }

        public event EventHandler<EventArgs> OperationStarted;

        protected void FireOperationStartedtEvent()
        {
            if (OperationStarted != null)
                OperationStarted(this, EventArgs.Empty);
        }


        #region Stop

        public event EventHandler<EventArgs> StopButtonPressed;

        /// <summary>
        /// Raises StopButtonPressed and nothing more. Any actual stopping is left to the
        /// subscribers, and without any the call has no effect.
        /// </summary>
        public void Stop()
        {
            if (StopButtonPressed != null)
                StopButtonPressed(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Help topic key for the current mode; unlisted modes yield an empty key.
        /// </summary>
        public string HelpKey
        {
            get
            {
                switch (UploadDownloadWorkingMode)
                {
                    case UploadDownloadWorkingMode.DownloadGmasUserFile:
                        return "DownloadUserFileToGmasDialog";
                    case UploadDownloadWorkingMode.DownloadGmasFirmware:
                        return "DownloadGMASFirmware";
                    case UploadDownloadWorkingMode.DownloadGmasParameters:
                        return "DownloadGMASParameters";
                    case UploadDownloadWorkingMode.DownloadFoeFirmware:
                        return "DownloadGoldFoeFirmware";
                    case UploadDownloadWorkingMode.DownloadFoePal:
                        return "DownloadGoldFoePal";
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                        return "DownloadSimplIQFirmware";
                    case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                        return "DownloadGoldUsbFirmware";
                    case UploadDownloadWorkingMode.DownloadDrivePal:
                        return "DownloadPalGoldUsbFirmware";
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                        return "DownloadParametersTextual_Gold";
                    case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                        return "DownloadParametersTextual_Simpliq";
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                        return "DownloadParametersBinary_Gold";
                    case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                        return "DownloadParametersBinary_Simpliq";
                    case UploadDownloadWorkingMode.UploadGmasUserFile:
                        return "UploadGMASUserFile";
                    case UploadDownloadWorkingMode.UploadGmasParameters:
                        return "UploadGMASParameters";
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                        return "UploadSingleAxisParamsTxt_Gold";
                    case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                        return "UploadSingleAxisParamsBin_Gold";
                    case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                        return "UploadSingleAxisParamsTxt_Simpliq";
                    case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                        return "UploadSingleAxisParamsBin_Simpliq";
                    case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                        return "UploadPersonalityGold";
                    case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                        return "UploadPersonalitySimpliq";
                    default:
                        return String.Empty;
                }
            }
        }
        #region Drive Recording

        /// <summary>
        /// Sorts connected single-axis targets from TargetsData into three fresh lists: motor
        /// enabled, recording, and user program running. A target can appear in more than one list.
        /// The lists are never null, and are empty when nothing qualifies.
        /// </summary>
        public void CheckAxesState(out List<TargetModel> MotorOnTargets, out List<TargetModel> InReocordingTargets, out List<TargetModel> UserProgramRunningTargets)
        {
            MotorOnTargets = new List<TargetModel>();
            InReocordingTargets = new List<TargetModel>();
            UserProgramRunningTargets = new List<TargetModel>();
            foreach (ProcessStatus p in TargetsData)
            {
                // Disconnected targets and targets of other model types are skipped without being
                // reported.
                if (p.Target.Connected)
                {
                    SingleAxisTargetModel trg = p.Target as SingleAxisTargetModel;
                    // The drive's status is trusted only after CheckDriveStatus passes. It is
                    // given the drive and the workspace target named by the drive's
                    // ParentGMASName, cast to MaestroTargetModel.
                    if (trg != null && TargetModelUtils.CheckDriveStatus(trg, MainModel.Instance.Workspace.Targets.GetTarget(trg.ParentGMASName) as MaestroTargetModel))
                    {
                        if (trg.CurrentStatus.MotorIsEnabled)
                            MotorOnTargets.Add(trg);
                        // A drive counts as recording when its recording state is RWait or REnd,
                        // or when it reports itself in recording mode.
                        if (trg.CurrentStatus.RecordingState == RrFlag.RWait || trg.CurrentStatus.RecordingState == RrFlag.REnd || trg.IsInRecordingMode)
                            InReocordingTargets.Add(trg);
                        if (trg.CurrentStatus.ProgramStatus == Core.Programs.ProgramStatus.Running)
                            UserProgramRunningTargets.Add(trg);
                    }
                }
            }
        }

        #endregion

        #region INotifyCollectionChanged - Implementation
        /// <summary>
        /// Event required by INotifyCollectionChanged.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion
    }
}
