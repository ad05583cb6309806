/*
 * Holds the names, defaults and thresholds the rest of the program looks up, all as static members
 * of a single class: file extensions, file and folder names, dialog filters, format patterns,
 * network defaults, settings keys, firmware version thresholds, feature tokens, UI text from the
 * resource class and colors. No method runs here and nothing can be changed at run time. The const
 * members are copied into each caller when that caller is compiled, so changing one means
 * rebuilding every assembly that uses it. The static readonly members are filled once, before the
 * first of them is read, and then keep that value.
 */
using System;
using ResourceStrings = SyreLio.Core.Resources.Properties.Resources;
using System.Windows.Media;
using System.Drawing;

namespace SyreLio.Core.Base.Strings
{
    /// <summary>
    /// Every member is a const, a static readonly field or the nested enum, so callers use the
    /// class name and never create an instance.
    /// </summary>
    public class NotationConventions
    {
        #region Extensions

        /// <summary>
        /// Members get 0, 1 and 2 in declaration order, so default(DeactivstionStatus) and an unset
        /// field read as Ready; inserting a member before the last one renumbers those after it,
        /// which matters wherever the value is stored as an integer.
        /// </summary>
        public enum DeactivstionStatus
        {
            Ready,
            NotReady,
            NotImportant
        }

        /// <summary>
        /// Extensions include the leading dot, matching what Path.GetExtension returns, e.g.
        /// Path.GetExtension("log.txt") gives ".txt", so the two can be compared directly.
        /// </summary>
        public const string TxtExtension = ".txt";
        /// <summary>
        /// Comparing whole extensions tells this apart from the next one, but a suffix test does
        /// not: "a.xlsx".EndsWith(".xls") is false, while "a.xls" never ends with ".xlsx"; compare
        /// the result of Path.GetExtension rather than testing substrings.
        /// </summary>
        public const string ExcelOldExtension = ".xls";
        public const string ExcelExtension = ".xlsx";

        public const string GmpExtension = ".gmp";
        public const string GmpxExtension = ".gmpx";
        /// <summary>
        /// Holds the same text as ECAMTableGmasExtension further down, so a file ending in .gcx
        /// matches both names.
        /// </summary>
        public const string GcxExtension = ".gcx";
        public const string CamExtension = ".cam";

        public const string XmlExtension = ".xml";

        public const string GabsExtension = ".gabs";
        public const string AbsExtension = ".abs";
        public const string GmsExtension = ".gms";
        public const string PmsExtension = ".pms";

        public const string PbinExtension = ".pbin";
        public const string WFDExtension = ".wfd";
        /// <summary>
        /// These mixed-case extensions only match under a case-insensitive comparison; string == is
        /// ordinal and case-sensitive, so ".gallerexprj" would not equal the value here even though
        /// Windows treats the file names as the same.
        /// </summary>
        public const string GallerexProgramExt = ".ehl";
        public const string GallerexProjectExt = ".GallerexPRJ";
        public const string GallerexWorkspaceExt = ".GallerexWS";
        public const string GallerexWorkspaceLayoutExt = ".GallerexLayout";
        /// <summary>
        /// The dots on both sides let this sit between two name parts, e.g. "A" + PointNetwork +
        /// "B" gives "A.Network.B", without the caller adding separators.
        /// </summary>
        public const string PointNetwork = ".Network.";
        public const string PointGateway = ".Gateway.";
        public const string PointGroup = ".Group.";

        public const string CurrentControllerExt = ".MatWC";
        public const string VelocityControllerExt = ".MatWV";
        public const string FrequencyTableExt = ".MatFT";
        #endregion

        #region Files

        /// <summary>
        /// A relative path whose single backslash (written as "\\" in a normal string) separates
        /// folder and file; it has no leading separator, so it has to be joined to a base
        /// directory.
        /// </summary>
        public const string EmptyProgFile = "UPTemplates\\DriveProgramTemplate.txt";
        public const string EmptyProgText =
@"/*
#@AUTOEXEC
// Call your Auto Exec Function Here
main()

*/
//---------------------------------------------------------------------
// Global Variables

//---------------------------------------------------------------------
// Main Function (also the default entry point)
function main()
// Enter your code here
return

//---------------------------------------------------------------------
// User Functions



//---------------------------------------------------------------------
//AUTO ROUTINES Functions
/*
#@AUTO_I1
// Enter your code here
return
*/

/*
#@AUTO_I2
// Enter your code here
return
*/

/*
#@AUTO_I3
// Enter your code here
return
*/

/*
#@AUTO_I4
// Enter your code here
return
*/

/*
#@AUTO_I5
// Enter your code here
return
*/

/*
#@AUTO_I6
// Enter your code here
return
*/

//---------------------------------------------------------------------
/*
#@AUTO_ER
// Enter your code here
return
*/

/*
#@AUTO_STOP
// Enter your code here
return
*/

/*
#@AUTO_BG
// Enter your code here
return
*/

/*
#@AUTO_RLS
// Enter your code here
return
*/

/*
#@AUTO_FLS
// Enter your code here
return
*/

/*
#@AUTO_ENA
// Enter your code here
return
*/

/*
#@AUTO_HM
// Enter your code here
return
*/

/*
#@AUTO_PERR
// Enter your code here
return
*/

";

        /// <summary>
        /// These folder names start and end with a backslash so that base + ImagesFolder + fileName
        /// concatenates into a full path. Passing one of them to Path.Combine behaves differently:
        /// on Windows a second argument beginning with "\" counts as rooted, so
        /// Path.Combine(@"C:\app", ImagesFolder) returns "\images\" and drops the base.
        /// </summary>
        public const string ImagesFolder = "\\images\\";
        public const string SettingsFolder = "\\Configuration\\";
        public const string UpdatesFolder = "\\updates\\";
        public const string WorkspacesFolder = "\\workspaces\\";
        public const string HelpFolder = "\\help\\";
        public const string TemplateFolder = "\\template\\";
        public const string GraphicsLibFolder = "\\graphic\\";
        /// <summary>
        /// Unlike the folders above, this one has a leading backslash but no trailing one, so a
        /// separator is still needed before a file name is appended.
        /// </summary>
        public const string TemplateXmlFolder = @"\template\xml";
        /// <summary>
        /// Spans two folder levels in one value, with separators at both ends like the folders
        /// above it.
        /// </summary>
        public const string ToolsetsFolder = @"\settings\toolsets\";
        /// <summary>
        /// The alias at the top exists because this class declares its own const named Resources,
        /// which would hide the resource class under its simple name here. Each of these fields
        /// reads its resource once and does not follow later changes to the resource lookup
        /// culture.
        /// </summary>
        public static readonly string ApplicationStudio = ResourceStrings.ApplicationStudio;
        public static readonly string EAS_II = ResourceStrings.EAS_II;
        public static readonly string QuickTools = ResourceStrings.QuickTools;
        public static readonly string QuickTuning = ResourceStrings.QuickTuning;
        public static readonly string PtpAbsolute = ResourceStrings.PtpAbsolute;
        public static readonly string PtpRelative = ResourceStrings.PtpRelative;
        public static readonly string Jogging = ResourceStrings.Jogging;
        public static readonly string MultipleAxesMotion = ResourceStrings.MultipleAxesMotion;
        public static readonly string MultipleAxesMotionEx = ResourceStrings.MultipleAxesMotionEx;
        public static readonly string Recorder = ResourceStrings.Recorder;
        public static readonly string Motion = ResourceStrings.Motion;
        public static readonly string AdvancedTools = ResourceStrings.AdvancedTools;
        public static readonly string AdvancedTuning = ResourceStrings.AdvancedTuning;
        public static readonly string DownloadServer = ResourceStrings.DownloadServer;
        public static readonly string UploadServer = ResourceStrings.UploadServer;
        public static readonly string MotionMonitor = ResourceStrings.MotionMonitor;
        public static readonly string StatusMonitor = ResourceStrings.StatusMonitor;
        public static readonly string ScriptEditor = ResourceStrings.ScriptEditor;
        public static readonly string ScriptManager = ResourceStrings.ScriptManager;
        public static readonly string ProtectionAndLimits = ResourceStrings.ProtectionAndLimits;
        public static readonly string SmartTerminal = ResourceStrings.SmartTerminal;
        /// <summary>
        /// The field name and the resource property name differ in letter case; the text comes from
        /// AnalogCommandSource.
        /// </summary>
        public static readonly string AnalogCommandsource = ResourceStrings.AnalogCommandSource;
        public static readonly string PdCommand = ResourceStrings.PdCommand;
        public static readonly string PwmCommand = ResourceStrings.PwmCommand;
        public static readonly string IOLogic = ResourceStrings.IOLogic;
        public static readonly string GmasManager = ResourceStrings.GmasManager;
        public static readonly string ExpertTools = ResourceStrings.ExpertTools;
        public static readonly string EcamGearing = ResourceStrings.EcamGearing;
        public static readonly string OcCapture = ResourceStrings.OcCapture;
        public static readonly string Pvtpt = ResourceStrings.Pvtpt;
        public static readonly string ExpertTuning = ResourceStrings.ExpertTuning;
        public static readonly string NGTool1 = ResourceStrings.NGTool1;
        public static readonly string NGTool2 = ResourceStrings.NGTool2;
        public static readonly string NGTool3 = ResourceStrings.NGTool3;
        /// <summary>
        /// Takes its text from the ParameterExplorer resource, not from a resource named after this
        /// field.
        /// </summary>
        public static readonly string DriveParameters = ResourceStrings.ParameterExplorer;
        public static readonly string GmasAxesMotion = ResourceStrings.GmasAxesMotion;
        public static readonly string GmasAxesMotionEx = ResourceStrings.GmasAxesMotionEx;
        public static readonly string GmasEtherCatConfig = ResourceStrings.GmasEtherCatConfig;
        public static readonly string ModbusConfiguration = ResourceStrings.ModbusConfiguration;
        public static readonly string GmasScriptManager = ResourceStrings.GmasScriptManager;

        /// <summary>
        /// Bare file and folder names with no separators, unlike the backslash-wrapped folders
        /// above, so they join with Path.Combine or an explicit separator.
        /// </summary>
        public const string DefaultGmasPersonalityFile = "DefaultGmasPersonality.xml";
        public const string Default = "Default";
        public const string Properties = "Properties";
        public const string Personalities = "Personalities";
        public const string Resources = "Resources";

        /// <summary>
        /// Contains all supported online target configuration folders         
        /// </summary>
        public const string Targets = "Targets";

        /// <summary>
        /// Contains all Device icons folders         
        /// </summary>
        public const string DeviceIcons = "Device Icons";

        /// <summary>
        /// Contains Default Device icon file      
        /// </summary>
        public const string DefaultDeviceIcon = "DefaultDeviceIcon.png";

        /// <summary>
        /// Wrapped in backslashes like the folders near the start of this region, with the same
        /// concatenation and Path.Combine behavior.
        /// </summary>
        public const string ViewerSettingsFolder = "\\ViewerConfiguration\\";

        /// <summary>
        /// Folder names with no separators; several contain spaces, which Path.Combine handles but
        /// an unquoted command line does not.
        /// </summary>
        public const string GmasIEC61131DataFolder = "IEC61131 Data";
        public const string GmasIEC61131ProjectsFolder = "IEC61131 Projects";
        public const string GmasIEC61131HwDefFolder = "HwDef";
        public const string GmasIEC61131LibsFolder = "Libs";
        public const string GmasIEC61131GraphicFolder = "Graphic";
        public const string GmasIEC61131BitmapFolder = "Bitmap";
        public const string GmasIEC61131TemplatesFolder = "IECTemplates";
        public const string GmasIEC61131ConfigurationFolder = "Configuration";

        /// <summary>
        /// Complete file names including their extensions, unlike the extension-only fields that
        /// follow.
        /// </summary>
        public const string GmasIEC61131GuiFile = "K5GUI.ini";
        public const string GmasIEC61131GdiFile = "K5GDI.ini";
        public const string GmasIEC61131RootFile = "K5Root.ini";
        public const string GmasIEC61131PrefixFile = "Prefix.ini";
        public const string GmasIEC61131LicenseFile = "K5License.ini";
        public const string GmasIEC61131LibFile = "K5.lib";
        public const string GmasIEC61131PrjFile = "Appli.k5p";
        public const string GmasIEC61131ActFile = "Act.err";
        public const string GmasIEC61131CompilerReport = "__report.txt";
        public const string GmasIEC61131LayoutFile = "GmasIEC61131ProgrammingLayout.xml";
        public const string GmasIEC61131LinkProjectFile = "GmasIEC61131Project.xml";
        public const string GmasIEC61131FBTreeFile = "FunctionBlocks.xml";

        /// <summary>
        /// Dotted suffixes in the same form as Path.GetExtension output, so
        /// Path.ChangeExtension(name, GmasIEC61131RecipeExt) swaps in ".rcp".
        /// </summary>
        public const string GmasIEC61131PrgRulesFileExt = ".vrl";
        public const string GmasIEC61131PrgOptFileExt = ".opt";
        public const string GmasIEC61131PrgSpyListExt = ".spy";
        public const string GmasIEC61131SpyListExt = ".spl";
        public const string GmasIEC61131RecipeExt = ".rcp";
        public const string GmasIEC61131GraphicsExt = ".gra";

        public const string GmasIEC61131K5MWLogFile = "__K5MW.LOG";

        public const string EtherCATSlaveLib = "EtherCATSlaveLib";
        public const string EtherCATTemplate = "EtherCATTemplate";
        public const string EtherCATExpandFileName = "EtherCATExpandState.xml";
        public const string SingleAxisParametersXml = "SingleAxisParameters.xml";
        /// <summary>
        /// Backslash-wrapped like ImagesFolder, so it concatenates directly between a base path and
        /// a file name.
        /// </summary>
        public const string RtfErrorResolutonFiles = "\\RtfResolutionFiles\\";
        #endregion

        #region AppStudio
        /// <summary>
        /// A relative folder name with no separators; LocalPath below begins with this same text
        /// and adds a subfolder.
        /// </summary>
        public const string DockPath = "Northwind Drives";
        /// <summary>
        /// Ends with a backslash, so a file name can be appended directly; it has no root and must
        /// be joined to a base directory.
        /// </summary>
        public const string LocalPath = "Northwind Drives\\Application Studio\\";
        public const string ECAMTableXml = "ECAMTable.xml";
        /// <summary>
        /// The drive table and the other table use separate extensions; the second holds the same
        /// text as GcxExtension.
        /// </summary>
        public const string ECAMTableDriveExtension = ".dcx";
        public const string ECAMTableGmasExtension = ".gcx";
        public const string GallerexApplicationStudioFolder = "Northwind Application Studio";
        public const string DriveProgramImageExtension = ".img";
        /// <summary>
        /// Two separate setup files, one for the group and one for a single axis; both are bare
        /// file names with no folder.
        /// </summary>
        public const string MoveAndSettle_GroupRecordingSetup = "GroupRecordingSetup.xml";
        public const string MoveAndSettle_AxisRecordingSetup = "AxisRecordingSetup.xml";
        public const string MoveAndSettleSettingsFolder = "MoveAndSettleSettings";
        public const string AutomatedIdentificationFolder = "Automated Identification";
        public const string PathEditorFolder = "Path Editor";

        public const string MaestroEventLoggerColorSettings = "MaestroEventLoggerColorSettings.xml";
        public const string ServicesFile = "services.xml";
        public const string ToolViewLayoutFile = "ToolViewLayout.xml";

        #endregion

        #region MMCXml

        public const string MotionMonitorCommandsXML = "MotionMonitorCommands.xml";
        public const string VersionControlXML = "VersionControl.xml";
        public const string UpdatesXML = "Updates.xml";
        public const string TuningWizardXml = "TuningWizard.xml";

        public const string RecorderScop = "Scope.txt";
        public const string NameConfigXml = "Config.xml";
        public const string WorkspaceBackupFile = "_workspace.bak";
        public const string RecorderXml = "Recorder.xml";
        public const string RecorderGmasXml = "RecorderGmas.xml";

        public const string MultipleAxisXml = "MultipleAxis.xml";
        public const string MultipleGmasAxisXml = "MultipleGmasAxis.xml";

        public const string GmasScriptManagerXml = "GmasScriptManagerOptions.xml";

        public const string DownUploadXml = "DownUploadControl.xml";
        public const string ScriptEditorPathXml = "ScriptEditorPath.xml";
        public const string ScriptManagerXml = "ScriptManager.xml";
        public const string MotionMonitorBLXml = "MotionMonitorBL.xml";
        public const string StatusMonitorXml = "StatusMonitor.xml";
        public const string TerminalControlBLXml = "TerminalControlBL.xml";
        public const string MMCResourcesXml = "MMCResources.xml";
        public const string MMCResourcesGxml = "MMCResources.gxml";
        public const string CommandExplorerXml = "ParametersExplorer.xml";
        public const string OptionsEtherCATXml = "OptionsEtherCAT.xml";
        public const string OptionsUploadTxtXml = "OptionsUploadTxt.xml";
        public const string MMCParametersXml = "MMCParameters.xml";
        public const string ApplicationParametersXml = "WorkspaceParameters.xml";
        public const string MMCParametersMprm = "MMCParameters.mprm";
        public const string CfgXml = "cfg.xml";
        public const string DriveProgrammingLinkFile = "UserProgramEnv.xml";

        /// <summary>
        /// Follows the file dialog filter format "label|pattern" and begins with a space so a label
        /// can go in front: "Text files" + DlgFilterTXT gives "Text files (*.txt)|*.txt". To offer
        /// several filters, join the pairs with another "|".
        /// </summary>
        public const string DlgFilterBSC = " (*.bsc)" + "|*.bsc";
        public const string DlgFilterRSD = " (*.rcd)" + "|*.rcd";
        public const string DlgFilterTXT = " (*.txt)" + "|*.txt";

        /// <summary>
        /// A composite format pattern: string.Format(FoeParametersFileStructure, 3) gives
        /// "FoEPrm3.xml"; calling it without an argument throws FormatException.
        /// </summary>
        public const string FoeParametersFileStructure = @"FoEPrm{0}.xml";

        public const string AutomatedIdentificaionFileExtension = ".aix";
        #endregion

        #region Networks

        /// <summary>
        /// Connection type names with spaces; they are compared as whole strings, so each must be
        /// spelled exactly.
        /// </summary>
        public const string IPSinglePeer = "IP Peer";
        public const string IPSingleGw = "IP Gateway";
        public const string USBSinglePeer = "USB Peer";
        public const string SerialSinglePeer = "Serial Peer";
        public const string SerialSingleGw = "Serial Gateway";
        public const string IPMulti = "IP Multi";
        /// <summary>
        /// This value is a prefix of the next one, so a StartsWith test for "GMAS_TCPCAN" also
        /// matches "GMAS_TCPCAN_NG"; only whole-string equality tells them apart.
        /// </summary>
        public const string GMAS_TCP_to_CAN = "GMAS_TCPCAN";
        public const string GMAS_TCP_to_CAN_NG = "GMAS_TCPCAN_NG";
        public const string DefaultIP = "127.0.0.1";
        public const string DefaultPort = "COM1";
        /// <summary>
        /// The baud rate is an int while the IP port below is a string, so the port has to be
        /// parsed before it can be used as a number.
        /// </summary>
        public const int DefaultBaudrate = 115200;
        public const string DefaultIpPort = "5001";
        /// <summary>
        /// Declared as uint, so it converts implicitly to long or ulong but needs an explicit cast
        /// to become an int.
        /// </summary>
        public const uint PROFILER_TYPE_ParameterNumber = 230;

        #endregion

        #region Errors

        /// <summary>
        /// The angle brackets are part of the value, so a search for this key finds only the
        /// bracketed token and not the bare word.
        /// </summary>
        public const string ResolutionKey = @"<Resolution>";

        #endregion

        #region ControllerTypes

        public const string GALLEREX = @"GALLEREX";
        public const string Pal = @"Pal";
        public const string GmasGroupParametersName = @"Global";

        #endregion

        #region Download
        /// <summary>
        /// Progress texts as consts; callers in other assemblies carry their own copies until they
        /// are rebuilt.
        /// </summary>
        public const string DOWNLOAD_MSG_TFTP = @"Transfer Data";
        public const string DOWNLOAD_MSG_BURNING = @"Burning";
        public const string DOWNLOAD_MSG_CRC = @"CRC checking";
        public const string DOWNLOAD_MSG_RESET = @"Resetting";
        public const string DOWNLOAD_MSG_LOAD = @"Loading Image";
        public const string DOWNLOAD_MSG_LOAD_OK = @"Loading Image OK";
        public const string DOWNLOAD_MSG_STARTED = @"Download in progress";
        #endregion

        #region GMAS
        public const string ETHERCAT = @"ETHERCAT";
        public const string CAN = @"CAN";

        /// <summary>
        /// The upper-case keys here and the mixed-case keys further down are separate values, e.g.
        /// MB_CYCLE_TIME and MBCycleTime, so code looking up one spelling will not find the other.
        /// </summary>
        public const string MB_CYCLE_TIME = @"MB_CYCLE_TIME";
        public const string BG_CYCLE_TIME = @"BG_CYCLE_TIME";
        public const string CYCLE_TIME = @"CYCLE_TIME";
        public const string SYNC_DELAY_TIME = @"SYNC_DELAY_TIME";
        public const string ENQUIRE_FB_STATUS = @"ENQUIRE_FB_STATUS";
        public const string RES_ID = @"RES_ID";

        public const string CycleTime = "CycleTime";
        public const string ReceiveFBstatus = "ReceiveFBstatus";

        public const string ParentGMAS = "ParentGMAS";
        public const string ConnectWithGateway = "ConnectWithGateway";
        public const string BaudRate = "BaudRate";
        /// <summary>
        /// Differs from BaudRate only in letter case: ordinal comparison treats them as two keys,
        /// while an OrdinalIgnoreCase dictionary or comparison would see them as the same key.
        /// </summary>
        public const string BAUDRATE = "BAUDRATE"; 
        public const string SyncDelayTime = "SyncDelayTime";
        public const string StartIPAddress = "StartIPAddress";
        public const string SubnetMask = "SubnetMask";
        public const string DefaultGateway = "DefaultGateway";

        public const string Name = "Name";
        public const string Axis = "Axis";
        public const string NumberAxis = "NumberAxis";

        /// <summary>
        /// "IP" is a prefix of "IPHost", so only whole-string comparison keeps the two keys apart.
        /// </summary>
        public const string IPHost = "IPHost";
        public const string IP = "IP";

        public const string MBCycleTime = "MBCycleTime";

        public const string DeviceTypeMotion = "DeviceTypeMotion";
        public const string DeviceTypeIO = "DeviceTypeIO";
        public const string DeviceTypeGeneral = "DeviceTypeGeneral";
        public const string IOModuleType = "IOModuleType";
        public const string DoutSupport = "DoutSupport";
        #endregion

        #region Tags
        /// <summary>
        /// Tags come in two sets that differ by their "Drive" or "MMC" prefix; each value is
        /// distinct, so a lookup by value finds at most one tag.
        /// </summary>
        public const string TagDriveOffline = "DriveOffline";
        public const string TagDriveOnlineMotorOn = "DriveOnlineMotorOn";
        public const string TagDriveOnlineMotorOff = "DriveOnlineMotorOff";
        public const string TagDriveEtherCATConfig = "DriveEtherCATConfig";
        public const string TagDriveOnlineBootMode = "DriveOnlineBootMode";
        public const string TagMMCOffline = "MMCOffline";
        public const string TagMMCOnlineMotorOn = "MMCOnlineMotorOn";
        public const string TagMMCOnlinePreOp = "MMCOnlinePreOp";
        public const string TagMMCEtherCATConfig = "MMCEtherCATConfig";
        #endregion

        #region Terminal & Macros
        /// <summary>
        /// A folder name and the setup file kept in it, paired the same way as the macros folder
        /// and setup file below.
        /// </summary>
        public const string SmartTerminalFolder = "SmartTerminal";
        public const string TerminalCommandMacrosSetup = "TerminalCommandsSetup.xml";
        public const string CommandMacrosFolder = "CommandMacros";
        public const string CommandMacrosCommandsSetup = "CommandMacrosCommandsSetup.xml";

        #endregion

        #region Status Monitor
        public const string StatusMonitorFolder = "Status Monitor";
        public const string StatusMonitorFileExtension = ".smc";
       #endregion
  
        #region MaestroEventsLogger

        /// <summary>
        /// A complete file name with a space before its extension; Path.GetExtension on it returns
        /// ".mev".
        /// </summary>
        public const string MaestroEventsLoggerFileName = "Maestro Events.mev";
        public const string MaestroEventsLoggerFolder = "Maestro Event Log";
        public const string MaestroEventsLoggerXml = "EventLogger.xml";

        #endregion

        #region UIText

        /// <summary>
        /// Static readonly rather than const, so other assemblies read the value at run time
        /// instead of embedding a copy.
        /// </summary>
        public static readonly string GallerexSite = "http://www.northwind-drives.example/";
        public static readonly string GallerexSupportSite = "http://www.northwind-drives.example/support/support-frameset-main.htm";

        /// <summary>
        /// Resource-backed like the tool names above: read once, when the class's static fields are
        /// initialized.
        /// </summary>
        public static readonly string SyreLio = ResourceStrings.SyreLio;
        public static readonly string Unknown = ResourceStrings.Unknown;
        public static readonly string Empty = ResourceStrings.Empty;
        public static readonly string Yes = ResourceStrings.Yes;
        public static readonly string No = ResourceStrings.No;
        public static readonly string Verify = ResourceStrings.Verify;
        public static readonly string Cancel = ResourceStrings.Cancel;
        
        public static readonly string Lite = ResourceStrings.Lite;
        public static readonly string Full = ResourceStrings.Full;
        public static readonly string NoneA = ResourceStrings.NoneA;
        public static readonly string NoneAstr = ResourceStrings.NoneAstr;
        public static readonly string NoneStr = ResourceStrings.NoneStr;
        public static readonly string None = ResourceStrings.None;

        public static readonly string Online = ResourceStrings.Online;
        public static readonly string Offline = ResourceStrings.Offline;

        #endregion

        #region Recorder

        /// <summary>
        /// Preset folder names, several containing spaces; they carry no separators and join with
        /// Path.Combine.
        /// </summary>
        public const string RecorderPresetsFolder = "RecorderPresets";
        public const string RecorderGmasPresetsFolder = @"GMASPresets";
        public const string RecorderDrivePresetsFolder = @"DrivePresets";
        public const string RecorderTunerPresetsFolder = @"VelPos Verification Presets";
        public const string RecorderMoveAndSettlePresetsFolder = @"Move And Settle Presets";

        /// <summary>
        /// The two recorder kinds use different extensions, and the Move and Settle preset names
        /// below end in the second one, ".gcnf".
        /// </summary>
        public const string RecorderDriveFileExtension = ".rcnf";
        public const string RecorderGmasFileExtension = ".gcnf";

        public const string RecorderGmasAutoFolder = "GMASAutomaticFiles";

        public const string MoveSettleSingleAxisTestDefaultPresetName = @"Move&Settle_single_axis_test_preset.gcnf";
        public const string MoveSettleGroupTestDefaultPresetName = @"Move&Settle_group_test_preset.gcnf";

        #endregion

        #region EtherCAT

        public const string EtherCATTemplatesFolder = "EtherCATTemplates";
        public const string EtherCATIOTemplatesFolder = "IOTemplates";
        public const string EtherCATSystemIOTemplatesFolder = "SystemIOTemplates";
        public const string EtherCATSystemInitCommandTemplatesFolder = "SystemInitCommandTemplates";
        public const string EtherCATInitCommandTemplatesFolder = "InitCommandTemplates";
        /// <summary>
        /// ".tmi" is the first four characters of ".tmic", so StartsWith or Contains on an
        /// extension mixes the input and init-command files; equality with Path.GetExtension output
        /// keeps them apart.
        /// </summary>
        public const string EtherCATInputIOFileExtension = ".tmi";
        public const string EtherCATOutputIOFileExtension = ".tmo";
        public const string EtherCATInitCommandFileExtension = ".tmic";

        #endregion
        /// <summary>
        /// Uses forward slashes and ends with one, unlike the Windows folders above, so the file
        /// name below appends directly: with the pattern filled in as 2 it gives
        /// "/mnt/jffs/usr/ErTBL_2.txt".
        /// </summary>
        public const string ErrCorrTable_LoadPath = @"/mnt/jffs/usr/";
        /// <summary>
        /// A format pattern: string.Format(ErrCorrTable_FileName, 2) gives "ErTBL_2.txt".
        /// </summary>
        public const string ErrCorrTable_FileName = @"ErTBL_{0}.txt";

        #region Drive Version
        /// <summary>
        /// System.Version compares Major, then Minor, then Build, then Revision as numbers, and
        /// stops at the first difference; Version is immutable, so every reader shares this one
        /// instance without being able to change it.
        /// </summary>
        public static readonly System.Version OnlyGCONFirmwareVersion = new System.Version(1, 2, 0, 0);
        public static readonly System.Version DalvedexFirmwareVersion = new System.Version(1, 1, 4, 5);
        public static readonly System.Version SineSweepUnitsFirmwareVersion = new System.Version(1, 1, 4, 56);
        public static readonly System.Version SolneraFirmwareVersion = new System.Version(1, 1, 4, 66);
        public static readonly System.Version HighResolutionMaskMk2FirmwareVersion = new System.Version(1, 1, 4, 77);
        public static readonly System.Version PhaseAdvancedFirmwareVersion = new System.Version(1, 1, 4, 78);
        public static readonly System.Version AddAA29 = new System.Version(1, 1, 4, 80);
        public static readonly System.Version PU_VU_FirmwareVersion = new System.Version(1, 1, 4, 83);
        public static readonly System.Version StepperFirmwareVersion = new System.Version(1, 1, 4, 84);
        /// <summary>
        /// Holds the same components as StepperFirmwareVersion; Version equality and == compare
        /// values, so the two separate instances count as equal.
        /// </summary>
        public static readonly System.Version GantrySineSweepEnabled = new System.Version(1, 1, 4, 84);
        public static readonly System.Version RefererenceModeFirmwareVersion = new System.Version(1, 1, 4, 90);
        public static readonly System.Version ECAM_FollowerFirmwareVersion = new System.Version(1, 1, 5, 0);
        public static readonly System.Version SerialDataPollingFirmwareVersion = new System.Version(1, 1, 6, 2);
        public static readonly System.Version SteppingSineSweepVersion  = new System.Version(1, 1, 6, 2);
        public static readonly System.Version DS402UnitsVrsion = new System.Version(1, 1, 6, 5);
        public static readonly System.Version VelocityBeatyFilterVersion = new System.Version(1, 1, 5, 0);
        public static readonly System.Version SerialEntDat2FirmwareVersion = new System.Version(1, 1, 7, 0);
        public static readonly System.Version LorvolinIncrementalFirmwareVersion = new System.Version(1, 1, 7, 14);
        public static readonly System.Version SerialExclusive2FirmwareVersion = new System.Version(1, 1, 7, 15);
        public static readonly System.Version SerialExclusive3FirmwareVersion = new System.Version(1, 1, 8, 0);
        public static readonly System.Version SanyoFirmwareVersion = new System.Version(1, 1, 7, 15);
        public static readonly System.Version KVXPChangeMotorOnFirmwareVersion = new System.Version(1, 1, 7, 1);
        public static readonly System.Version MaximumSpeedFirmwareVersion = new System.Version(1, 1, 7, 10);
        /// <summary>
        /// The fields are not in ascending order (this one is lower than most above it), so
        /// position in the list says nothing about which threshold is newer.
        /// </summary>
        public static readonly System.Version GSMFirmwareVersion = new System.Version(1, 1, 2, 3);
        public static readonly System.Version CommutationMethodFirmwareVersion = new System.Version(1, 1, 7, 12);
        public static readonly System.Version PDOSchedulingMethodFirmwareVersion = new System.Version(1, 1, 7, 13);
        public static readonly System.Version DriveLowVersionSupportDetectionLimits = new System.Version(1,1,7,14);
        public static readonly System.Version DriveLowVersionSupportYawSineCommand = new System.Version(1, 1, 7, 14);
        public static readonly System.Version PWMDutyCycleFirmwareVersion = new System.Version(1, 1, 9, 8);
        public static readonly System.Version ErrorBitMaskFirmwareVersion = new System.Version(1, 1, 9, 9);
        public static readonly System.Version VoltageCommandInitCurrentExpFirmwareVersion = new System.Version(1, 1, 9, 10);
        public static readonly System.Version HomeSocketFirmwareVersion = new System.Version(1, 1, 9, 12);
        public static readonly System.Version SupportKL2 = new System.Version(1, 1, 9, 4);
        public static readonly System.Version STCommandStopTorqueProfileMode = new System.Version(1, 1, 4, 79);
        public static readonly System.Version Mf4NewErrorMessage = new System.Version(1, 1, 11, 1);
        public static readonly System.Version PanaInc10000ResFirmwareVersion = new System.Version(1, 1, 10, 0);
        public static readonly System.Version ChirpInDriveFirmwareVersion = new System.Version(1, 1, 10, 1);

        public static readonly System.Version DriveFirstVersionSupportEE7 = new System.Version(1, 1, 10, 3);
        public static readonly System.Version IntegralLimitVersion = new System.Version(1, 1, 10, 7);
        public static readonly System.Version EncoderQuadARestrictedVersion = new System.Version(1, 1, 11, 3);
        public static readonly System.Version CoggingCompensationVersion = new System.Version(1, 1, 5, 0);
        public static readonly System.Version LowFrequenciesVersion = new System.Version(1, 1, 11, 7);
        public static readonly System.Version Homing_3_4Supported = new System.Version(1, 1, 11, 7);
        public static readonly System.Version FiltersLowFrequenciesVersion = new System.Version(1, 1, 12, 0);

        /// <summary>
        /// Two alternative strings; == on strings is ordinal and case-sensitive, so a check against
        /// them has to test both and match letter case.
        /// </summary>
        public static readonly string ZENTETOR_DriveVersionOption1 = "ZENTETOR";
        public static readonly string ZENTETOR_DriveVersionOption2 = "PRIBERIA";
   
        
        #endregion
     
        #region Maestro Features Versions
        /// <summary>
        /// All four components are given. A Version built from three parts has Revision -1, so
        /// Version.Parse("1.1.1").CompareTo(new Version(1, 1, 1, 0)) is negative and a three-part
        /// version falls below a four-part threshold with the same first three parts.
        /// </summary>
        public static readonly System.Version GmaslowestVersionSupportExtendedVersion = new System.Version(1, 1, 1, 6);
        public static readonly System.Version GmaslowestVersionSupportBulkRead = new System.Version(1, 1, 1, 0);
        public static readonly System.Version GmaslowestVersionSupportDynamicBulkRead = new System.Version(1, 1, 1, 6);
        /// <summary>
        /// Built with Kind Unspecified at midnight; DateTime comparison uses ticks only and ignores
        /// Kind, so a local or UTC value is compared as-is without conversion.
        /// </summary>
        public static readonly DateTime GmaslowestVersionBuildDateSupportDynamicBulkRead = new DateTime(2013,1, 1);
        public static readonly System.Version GmaslowestVersionSupportFatalError = new System.Version(1, 1, 1, 7);
        #region Error Mapping
        public static readonly System.Version GmasErrorMappingSupportVersion = new System.Version(1, 1, 2, 0);
        #endregion
        public static readonly System.Version GmasNewConfigFileFormatVersion = new System.Version(1, 1, 5, 0);

        /// <summary>
        /// Feature tokens compared as text: some use spaces and some underscores, and each must
        /// match character for character under ordinal comparison.
        /// </summary>
        public static readonly string MaestroFeatureVersion_HOME_DS402EX_FB = "HOME_DS402EX_FB";
        public static readonly string MaestroFeatureVersion_KillRepetitiveFB = "HOME_DS402EX_FB";
        public static readonly string MaestroFeatureVersion_UserUnits = "USER UNITS";
        public static readonly string MaestroFeatureVersion_UserAppRunFunc = "USER_APP_RUN_FUNC";
        public static readonly string MaestroFeatureVersion_IsExecutableRunning = "IS_EXECUTABLE_RUNNIG";
        public static readonly string MaestroFeatureVersion_FastReferenceVelocitySupport = "FAST_REF_VEL_SUPPORT";
        public static readonly string MaestroFeatureVersion_PI_MANAGER1 = "PI_MANAGER";
        public static readonly string MaestroFeatureVersion_PI_MANAGER2 = "PI_MANAGER2";
        public static readonly string MaestroFeatureVersion_PI_MANAGER3 = "PI_MANAGER3";
        public static readonly string MaestroFeatureVersion_VELOCITY_FACTOR_SUPPORT = "VELOCITY_FACTOR_SUPPORT";
        public static readonly string HOME_ATTAINED_BIT_STATUS_REGISTER = "HOME_ATTAINED_BIT_STATUS_REGISTER";
        public static readonly string MaestroFeatureVersion_PVT_QUINTIC_TYPE = "PVT_QUINTIC_TYPE";
        public static readonly string MaestroFeatureVersion_PT_ONLINE_SPLINE = "PT_ONLINE_SPLINE";

        public static readonly string MaestroFeatureVersion_SCARA_ROBOT_SUPPORT = "SCARA_ROBOT_SUPPORT";
        public static readonly string MaestroFeatureVersion_ECAM_SUPPORT = "ECAM_SUPPORT";
        public static readonly string MaestroFeatureVersion_GROUP_TRANSITION_MODE = "GROUP_TRANSITION_MODE";
        public static readonly string MaestroFeatureVersion_IEC_EMBEDDED = "IEC_EMBEDDED";
        public static readonly string MaestroFeatureVersion_HOME_ON_BLOCK_EXT = "HOME_ON_BLOCK_EXT";
        public static readonly string MaestroFeatureVersion_CPLD_SUPPORTED = "CPLD_SUPPORTED";
        public static readonly string MaestroFeatureVersion_PROFILER_TYPE = "PROFILER_TYPE";
        public static readonly string MaestroFeatureVersion_ENHANCED_IEC_RT = "ENHANCED_IEC_RT";
        
        #endregion
        #region Control Colors

        /// <summary>
        /// Color is qualified with System.Drawing because System.Windows.Media is also imported and
        /// declares its own Color, so the bare name would be ambiguous. FromArgb with three
        /// arguments gives a fully opaque color, alpha 255.
        /// </summary>
        public static readonly System.Drawing.Color ControlColor = System.Drawing.Color.FromArgb(234, 238, 232);
        public static readonly System.Drawing.Color ControlTitleBarColor = System.Drawing.Color.FromArgb(213, 218, 211);
        /// <summary>
        /// Same components as TargetBarFontColor below; Color is a struct, so each read gives a
        /// copy, and two colors made with FromArgb from equal components compare equal.
        /// </summary>
        public static readonly System.Drawing.Color ControlTitleFontColor = System.Drawing.Color.FromArgb(82, 96, 82);

        public static readonly System.Drawing.Color BackPanelColor = System.Drawing.Color.FromArgb(185, 185, 185);

        public static readonly System.Drawing.Color TargetBarFontColor = System.Drawing.Color.FromArgb(82, 96, 82);
        #endregion

        #region Multi Axes Motion
        /// <summary>
        /// Names of the multi-axes motion model properties, as their change notifications carry
        /// them.
        /// </summary>
        public const string IsInGSM = "IsInGSM";
        /// <summary>
        /// Each value has to equal the property name exactly, because string equality is ordinal
        /// and case-sensitive; renaming a property without updating its entry here leaves the two
        /// out of step.
        /// </summary>
        public const string IsAsDefaultSetUp = "IsAsDefaultSetUp";
        public const string IsKillRepetitiveAndHomeExEnable = "IsKillRepetitiveAndHomeExEnable";
        public const string AbsolutePosition1 = "AbsolutePosition1";
        public const string AbsolutePosition2 = "AbsolutePosition2";
        public const string RelativePosition = "RelativePosition";
        public const string PTPRelPosIsValid = "PTPRelPosIsValid";
        #endregion
    }
}
