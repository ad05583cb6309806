using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Helper.XML;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model.Properties;
using LogHelper = SyreLio.GmasIEC61131Programming.Helper.Tools.LogHelper;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Utils;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Presentation the ProjectModel class
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Name = {Name}, Folder = {Folder}")]
    public class ProjectModel : NamedElement, IXmlSerializable, IEditorContextOwner
    {
        #region Constants
        /// <summary>
        /// ProjectExists and GetLibraries treat a folder as a project only when this file is
        /// present in it. ProjectFilePath joins the name to Folder, and RefreshProjectFile rewrites
        /// the file's library reference lines.
        /// </summary>
        public const string ProjectFileName = "appli.k5p"; // configuration file of the project
        public const string LibraryFileName = "k5.lib"; // this is the library definition file inside of the project folder

        /// <summary>
        /// TargetCodePath joins this base name with the suffix that TargetCodeSuffix picks from the
        /// runtime byte order. For example, a big-endian project produces APPLI.XTM and any other
        /// project produces APPLI.XTI.
        /// </summary>
        public const string TargetCodeName = "APPLI"; // application name. code is APPLI.X??
        public const string TargetCodeSuffixIntel = ".XTI"; // suffix of the target code for the Intel targets
        public const string TargetCodeSuffixMotorola = ".XTM"; // suffix of the target code for the Motorola targets
        public const string SuffixSimulator = "...."; // suffix of the target code for simulating
        /// <summary>
        /// ImportVariables joins this name to Folder and passes the result to Cmp.ImportVariables
        /// as the path of the error report file.
        /// </summary>
        public const string ErrorReportFile = "ErrorReport.TXT";
        /// <summary>
        /// GetLoopIdByName places this separator between parent and symbol to build a loop key. For
        /// example, parent "P1" and symbol "X" give the key "P1:X".
        /// </summary>
        public const string LoopDelimeter = ":";
        public const string DefineGlobal = "#define <Global>";
        
        /// <summary>
        /// Worked example: with ID 3, MsgDB is 16384 + 6 = 16390, which is even, and MsgMW is 16385
        /// + 6 = 16391, which is odd. IsMsgDB, IsMsgMW and GetProjectID recover the kind and the ID
        /// from this parity.
        /// </summary>
        public const uint BaseMessageDB = 16384; // each project has 2 messages: (16384 + ID * 2) for DB and (16385 + ID * 2) for MW.
        public const uint BaseMessageMW = 16385; // each project has 2 messages: (16384 + ID * 2) for DB and (16385 + ID * 2) for MW. 

        /// <summary>
        /// Milliseconds slept between polls in WaitForBreakpoints and the WaitFor...Status loops.
        /// Those loops run waitTimeout / 2 rounds, so with a 2 ms sleep the total sleep comes to
        /// roughly waitTimeout.
        /// </summary>
        public const int SingleTimeout = 2;
        /// <summary>
        /// Default waitTimeout for DisconnectProject, DisconnectProjectWithBreakpoints and
        /// StopApplicationAndDisconnectProject. Each of these paths raises the value to
        /// CycleTimingRuntime when one runtime cycle is longer.
        /// </summary>
        public const int DisconnectProjectTimeout = 5000; // waits for breakpoints to be installed

        // xml consts
        private const string ProjectModelTag = "ProjectModel";
        /// <summary>
        /// Child element names that WriteXml writes and ReadXml expects, name first and path
        /// second.
        /// </summary>
        private const string ProjectNameTag = "ProjectName";
        private const string ProjectPathTag = "ProjectPath";

        #endregion

        #region Private Fields and Ctors
        /// <summary>
        /// comStatus and appStatus hold the last codes read from MW.GetStatus or assigned through
        /// the ComStatus and AppStatus setters. RefreshProjectStatus writes them by ref inside the
        /// lock, so every reader has to go through locker.
        /// </summary>
        private uint comStatus;
        private uint appStatus;
        /// <summary>
        /// Result code of the last breakpoint, command or event operation. Several methods assign
        /// it directly, and the ...ThreadSafe and ...CrossThread wrappers read it afterwards to
        /// learn the outcome of a call that ran through CrossThreadCall.
        /// </summary>
        private uint errStatus;
        private bool loadComplete;
        /// <summary>
        /// Set by RefreshProjectStatusEx when the profiles contain variables and the project is
        /// connected. DisconnectProjectWithoutBreakpoints clears it.
        /// </summary>
        private bool needUpdateProfiles;
        /// <summary>
        /// Count returned by MW.SubscribeToBreakpoints. A nonzero value marks a debug run, and the
        /// breakpoint event counter is compared against it.
        /// </summary>
        private uint breakpointsNumber;
        /// <summary>
        /// Set by the disconnect paths that remove breakpoints first. Cleared when the connection
        /// is closed or a new connection starts. IsForcedToDisconnect exposes it.
        /// </summary>
        private bool forceToDisconnect;
        private bool forceToStopDebugging;
        private bool breakpointsActivation;
        /// <summary>
        /// Counts breakpoint events since SetForceToDisconnect or SetBreakpointsActivation last
        /// reset it to zero. WaitForBreakpoints waits for this counter to equal BreakpointsNumber.
        /// </summary>
        private uint breakpointsEventCounter;
        /// <summary>
        /// Created signalled. StartSaving resets it and FinishSaving sets it again, so
        /// WaitForSaving returns at once unless a save is in progress.
        /// </summary>
        private ManualResetEvent saveEvent;
        /// <summary>
        /// One lock guards all the status fields. C# locks are reentrant, so properties that read
        /// other locked properties inside lock(locker) do not deadlock on the same thread.
        /// </summary>
        private object locker;
        private LogHelper loger;
        /// <summary>
        /// Held weakly so this project does not keep its FolderModel alive. FolderContext returns
        /// null once the target has been collected.
        /// </summary>
        private WeakReference folderContext;
        /// <summary>
        /// Boxed ProjectConfiguration cached by the first read of the ProjectConfiguration
        /// property; null means the file has not been read yet. After caching, changes made to
        /// appli.cpo by other code are not seen by that getter.
        /// </summary>
        private object prjConfig;
        /// <summary>
        /// Shared by all instances. MakeProjectID pre-increments it, so the first project created
        /// in the process gets ID 1, the next gets 2, and so on.
        /// </summary>
        private static uint lastProjectID; // static ProjectID
        private Profiles profiles;

        /// <summary>
        /// Gives XML deserialization the parameterless constructor it requires. Name and Folder
        /// start empty, ReadXml fills them later, and no database is opened.
        /// </summary>
        public ProjectModel()
            : base(String.Empty)
        {
            InitProject(String.Empty);
        }

        /// <summary>
        /// The project is named after the last segment of the folder path; for example,
        /// C:\Work\Pump1 gives Pump1. The folder is not opened here.
        /// </summary>
        public ProjectModel(string folder)
            : base(new DirectoryInfo(folder).Name)
        {
            InitProject(folder);
        }

        /// <summary>
        /// Builds the model and then opens the database with handle. OpenProject's boolean result
        /// is dropped, so a failed open does not throw; it leaves IsProjectOpened false.
        /// </summary>
        public ProjectModel(IntPtr handle, string folder)
            : this(folder)
        {
            OpenProject(handle);
        }

        /// <summary>
        /// Creates the lock, the log and the save event before anything else, because every status
        /// property locks on locker. Programs, Graphics, Profiles and Dependencies start as empty
        /// collections. Breakpoints, FunctionBlocks, Enums and LoopDictionary stay null until
        /// OpenProject runs.
        /// </summary>
        private void InitProject(string folder)
        {
            locker = new object();
            loger = new LogHelper();
            saveEvent = new ManualResetEvent(true);
            
            // ID feeds MsgDB and MsgMW, so it has to be set before OpenProject passes MsgDB to
            // DBSrv.Connect.
            ID = MakeProjectID();
            Programs = new Programs();
            Graphics = new Graphics();
            // Assigning Profiles raises ProfilesChanged, but inside the constructor no handler can
            // be attached yet.
            Profiles = new Profiles();
            Dependencies = new ProjectDependencies(this);
            Folder = folder;
        }
        #endregion

        #region New Methods of construction of Projects
        /// <summary>
        /// The import writes the project files into folder first, and any nonzero code returns
        /// null. CreateProject then validates and opens the folder, so the result is also null if
        /// the import left no appli.k5p or the folder name fails ValidateProjectName.
        /// </summary>
        public static ProjectModel ImportProjectFromXML(IntPtr handle, string folder, string xmlFile, string comment = "", ProjectConfiguration config = ProjectConfiguration.Debug)
        {
            uint result = K5WrapXML.ImportProject(folder, xmlFile, IntPtr.Zero, 0, (uint)K5Constants.ExportImportFlags.XMLN_SILENT);
            if (result != 0)
            {
                return null;
            }
            return CreateProject(handle, folder, comment, config);
        }

        /// <summary>
        /// Copies the template folder into folder through FileHelper.CopyFolder, then opens it the
        /// way CreateProject does. The template therefore has to contain appli.k5p already.
        /// </summary>
        public static ProjectModel ImportProjectFromTemplate(IntPtr handle, string folder, string template, string comment = "", ProjectConfiguration config = ProjectConfiguration.Debug)
        {
            bool result = FileHelper.CopyFolder(new DirectoryInfo(template), new DirectoryInfo(folder));
            if (!result)
            {
                return null;
            }
            return CreateProject(handle, folder, comment, config);
        }

        /// <summary>
        /// Opens an existing project folder and stamps the comment and configuration onto it. The
        /// object initializer runs after the constructor has opened the database, so Comment is
        /// written into the open project and ProjectConfiguration rewrites appli.cpo. ReadOnly is
        /// true unless ProjectExists reported Write access, and the project is saved before it is
        /// returned.
        /// </summary>
        public static ProjectModel CreateProject(IntPtr handle, string folder, string comment = "", ProjectConfiguration config = ProjectConfiguration.Debug)
        {
            FileSystemRights accessRights;
            // Both checks run before anything is opened. A missing folder, a missing appli.k5p, or
            // a folder name such as "1Pump" or "Pump.A" returns null.
            if (!ProjectExists(folder, out accessRights) || !ValidateProjectFolderName(folder))
            {
                return null;
            }
            ProjectModel project = new ProjectModel(handle, folder) { Comment = comment, ProjectConfiguration = config, ReadOnly = !(accessRights == FileSystemRights.Write) };
            project.SaveProject();
            return project;
        }

        /// <summary>
        /// Returns true whenever the folder holds appli.k5p, even if that file is read-only.
        /// accessRights is Write only when the file has no read-only attribute and FileHelper
        /// grants access. A missing folder or file gives false with Read.
        /// </summary>
        public static bool ProjectExists(string projectFolder, out FileSystemRights accessRights) 
        {
            if (!Directory.Exists(projectFolder))
            {
                accessRights = FileSystemRights.Read;
                return false;
            }
            string projectFile = System.IO.Path.Combine(projectFolder, ProjectFileName);
            if (!File.Exists(projectFile))
            {
                accessRights = FileSystemRights.Read;
                return false;
            }
            // The read-only attribute is checked before the access check, so such a project counts
            // as existing but is reported with Read access.
            if ((File.GetAttributes(projectFile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                accessRights = FileSystemRights.Read;
                return true;
            }
            accessRights = FileHelper.HasAccessRightsToFile(projectFile) ? FileSystemRights.Write : FileSystemRights.Read;
            return true;
        }

        /// <summary>
        /// Same decision table as the overload above, plus a formatted message for every outcome
        /// other than Write. error is empty only when the method returns true with Write access.
        /// </summary>
        public static bool ProjectExists(string projectFolder, out FileSystemRights accessRights, out string error)
        {
            if (!Directory.Exists(projectFolder))
            {
                error = String.Format(Resources.Model_This_is_not_a_valid_directory, projectFolder);
                accessRights = FileSystemRights.Read;
                return false;
            }
            string projectFile = System.IO.Path.Combine(projectFolder, ProjectFileName);
            if (!File.Exists(projectFile))
            {
                error = String.Format(Resources.Model_This_is_not_a_valid_file, projectFile);
                accessRights = FileSystemRights.Read;
                return false;
            }
            if ((File.GetAttributes(projectFile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                error = String.Format(Resources.Model_File_is_read_only, projectFile);
                accessRights = FileSystemRights.Read;
                return true;
            }
            if (!FileHelper.HasAccessRightsToFile(projectFile))
            {
                error = String.Format(Resources.Model_Insufficient_access_rights_for_using_file, projectFile);
                accessRights = FileSystemRights.Read;
                return true;
            }
            error = String.Empty;
            accessRights = FileSystemRights.Write;
            return true;
        }

        /// <summary>
        /// Only the last path segment is validated, so C:\1dir\Pump passes while C:\Pump\1dir
        /// fails.
        /// </summary>
        public static bool ValidateProjectFolderName(string folder)
        {
            if (String.IsNullOrEmpty(folder))
            {
                return false;
            }
            DirectoryInfo dirInfo = new DirectoryInfo(folder);
            return ValidateProjectName(dirInfo.Name);
        }

        /// <summary>
        /// The rules are checked in order: not blank, at most MaxProjectNameLength (15) characters,
        /// a letter first, and none of the listed punctuation characters. "Line_2" passes, "Line.2"
        /// fails on the dot, and "Station_Controller" fails on its 18 characters. Spaces, '_' and
        /// '-' are not rejected.
        /// </summary>
        public static bool ValidateProjectName(string name)
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            if (name.Length > MaxProjectNameLength)
            {
                return false;
            }
            if (!Char.IsLetter(name[0]))
            {
                return false;
            }
            return name.IndexOfAny(new[] { '\t', '+', '*', '/', '\\', '\'', '"', '&', '^', '!', '?', '.', ',', ':', ';' })==-1; // incorrect symbols of name  
        }
        
        /// <summary>
        /// Error-reporting twin of ValidateProjectFolderName. An empty folder string reports the
        /// empty-name message.
        /// </summary>
        public static bool ValidateProjectFolderName(string folder, out string error)
        {
            if (String.IsNullOrEmpty(folder))
            {
                error = Resources.Model_Project_name_cannot_be_empty;
                return false;
            }
            DirectoryInfo dirInfo = new DirectoryInfo(folder);
            return ValidateProjectName(dirInfo.Name, out error);
        }

        /// <summary>
        /// Applies the same four rules, in the same order as ValidateProjectName, and reports the
        /// first one broken. The illegal-symbol message names the first offending character that
        /// IndexOfAny finds; for example, "A,B+C" reports ','.
        /// </summary>
        public static bool ValidateProjectName(string name, out string error)
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                error = Resources.Model_Project_name_cannot_be_empty;
                return false;
            }
            if (name.Length > MaxProjectNameLength)
            {
                error = String.Format(Resources.Model_Project_name_cannot_exceed_N_characters, MaxProjectNameLength);
                return false;
            }
            if (!Char.IsLetter(name[0]))
            {
                error = string.Format(Resources.Model_Project_name_cannot_start_from_symbol, name[0]);
                return false;
            }
            int index = name.IndexOfAny(new[] { '\t', '+', '*', '/', '\\', '\'', '"', '&', '^', '!', '?', '.', ',', ':', ';' });
            if (index != -1)
            {
                error = string.Format(Resources.Model_Project_name_cannot_contains_illegal_symbol, name[index]);
                return false;
            }
            error = String.Empty;
            return true;
        }
        #endregion

        #region Other Methods

        /// <summary>
        /// The copy goes through the open database connection, so the project must be open. Zero
        /// from DBSrv is success.
        /// </summary>
        public bool CopyProject(string destinationFolder)
        {
            return DBSrv.CopyProject(DatabaseClient, DatabaseProject, destinationFolder) == 0;
        }

        public void ExportAssistant(IntPtr handle)
        {

            // Folder is passed as both the source and the destination folder argument of the
            // wizard.
            K5WrapXML.ExportWizard(handle, Folder, Folder, 0, 0);
        }

        public void ImportAssistant(IntPtr handle)
        {

            K5WrapXML.ImportWizard(handle, Folder, Folder, 0, 0);
        }

        

        #endregion

        #region Operators
        /// <summary>
        /// Lets a ProjectModel be passed wherever a uint project handle is expected. It yields
        /// DatabaseProject, or 0 for a null or unopened project.
        /// </summary>
        public static implicit operator UInt32(ProjectModel project)
        {
            return project != null ? project.DatabaseProject : 0;
        }
        #endregion

        #region ID
        /// <summary>
        /// Per-process sequence number from MakeProjectID, not a database handle. It selects the
        /// message numbers MsgDB and MsgMW.
        /// </summary>
        public uint ID { get; protected set; }

        private static uint MakeProjectID()
        {
            return ++lastProjectID;
        }
        #endregion

        #region Folder
        /// <summary>
        /// Set by the constructor or by ReadXml. Every file path in this class is derived from it,
        /// as are Equals and GetHashCode, so changing it while the project sits in a hashed
        /// collection would misplace the entry.
        /// </summary>
        public string Folder { get; protected set; }
        public string ProjectFilePath
        {
            get { return Path.Combine(Folder, ProjectFileName); }
        }

        /// <summary>
        /// The folder counts as a library when a K5.lib file exists inside it. The disk is checked
        /// on every read.
        /// </summary>
        public bool IsLibrary
        {
            get { return File.Exists(Path.Combine(Folder, "K5.lib")); }
        }
        #endregion

        #region Database
        /// <summary>
        /// Handles returned by DBSrv.Connect and DBSrv.OpenProject. Zero means not connected or not
        /// opened, and CloseProject resets both to zero.
        /// </summary>
        public uint DatabaseClient { get; set; }
        public uint DatabaseProject { get; set; }
        #endregion

        #region Middleware
        /// <summary>
        /// Handles from MW.Connect and MW.OpenProject. A nonzero MiddlewareProject is the only test
        /// behind IsProjectConnected.
        /// </summary>
        public uint MiddlewareClient { get; set; }
        public uint MiddlewareProject { get; set; }
        #endregion
        
        #region Handle
        private IntPtr handle;
        public IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }
        #endregion

        #region ReadOnly
        /// <summary>
        /// Only CreateProject computes this value; the other construction paths leave it false.
        /// </summary>
        public bool ReadOnly { get; set; } // ReadOnly status of project file
        #endregion

        #region ComStatus
        public uint ComStatus
        {
            get
            {
                lock (locker)
                {
                    return comStatus;
                }
            }
            set
            {
                lock (locker)
                {
                    comStatus = value;
                }
            }
        }
        #endregion

        #region AppStatus
        public uint AppStatus
        {
            get
            {
                lock (locker)
                {
                    return appStatus;
                }
            }
            set
            {
                lock (locker)
                {
                    appStatus = value;
                    // Setting APP_LOADED latches LoadComplete to true. Only DownloadProject and
                    // DownloadProjectThreadSafe clear the flag again, before they send the load
                    // command.
                    if (appStatus == (uint)K5Constants.Application.APP_LOADED) LoadComplete = true;
                }
            }
        }
        #endregion

        #region ParseStatus
        public string ParseStatus()
        {
            // Formats the current ComStatus and AppStatus through ProgrammingControl.ParseStatus.
            // PrintStatus writes this text to the log.
            return ProgrammingControl.ParseStatus(ComStatus, AppStatus, false);
        }
        #endregion

        #region IsSameStatus
        /// <summary>
        /// Compares against the cached codes without polling; use IsSameStatusEx to refresh them
        /// first.
        /// </summary>
        public bool IsSameStatus(uint com, uint app)
        {
            lock (locker)
            {
                return (com == comStatus && app == appStatus);
            }
        }
        #endregion

        #region IsSameStatusEx
        /// <summary>
        /// Polls MW for fresh codes inside the same lock as the comparison, so no other thread can
        /// change the pair between the refresh and the test.
        /// </summary>
        public bool IsSameStatusEx(uint com, uint app)
        {
            lock (locker)
            {
                RefreshProjectStatus();
                return (com == comStatus && app == appStatus);
            }
        }
        #endregion

        #region ErrStatus

        /// <summary>
        /// Error status holds up-to-date info on various operations done during interface with KW Middleware.
        /// For example, if during connection to KW Middleware, some command failed, or a result of the command is not satisfying.
        /// If no errors occured, the errStatus will hold value of zero.
        /// Its value can be translated into an error message.
        /// </summary>
        public uint ErrStatus
        {
            get
            {
                lock (locker)
                {
                    return errStatus;
                }
            }
            set
            {
                lock (locker)
                {
                    errStatus = value;
                }
            }
        }
        #endregion

        #region LoadComplete

        /// <summary>
        /// LoadComplete holds information about last app status change if it was from APP_LOADED to ELSE statuses.
        /// LoadComplete allows to distinguish between status after initial load to the controller, and the manual stop.
        /// Note: APP_LOADED is read from console and it is not identical to AppStatus=APP_LOADED received from Middleware.
        /// </summary>
        public bool LoadComplete
        {
            get
            {
                lock (locker)
                {
                    return loadComplete;
                }
            }
            protected set
            {
                lock (locker)
                {
                    loadComplete = value;
                }
            }
        }
        #endregion

        #region NeedUpdateProfiles
        public bool NeedUpdateProfiles
        {
            get
            {
                lock (locker)
                {
                    return needUpdateProfiles;
                }
            }
            protected set
            {
                lock (locker)
                {
                    needUpdateProfiles = value;
                }
            }
        }
        #endregion

        #region BreakpointsNumber
        public uint BreakpointsNumber
        {
            get
            {
                lock (locker)
                {
                    return breakpointsNumber;
                }
            }
            protected set
            {
                lock (locker)
                {
                    breakpointsNumber = value;
                }
            }
        }
        #endregion

        #region IsProjectOpened
        public bool IsProjectOpened
        {
            get
            {
                // True from a successful OpenProject until CloseProject zeroes DatabaseProject.
                // Most database methods here assume this is true.
                return DatabaseProject != 0;
            }
        }
        #endregion
        
        #region IsProjectConnected
        public bool IsProjectConnected
        {
            get
            {
                // Based only on the stored handle, not on the health of the link;
                // IsProjectConnectionOk also checks the link code.
                return (MiddlewareProject != 0);
            }
        }

        public bool IsProjectNotConnected
        {
            get
            {
                return !IsProjectConnected;
            }
        }
        #endregion

        #region IsProjectConnectionOk
        /// <summary>
        /// Requires a connection and a last polled link code of CNX_OK. The value is only as fresh
        /// as the last RefreshProjectStatus call or status setter.
        /// </summary>
        public bool IsProjectConnectionOk
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectConnected && ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_OK);
                }
            }
        }
        #endregion

        #region IsProjectConnectionNoError
        /// <summary>
        /// Looser than IsProjectConnectionOk: any link code except CNX_ERROR passes, including
        /// CNX_NOAPP and CNX_UNDEFINED. The download, start, stop, pause, resume and step commands
        /// use it as their gate.
        /// </summary>
        public bool IsProjectConnectionNoError
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectConnected && ComStatus != (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR);
                }
            }
        }
        #endregion

        #region IsProjectWithoutApplication
        public bool IsProjectWithoutApplication
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectConnected && ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_NOAPP);
                }
            }
        }
        #endregion

        #region IsProjectWithOtherApplication
        public bool IsProjectWithOtherApplication
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectConnected && ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_OTHERAPP);
                }
            }
        }
        #endregion

        #region IsProjectApplicationRun
        /// <summary>
        /// Counts as running in the broad sense: normal run, suspended, or halted at a breakpoint,
        /// all under a CNX_OK link.
        /// </summary>
        public bool IsProjectApplicationRun
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectConnectionOk &&
                           (AppStatus == (uint)K5Constants.Application.APP_IN_RUN ||
                            AppStatus == (uint)K5Constants.Application.APP_SUSPENDED ||
                            AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT));
                }
            }
        }
        #endregion

        #region IsProjectApplicationCanBeStopped
        public bool IsProjectApplicationCanBeStopped
        {
            get
            {
                lock (locker)
                {
                    // Same as IsProjectApplicationRun but also accepts APP_STOPPED.
                    return (IsProjectConnectionOk &&
                           (AppStatus == (uint)K5Constants.Application.APP_IN_RUN ||
                            AppStatus == (uint)K5Constants.Application.APP_SUSPENDED ||
                            AppStatus == (uint)K5Constants.Application.APP_STOPPED ||
                            AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT));
                }
            }
        }
        #endregion

        #region IsProjectApplicationRunDebug
        public bool IsProjectApplicationRunDebug
        {
            get
            {
                lock (locker)
                {
                    // Splits a running application by BreakpointsNumber. A nonzero count means
                    // breakpoints were subscribed on this connection, and DisconnectProject and
                    // StopApplicationAndDisconnectProject use that to pick the breakpoint-removing
                    // path.
                    return (IsProjectApplicationRun && BreakpointsNumber!=0);
                }
            }
        }
        #endregion

        #region IsProjectApplicationRunWithoutDebuging
        public bool IsProjectApplicationRunWithoutDebuging
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectApplicationRun && BreakpointsNumber == 0);
                }
            }
        }
        #endregion

        #region IsProjectApplicationSuspended
        public bool IsProjectApplicationSuspended
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectConnectionOk && AppStatus == (uint)K5Constants.Application.APP_SUSPENDED);
                }
            }
        }
        #endregion

        #region IsProjectApplicationInBreakpoint
        public bool IsProjectApplicationInBreakpoint
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectConnectionOk && AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT);
                }
            }
        }
        #endregion

        #region IsProjectApplicationCanBeContinued
        public bool IsProjectApplicationCanBeContinued
        {
            get
            {
                lock (locker)
                {
                    // Suspended or halted at a breakpoint; the debugging variant below also
                    // requires subscribed breakpoints.
                    return (IsProjectConnectionOk && 
                           (AppStatus == (uint)K5Constants.Application.APP_SUSPENDED ||
                            AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT));
                }
            }
        }
        #endregion

        #region IsProjectApplicationDebuggingCanBeContinued
        public bool IsProjectApplicationDebuggingCanBeContinued
        {
            get
            {
                lock (locker)
                {
                    return (IsProjectConnectionOk &&
                            BreakpointsNumber>0 &&
                            (AppStatus == (uint)K5Constants.Application.APP_SUSPENDED ||
                            AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT));
                }
            }
        }
        #endregion

        #region IsErrStatusOk
        public bool IsErrStatusOk
        {
            get
            {
                lock (locker)
                {
                    return (errStatus == (uint)K5Constants.StraStatus.OK);
                }
            }
        }
        #endregion

        #region IsForcedToDisconnect
        public bool IsForcedToDisconnect
        {
            get
            {
                lock (locker)
                {
                    return forceToDisconnect;
                }
            }
        }
        #endregion

        #region IsForceToStopDebugging
        public bool IsForceToStopDebugging
        {
            get
            {
                lock (locker)
                {
                    // Reported only while still connected, so a flag left over after the handle
                    // was zeroed reads as false.
                    return forceToStopDebugging && IsProjectConnected;
                }
            }
        }
        #endregion

        #region IsBreakpointsActivation
        public bool IsBreakpointsActivation
        {
            get
            {
                lock (locker)
                {
                    return breakpointsActivation;
                }
            }
        }
        #endregion

        #region IsProjectCanBeConnected
        public bool IsProjectCanBeConnected
        {
            get
            {
                // Only a nonempty TargetAddress is checked. ConnectProjectInnerEx can still open a
                // project when the address is empty.
                return !String.IsNullOrEmpty(TargetAddress);
            }
        }

        #endregion

        #region TargetAddress
        /// <summary>
        /// Address passed to MW.OpenProject. ConnectProject(uint, string) sets it before
        /// connecting.
        /// </summary>
        public string TargetAddress { get; set; }
        #endregion

        #region Comment
        public string Comment
        {
            get
            {
                // Stored in the database as the long comment of the project object itself, so
                // reading it needs an open project.
                return this.GetComment(CommentType.Long);
            }
            set
            {
                this.SetComment(value, CommentType.Long);
            }
        }
        #endregion

        #region Version
        public string Version
        {
            get
            {
                // Read from and written to the database as a project property on every access;
                // nothing is cached.
                return GetProperty(DatabaseProject, (uint)K5Constants.ProjectProperties.VERSION);
            }
            set
            {
                SetProperty(DatabaseProject, (uint)K5Constants.ProjectProperties.VERSION, value);
            }
        }
        #endregion

        #region CycleTimingRuntime
        /// <summary>
        /// cycle in milliseconds
        /// </summary>
        public uint CycleTimingRuntime { get; protected set; }
        #endregion
        
        #region CycleTiming
        /// <summary>
        /// cycle in microseconds
        /// </summary>
        public uint CycleTiming
        {
            get
            {
                uint value;
                // The LOOPCYCLE property is stored as text in microseconds. A missing or
                // non-numeric value reads as 0. For example, "50000" reads as 50000, a 50 ms
                // cycle.
                if (!UInt32.TryParse(GetProperty(DatabaseProject, (uint)K5Constants.ProjectProperties.LOOPCYCLE), out value))
                {
                    return 0;
                }
                return value;
            }
            set
            {
                // The invariant culture keeps the digits free of group separators, so
                // UInt32.TryParse in the getter can read the stored text back.
                SetProperty(DatabaseProject, (uint)K5Constants.ProjectProperties.LOOPCYCLE, value.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion

        #region HasStructures
        /// <summary>
        /// Set as a side effect by ParsePrograms, GetProgramsFromSection and HasStructuresEx, and
        /// false until one of them runs.
        /// </summary>
        public bool HasStructures { get; protected set; }

        public bool HasStructuresEx
        {
            get
            {
                // Rescans the database on every read and overwrites HasStructures, stopping at the
                // first program that ProgramModel.IsProgramStructure accepts.
                HasStructures = false;
                uint nbPrograms = DBSrv.GetNbProgram(DatabaseClient, DatabaseProject, (uint)Model.ProgramSection.ANY);
                if (nbPrograms > 0)
                {
                    // now - the programs:
                    uint[] programsID = new uint[nbPrograms];
                    DBSrv.GetPrograms(DatabaseClient, DatabaseProject, (uint)K5Constants.ProgramType.WPP_HDR_ANY_SEC,
                                          programsID);
                    for (uint i = 0; i < nbPrograms; i++)
                    {
                        if (ProgramModel.IsProgramStructure(DatabaseClient, DatabaseProject, programsID[i]))
                        {
                            HasStructures = true;
                            break;
                        }
                    }
                }
                return HasStructures;
            }
        }
        #endregion

        #region Programs
        /// <summary>
        /// ParsePrograms replaces the collection rather than refilling it, and clears the old one
        /// first, so code holding the old instance sees it empty.
        /// </summary>
        public Programs Programs { get; protected set; }
        #endregion

        #region Graphics
        public Graphics Graphics { get; protected set; }
        #endregion

        #region Dependencies
        public ProjectDependencies Dependencies { get; protected set; }
        #endregion

        #region Target Code
        public string TargetCodePath
        {
            get
            {
                // Example: with Folder C:\P\Pump1 and a little-endian runtime, this is
                // C:\P\Pump1\APPLI.XTI.
                return Path.Combine(Folder, String.Format("{0}{1}", TargetCodeName, TargetCodeSuffix));
            }
        }

        public string TargetCodeSuffix
        {
            get
            {
                // RuntimeSystemType is not cached, so appli.cpo is read on every call.
                return RuntimeSystemType != Model.RuntimeSystemType.BigEndian ? TargetCodeSuffixIntel : TargetCodeSuffixMotorola;
            }
        }

        public bool TargetCodeExists
        {
            get
            {
                return File.Exists(TargetCodePath);
            }
        }

        public int TargetCodeSize
        {
            get
            {
                // Whole kilobytes, truncated: 1536 bytes gives 1 and 1023 bytes gives 0. A missing
                // file gives 0.
                return TargetCodeSizeInBytes / 1024;
            }
        }

        public int TargetCodeSizeInBytes
        {
            get
            {
                FileInfo fileInfo = new FileInfo(TargetCodePath);
                return fileInfo.Exists ? (int)(fileInfo.Length) : 0;
            }
        }
        #endregion

        #region Properties
        public ProjectProperties Properties
        {
            // Each read builds a fresh snapshot; nothing is cached.
            get
            {
                return new ProjectProperties(this);
            }
            set
            {
                // The setter compares each field with the live value and writes only the ones that
                // differ, so the database, appli.cpo or appli.xpo are touched only when needed. A
                // null value is ignored.
                if (value != null)
                {
                    // comment
                    if (String.CompareOrdinal(value.Comment, Comment) != 0)
                    {
                        Comment = value.Comment;
                    }
                    // configuration
                    if (value.Configuration != ProjectConfiguration)
                    {
                        ProjectConfiguration = value.Configuration;
                    }
                    // global parameters
                    if (value.RuntimeSystemType != RuntimeSystemType)
                    {
                        // The byte-order, segment and syntax options are written straight into
                        // appli.cpo. Unlike the RuntimeSystemType setter, this path does not call
                        // CleanProject.
                        ResetProjectParameterRuntimeSystemType(Folder, value.RuntimeSystemType);
                    }
                    if (value.SeparateSegmentUsing != SeparateSegmentUsing)
                    {
                        ResetProjectParameterSeparateSegmentUsing(Folder, value.SeparateSegmentUsing);
                    }
                    if (value.SyntaxExtensionFB != SyntaxExtensionFB)
                    {
                        ResetProjectParameterSyntaxExtensionFB(Folder, value.SyntaxExtensionFB);
                    }
                    // hot
                    if (value.IsHotEnabled != IsHotEnabled())
                    {
                        // Hot mode is switched before the sizing is compared, so the sizing is
                        // applied only if hot mode is enabled after the switch.
                        EnableHot(value.IsHotEnabled);
                    }
                    if (IsHotEnabled())
                    {
                        string hotSizing = value.HotSizing.ToString();
                        // Compared ignoring case against the stored sizing, which GetHotSizing
                        // reports as HotSizingItems.Default when blank.
                        if (String.Compare(hotSizing, GetHotSizing(), StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            SetHotSizing(hotSizing);
                        }
                    }
                    // cycle
                    if (value.CycleTimingInMicroseconds != CycleTiming)
                    {
                        CycleTiming = value.CycleTimingInMicroseconds;
                    }
                    // options
                    if (value.LoadRetainVariables != LoadRetainVariables)
                    {
                        // These two options are kept in appli.xpo, and each write rewrites or
                        // creates that file.
                        LoadRetainVariables = value.LoadRetainVariables;
                    }
                    if (value.CycleSteppingMode != CycleSteppingMode)
                    {
                        CycleSteppingMode = value.CycleSteppingMode;
                    }
                }
            }
        }
        #endregion

        #region ProjectConfiguration
        /// <summary>
        /// The first read parses DEBUG= from appli.cpo and caches the result. The setter rewrites
        /// six debug-related options and updates the cache only if every write succeeded.
        /// </summary>
        public ProjectConfiguration ProjectConfiguration
        {
            get
            {
                if (prjConfig == null)
                {
                    prjConfig = GetProjectParameterConfiguration(Folder);
                }
                return (ProjectConfiguration)prjConfig;
            }
            set
            {
                if (ResetProjectParameterConfiguration(Folder, value))
                {
                    prjConfig = value;
                }
            }
        }
        #endregion

        #region SeparateSegmentUsing
        public bool SeparateSegmentUsing
        {
            get
            {
                // Read from the CTSEG= entry of appli.cpo on each access. There is no setter; the
                // Properties setter writes this option instead.
                return GetProjectParameterSeparateSegmentUsing(Folder);
            }
        }
        #endregion
        
        #region SyntaxExtensionFB
        public bool SyntaxExtensionFB
        {
            get
            {
                return GetProjectParameterSyntaxExtensionFB(Folder);
            }
        }
        #endregion

        #region RuntimeSystemType
        public RuntimeSystemType RuntimeSystemType
        {
            get
            {
                return GetProjectParameterRuntimeSystemType(Folder);
            }
            set
            {
                // Changing the byte order rewrites the target options and then calls CleanProject,
                // so the next build starts clean. Setting the current value does nothing.
                RuntimeSystemType oldRST = GetProjectParameterRuntimeSystemType(Folder);
                if (oldRST != value)
                {
                    ResetProjectParameterRuntimeSystemType(Folder, value);
                    CleanProject();
                }
            }
        }
        #endregion

        #region Work with Events
        public Type LastActivatedTask { get; set; }

        public void StartSaving()
        {
            saveEvent.Reset();
        }

        public void FinishSaving()
        {
            saveEvent.Set();
        }

        /// <summary>
        /// Runs up to timeout rounds; each round pumps the UI message queue and waits 1 ms on
        /// saveEvent, so the default of 100 waits about 100 ms plus message handling. Returns true
        /// as soon as no save is running.
        /// </summary>
        public bool WaitForSaving(int timeout = 100)
        {
            for (int i = 0; i < timeout; i++)
            {
                // DoEvents lets pending window messages run while this loop blocks the calling
                // thread.
                System.Windows.Forms.Application.DoEvents();
                if (saveEvent.WaitOne(1)) return true;
            }
            return false;
        }
        #endregion

        #region Open, Close Project
        /// <summary>
        /// Order matters. The log opens first, library references are refreshed, DBSrv.Connect
        /// receives MsgDB and the project name, and only after the project opens are Intellisense,
        /// the PREFIXERRORS option and the in-memory collections set up. A zero handle, client or
        /// project returns false without undoing earlier steps; only a failed option write closes
        /// the project again.
        /// </summary>
        public bool OpenProject(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return false;
            }
            
            // Log
            loger.Open(Path.Combine(Folder, "appli.log"));

            // Handle
            Handle = handle;
            
            // Libraries
            UpdateLibraries(handle);

            // open the project
            DatabaseClient = DBSrv.Connect(Handle, MsgDB, (uint)K5Constants.ProjectRights.PRJ_RW, 0, Name);
            // A zero client handle means the connection failed; the project is not opened and the
            // log stays open.
            if (DatabaseClient == 0)
            {
                return false;
            }
            DatabaseProject = DBSrv.OpenProject(DatabaseClient, Folder);
            if (DatabaseProject == 0)
            {
                return false;
            }

            // Activate Intellisense 
            K5Intellisense.Activate(DatabaseProject, true);

            // Configurations of Projects
            if (!ResetProjectParameterPrefixError(Folder))
            {
                CloseProject();
                return false;
            }

            // LoopDictionary
            LoopDictionary = new Dictionary<string, uint>();
            
            // Network
            ParseProjectDatabase();

            return true;
        }

        /// <summary>
        /// Tears down in order. Breakpoints are saved to their file before being cleared, every
        /// collection is emptied in place, Intellisense is deactivated, the database project is
        /// closed and the client disconnected with both handles zeroed, and finally the log is
        /// closed. A second call finds the handles at zero and skips those steps.
        /// </summary>
        public void CloseProject()
        {
            // save Breakpoints
            if (Breakpoints != null)
            {
                Breakpoints.SaveBreakpoints();
                Breakpoints.Clear();
            }

            // Programs
            if (Programs != null)
            {
                // Collections are cleared rather than set to null, so code holding a reference to
                // one sees it empty.
                Programs.Clear();
            }

            // Graphics
            if (Graphics != null)
            {
                Graphics.Clear();
            }

            // Profiles
            if (Profiles != null)
            {
                Profiles.Clear();
            }

            // Dependencies
            if (Dependencies != null)
            {
                Dependencies.Clear();
            }

            // FunctionBlocks
            if (FunctionBlocks != null)
            {
                FBUtil.ClearDictionary(FunctionBlocks);
            }

            // Enums
            if (Enums != null)
            {
                FBUtil.ClearDictionary(Enums);
            }

            // LoopDictionary
            if (LoopDictionary != null)
            {
                LoopDictionary.Clear();
            }
            
            // close the project
            if (DatabaseProject != 0)
            {
                // Intellisense
                K5Intellisense.Activate(DatabaseProject, false);
                DBSrv.CloseProject(DatabaseClient, DatabaseProject);
                DatabaseProject = 0;
            }
            if (DatabaseClient != 0)
            {
                DBSrv.Disconnect(DatabaseClient);
                DatabaseClient = 0;
            }

            // Handle
            Handle = IntPtr.Zero;

            // save log
            if (loger != null)
            {
                loger.Close();
            }
        }

        /// <summary>
        /// Saves, closes and reopens with handle. The result of the reopen is not returned, so
        /// check IsProjectOpened afterwards.
        /// </summary>
        public void RefreshProject(IntPtr handle)
        {
            SaveProject();
            CloseProject();
            OpenProject(handle);
        }

        public void RefreshProject(ProgrammingModel programmingModel)
        {
            RefreshProject(programmingModel.Handle);
        }
        #endregion
        
        #region Save Project
        /// <summary>
        /// Returns false without touching anything when the project is not open. Breakpoints are
        /// written only after the database save has succeeded.
        /// </summary>
        public bool SaveProject()
        {
            if (!IsProjectOpened)
            {
                return false;
            }
            bool result = DBSrv.SaveProject(DatabaseClient, DatabaseProject) == 0;
            if (result && Breakpoints != null)
            {
                Breakpoints.SaveBreakpoints();
            }
            return result;
        }

        /// <summary>
        /// Calls FileHelper.MakeBackup on xmlPath before exporting. An exception from either step
        /// becomes false.
        /// </summary>
        public bool SaveProjectAsXML(string xmlPath)
        {
            try
            {
                FileHelper.MakeBackup(xmlPath, true);
                return K5WrapXML.ExportProject(Folder, xmlPath, 0, 0) == 0;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Network
        private void ParseProjectDatabase()
        {
            ParsePrograms();
            ParseGraphics();
            ParseProfiles(true);
            ParseDependencies(null, false);
            ParseBreakpoints();
            ParseFunctionBlocks();
            ParseEnums();
        }

        #region CleanProject
        public void CleanProject()
        {
            // An unset Folder makes this a no-op; otherwise Folder is passed to Cmp.CleanProject.
            if (String.IsNullOrEmpty(Folder))
            {
                return;
            }
            Cmp.CleanProject(Folder);
        }
        #endregion

        #region CompileProject
        public CompilationResult CompileProject(IntPtr buildHandle)
        {
            // When Dependencies is present it decides whether the build is current, taking
            // referenced projects into account; without it, only this folder is checked through
            // Cmp.NeedBuild. A current project is not rebuilt.
            bool upToDate = Dependencies != null ? Dependencies.ProjectWithDependenciesIsUpToDate() : UpToDate(Folder);
            if (upToDate)
            {
                return CompilationResult.UpToDate;
            }
            return CompileProject(Folder, buildHandle);
        }

        /// <summary>
        /// Static variant for folders that are not loaded as a ProjectModel. Only Cmp.NeedBuild for
        /// that folder is checked.
        /// </summary>
        public static CompilationResult CompileProjectIfNeed(string folder, IntPtr buildHandle)
        {
            if (!Cmp.NeedBuild(folder, 0))
            {
                return CompilationResult.UpToDate;
            }
            return CompileProject(folder, buildHandle);
        }

        public static CompilationResult CompileProject(string folder, IntPtr buildHandle)
        {
            // Builds unconditionally and maps Cmp.BuildDefault's boolean to OK or Failed.
            return Cmp.BuildDefault(folder, buildHandle) ? CompilationResult.OK : CompilationResult.Failed;
        }

        public static bool UpToDate(string folder)
        {
            return !Cmp.NeedBuild(folder, 0);
        }
        #endregion

        #region Programs
        public void ParsePrograms()
        {
            // The old collection is cleared before being replaced, so any holder of the old
            // Programs instance sees it empty.
            if (Programs != null)
            {
                Programs.Clear();
            }
            Programs = ParsePrograms(this);
        }

        /// <summary>
        /// Lists every program ID in the database and keeps only those this collection should hold.
        /// Structure definitions are skipped but set HasStructures, and programs that come from a
        /// library are skipped. With no programs the result is an empty collection, not null.
        /// </summary>
        public static Programs ParsePrograms(ProjectModel project)
        {
            Programs result = new Programs();
            project.HasStructures = false;
            uint nbPrograms = DBSrv.GetNbProgram(project.DatabaseClient, project.DatabaseProject, (uint)Model.ProgramSection.ANY);
            if (nbPrograms > 0)
            {
                uint[] programsID = new uint[nbPrograms];
                DBSrv.GetPrograms(project.DatabaseClient, project.DatabaseProject, (uint)K5Constants.ProgramType.WPP_HDR_ANY_SEC, programsID);
                for (uint i = 0; i < nbPrograms; i++)
                {
                    if (ProgramModel.IsProgramStructure(project.DatabaseClient, project.DatabaseProject, programsID[i]))
                    {
                        project.HasStructures = true;
                        continue;
                    }
                    if (ProgramModel.IsProgramFromLibrary(project.DatabaseClient, project.DatabaseProject, programsID[i]))
                    {
                        continue;
                    }
                    result.Add(new ProgramModel(project, programsID[i]));
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike ParsePrograms, this returns null instead of an empty collection when the section
        /// has no programs. It builds new ProgramModel objects rather than returning the ones held
        /// in Programs.
        /// </summary>
        public Programs GetProgramsFromSection(ProgramSection section)
        {
            uint nbPrograms = DBSrv.GetNbProgram(DatabaseClient, DatabaseProject, (uint)section);
            if (nbPrograms < 1)
            {
                return null;
            }
            Programs programs = new Programs();
            uint[] programsID = new uint[nbPrograms];
            DBSrv.GetPrograms(DatabaseClient, DatabaseProject, (uint)section, programsID);
            for (uint i = 0; i < nbPrograms; i++)
            {
                if (ProgramModel.IsProgramStructure(DatabaseClient, DatabaseProject, programsID[i]))
                {
                    HasStructures = true;
                    continue;
                }
                if (ProgramModel.IsProgramFromLibrary(DatabaseClient, DatabaseProject, programsID[i]))
                {
                    continue;
                }
                programs.Add(new ProgramModel(this, programsID[i]));
            }
            return programs;
        }

        /// <summary>
        /// Adds to the in-memory collection only, so the program must already exist in the
        /// database. Returns null when Programs is null.
        /// </summary>
        public ProgramModel AddExistedProgram(ProgramModel program, bool saveProject = false)
        {
            if (Programs == null) return null;
            Programs.Add(program);
            if (saveProject) SaveProject();
            return program;
        }

        public ProgramModel AddExistedProgram(uint programID, bool saveProject = false)
        {
            return AddExistedProgram(new ProgramModel(this, programID), saveProject);
        }

        /// <summary>
        /// Creation sequence: ask DBSrv whether the program can be created, create it, write its
        /// comment, then configure it. A failure at any later step returns null but leaves the
        /// created program in the database. Sub-programs get the on-call flag, sub-programs and
        /// UDFBs get parameters when supplied, and a schedule is applied only to enabled main
        /// programs. Finally the program joins Programs and is saved if requested.
        /// </summary>
        public ProgramModel AddNewProgram(string name, string comment, ProgramLanguage language,
            ProgramSection section = ProgramSection.BEGIN,
            ProgramExecutionStyle executionStyle = ProgramExecutionStyle.MainProgram, bool enabled = true, ProgramSchedule programSchedule = null,
            ProgramParameters parameters = null, uint parent = 0, bool saveProject = false)
        {
            if (!CanCreateProgram(name, language, section, parent))
            {
                return null;
            }
            uint progID = DBSrv.CreateProgram(DatabaseClient, DatabaseProject, (uint)language, (uint)section,
                                                       parent, name);
            if (progID == 0)
            {
                return null;
            }
            if (!this.SetComment(progID, comment, CommentType.Long))
            {
                return null;
            }
            ProgramModel program = GetProgramFromDatabase(progID);
            if (executionStyle == ProgramExecutionStyle.SubProgram && DBSrv.SetProgramOnCallFlag(DatabaseClient, DatabaseProject, progID, 1) != 0)
            {
                return null;
            }
            // inputs, outputs, inouts
            if (executionStyle == ProgramExecutionStyle.SubProgram || executionStyle == ProgramExecutionStyle.UDFB)
            {
                if (parameters != null && !parameters.CreateParameters(program))
                {
                    return null;
                }
            }
            // enabled?
            program.Enabled = enabled;

           // set order of execution
            if (program.Enabled && executionStyle == ProgramExecutionStyle.MainProgram && programSchedule != null)
            {
                program.SetProgramSchedule(programSchedule);
            }
            // Save
            return AddExistedProgram(program, saveProject);
        }

        /// <summary>
        /// The parent name is resolved to an ID only for child SFC programs. An unknown parent name
        /// gives ID 0, the same as having no parent.
        /// </summary>
        public ProgramModel AddNewProgram(ProgramProperties properties, bool saveProject = false)
        {
            uint parentId = 0;
            if (properties.ExecutionStyle == ProgramExecutionStyle.ChildSFC && !String.IsNullOrEmpty(properties.Parent))
            {
                parentId = this.GetProgramID(properties.Parent);
            }
            return AddNewProgram(properties.Name, properties.Comment, properties.Language, properties.Section,
                properties.ExecutionStyle, properties.Enabled, properties.ProgramSchedule, properties.Parameters, parentId, saveProject);
        }

        public bool CanCreateProgram(ProgramProperties properties)
        {
            uint parentId = 0;
            if (properties.ExecutionStyle == ProgramExecutionStyle.ChildSFC && !String.IsNullOrEmpty(properties.Parent))
            {
                parentId = this.GetProgramID(properties.Parent);
            }
            return CanCreateProgram(properties.Name, properties.Language, properties.Section, parentId);
        }

        public bool CanCreateProgram(string name, ProgramLanguage language, ProgramSection section = ProgramSection.BEGIN, uint parent=0)
        {
            // DBSrv returns 0 when the program can be created; any other code means the name,
            // language, section or parent was rejected.
            uint result = DBSrv.CanCreateProgram(DatabaseClient, DatabaseProject, (uint)language, (uint)section, parent, name);
            return (result == 0);
        }

        /// <summary>
        /// Removes the program from Programs under its old name, renames it in the database,
        /// updates its path, and adds it back under the new name. If the database rename fails, the
        /// unchanged program is put back. FBD and SFC programs also have their .vrl files renamed,
        /// and failures there are ignored.
        /// </summary>
        public bool RenameProgram(string oldName, string newName)
        {
            ProgramModel program = GetProgram(oldName);
            if (program == null)
            {
                return false;
            }

            // Programs
            if (Programs == null)
            {
                return false;
            }
            // Programs is keyed by name, so the entry has to be removed before the rename and
            // added afterwards to land under the new key.
            Programs.Remove(oldName);
            if (!RenameProgramInDB(oldName, newName))
            {
                Programs.Add(program);
                return false;
            }
            program.UpdateProgramPath();
            Programs.Add(program);

            // rules vrl
            if (program.ProgramLanguage == ProgramLanguage.FBD)
            {
                RenameFbdRules(oldName, newName);
            }
            else if (program.ProgramLanguage == ProgramLanguage.SFC)
            {
                RenameSfcRules(oldName, newName);
            }
            return true;
        }

        /// <summary>
        /// SFC rule files follow the pattern program~suffix.vrl. Each match is moved to
        /// newName~suffix.vrl, replacing any file already there; renaming Main to Fill turns
        /// Main~S1.vrl into Fill~S1.vrl. All I/O errors are swallowed.
        /// </summary>
        private void RenameSfcRules(string oldName, string newName)
        {
            try
            {
                // file
                string SfcFile = String.Format("{0}~*{1}", oldName, ".vrl");
                string[] allMatch = Directory.GetFiles(Folder, SfcFile);
                foreach (var file in allMatch)
                {
                    // The last '~' marks where the kept suffix starts. An index below 1 would mean
                    // there is no program name before it.
                    int index = file.LastIndexOf('~');
                    if (index < 1)
                    {
                        continue;
                    }
                    string newFile = Path.Combine(Folder, String.Format("{0}{1}", newName, file.Substring(index)));
                    if (File.Exists(newFile))
                    {
                        File.Delete(newFile);
                    }
                    File.Move(file, newFile);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An FBD program has a single program.vrl file. It is moved to the new name, overwriting
        /// any existing target, and errors are swallowed.
        /// </summary>
        private void RenameFbdRules(string oldName, string newName)
        {
            try
            {
                // file
                string fbdFile = Path.Combine(Folder, String.Format("{0}{1}", oldName, ".vrl"));
                if (File.Exists(fbdFile))
                {
                    string newFile = Path.Combine(Folder, String.Format("{0}{1}", newName, ".vrl"));
                    if (File.Exists(newFile))
                    {
                        File.Delete(newFile);
                    }
                    File.Move(fbdFile, newFile);
                }
            }
            catch
            {
            }
        }

        public void RemoveProgram(string name, bool saveProject = false)
        {
            RemoveProgram(GetProgram(name), saveProject);
        }

        /// <summary>
        /// Breakpoints and the .opt file are removed first, while the program is still in Programs,
        /// because SelectBreakpointsForProgram needs it there. Then the database entry and the
        /// .spy, .opt and .vrl side files are deleted.
        /// </summary>
        public void RemoveProgram(ProgramModel program, bool saveProject = false)
        {
            if (program == null) return;
            if (Programs == null) return;
            RemoveBreakpointsForProgram(program);
            if (Programs != null)
            {
                Programs.Remove(program.Name);
            }
            DBSrv.DeleteProgram(DatabaseClient, DatabaseProject, program.ProgramID);
            FileHelper.DeleteFile(Path.Combine(Folder, program.Name + ".spy"));
            FileHelper.DeleteFile(Path.Combine(Folder, program.Name + ".opt"));
            FileHelper.DeleteFile(Path.Combine(Folder, program.Name + ".vrl"));
            if (saveProject) SaveProject();
        }

        public ProgramModel GetProgramFromDatabase(uint programID)
        {
            // Builds a new model from the database on each call; Programs is not consulted.
            return new ProgramModel(this, programID);
        }

        // ContainsProgram
        public bool ContainsProgram(ProgramModel program)
        {
            return ContainsProgram(program.Name);
        }

        public bool ContainsProgram(string program)
        {
            // Goes through GetProgramEx, that is Programs.GetProgram, rather than the key test
            // used by GetProgram. A null or empty name gives false.
            return !String.IsNullOrEmpty(program) && GetProgramEx(program) != null;
        }

        public bool ContainsProgram(uint id)
        {
            return GetProgramByID(id) != null;
        }

        public ProgramModel GetProgram(string name)
        {
            if (Programs == null)
            {
                return null;
            }
            // Exact key lookup in Programs that returns null for an unknown name instead of
            // throwing.
            return !Programs.ContainsKey(name) ? null : Programs[name];
        }

        public ProgramModel GetProgramEx(string name)
        {
            return Programs == null ? null : Programs.GetProgram(name);
        }

        public uint GetProgramID(string name)
        {
            if (Programs == null)
            {
                return 0;
            }
            // Returns 0 when Programs is null or the name is unknown.
            return !Programs.ContainsKey(name) ? 0 : Programs[name].ProgramID;
        }

        public uint GetProgramIDEx(string name)
        {
            ProgramModel program = GetProgramEx(name);
            return program != null ? program.ProgramID : 0;
        }

        public ProgramModel GetProgramByID(uint id)
        {
            if(Programs == null)
            {
                return null;
            }
            return Programs[id];
        }

        public string GetProgramNameByID(uint id)
        {
            ProgramModel program = GetProgramByID(id);
            return program == null ? String.Empty : program.Name;
        }

        public uint FindProgramInDB(string name)
        {
            // Queries the database directly rather than Programs, which holds neither library
            // programs nor structures.
            return DBSrv.FindProgram(DatabaseClient, DatabaseProject, name);
        }

        public string FindProgramLibNameInDB(string name)
        {
            uint id = FindProgramInDB(name);
            return FindProgramLibNameInDB(id);
        }

        public string FindProgramLibNameInDB(uint id)
        {
            return ProgramModel.GetProgramLibraryName(DatabaseClient, DatabaseProject, id);
        }

        public bool CheckProgram(string name, IntPtr outputHandle)
        {
            return Cmp.CheckProgram(Folder, name, 0, outputHandle, IntPtr.Zero);
        }

        public bool IsProgramStructure(string name)
        {
            return ProgramModel.IsProgramStructure(DatabaseClient, DatabaseProject, FindProgramInDB(name));
        }

        public static bool IsFunctionBlockOrSubProgram(string name) 
        {
            // Static lookup by name through DBReg; no open project is involved.
            return DBReg.FindBlock(name) != 0;
        }

        // Rename Prog in DB

        public bool RenameProgramInDB(string oldName, string newName)
        {
            return RenameProgramInDB(FindProgramInDB(oldName), newName);
        }

        public bool RenameProgramInDB(uint programID, string newName)
        {
            uint result = DBSrv.RenameProgram(DatabaseClient, DatabaseProject, programID, newName);
            return (result == 0);
        }

        public ProgramSection GetProgramSection(uint programID)
        {
            uint typePou = 0;
            uint classPou = 0;
            uint parentID = 0;
            // GetProgramDesc fills three outputs at once, and only classPou is used here, cast to
            // ProgramSection. If the call leaves it untouched, the initial 0 is cast.
            DBSrv.GetProgramDesc(DatabaseClient, DatabaseProject, programID, ref typePou, ref classPou, ref parentID);
            return (ProgramSection)classPou;
        }

        public ProgramLanguage GetProgramLanguage(uint programID)
        {
            uint typePou = 0;
            uint classPou = 0;
            uint parentID = 0;
            // Same call as GetProgramSection, but the typePou output is returned as
            // ProgramLanguage.
            DBSrv.GetProgramDesc(DatabaseClient, DatabaseProject, programID, ref typePou, ref classPou, ref parentID);
            return (ProgramLanguage)typePou;
        }

        /// <summary>
        /// Walks the IDs in the order the database lists them for the section. It keeps only
        /// programs held in Programs that are neither UDFBs nor sub-programs.
        /// </summary>
        public ProgramsOrder GetProgramsOrder(ProgramSection section = ProgramSection.ANY)
        {
            ProgramsOrder programsOrder = new ProgramsOrder();
            uint nbPrograms = DBSrv.GetNbProgram(DatabaseClient, DatabaseProject, (uint)section);
            if (nbPrograms > 0)
            {
                uint[] programsID = new uint[nbPrograms];
                DBSrv.GetPrograms(DatabaseClient, DatabaseProject, (uint)section, programsID);
                for (uint i = 0; i < nbPrograms; i++)
                {
                    ProgramModel program = GetProgramByID(programsID[i]);
                    if (program == null || program.IsUDFB() || program.IsSubProgram())
                    {
                        continue;
                    }
                    programsOrder.Add(program);
                }
            }
            return programsOrder;
        }

        /// <summary>
        /// Same walk, also skipping any program whose name matches an entry of exceptionPrograms,
        /// ignoring case. exceptionPrograms must hold only strings, because Cast&lt;String&gt;
        /// throws on any other element.
        /// </summary>
        public ProgramsOrder GetProgramsOrder(ProgramSection section, ArrayList exceptionPrograms)
        {
            ProgramsOrder programsOrder = new ProgramsOrder();
            uint nbPrograms = DBSrv.GetNbProgram(DatabaseClient, DatabaseProject, (uint)section);
            if (nbPrograms > 0)
            {
                uint[] programsID = new uint[nbPrograms];
                DBSrv.GetPrograms(DatabaseClient, DatabaseProject, (uint)section, programsID);
                for (uint i = 0; i < nbPrograms; i++)
                {
                    ProgramModel program = GetProgramByID(programsID[i]);
                    if (program == null || program.IsUDFB() || program.IsSubProgram())
                    {
                        continue;
                    }
                    if (exceptionPrograms != null)
                    {
                        IEnumerable<string> exceptions = exceptionPrograms.Cast<String>();
                        if (exceptions.Any(exceptionProgram => String.Compare(program.Name, exceptionProgram, StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            continue;
                        }
                    }
                    programsOrder.Add(program);
                }
            }
            return programsOrder;
        }

        public int GetChildrenNumber(ProgramModel parent)
        {
            // Returns -1 for a null parent, so callers can tell "no parent" apart from "no
            // children".
            return parent != null ? (int) DBSrv.GetNbChildren(DatabaseClient, DatabaseProject, parent.ProgramID) : -1;
        }

        public ProgramsOrder GetChildrenOrder(ProgramModel parent)
        {
            // Returns null both for a null parent and for a parent without children.
            if (parent == null)
            {
                return null;
            }
            uint nbPrograms = DBSrv.GetNbChildren(DatabaseClient, DatabaseProject, parent.ProgramID);
            if (nbPrograms == 0)
            {
                return null;
            }
            ProgramsOrder programsOrder = new ProgramsOrder();
            uint[] programsID = new uint[nbPrograms];
            DBSrv.GetChildren(DatabaseClient, DatabaseProject, parent.ProgramID, programsID);
            for (uint i = 0; i < nbPrograms; i++)
            {
                ProgramModel prog = GetProgramByID(programsID[i]);
                // Children that are not in Programs are skipped, as are those whose name resolves
                // to a data type object through IsDataTypeObject.
                if (prog == null || IsDataTypeObject(prog.Name))
                {
                    continue;
                }
                programsOrder.Add(prog);
            }
            return programsOrder;
        }

        /// <summary>
        /// Makes two passes over Programs with the same predicate: the first sizes the array and
        /// the second fills it. ProgramSection.ANY matches every program. When nothing matches, the
        /// result is null rather than an empty array.
        /// </summary>
        public string[] GetProgramNames(ProgramSection section = ProgramSection.ANY)
        {
            if (Programs == null || Programs.Count == 0)
            {
                return null;
            }
            int counter = Programs.Count(pair => pair.Value.ProgramSection == section || section==ProgramSection.ANY);
            if (counter == 0)
            {
                return null;
            }
            int sec = 0;
            string[] names = new string[counter];
            foreach (var pair in Programs.Where(pair => pair.Value.ProgramSection == section || section == ProgramSection.ANY))
            {
                names[sec++] = pair.Key;
            }
            return names;
        }

        public string[] GetSfcProgramNames()
        {
            if (Programs == null || Programs.Count == 0)
            {
                return null;
            }
            // Keeps programs in the SFC or CHILD section, in the same two-pass way; the result is
            // null when there are none.
            int counter = Programs.Count(pair => (pair.Value.ProgramSection == ProgramSection.SFC || pair.Value.ProgramSection == ProgramSection.CHILD));
            if (counter == 0)
            {
                return null;
            }
            int sec = 0;
            string[] names = new string[counter];
            foreach (var pair in Programs.Where(pair => (pair.Value.ProgramSection == ProgramSection.SFC || pair.Value.ProgramSection == ProgramSection.CHILD)))
            {
                names[sec++] = pair.Key;
            }
            return names;
        }
        #endregion

        #region Operation with Programs
        public bool ExportProgram(ProgramModel program, string exportFileName)
        {
            return ExportProgram(program.ProgramID, exportFileName);
        }

        public bool ExportProgram(uint programID, string exportFileName)
        {
            uint result = DBSrv.ExportProgram(DatabaseClient, DatabaseProject, programID, exportFileName);
            return (result == 0);
        }

        /// <summary>
        /// Import steps: read the program name stored in the file, refuse a name already in the
        /// project, import under that name, look up the new ID, enable the program and add it to
        /// Programs. Each failure returns null, and the database import is not undone if a later
        /// step fails.
        /// </summary>
        public ProgramModel ImportProgram(string importFileName, bool saveProject = false)
        {
            if (!File.Exists(importFileName))
            {
                return null;
            }
            // The buffer capacity of 256 is passed alongside the buffer, which limits the length
            // of the name read.
            StringBuilder name = new StringBuilder(256);
            uint nameResult = DBSrv.GetImportProgramName(DatabaseClient, importFileName, name, 256);
            if (nameResult != 0)
            {
                return null;
            }
            string prg = name.ToString();
            if (ContainsProgram(prg))
            {
                return null;
            }
            uint result = DBSrv.ImportProgram(DatabaseClient, DatabaseProject, importFileName, prg);
            if (result != 0)
            {
                return null;
            }
            uint prgID = DBSrv.FindProgram(DatabaseClient, DatabaseProject, prg);
            if (prgID == 0)
            {
                return null;
            }
            SetProgramEnabled(prgID, true);
            return AddExistedProgram(prgID, saveProject);
        }

        /// <summary>
        /// Same sequence as the overload above, but each failing step produces its own message.
        /// error is empty on success.
        /// </summary>
        public ProgramModel ImportProgram(string importFileName, out string error, bool saveProject = false)
        {
            if (!File.Exists(importFileName))
            {
                error = String.Format(Resources.Model_File_does_not_exist, importFileName);
                return null;
            }
            StringBuilder name = new StringBuilder(256);
            uint nameResult = DBSrv.GetImportProgramName(DatabaseClient, importFileName, name, 256);
            if (nameResult != 0)
            {
                error = String.Format(Resources.Model_Cannot_obtain_program_name_from_file , importFileName);
                return null;
            }
            string prg = name.ToString();
            if (ContainsProgram(prg))
            {
                error = String.Format(Resources.Model_Program_with_name_X_already_exist, prg);
                return null;
            }
            uint result = DBSrv.ImportProgram(DatabaseClient, DatabaseProject, importFileName, prg);
            if (result != 0)
            {
                error = String.Format(Resources.Model_Cannot_import_program_from_file, prg, importFileName);
                return null;
            }
            uint prgID = DBSrv.FindProgram(DatabaseClient, DatabaseProject, prg);
            if (prgID == 0)
            {
                error = String.Format(Resources.Model_Cannot_find_ID_of_program, prg);
                return null;
            }
            SetProgramEnabled(prgID, true);
            var prog = AddExistedProgram(prgID, saveProject);
            error = prog == null ? String.Format(Resources.Model_Cannot_add_program_to_project, prg, Name) : String.Empty;
            return prog;
        }

        /// <summary>
        /// Imports under the caller's name instead of the name stored in the file.
        /// </summary>
        public ProgramModel ImportProgram(string importFileName, string programName, bool saveProject = false)
        {
            if (!File.Exists(importFileName))
            {
                return null;
            }
            if (ContainsProgram(programName))
            {
                return null;
            }

            uint result = DBSrv.ImportProgram(DatabaseClient, DatabaseProject, importFileName, programName);
            if (result != 0)
            {
                return null;
            }
            uint prgID = DBSrv.FindProgram(DatabaseClient, DatabaseProject, programName);
            if (prgID == 0)
            {
                return null;
            }
            SetProgramEnabled(prgID, true);
            return AddExistedProgram(prgID, saveProject);
        }

        public ProgramModel ImportProgram(string importFileName, string programName, out string error, bool saveProject = false)
        {
            if (!File.Exists(importFileName))
            {
                error = String.Format(Resources.Model_File_does_not_exist, importFileName);
                return null;
            }
            if (ContainsProgram(programName))
            {
                error = String.Format(Resources.Model_Program_with_name_X_already_exist, programName);
                return null;
            }

            uint result = DBSrv.ImportProgram(DatabaseClient, DatabaseProject, importFileName, programName);
            if (result != 0)
            {
                error = String.Format(Resources.Model_Cannot_import_program_from_file, programName, importFileName);
                return null;
            }
            uint prgID = DBSrv.FindProgram(DatabaseClient, DatabaseProject, programName);
            if (prgID == 0)
            {
                error = String.Format(Resources.Model_Cannot_find_ID_of_program, programName);
                return null;
            }
            SetProgramEnabled(prgID, true);
            var prog = AddExistedProgram(prgID, saveProject);
            error = prog == null ? String.Format(Resources.Model_Cannot_add_program_to_project, programName, Name) : String.Empty;
            return prog;
        }

        /// <summary>
        /// Returns the stored name and true, or an empty name and false when the file is missing or
        /// DBSrv reports an error.
        /// </summary>
        public bool GetImportProgramName(string importFileName, out string name)
        {
            if (!File.Exists(importFileName))
            {
                name = string.Empty;
                return false;
            }
            StringBuilder programName = new StringBuilder(256);
            uint result = DBSrv.GetImportProgramName(DatabaseClient, importFileName, programName, 256);
            if (result != 0)
            {
                name = String.Empty;
                return false;
            }
            name = programName.ToString();
            return true;
        }

        /// <summary>
        /// Reads the name first, then the counts and the UDFB flag into the caller's ref variables.
        /// A failure of the second call returns false but name stays set.
        /// </summary>
        public bool GetImportProgramNameEx(string importFileName, out string name, ref uint dwInNum, ref uint dwOutNum, ref uint boolIsUDFB)
        {
            if (!File.Exists(importFileName))
            {
                name = string.Empty;
                return false;
            }
            StringBuilder programName = new StringBuilder(256);
            uint result = DBSrv.GetImportProgramName(DatabaseClient, importFileName, programName, 256);
            if (result != 0)
            {
                name = String.Empty;
                return false;
            }
            name = programName.ToString();
            result = DBSrv.GetImportProgramInfo(DatabaseClient, importFileName, ref dwInNum, ref dwOutNum, ref boolIsUDFB);
            return (result == 0);
        }

        public bool ValidateImportProgramName(string importFileName, out string name)
        {
            // True only when the file's stored name can be read and is not already a key in
            // Programs.
            return GetImportProgramName(importFileName, out name) && GetProgram(name) == null;
        }

        /// <summary>
        /// Scans the database program list, skipping structures. A program not held in Programs is
        /// looked up by name in the library project that its library path names, using projects.
        /// The first candidate that is not a plain program and carries exactly this name is
        /// returned.
        /// </summary>
        public ProgramModel GetUDFB(string name, ProjectsCollection projects)
        {
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }
            uint nbPrograms = DBSrv.GetNbProgram(DatabaseClient, DatabaseProject, (uint)Model.ProgramSection.ANY);
            if (nbPrograms == 0)
            {
                return null;
            }
            // now - the programs:
            uint[] programsID = new uint[nbPrograms];
            DBSrv.GetPrograms(DatabaseClient, DatabaseProject, (uint)K5Constants.ProgramType.WPP_HDR_ANY_SEC, programsID);
            for (uint i = 0; i < nbPrograms; i++)
            {
                if (ProgramModel.IsProgramStructure(DatabaseClient, DatabaseProject, programsID[i]))
                {
                    continue;
                }
                ProgramModel program = GetProgramByID(programsID[i]);
                if (program == null)
                {
                    // from library?
                    string libPath = ProgramModel.GetProgramLibraryPath(DatabaseClient, DatabaseProject, programsID[i]);
                    if (!String.IsNullOrEmpty(libPath))
                    {
                        string libName = ProgramModel.GetProgramLibraryName(libPath);
                        if (projects != null && projects.ContainsKey(libName))
                        {
                            // GetProgramEx on the library project looks up the requested name
                            // there; the candidate is then checked against name below.
                            program = projects[libName].GetProgramEx(name);
                        }
                    }
                }
                if (program != null && !program.IsProgram() && program.Name == name)
                {
                    return program;
                }
            }
            return null;
        }

        public ProgramModel FindProgramByVarID(uint varID)
        {
            if (Programs == null)
            {
                return null;
            }
            // Linear scan in which the first program reporting varID as one of its parameters
            // wins.
            return (from pair in Programs where pair.Value.IsProgramParameter(varID) select pair.Value).FirstOrDefault();
        }

        /// <summary>
        /// Searches the FBLibrary stored under the key "Project" in FunctionBlocks for an item
        /// whose parameters include varID, then maps that item back to Programs by name. Null when
        /// any piece is missing.
        /// </summary>
        public ProgramModel FindProgramByParamID(uint varID)
        {
            if (FunctionBlocks == null || Programs == null)
            {
                return null;
            }
            if (!FunctionBlocks.Contains("Project"))
            {
                return null;
            }
            FBLibrary library = FunctionBlocks["Project"] as FBLibrary;
            if (library == null || library.Items == null)
            {
                return null;
            }
            foreach (FBItem item in from DictionaryEntry e in library.Items select e.Value as FBItem)
            {
                if (item == null)
                {
                    continue;
                }
                ProgramParameters pp = item.Params;
                if (pp != null && pp.Any(param => param.ID == varID))
                {
                    return (Programs.ContainsKey(item.Name)) ? Programs[item.Name] : null;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as FindProgramByParamID, but matches FBUtil.GetTypeID of each item against
        /// typeID.
        /// </summary>
        public ProgramModel FindProgramByTypeID(uint typeID)
        {
            if (FunctionBlocks == null || Programs == null)
            {
                return null;
            }
            if (!FunctionBlocks.Contains("Project"))
            {
                return null;
            }
            FBLibrary library = FunctionBlocks["Project"] as FBLibrary;
            if (library == null || library.Items == null)
            {
                return null;
            }
            foreach (var item in from DictionaryEntry e in library.Items select e.Value as FBItem)
            {
                if (item != null && FBUtil.GetTypeID(item) == typeID)
                {
                    return (Programs.ContainsKey(item.Name)) ? Programs[item.Name] : null;
                }
            }
            return null;
        }
        #endregion

        #region Operation with Graphics
        private void ParseGraphics()
        {
            if (Graphics != null)
            {
                Graphics.Clear();
            }
            Graphics = ParseGraphics(this);
        }

        /// <summary>
        /// One GraphicModel per database file with GraphicModel.Extension. With no files the result
        /// is an empty collection.
        /// </summary>
        public static Graphics ParseGraphics(ProjectModel project)
        {
            Graphics result = new Graphics();
            uint nbFiles = DBSrv.GetNbFile(project.DatabaseClient, project.DatabaseProject, GraphicModel.Extension);
            if (nbFiles > 0)
            {
                uint[] filesID = new uint[nbFiles];
                DBSrv.GetFiles(project.DatabaseClient, project.DatabaseProject, GraphicModel.Extension, filesID);
                for (int i = 0; i < nbFiles; i++)
                {
                    GraphicModel graph = new GraphicModel(project, filesID[i]);
                    result.Add(graph);
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the name, creates the file, writes the comment and adds the graphic to Graphics.
        /// A failure after creation returns null but leaves the created file in the database.
        /// </summary>
        public GraphicModel AddNewGraphic(string name, string comment, bool saveProject = false)
        {
            if (DBSrv.CanCreateFile(DatabaseClient, DatabaseProject, name) != 0)
            {
                return null;
            }
            uint graphicID = DBSrv.CreateFile(DatabaseClient, DatabaseProject, name);
            if (graphicID == 0)
            {
                return null;
            }
            if (!this.SetComment(graphicID, comment, CommentType.Long))
            {
                return null;
            }
            return AddExistedGraphic(graphicID, saveProject);
        }

        /// <summary>
        /// Graphics must not be null here. It is created empty in InitProject and replaced by
        /// ParseGraphics.
        /// </summary>
        public GraphicModel AddExistedGraphic(uint graphicID, bool saveProject = false)
        {
            GraphicModel graph = new GraphicModel(this, graphicID);
            Graphics.Add(graph);
            if (saveProject)
            {
                SaveProject();
            }
            return graph;
        }

        public void RemoveGraphic(GraphicModel graphic, bool saveProject = false)
        {
            if (graphic == null) return;
            Graphics.Remove(graphic);
            DBSrv.DeleteFile(DatabaseClient, DatabaseProject, graphic.GraphicID);
            if (saveProject) SaveProject();
        }

        public void RemoveGraphic(string name, bool saveProject = false)
        {
            // The name passes through GraphicModel.PrepareNameWithExtension before lookup, the
            // same normalization that ContainsGraphic and GetGraphicEx apply.
            string nameWithExtension = GraphicModel.PrepareNameWithExtension(name);
            GraphicModel graphic = GetGraphic(nameWithExtension);
            if (graphic != null)
            {
                RemoveGraphic(graphic, saveProject);
            }
        }

        /// <summary>
        /// Same remove, rename and re-add pattern as RenameProgram. If RefreshFromDatabase fails
        /// after a successful rename, false is returned and the graphic is not put back into
        /// Graphics.
        /// </summary>
        public bool RenameGraphic(string oldName, string newName)
        {
            string oldNameWithExtension = GraphicModel.PrepareNameWithExtension(oldName);
            string newNameWithExtension = GraphicModel.PrepareNameWithExtension(newName);
            GraphicModel graphic = GetGraphic(oldNameWithExtension);
            
            if (graphic == null || Graphics == null)
            {
                return false;
            }
            Graphics.Remove(graphic);
            if (!RenameGraphicInDB(graphic.GraphicID, newNameWithExtension))
            {
                Graphics.Add(graphic);
                return false;
            }
            if (!graphic.RefreshFromDatabase())
            {
                return false;
            }
            Graphics.Add(graphic);

            return true;
        }

        private bool RenameGraphicInDB(uint graphicID, string newName)
        {
            uint result = DBSrv.RenameFile(DatabaseClient, DatabaseProject, graphicID, newName);
            return (result == 0);
        }

        /// <summary>
        /// Refuses a missing source and a destination name already used by a graphic or a program.
        /// The copy gets the new comment and is added to Graphics.
        /// </summary>
        public GraphicModel CopyGraphic(string sourceName, string destinationName, string comment, bool saveProject = false)
        {
            if (Programs == null || Graphics == null)
            {
                return null;
            }
            if (!Graphics.Contains(sourceName) || Graphics.Contains(destinationName) || Programs.ContainsKey(destinationName))
            {
                return null;
            }
            uint fileID = DBSrv.CopyFile(DatabaseClient, DatabaseProject, Graphics.Get(sourceName).GraphicID, destinationName);
            if (fileID == 0)
            {
                return null;
            }
            SetComment(fileID, comment, CommentType.Long);
            return AddExistedGraphic(fileID, saveProject);
        }

        // ContainsGraphic

        public bool ContainsGraphic(string name)
        {
            return Graphics != null && Graphics.Contains(GraphicModel.PrepareNameWithExtension(name));
        }

        public GraphicModel GetGraphic(string name)
        {
            return Graphics == null ? null : Graphics.Get(name);
        }

        public GraphicModel GetGraphicEx(string name)
        {
            return GetGraphic(GraphicModel.PrepareNameWithExtension(name));
        }

        public uint GetGraphicID(string name)
        {
            GraphicModel graphic = GetGraphic(name);
            return graphic != null ? graphic.GraphicID : 0;
        }

        public GraphicModel GetGraphicByID(uint id)
        {
            if (Graphics == null)
            {
                return null;
            }
            return Graphics[id];
        }

        public string GetGraphicNameByID(uint id)
        {
            GraphicModel graphic = GetGraphicByID(id);
            return graphic == null ? String.Empty : graphic.Name;
        }

        #endregion

        #region Groups and Variables
        /// <summary>
        /// Maps each group's name to its ID. Groups whose description yields no name are left out.
        /// </summary>
        public SerializableDictionary<string, uint> GetGroups()
        {
            SerializableDictionary<string, uint> result = new SerializableDictionary<string, uint>();
            uint nbGroups = DBSrv.GetNbGroup(DatabaseClient, DatabaseProject);
            if (nbGroups > 0)
            {
                uint[] grouppsID = new uint[nbGroups];
                DBSrv.GetGroups(DatabaseClient, DatabaseProject, grouppsID);
                foreach (var grpID in grouppsID)
                {
                    string grpName = GetGroupName(grpID);
                    if (!String.IsNullOrEmpty(grpName))
                    {
                        result.Add(grpName, grpID);
                    }
                }
            }
            return result;
        }

        public string GetGroupName(uint grpID)
        {
            uint typeGrp = 0;
            uint flagGrp = 0;
            uint sizeGrp = 0;
            uint rem1Grp = 0;
            uint nbVars = 0;
            // GetGroupDesc returns a pointer to an ANSI string and fills several outputs; only the
            // name is kept.
            return Marshal.PtrToStringAnsi(DBSrv.GetGroupDesc(DatabaseClient, DatabaseProject, grpID, ref typeGrp, ref flagGrp, ref sizeGrp, ref rem1Grp, ref nbVars));
        }

        /// <summary>
        /// Rebuilds the whole group map for a single lookup, whereas FindGroup asks the database
        /// directly.
        /// </summary>
        public uint GetGroupID(string grpName)
        {
            SerializableDictionary<string, uint> groups = GetGroups();
            return groups == null || !groups.ContainsKey(grpName) ? 0 : groups[grpName];
        }

        public uint FindGroup(string grpName)
        {
            return DBSrv.FindGroup(DatabaseClient, DatabaseProject, grpName);
        }

        public uint FindGlobalGroup()
        {
            return FindGroup("(Global)");
        }

        public uint FindRetainGroup()
        {
            return FindGroup("(Retain)");
        }

        /// <summary>
        /// group defaults to "(Global)"; IsRetainVariable passes "(Retain)".
        /// </summary>
        public uint FindVariable(string name, string group = "(Global)")
        {
            uint grpID = DBSrv.FindGroup(DatabaseClient, DatabaseProject, group);
            uint varID = DBSrv.FindVarInGroup(DatabaseClient, DatabaseProject, grpID, name);
            return varID;
        }

        public bool IsGlobalVariable(string name)
        {
            return FindVariable(name) != 0;
        }

        public bool IsRetainVariable(string name)
        {
            return FindVariable(name, "(Retain)") != 0;
        }

        public uint AddNewVariable(string name, string group = "(Global)", string type = "BOOL", uint flag = 0)
        {
            uint grpID = DBSrv.FindGroup(DatabaseClient, DatabaseProject, group);
            uint typeID = DBSrv.FindType(DatabaseClient, DatabaseProject, type);
            // Returns the ID that CreateVar reports for the new variable, created with the given
            // type name and flag.
            return DBSrv.CreateVar(DatabaseClient, DatabaseProject, grpID, UInt32.MaxValue, typeID, 0, 0, flag, name);
        }

        /// <summary>
        /// Picks the first NewVarN name that is unused in both (Global) and (Retain). For example,
        /// with NewVar1 and NewVar2 taken, NewVar3 is created as a BOOL in (Global).
        /// </summary>
        public uint AddNewVariable()
        {
            uint typeIDBool = DBSrv.FindType(DatabaseClient, DatabaseProject, "BOOL");
            uint grpIDGlb = DBSrv.FindGroup(DatabaseClient, DatabaseProject, "(Global)");
            uint grpIDRet = DBSrv.FindGroup(DatabaseClient, DatabaseProject, "(Retain)");
            uint i = 1;
            while (DBSrv.FindVarInGroup(DatabaseClient, DatabaseProject, grpIDGlb, String.Format("NewVar{0}", i)) > 0
                || DBSrv.FindVarInGroup(DatabaseClient, DatabaseProject, grpIDRet, String.Format("NewVar{0}", i)) > 0)
            {
                i++;
            }
            uint varID = DBSrv.CreateVar(DatabaseClient, DatabaseProject, grpIDGlb, UInt32.MaxValue, typeIDBool, 0, 0, 0, String.Format("NewVar{0}", i));
            return varID;
        }

        public bool RemoveVariable(string name, string group)
        {
            uint grpID = DBSrv.FindGroup(DatabaseClient, DatabaseProject, group);
            uint varID = DBSrv.FindVarInGroup(DatabaseClient, DatabaseProject, grpID, name);
            return (DBSrv.DeleteVar(DatabaseClient, DatabaseProject, grpID, varID) == 0);
        }

        /// <summary>
        /// Tries both groups. A variable present in only one of them is removed there, and the
        /// other attempt finds no ID and does nothing.
        /// </summary>
        public void RemoveVariableEx(string name)
        {
            RemoveVarFromGroup(name, "(Global)");
            RemoveVarFromGroup(name, "(Retain)");
        }

        public bool RemoveVarFromGroup(string name, string group)
        {
            uint grpID = DBSrv.FindGroup(DatabaseClient, DatabaseProject, group);
            uint varID = DBSrv.FindVarInGroup(DatabaseClient, DatabaseProject, grpID, name);
            // A zero ID skips DeleteVar, so a missing name returns false without a delete call.
            return varID != 0 && DBSrv.DeleteVar(DatabaseClient, DatabaseProject, grpID, varID) == 0;
        }

        public uint GetVarsNumberInTheGroup(uint grpID, out string grpName)
        {
            uint typeGrp = 0;
            uint flagGrp = 0;
            uint sizeGrp = 0;
            uint rem1Grp = 0;
            uint nbVars = 0;
            // The variable count comes from GetGroupDesc's nbVars output, and the group name comes
            // back through grpName.
            grpName = Marshal.PtrToStringAnsi(DBSrv.GetGroupDesc(DatabaseClient, DatabaseProject, grpID, ref typeGrp, ref flagGrp, ref sizeGrp, ref rem1Grp, ref nbVars));
            return nbVars;
        }

        private string GetVarName(uint grpID, uint varID)
        {
            uint typeVar = 0;
            uint arrSize = 0;
            uint rem1Var = 0;
            uint flagVar = 0;
            string varName = Marshal.PtrToStringAnsi(DBSrv.GetVarDesc(DatabaseClient, DatabaseProject, grpID, varID, ref typeVar, ref arrSize, ref rem1Var, ref flagVar));
            return varName;
        }

        /// <summary>
        /// Builds one display line per variable of every group, in the database's sorted group
        /// order. Type text is refined: strings get their length and arrays their dimensions. With
        /// an empty format the line reads type, name, parameter direction and group; otherwise
        /// format is a template whose placeholders are replaced. Returns null when the project has
        /// no groups.
        /// </summary>
        public ObservableCollection<string> GetVariablesInfo(string format)
        {
            uint nbGroup = DBSrv.GetNbGroup(DatabaseClient, DatabaseProject);
            if (nbGroup == 0)
            {
                return null;
            }
            ObservableCollection<string> vars = new ObservableCollection<string>();
            uint[] groupsID = new uint[nbGroup];
            DBSrv.GetSortedGroups(DatabaseClient, DatabaseProject, groupsID, 0);
            for (uint i = 0; i < nbGroup; i++)
            {
                string group;
                uint nbVars = GetVarsNumberInTheGroup(groupsID[i], out group);
                if (nbVars == 0)
                {
                    continue;
                }
                uint[] varsID = new uint[nbVars];
                DBSrv.GetVars(DatabaseClient, DatabaseProject, groupsID[i], varsID);
                for (int j = 0; j < nbVars; j++)
                {
                    uint typeVar = 0;
                    uint arrSize = 0;
                    // GetVarDesc's third output is read here as the string length, used for the
                    // Type(n) form.
                    uint strSize = 0;
                    uint flagVar = 0;
                    string varName = Marshal.PtrToStringAnsi(DBSrv.GetVarDesc(DatabaseClient, DatabaseProject, groupsID[i], varsID[j], ref typeVar, ref arrSize, ref strSize, ref flagVar));

                    uint rem1Type = 0;
                    string varType = Marshal.PtrToStringAnsi(DBSrv.GetTypeDesc(DatabaseClient, DatabaseProject, typeVar, ref rem1Type));
                    // For example, a string variable of length 80 displays as STRING(80) when the
                    // database names its type STRING.
                    if (String.Compare(varType, "String", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        varType = String.Format("{0}({1})", varType, strSize);
                    }
                    if (arrSize > 0)
                    {
                        uint dimCount;
                        uint[] vd;
                        // For arrays, the ARRAYSIZE property holds the dimensions: two or three
                        // parsed dimensions give Type[a,b] or Type[a,b,c]. If parsing fails, the
                        // flat size from GetVarDesc is shown, e.g. INT[10]. A single parsed
                        // dimension leaves the type text unchanged.
                        string sArrSize = GetProperty(varsID[j], (uint)K5Constants.VariableProperties.ARRAYSIZE);
                        if (VariableModel.ParseVariableDimensions(sArrSize, out dimCount, out vd)
                            && vd != null)
                        {
                            if (vd.Length == 2)
                            {
                                varType = String.Format("{0}[{1},{2}]", varType, vd[0], vd[1]);
                            }
                            else if (vd.Length == 3)
                            {
                                varType = String.Format("{0}[{1},{2},{3}]", varType, vd[0], vd[1], vd[2]);
                            }
                        }
                        else
                        {
                            varType = String.Format("{0}[{1}]", varType, arrSize);
                        }
                    }
                    string varInfo;
                    if (String.IsNullOrEmpty(format))
                    {
                        varInfo = String.Format("{0} {1}", varType, varName);
                        object par = ProgramParameters.GetProgramParameterAttribute(flagVar, varName);
                        if (par != null)
                        {
                            var attr = (ProgramParameterAttribute)par;
                            switch (attr)
                            {
                                case ProgramParameterAttribute.Input:
                                    varInfo = String.Format("{0} <In>", varInfo);
                                    break;
                                case ProgramParameterAttribute.Output:
                                    varInfo = String.Format("{0} <Out>", varInfo);
                                    break;
                                case ProgramParameterAttribute.InOut:
                                    varInfo = String.Format("{0} <In/Out>", varInfo);
                                    break;
                            }
                        }
                        // Global and retain group names are shown as they are; any other group is
                        // wrapped in parentheses, e.g. "BOOL Start <In> (Main)".
                        varInfo = String.Format("{0} {1}", varInfo, VariableModel.IsGlobalOrRetainGroup(group) ? group : String.Format("({0})", group));
                    }
                    else
                    {
                        // Template example: "[VARTYPE] [VARNAME] [VARGRP]" gives "BOOL Start" for
                        // a global variable, because [VARGRP] becomes empty and the trailing space
                        // is trimmed.
                        varInfo = format;

                        if (varInfo.IndexOf("[VARNAME]", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            varInfo = varInfo.Replace("[VARNAME]", varName);
                        }

                        if (varInfo.IndexOf("[VARGRP]", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            varInfo = varInfo.Replace("[VARGRP]", VariableModel.IsGlobalOrRetainGroup(group) ? String.Empty : String.Format("({0})", group));
                        }
                        
                        if (varInfo.IndexOf("[VARTYPE]", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            varInfo = varInfo.Replace("[VARTYPE]", varType);
                        }
                        
                        if (varInfo.IndexOf("[VARATTRIBUTE]", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            object par = ProgramParameters.GetProgramParameterAttribute(flagVar, varName);
                            if (par != null)
                            {
                                var attr = (ProgramParameterAttribute)par;
                                switch (attr)
                                {
                                    case ProgramParameterAttribute.Input:
                                        varInfo = varInfo.Replace("[VARATTRIBUTE]", "<In>"); 
                                        break;
                                    case ProgramParameterAttribute.Output:
                                        varInfo = varInfo.Replace("[VARATTRIBUTE]", "<Out>"); 
                                        break;
                                    case ProgramParameterAttribute.InOut:
                                        varInfo = varInfo.Replace("[VARATTRIBUTE]", "<In/Out>"); 
                                        break;
                                    default:
                                        varInfo = varInfo.Replace("[VARATTRIBUTE]", ""); 
                                        break;
                                }
                            }
                            else
                            {
                                varInfo = varInfo.Replace("[VARATTRIBUTE]", ""); 
                            }
                        }
                        // Collapses the runs of spaces left by empty placeholders, then trims
                        // spaces and commas at both ends.
                        while (varInfo.Contains("  "))
                        {
                            varInfo = varInfo.Replace("  ", " ");
                        }
                        varInfo = varInfo.Trim(' ', ',');
                    }
                    vars.Add(varInfo);
                }
            }
            return vars;
        }

        public ObservableCollection<String> GetVariablesInfo()
        {
            return GetVariablesInfo("");
        }

        /// <summary>
        /// Returns null when there are no groups at all, otherwise a Variables map keyed by name.
        /// Skipped groups: empty ones, (Global) when addGlobal is false, (Retain) when addRetain is
        /// false, and, when addGrp is set, every group other than addGrp, compared ignoring case.
        /// Variables with an empty name are skipped.
        /// </summary>
        public Variables GetVariablesInfoEx(string addGrp = "", bool addGlobal = true, bool addRetain = true)
        {
            uint nbGroup = DBSrv.GetNbGroup(DatabaseClient, DatabaseProject);
            if (nbGroup == 0)
            {
                return null;
            }
            Variables variables = new Variables();
            uint[] groupsID = new uint[nbGroup];
            DBSrv.GetGroups(DatabaseClient, DatabaseProject, groupsID);
            foreach (uint groupID in groupsID)
            {
                string group;
                uint nbVars = GetVarsNumberInTheGroup(groupID, out group);
                // do not add variables from this group
                if (nbVars == 0 ||
                    (String.Compare("(Global)", group, StringComparison.InvariantCultureIgnoreCase) == 0 && !addGlobal) ||
                    (String.Compare("(Retain)", group, StringComparison.InvariantCultureIgnoreCase) == 0 && !addRetain) ||
                    (!String.IsNullOrEmpty(addGrp) && String.Compare(addGrp, group, StringComparison.InvariantCultureIgnoreCase) != 0))
                {
                    continue;
                }
                uint[] varsID = new uint[nbVars];
                DBSrv.GetVars(DatabaseClient, DatabaseProject, groupID, varsID);
                for (uint j = 0; j < nbVars; j++)
                {
                    string name = GetVarName(groupID, varsID[j]);
                    if (!String.IsNullOrEmpty(name))
                    {
                        variables.Add(name, new VariableModel(name, group, this));
                    }
                }
            }
            return variables;
        }

        public string ExportVariables(string group, uint syntax = 0, bool sort = false)
        {
            // Delegates to Cmp with Folder and group, passing sort as 1 or 0.
            return Cmp.ExportVariables(Folder, group, syntax, (uint)(sort?1:0));
        }

        public string ExportGlobalVariables(uint syntax = 0, bool sort = false)
        {
            return ExportVariables("(Global)", syntax, sort);
        }

        public string ExportRetainVariables(uint syntax = 0, bool sort = false)
        {
            return ExportVariables("(Retain)", syntax, sort);
        }

        public string ExportProgramVariables(string program, uint syntax = 0, bool sort = false)
        {
            return ExportVariables(program, syntax, sort);
        }

        public string ExportProgramVariables(ProgramModel program, uint syntax = 0, bool sort = false)
        {
            return ExportVariables(program.Name, syntax, sort);
        }

        public bool ImportVariables(string text, string group, uint syntax = 0, bool sort = false)
        {
            // Errors from the import are reported into ErrorReport.TXT in the project folder.
            return Cmp.ImportVariables(Folder, group, text, FileHelper.CombinePath(Folder, ProjectModel.ErrorReportFile), syntax, (uint)(sort ? 1 : 0));
        }

        public bool ImportGlobalVariables(string text, uint syntax = 0, bool sort = false)
        {
            return ImportVariables(text, "(Global)", syntax, sort);
        }

        public bool ImportRetainVariables(string text, uint syntax = 0, bool sort = false)
        {
            return ImportVariables(text, "(Retain)", syntax, sort);
        }

        public bool ImportProgramVariables(string text, string program, uint syntax = 0, bool sort = false)
        {
            return ImportVariables(text, program, syntax, sort);
        }

        public bool ImportProgramVariables(string text, ProgramModel program, uint syntax = 0, bool sort = false)
        {
            return ImportVariables(text, program.Name, syntax, sort);
        }
        #endregion 

        #region FunctionBlocks
        public OrderedDictionary FunctionBlocks { get; set; }

        public void ParseFunctionBlocks()
        {
            // The old dictionary's entries are cleared through FBUtil before a new dictionary
            // replaces it.
            if (FunctionBlocks != null)
            {
                FBUtil.ClearDictionary(FunctionBlocks);
            }
            FunctionBlocks = FBUtil.GetFunctionBlocks(this);
        }
        #endregion

        #region Enums
        public OrderedDictionary Enums { get; set; }

        public void ParseEnums()
        {
            if (Enums != null)
            {
                // Cleared through FBUtil the same way as FunctionBlocks before EnumUtil builds the
                // new dictionary.
                FBUtil.ClearDictionary(Enums);
            }
            Enums = EnumUtil.GetEnums(this);
        }

        public void ParseFunctionBlocksAndEnums()
        {
            ParseFunctionBlocks();
            ParseEnums();
        }
        #endregion 

        #region Operations with Variables
        public VariableModel FindVariableByID(uint varID)
        {
            return VariableModel.FindVariable(varID, this);
        }

        public VariableModel FindVariableByName(string varName)
        {
            return VariableModel.FindVariable(varName, this);
        }
        #endregion

        #region CycleTimingRuntime
        public void InitCycleTimingRuntime()
        {
            // Converts the microsecond cycle setting to milliseconds with integer division and
            // never lets it fall below 1: 50000 gives 50, while 500 gives 0 and is raised to 1.
            CycleTimingRuntime = CycleTiming / 1000;
            if (CycleTimingRuntime == 0)
            {
                CycleTimingRuntime = 1;
            }
        }

        public bool ApplyCycleTimingRuntime(uint cycleTimingRuntime)
        {
            CycleTimingRuntime = cycleTimingRuntime;
            return ApplyCycleTimingRuntime();
        }

        public bool ApplyCycleTimingRuntime()
        {
            // Sends "SetCycleTime:" followed by the value, e.g. "SetCycleTime:50". The result
            // reports whether ExecuteCommand succeeded.
            string command = String.Format("SetCycleTime:{0}", CycleTimingRuntime);
            return ExecuteCommand(command);
        }
        #endregion

        #region ProjectCycle
        public ProjectCycle Cycle
        {
            get
            {
                return new ProjectCycle(this);
            }
        }
        #endregion

        #region ProgramSchedule

        public bool GetProgramSchedule(UInt32 program, ref UInt32 period, ref UInt32 offset)
        {
            return DBSrv.GetProgramSchedule(DatabaseClient, DatabaseProject, program, ref period, ref offset) == 0;
        }


        public bool SetProgramSchedule(UInt32 program, UInt32 period, UInt32 offset)
        {
            return DBSrv.SetProgramSchedule(DatabaseClient, DatabaseProject, program, period, offset) == 0;
        }

        public bool GetProgramSchedule(ProgramModel program, ref UInt32 period, ref UInt32 offset)
        {
            return program != null && GetProgramSchedule(program.ProgramID, ref period, ref offset);
        }

        public bool SetProgramSchedule(ProgramModel program, UInt32 period, UInt32 offset)
        {
            return program != null && SetProgramSchedule(program.ProgramID, period, offset);
        }

        public ProgramSchedule GetProgramSchedule(ProgramModel program)
        {
            UInt32 period = 1;
            UInt32 offset = 0;
            // Falls back to period 1 and offset 0 for a null program or a failed read.
            return program != null && GetProgramSchedule(program.ProgramID, ref period, ref offset) ? new ProgramSchedule(period, offset) : new ProgramSchedule(1, 0);
        }

        public bool SetProgramSchedule(ProgramModel program, ProgramSchedule ps)
        {
            return program != null && SetProgramSchedule(program.ProgramID, ps.Period, ps.Offset);
        }

        #endregion

        #region MoveProgram
        public bool MoveProgram(uint program, uint parent, ProgramMovingOrder movingOrder)
        {
            // Database call only; unlike the ProgramModel overload, it does not update any model's
            // ProgramSection.
            return DBSrv.MoveProgram(DatabaseClient, DatabaseProject, program, (uint)movingOrder, parent) == 0;
        }

        /// <summary>
        /// On success, moves into the begin, end or SFC section are mirrored in
        /// program.ProgramSection, while Up and Down keep the section. A null parent moves with
        /// parent ID 0.
        /// </summary>
        public bool MoveProgram(ProgramModel program, ProgramModel parent, ProgramMovingOrder movingOrder)
        {
            if (program == null)
            {
                return false;
            }
            uint parentId = parent == null ? 0 : parent.ProgramID;
            bool result = DBSrv.MoveProgram(DatabaseClient, DatabaseProject, program.ProgramID,
                                            (uint) movingOrder, parentId) == 0;
            if (result)
            {
                // change programs order
                switch (movingOrder)
                {
                    case ProgramMovingOrder.BeginSection: program.ProgramSection = ProgramSection.BEGIN; break;
                    case ProgramMovingOrder.EndSection: program.ProgramSection = ProgramSection.END; break;
                    case ProgramMovingOrder.SfcSection: program.ProgramSection = ProgramSection.SFC; break;
                }
            }
            return result;
        }

        public bool MoveProgram(ProgramModel program, ProgramMovingOrder movingOrder)
        {
            // Keeps the program's current parent when moving.
            ProgramModel parent = program.ParentProgram;
            return MoveProgram(program, parent, movingOrder);
        }

        public bool MoveProgramUp(ProgramModel program)
        {
            return MoveProgram(program, ProgramMovingOrder.Up);
        }

        public bool MoveProgramDown(ProgramModel program)
        {
            return MoveProgram(program, ProgramMovingOrder.Down);
        }

        public bool MoveProgramToTheBeginSection(ProgramModel program)
        {
            return MoveProgram(program, ProgramMovingOrder.BeginSection);
        }

        public bool MoveProgramToTheEndSection(ProgramModel program)
        {
            return MoveProgram(program, ProgramMovingOrder.EndSection);
        }
        #endregion

        #region ProgramEnable
        public void SetProgramEnabled(ProgramModel program, bool enabled)
        {
            if (program == null) return;
            program.Enabled = enabled;
            // Every call saves the whole project, so enabling several programs runs one save per
            // program.
            SaveProject();
        }

        public void SetProgramEnabled(uint programID, bool enabled)
        {
            // Only programs held in Programs can be changed; unknown IDs are ignored.
            ProgramModel program = GetProgramByID(programID);
            if (program == null) return;
            SetProgramEnabled(program, enabled);
        }

        public bool IsProgramEnabled(ProgramModel program, bool enabledIfPropertyUndefined = true)
        {
            return program != null && IsProgramEnabled(program.ProgramID, enabledIfPropertyUndefined);
        }

        public bool IsProgramEnabled(uint programID, bool enabledIfPropertyUndefined = true)
        {
            // Enabled means the ENABLEPROGRAM property reads #TRUE#, ignoring case. An unset
            // property is first given a default through CheckProgramEnablePropertyValue, which may
            // write it.
            string val = GetProperty(programID, (uint)K5Constants.ProgramProperties.ENABLEPROGRAM);
            val = CheckProgramEnablePropertyValue(programID, enabledIfPropertyUndefined, val);
            return (String.Compare(val, "#TRUE#", StringComparison.OrdinalIgnoreCase) == 0);
        }

        public bool IsProgramDisabled(ProgramModel program, bool enabledIfPropertyUndefined = true)
        {
            return program != null && IsProgramDisabled(program.ProgramID, enabledIfPropertyUndefined);
        }

        /// <summary>
        /// Not the negation of IsProgramEnabled: only #FALSE# counts as disabled, so a value that
        /// is neither flag makes both checks return false.
        /// </summary>
        public bool IsProgramDisabled(uint programID, bool enabledIfPropertyUndefined = true)
        {
            string val = GetProperty(programID, (uint)K5Constants.ProgramProperties.ENABLEPROGRAM);
            val = CheckProgramEnablePropertyValue(programID, enabledIfPropertyUndefined, val);
            return (String.Compare(val, "#FALSE#", StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// With enabledIfPropertyUndefined, reading an unset flag writes #TRUE# and saves the
        /// project, so a query can modify the database. If that write fails, the value is treated
        /// as #FALSE#. With the flag false, the empty value is returned and neither check matches
        /// it.
        /// </summary>
        private string CheckProgramEnablePropertyValue(uint programID, bool enabledIfPropertyUndefined, string val)
        {
            if (String.IsNullOrEmpty(val))
            {
                if (enabledIfPropertyUndefined)
                {
                    bool written = this.SetProperty(programID, (uint)K5Constants.ProgramProperties.ENABLEPROGRAM, "#TRUE#");
                    val = written ? "#TRUE#" : "#FALSE#";
                    if (written)
                    {
                        SaveProject();
                    }
                }
            }
            return val;
        }
        #endregion

        #region CopyProgram
        /// <summary>
        /// Refuses a missing source or a destination name already taken. It then copies the program
        /// in the database into the given section and parent, sets the comment, copies the source's
        /// enabled state and adds the copy to Programs.
        /// </summary>
        public ProgramModel CopyProgram(string sourceProgramName, string destinationProgramName, string comment,
            ProgramSection destinationProgramSection = ProgramSection.BEGIN, uint parentID = 0, bool saveProject = false)
        {
            if (!ContainsProgram(sourceProgramName))
            {
                return null;
            }
            if (ContainsProgram(destinationProgramName))
            {
                return null;
            }
            uint sourceProgramID = GetProgramID(sourceProgramName);
            uint destProgramID = DBSrv.CopyProgram(DatabaseClient, DatabaseProject, sourceProgramID,
                                                      (uint)destinationProgramSection, parentID,
                                                      destinationProgramName);
            if (destProgramID == 0)
            {
                return null;
            }
            SetComment(destProgramID, comment, CommentType.Long);
            // Enable
            bool enable = IsProgramEnabled(sourceProgramID);
            SetProgramEnabled(destProgramID, enable);

            return AddExistedProgram(destProgramID, saveProject);
        }
        #endregion

        #region Breakpoints
        public Breakpoints Breakpoints { get; set; }

        public bool IsProjectHaveBreakpoints()
        {
            return (Breakpoints != null && Breakpoints.Count > 0);
        }

        private void ParseBreakpoints()
        {
            if (Breakpoints != null)
            {
                Breakpoints.Clear();
            }
            // Reloaded through Model.Breakpoints.LoadBreakpoints, the counterpart of the
            // SaveBreakpoints calls made on save and close.
            Breakpoints = Model.Breakpoints.LoadBreakpoints(this);
        }

        public Breakpoints SelectBreakpointsForProgram(ProgramModel program)
        {
            // Null when the program or either collection is missing.
            if (program == null || Programs == null || Breakpoints == null)
            {
                return null;
            }
            // Only programs held in Programs qualify; any other program gives null.
            if (!Programs.ContainsValue(program))
            {
                return null;
            }
            return Breakpoints.SelectBreakpoints(program);
        }

        public Breakpoints SelectBreakpointsForProgram(ProgramModel program, string sfcLocation, string sfcActionBlock)
        {
            if (program == null || Programs == null || Breakpoints == null)
            {
                return null;
            }
            if (!Programs.ContainsValue(program))
            {
                return null;
            }
            return Breakpoints.SelectBreakpoints(program.Name, sfcLocation, sfcActionBlock);
        }

        /// <summary>
        /// When asked, the program's .opt file is deleted first. Each selected breakpoint is then
        /// removed from the main collection, and the count of the selection is returned; 0 when
        /// there was nothing to select.
        /// </summary>
        public int RemoveBreakpointsForProgram(ProgramModel program, bool removeOptFile = true)
        {
            if (program == null)
            {
                return 0;
            }
            if (removeOptFile)
            {
                FileHelper.DeleteFile(Path.Combine(Folder, program.Name + ".opt"));
            }
            Breakpoints breakpoints = SelectBreakpointsForProgram(program);
            if (breakpoints == null)
            {
                return 0;
            }
            foreach (KeyValuePair<uint, BreakpointModel> pair in breakpoints)
            {
                this.Breakpoints.RemBreakpoint(pair.Value);
            }
            return breakpoints.Count;
        }

        public int RemoveBreakpointsForProgram(ProgramModel program, string sfcLocation, string sfcActionBlock)
        {
            if (program == null)
            {
                return 0;
            }
            Breakpoints breakpoints = SelectBreakpointsForProgram(program, sfcLocation, sfcActionBlock);
            if (breakpoints == null)
            {
                return 0;
            }
            foreach (KeyValuePair<uint, BreakpointModel> pair in breakpoints)
            {
                this.Breakpoints.RemBreakpoint(pair.Value);
            }
            return breakpoints.Count;
        }

        #endregion

        #region Comments for Objects
        public static string GetComment(uint dbClient, uint dbProject, uint id,
                                        CommentType type = CommentType.Long)
        {
            // Two calls: first the length, then the comment into a buffer one longer, with room
            // for a terminating null. For example, a 12-character comment gets a 13-slot buffer. A
            // zero length returns an empty string without the second call.
            uint commentLength = DBSrv.GetCommentLength(dbClient, dbProject, id, (uint)type);
            if (commentLength < 1)
            {
                return string.Empty;
            }
            commentLength += 1;
            StringBuilder comment = new StringBuilder((int)commentLength);
            DBSrv.GetComment(dbClient, dbProject, id, (uint)type, comment, commentLength);
            return comment.ToString();
        }

        public static bool SetComment(uint dbClient, uint dbProject, uint id, string text,
                                      CommentType type = CommentType.Long)
        {
            return DBSrv.SetComment(dbClient, dbProject, id, (uint)type, text) == 0;
        }

        public string GetComment(uint id, CommentType type = CommentType.Long)
        {
            return GetComment(DatabaseClient, DatabaseProject, id, type);
        }

        public bool SetComment(uint id, string text, CommentType type = CommentType.Long)
        {
            return ProjectModel.SetComment(DatabaseClient, DatabaseProject, id, text, type);
        }

        public string GetComment( CommentType type = CommentType.Long)
        {
            // The object ID of the project itself is DatabaseProject, so these two overloads read
            // and write the project's own comment.
            return GetComment(DatabaseProject, type);
        }

        public bool SetComment(string text, CommentType type = CommentType.Long)
        {
            return SetComment(DatabaseProject, text, type);
        }
        #endregion

        #region Dependencies

        /// <summary>
        /// Rebuilds Dependencies against the given project collection. With updateLibs, the library
        /// refresh is run again on Handle first.
        /// </summary>
        public void ParseDependencies(ProjectsCollection projects = null, bool updateLibs = false)
        {
            if (Dependencies != null)
            {
                Dependencies.Clear();
            }
            if (updateLibs)
            {
                UpdateLibraries(Handle);
            }
            Dependencies = new ProjectDependencies(this, projects);
        }

        protected void UpdateLibraries(IntPtr handle)
        {
            DBOpt.EditLibraries(handle, Folder, (uint)K5Constants.Dependencies.LIB_DEPENDS);
        }

        public void OpenLibrariesEditor(IntPtr handle, bool readOnly = false)
        {
            // readOnly passes LIB_RO; otherwise 0 is passed.
            DBOpt.EditLibraries(handle, Folder, readOnly ? (uint)K5Constants.Dependencies.LIB_RO : 0);
        }

        #region StaticLibraries
        /// <summary>
        /// A project without a LIBPATH property counts as not a library. A null project returns
        /// false, so it is not counted either way.
        /// </summary>
        public static bool IsNotLibrary(ProjectModel project)
        {
            if (project == null)
            {
                return false;
            }
            string path = project.GetProperty(project.DatabaseProject, (uint)K5Constants.ProjectProperties.LIBPATH);
            return (String.IsNullOrEmpty(path));
        }

        /// <summary>
        /// Reads the LIBRARY, LIBRARY+1, LIBRARY+2 ... project properties until one is empty, so
        /// only a run of consecutive entries is found. Each path is keyed by its library name, the
        /// first occurrence wins, and the value is stored as an absolute path.
        /// </summary>
        public static SerializableDictionary<string, string> GetLibraries(ProjectModel project)
        {
            // name, abs path
            if (project == null)
            {
                return null;
            }
            SerializableDictionary<string, string> libs = new SerializableDictionary<string, string>();
            uint propID = (uint)K5Constants.ProjectProperties.LIBRARY;
            while (true)
            {
                string relPath = project.GetProperty(project.DatabaseProject, propID);
                if (String.IsNullOrEmpty(relPath))
                {
                    break;
                }
                string libName = ProgramModel.GetProgramLibraryName(relPath);
                if (!String.IsNullOrEmpty(libName) && !libs.ContainsKey(libName))
                {
                    libs.Add(libName, ProgramModel.GetProgramLibraryAbsolutePath(project.Folder, relPath));
                }
                propID++;
            }
            return libs;
        }

        /// <summary>
        /// Parses appli.k5p directly, without opening the database. A line of the form
        /// /A,&lt;id&gt;relative-path with an id of at least ObjectType.ARCHIVES is a library
        /// reference, keyed by the library name derived from its path. Any I/O error yields null.
        /// </summary>
        public static SerializableDictionary<string, string> GetLibraries(string projectFolder)
        {
            string projectFile = Path.Combine(projectFolder, ProjectModel.ProjectFileName);
            if (!File.Exists(projectFile) || !FileHelper.HasAccessRightsToFile(projectFile))
            {
                return null;
            }
            SerializableDictionary<string, string> libs = new SerializableDictionary<string, string>();
            try
            {
                string[] lines = File.ReadAllLines(projectFile);
                foreach (var line in lines)
                {
                    if (String.IsNullOrEmpty(line))
                    {
                        continue;
                    }
                    // ptrEnd is the first '>' in the line, so the ID text lies between the four
                    // characters of "/A,<" and that '>'.
                    int ptrStart = line.IndexOf("/A,<", StringComparison.InvariantCultureIgnoreCase);
                    int ptrEnd = line.IndexOf(">", StringComparison.InvariantCultureIgnoreCase);
                    // The difference check rejects a '>' that comes before the tag; an empty ID
                    // then fails TryParse below.
                    if (ptrStart < 0 || ptrEnd < 0 || ptrEnd - ptrStart < 1)
                    {
                        continue;
                    }
                    string idStr = line.Substring(ptrStart + 4, ptrEnd - ptrStart - 4);
                    int id;
                    if (!Int32.TryParse(idStr, out id) || id < (int)K5Constants.ObjectType.ARCHIVES)
                    {
                        continue;
                    }
                    string relPath = line.Substring(ptrEnd + 1);
                    if (String.IsNullOrEmpty(relPath))
                    {
                        continue;
                    }
                    string libName = ProgramModel.GetProgramLibraryName(relPath);
                    if (!String.IsNullOrEmpty(libName) && !libs.ContainsKey(libName))
                    {
                        libs.Add(libName, ProgramModel.GetProgramLibraryAbsolutePath(projectFolder, relPath));
                    }
                }
                return libs;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Null when the project file cannot be read or lists no libraries. Otherwise the result
        /// holds the libraries whose folder lacks K5.lib, which ProjectLoadingError reports.
        /// </summary>
        public static SerializableDictionary<string, string> GetMissingLibraries(string projectFolder)
        {
            SerializableDictionary<string, string> libs = GetLibraries(projectFolder);
            if (libs == null || libs.Count == 0)
            {
                return null;
            }
            SerializableDictionary<string, string> missingLibs = new SerializableDictionary<string, string>();
            foreach (var pair in libs)
            {
                string libFile = Path.Combine(pair.Value, "K5.lib");
                if (!File.Exists(libFile))
                {
                    missingLibs.Add(pair.Key, pair.Value);
                }
            }
            return missingLibs;
        }

        /// <summary>
        /// Collects libraries from the programs the database links to a library path, not from
        /// project properties, so only libraries that supply at least one program appear.
        /// </summary>
        public static SerializableDictionary<string, string> GetLibrariesFromPrograms(ProjectModel project)
        {
            // name, abs path
            SerializableDictionary<string, string> libs = new SerializableDictionary<string, string>();
            uint nbPrograms = DBSrv.GetNbProgram(project.DatabaseClient, project.DatabaseProject, (uint)Model.ProgramSection.ANY);
            if (nbPrograms > 0)
            {
                // now - the programs:
                uint[] programsID = new uint[nbPrograms];
                DBSrv.GetPrograms(project.DatabaseClient, project.DatabaseProject, (uint)K5Constants.ProgramType.WPP_HDR_ANY_SEC, programsID);
                for (uint i = 0; i < nbPrograms; i++)
                {
                    if (ProgramModel.IsProgramStructure(project.DatabaseClient, project.DatabaseProject, programsID[i]))
                    {
                        continue;
                    }
                    string relPath = ProgramModel.GetProgramLibraryPath(project.DatabaseClient, project.DatabaseProject, programsID[i]);
                    if (String.IsNullOrEmpty(relPath))
                    {
                        continue;
                    }
                    string libName = ProgramModel.GetProgramLibraryName(relPath);
                    if (!String.IsNullOrEmpty(libName) && !libs.ContainsKey(libName))
                    {
                        libs.Add(libName, ProgramModel.GetProgramLibraryAbsolutePath(project.Folder, relPath));
                    }
                }
            }
            return libs;
        }

        /// <summary>
        /// Lists each library-linked program by name, in the form "name [type]" when withType is
        /// set and the element type is not None, with its library folder as an absolute path.
        /// </summary>
        public static SerializableDictionary<string, string> GetLibraryElements(ProjectModel project, bool withType = true)
        {
            // name, abs path
            SerializableDictionary<string, string> libs = new SerializableDictionary<string, string>();
            uint nbPrograms = DBSrv.GetNbProgram(project.DatabaseClient, project.DatabaseProject, (uint)Model.ProgramSection.ANY);
            if (nbPrograms > 0)
            {
                // now - the programs:
                uint[] programsID = new uint[nbPrograms];
                DBSrv.GetPrograms(project.DatabaseClient, project.DatabaseProject, (uint)K5Constants.ProgramType.WPP_HDR_ANY_SEC, programsID);
                for (uint i = 0; i < nbPrograms; i++)
                {
                    string relPath = ProgramModel.GetProgramLibraryPath(project.DatabaseClient, project.DatabaseProject, programsID[i]);
                    if (String.IsNullOrEmpty(relPath))
                    {
                        continue;
                    }
                    LibraryElementType type;
                    string name = ProgramModel.GetProgramNameEx(project.DatabaseClient, project.DatabaseProject, programsID[i], out type);
                    if (!String.IsNullOrEmpty(name) && !libs.ContainsKey(name))
                    {
                        string nameEx = (withType && type != LibraryElementType.None) ? String.Format("{0} [{1}]", name, type.ToString()) : name;
                        libs.Add(nameEx, ProgramModel.GetProgramLibraryAbsolutePath(project.Folder, relPath));
                    }
                }
            }
            return libs;
        }

        /// <summary>
        /// Finds the first non-structure program whose name matches exactly, case-sensitive under
        /// the invariant culture, and reports its library name and absolute library folder. A
        /// program not linked to a library, or no match at all, gives false with both outputs
        /// empty.
        /// </summary>
        public static bool GetProgramSourceLibrary(ProjectModel project, string name, out string libName, out string libPath)
        {
            if (project == null || String.IsNullOrEmpty(name))
            {
                libName = string.Empty;
                libPath = string.Empty;
                return false;
            }
            uint nbPrograms = DBSrv.GetNbProgram(project.DatabaseClient, project.DatabaseProject, (uint)Model.ProgramSection.ANY);
            if (nbPrograms > 0)
            {
                // now - the programs:
                uint[] programsID = new uint[nbPrograms];
                DBSrv.GetPrograms(project.DatabaseClient, project.DatabaseProject, (uint)K5Constants.ProgramType.WPP_HDR_ANY_SEC, programsID);
                for (uint i = 0; i < nbPrograms; i++)
                {
                    if (ProgramModel.IsProgramStructure(project.DatabaseClient, project.DatabaseProject, programsID[i]))
                    {
                        continue;
                    }
                    string programName = ProgramModel.GetProgramName(project.DatabaseClient, project.DatabaseProject, programsID[i]);
                    if (String.Compare(programName, name, StringComparison.InvariantCulture) == 0)
                    {
                        libPath = ProgramModel.GetProgramLibraryPath(project.DatabaseClient, project.DatabaseProject, programsID[i]);
                        if (String.IsNullOrEmpty(libPath))
                        {
                            libName = String.Empty;
                            return false;
                        }
                        libName = ProgramModel.GetProgramLibraryName(libPath);
                        if (String.IsNullOrEmpty(libName))
                        {
                            libPath = String.Empty;
                            return false;
                        }
                        libPath = ProgramModel.GetProgramLibraryAbsolutePath(project.Folder, libPath);
                        return true;
                    }
                }
            }
            libName = string.Empty;
            libPath = string.Empty;
            return false;
        }

        public bool RefreshProjectLibraries(ProgrammingModel programmingModel, ProjectsCollection libs)
        {
            return RefreshProjectLibraries(programmingModel.Handle, libs);
        }

        /// <summary>
        /// Save, close, rewrite the library paths in appli.k5p, then reopen. A failed save stops
        /// before the close; a failed rewrite leaves the project closed.
        /// </summary>
        public bool RefreshProjectLibraries(IntPtr handle, ProjectsCollection libs)
        {
            if (handle == IntPtr.Zero)
            {
                return false;
            }
            if (libs == null || libs.Count == 0)
            {
                return false;
            }
            if (!SaveProject())
            {
                return false;
            }
            CloseProject();
            if (!RefreshProjectFile(libs))
            {
                return false;
            }
            return OpenProject(handle);
        }

        

        /// <summary>
        /// Points the library lines of appli.k5p at the folders of the projects in libs. /P,&lt;
        /// lines are always considered and /A,&lt; lines only when their ID is at least ARCHIVES. A
        /// line is replaced only when the library name derived from its path is a key in libs; it
        /// then becomes the same tag and ID followed by libs[name].Folder. The file is deleted and
        /// rewritten, and any exception gives false.
        /// </summary>
        protected bool RefreshProjectFile(ProjectsCollection libs)
        {
            string projectFile =  ProjectFilePath;
            if (!File.Exists(projectFile) || !FileHelper.HasAccessRightsToFile(projectFile))
            {
                return false;
            }
            try
            {
                string[] lines = File.ReadAllLines(projectFile);
                for (int i = 0; i < lines.Length; i++)
                {
                    if (String.IsNullOrEmpty(lines[i]))
                    {
                        continue;
                    }
                    bool isAttached = true;
                    int ptrStart = lines[i].IndexOf("/A,<", StringComparison.InvariantCultureIgnoreCase);
                    if (ptrStart < 0)
                    {
                        ptrStart = lines[i].IndexOf("/P,<", StringComparison.InvariantCultureIgnoreCase);
                        if (ptrStart < 0)
                        {
                            continue;
                        }
                        isAttached = false;
                    }
                    int ptrEnd = lines[i].IndexOf(">", StringComparison.InvariantCultureIgnoreCase);
                    if (ptrEnd < 0 || ptrEnd - ptrStart < 1)
                    {
                        continue;
                    }
                    string idStr = lines[i].Substring(ptrStart + 4, ptrEnd - ptrStart - 4);
                    int id;
                    if (!Int32.TryParse(idStr, out id))
                    {
                        continue;
                    }
                    if (isAttached==false || id >= (int)K5Constants.ObjectType.ARCHIVES)
                    {
                        string libName = ProgramModel.GetProgramLibraryName(lines[i].Substring(ptrEnd + 1));
                        if (libs.ContainsKey(libName))
                        {
                            lines[i] = String.Format("{0}{1}>{2}", isAttached ? "/A,<" : "/P,<", id, libs[libName].Folder);
                        }
                    }
                }
                File.Delete(projectFile);
                File.WriteAllLines(projectFile, lines);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #endregion

        #region OBJECTS ON ID
       
        public static ProjectObjectType GetObjectTypeByID(uint id)
        {
            // Kind of any database object ID, cast directly from DBSrv.GetKindOfObject; the
            // Is...ObjectID helpers compare it against one kind.
            uint tp = DBSrv.GetKindOfObject(id);
            return (ProjectObjectType) tp;
        }

        public static bool IsProjectObjectID(uint id)
        {
            return GetObjectTypeByID(id) == ProjectObjectType.Project;
        }

        public static bool IsProgramObjectID(uint id)
        {
            return GetObjectTypeByID(id) == ProjectObjectType.Program;
        }

        public static bool IsGroupObjectID(uint id)
        {
            return GetObjectTypeByID(id) == ProjectObjectType.Group;
        }

        public static bool IsDataTypeObjectID(uint id)
        {
            return GetObjectTypeByID(id) == ProjectObjectType.DataType;
        }

        public static bool IsVariableObjectID(uint id)
        {
            return GetObjectTypeByID(id) == ProjectObjectType.Variable;
        }

        #endregion

        #region OBJECTS ON NAME
        public ProjectObjectType GetObjectTypeByName(string name)
        {
            // The name is first resolved through FindType, so only names that FindType knows can
            // be classified.
            uint id = DBSrv.FindType(DatabaseClient, DatabaseProject, name);
            return GetObjectTypeByID(id);
        }

        public bool IsDataTypeObject(string name)
        {
            return GetObjectTypeByName(name) == ProjectObjectType.DataType;
        }


        #endregion

        #region Def file
        /// <summary>
        /// True only when the definitions file exists and has at least one line that is not blank
        /// after trimming.
        /// </summary>
        public bool IsDefFileExists(uint hProgram = 0)
        {
            string defPath = GetDefFilePath(hProgram);
            if (String.IsNullOrEmpty(defPath))
            {
                return false;
            }
            ArrayList lines;
            if (GetDefFileContent(out lines, hProgram))
            {
                return lines.Cast<String>().Where(line => !String.IsNullOrEmpty(line)).Any(line => !String.IsNullOrEmpty(line.Trim()));
            }
            return false;
        }

        public string GetDefFilePath(uint hProgram = 0)
        {
            StringBuilder defPath = new StringBuilder(1024);
            // The path comes from DBSrv.GetEqvPath into a 1024-character buffer. A nonzero result
            // gives an empty string.
            uint result = DBSrv.GetEqvPath(DatabaseClient, DatabaseProject, (uint)K5Constants.ExceptionType.EXCEPTION_ANY, hProgram, defPath);
            return result == 0 ? defPath.ToString() : String.Empty;
        }

        public string GetDefFilePath(ProgramModel program)
        {
            return program != null ? GetDefFilePath(program.ProgramID) : String.Empty;
        }

        /// <summary>
        /// Reads every line. Returns false for a missing file, with lines null, and also for an
        /// empty file, with lines an empty list.
        /// </summary>
        public bool GetDefFileContent(out ArrayList lines, uint hProgram=0)
        {
            string defPath = GetDefFilePath(hProgram);
            if (!File.Exists(defPath))
            {
                lines = null;
                return false;
            }
            lines = new ArrayList();
            StreamReader sr = new StreamReader(defPath);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                lines.Add(line);
            }
            sr.Close();
            return lines.Count > 0;
        }
        public bool GetDefFileContent(out ArrayList lines, ProgramModel program)
        {
            if (program == null)
            {
                lines = null;
                return false;
            }
            return GetDefFileContent(out lines, program.ProgramID);
        }

        /// <summary>
        /// Starts with the four default handler names, then appends any names given on #OnStartup,
        /// #OnShutdown, #OnDivZero or #OnBadArrayIndex lines of the definitions file. Defaults are
        /// kept when a line names another program, so the list can contain both.
        /// </summary>
        public ArrayList GetExceptionAndEventProgramsFromDef()
        {
            ArrayList result = new ArrayList { "OnStartup", "OnShutdown", "OnDivZero", "OnBadArrayIndex" };
            ArrayList lines;
            if (GetDefFileContent(out lines))
            {
                foreach (string line in lines)
                {
                    if (String.IsNullOrEmpty(line))
                    {
                        continue;
                    }
                    if (CheckDefContent(result, line, "#OnStartup"))
                    {
                        continue;
                    }
                    if (CheckDefContent(result, line, "#OnShutdown"))
                    {
                        continue;
                    }
                    if (CheckDefContent(result, line, "#OnDivZero"))
                    {
                        continue;
                    }
                    CheckDefContent(result, line, "#OnBadArrayIndex");
                }
            }
            return result;
        }

        public Programs GetExceptionAndEventPrograms()
        {
            ArrayList exceptions = GetExceptionAndEventProgramsFromDef();
            if (exceptions == null || exceptions.Count == 0)
            {
                return null;
            }
            Programs programs = new Programs();
            foreach (string exception in exceptions)
            {
                // GetProgramEx's result, null for an unknown name, goes straight to Programs.Add.
                programs.Add(GetProgramEx(exception));
            }
            return programs;
        }

        /// <summary>
        /// The tag must start the line. The name is taken after the tag plus one separator
        /// character, so "#OnStartup Init" gives "Init". A bare tag returns true with no name
        /// added.
        /// </summary>
        private static bool CheckDefContent(ArrayList results, string line, string tag)
        {
            if (line.IndexOf(tag, StringComparison.Ordinal) != 0)
            {
                return false;
            }
            string name = line.Length > tag.Length ? line.Substring(tag.Length + 1) : String.Empty;
            if (String.IsNullOrEmpty(name))
            {
                return true;
            }
            name = name.Trim();
            if (!String.IsNullOrEmpty(name))
            {
                results.Add(name);
            }
            return true;
        }
        #endregion

        #region Profiles
        public Profiles Profiles
        {
            get { return profiles; }
            set
            {
                // Every assignment raises ProfilesChanged, even when the same instance is set
                // again.
                profiles = value;
                OnProfilesChanged();
            }
        }

        public event EventHandler ProfilesChanged;

        protected void OnProfilesChanged()
        {
            if (ProfilesChanged != null)
            {
                ProfilesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// needSave defaults to true; OpenProject passes false, so opening does not save.
        /// </summary>
        public void ParseProfiles(bool needSave = true)
        {
            if (Profiles != null)
            {
                Profiles.Clear();
            }
            Profiles = Model.Profiles.ParseProjectProfiles(this);
            if (needSave)
            {
                SaveProject();
            }
        }

        public bool ContainsVarsInProfiles
        {
            get
            {
                return Profiles != null && Profiles.ContainsVars;
            }
        }
        #endregion

        #region Properties

        public string GetProperty(uint hObject, uint hProp)
        {
            // Property values travel as strings; callers such as CycleTiming and IsProgramEnabled
            // parse numbers and flags themselves.
            return DBSrv.GetProperty(DatabaseClient, DatabaseProject, hObject, hProp);
        }

        public bool SetProperty(uint hObject, uint hProp, string value)
        {
            return DBSrv.SetProperty(DatabaseClient, DatabaseProject, hObject, hProp, value) == 0;
        }

        public bool RemoveProperties(uint hObject)
        {
            return DBSrv.RemoveProperties(DatabaseClient, DatabaseProject, hObject) == 0;
        }

        #endregion

        #region Hotlink
        public bool SetHotSettings(bool enabled, uint stamp, string settings, out uint error)
        {
            // The native result code is returned through error, and zero is success.
            error = DBSrv.PutHotSettings(DatabaseClient, DatabaseProject, enabled ? 1U : 0U, stamp, settings);
            return error == 0;
        }

        public bool SetHotSettings(bool enabled, uint stamp, string settings)
        {
            uint error;
            return SetHotSettings(enabled, stamp, settings, out error);
        }

        public string GetHotSettings(out bool enabled, out uint stamp)
        {
            // Hot mode counts as enabled when the ENABLEHOT property is non-empty, whatever its
            // text. A missing or non-numeric TIMESTAMPHOT reads as 0.
            enabled = !String.IsNullOrEmpty(GetProperty(DatabaseProject, (uint)K5Constants.ProjectProperties.ENABLEHOT));
            if (!UInt32.TryParse(GetProperty(DatabaseProject, (uint)K5Constants.ProjectProperties.TIMESTAMPHOT), out stamp))
            {
                stamp = 0;
            }
            return GetProperty(DatabaseProject, (uint)K5Constants.ProjectProperties.SETTABLE);
        }

        public void SetHotSizing(string settings)
        {
            DBSrv.SetHotSizing(DatabaseClient, DatabaseProject, settings);
        }

        public string GetHotSizing()
        {
            string hotSizing = GetProperty(DatabaseProject, (uint)K5Constants.ProjectProperties.TABLESIZE);
            // A blank stored sizing falls back to HotSizingItems.Default.
            return !String.IsNullOrWhiteSpace(hotSizing) ? hotSizing : HotSizingItems.Default;
        }

        public bool IsHotEnabled()
        {
            return DBSrv.IsHotEnabled(DatabaseClient, DatabaseProject) != 0;
        }

        public void EnableHot(bool enable)
        {
            if (enable)
            {
                DBSrv.EnableHot(DatabaseClient, DatabaseProject);
            }
            else
            {
                DBSrv.DisableHot(DatabaseClient, DatabaseProject);
            }
        }

        public bool CleanHotTracks(out uint error)
        {
            error = DBSrv.CleanHotTracks(DatabaseClient, DatabaseProject);
            return error == 0;
        }

        public bool CleanHotTracks()
        {
            uint error;
            return CleanHotTracks(out error);
        }

        #endregion

        #endregion

        #region Connect Project Crossthread
        public bool ConnectProjectCrossThread(IProgrammingModelEventPublisher eventPublisher)
        {
            return ConnectProjectCrossThread(eventPublisher as ProgrammingModel);
        }
        public bool ConnectProjectCrossThread(ProgrammingModel programmingModel)
        {
            // ConnectProjectInner runs through CrossThreadCall, and success is then judged from
            // MiddlewareProject.
            programmingModel.CrossThreadCall(ConnectProjectInner);
            return (MiddlewareProject != 0);
        }

        /// <summary>
        /// Clears the error and force flags and the breakpoint count, connects with MsgMW and the
        /// project name, and opens the project on TargetAddress. It then polls the status, fires
        /// ProjectStatusEvent and subscribes to the two system values. A zero handle from either MW
        /// step stops early without firing an event.
        /// </summary>
        public void ConnectProjectInner()
        {
            ResetErrorStatus();
            ResetForceToDisconnect();
            ResetForceToStopDebugging();
            BreakpointsNumber = 0;

            MiddlewareClient = MW.Connect(Handle, MsgMW, 0, 0, Name);
            if (MiddlewareClient == 0)
            {
                return;
            }
            MiddlewareProject = MW.OpenProject(MiddlewareClient, Folder,
                                                         "K5Net5.dll", TargetAddress,
                                                         1, 0);
            if (MiddlewareProject == 0)
            {
                return;
            }
            RefreshProjectStatusEx();
            SubscribeToSystemParameters();
        }

        /// <summary>
        /// Same sequence as ConnectProjectInner, except that an empty TargetAddress opens through a
        /// different driver library, with Folder passed as the address.
        /// </summary>
        public void ConnectProjectInnerEx()
        {
            ResetErrorStatus();
            ResetForceToDisconnect();
            ResetForceToStopDebugging();
            BreakpointsNumber = 0;

            MiddlewareClient = MW.Connect(Handle, MsgMW, 0, 0, Name);
            if (MiddlewareClient == 0)
            {
                return;
            }
            MiddlewareProject = String.IsNullOrEmpty(TargetAddress) ? 
                MW.OpenProject(MiddlewareClient, Folder, "K5NetSim.dll", Folder, 1, 0) :
                MW.OpenProject(MiddlewareClient, Folder, "K5Net5.dll", TargetAddress, 1, 0);
            if (MiddlewareProject == 0)
            {
                return;
            }
            RefreshProjectStatusEx();
            SubscribeToSystemParameters();
        }
        #endregion

        #region Connect Project
        public bool ConnectProject()
        {
            // Connects only when a client handle is already present, for example one given to
            // ConnectProject(uint). ConnectProjectInner then replaces MiddlewareClient with the
            // result of its own MW.Connect call.
            if (MiddlewareClient != 0)
            {
                ConnectProjectInner();
            }
            return (MiddlewareProject != 0);
        }

        public bool ConnectProject(uint mwClient)
        {
            MiddlewareClient = mwClient;
            return ConnectProject();
        }

        public bool ConnectProject(uint mwClient, string targetAddress)
        {
            TargetAddress = targetAddress;
            return ConnectProject(mwClient);
        }
        #endregion

        #region Disconnect Project crossthread
        public void DisconnectProjectCrossThread(IProgrammingModelEventPublisher eventPublisher)
        {
            DisconnectProjectCrossThread(eventPublisher as ProgrammingModel);
        }

        public void DisconnectProjectCrossThread(ProgrammingModel programmingModel)
        {
            if (programmingModel == null) return;
            programmingModel.CrossThreadCall(DisconnectProject);
        }
        #endregion

        #region Disconnect Project
        public void DisconnectProject()
        {
            DisconnectProject(DisconnectProjectTimeout);
        }

        public void DisconnectProject(int waitTimeout)
        {
            // The breakpoint path is taken only during a debug run with breakpoints present: the
            // breakpoints are removed on the target and the method waits before closing.
            if (IsProjectApplicationRunDebug && IsProjectHaveBreakpoints())
            {
                DisconnectProjectWithBreakpoints(waitTimeout);
            }
            else
            {
                DisconnectProjectWithoutBreakpoints();
            }
        }
        #endregion

        #region Disconnect Project With Breakpoints Crossthread
        public void DisconnectProjectWithBreakpointsCrossThread(IProgrammingModelEventPublisher eventPublisher)
        {
            DisconnectProjectWithBreakpointsCrossThread(eventPublisher as ProgrammingModel);
        }

        public void DisconnectProjectWithBreakpointsCrossThread(ProgrammingModel programmingModel)
        {
            if (programmingModel == null) return;
            programmingModel.CrossThreadCall(DisconnectProjectWithBreakpoints);
        }
        #endregion
        
        #region Disconnect Project With Breakpoints
        public void DisconnectProjectWithBreakpoints()
        {
            DisconnectProjectWithBreakpoints(DisconnectProjectTimeout);
        }

        /// <summary>
        /// Both force flags are set before the removal command, and SetForceToDisconnect also
        /// zeroes the event counter. If the removal command fails, nothing is closed and the flags
        /// stay set.
        /// </summary>
        public void DisconnectProjectWithBreakpoints(int waitTimeout)
        {
            SetForceToDisconnect();
            SetForceToStopDebugging();
            if (RemAllBreakpointsExecute())
            {
                // Waits at least one runtime cycle; for example, a CycleTimingRuntime of 8000 ms
                // outweighs the 5000 ms default. The disconnect follows whether or not the wait
                // succeeded.
                WaitForBreakpoints(Math.Max(waitTimeout, (int)CycleTimingRuntime));
                DisconnectProjectWithoutBreakpoints();
            }
        }
        #endregion

        #region Disconnect Project Without Breakpoints Crossthread
        public void DisconnectProjectWithoutBreakpointsCrossThread(IProgrammingModelEventPublisher eventPublisher)
        {
            DisconnectProjectWithoutBreakpointsCrossThread(eventPublisher as ProgrammingModel);
        }
     

        public void DisconnectProjectWithoutBreakpointsCrossThread(ProgrammingModel programmingModel)
        {
            if (programmingModel == null) return;
            programmingModel.CrossThreadCall(DisconnectProjectWithoutBreakpoints);
        }
        #endregion

        #region Disconnect Project Without Breakpoints
        /// <summary>
        /// With no MW project, only the status is reset and an event fired. Otherwise all
        /// notification subscriptions are dropped before the project and client handles are closed
        /// and zeroed; then the flags are cleared and a status event is fired with undefined codes.
        /// </summary>
        public void DisconnectProjectWithoutBreakpoints()
        {
            BreakpointsNumber = 0;
            if (MiddlewareProject == 0)
            {
                ResetProjectStatus();
                return;
            }
            // Needs LoopDictionary, which exists only after OpenProject.
            UnsubscribeFromAllNotifications();
            if (MiddlewareProject != 0)
            {
                MW.CloseProject(MiddlewareClient, MiddlewareProject);
                MiddlewareProject = 0;
            }
            if (MiddlewareClient != 0)
            {
                MW.Disconnect(MiddlewareClient);
                MiddlewareClient = 0;
            }
            NeedUpdateProfiles = false;
            ResetForceToStopDebugging();
            ResetForceToDisconnect();

            ResetProjectStatus();
        }
        #endregion

        #region StopApplicationAndDisconnectProject Crossthread
        public void StopApplicationAndDisconnectProjectCrossThread(ProgrammingModel programmingModel)
        {
            programmingModel.CrossThreadCall(StopApplicationAndDisconnectProject);
        }

        #endregion

        #region StopApplicationAndDisconnectProject
        public void StopApplicationAndDisconnectProject()
        {
            StopApplicationAndDisconnectProject(DisconnectProjectTimeout);
        }

        /// <summary>
        /// Both paths wait at least one runtime cycle. With breakpoints, AppStop is sent and the
        /// wait is for breakpoint events; without, the wait polls for CNX_NOAPP. The disconnect
        /// then runs whatever the wait result, except when the stop command itself fails on the
        /// breakpoint path.
        /// </summary>
        public void StopApplicationAndDisconnectProject(int waitTimeout)
        {
            if (IsProjectApplicationRunDebug && IsProjectHaveBreakpoints())
            {
                StopApplicationAndDisconnectProjectWithBreakpoints(Math.Max(waitTimeout, (int)CycleTimingRuntime));
            }
            else
            {
                StopApplicationAndDisconnectProjectWithoutBreakpoints(Math.Max(waitTimeout, (int)CycleTimingRuntime));
            }
        }

        private void StopApplicationAndDisconnectProjectWithBreakpoints(int waitTimeout)
        {
            SetForceToDisconnect();
            SetForceToStopDebugging();
            if (StopApplicationExecute())
            {
                WaitForBreakpoints(waitTimeout);
                DisconnectProjectWithoutBreakpoints();
            }
        }

        private void StopApplicationAndDisconnectProjectWithoutBreakpoints(int waitTimeout)
        {
            StopApplicationAndWait(waitTimeout);
            DisconnectProjectWithoutBreakpoints();
        }
        #endregion

        #region Project Status

        public void ResetProjectStatus()
        {
            // Each setter takes the lock separately. Setting AppStatus to undefined does not clear
            // LoadComplete.
            ComStatus = (uint)K5Constants.CommunicationLinkStatus.CNX_UNDEFINED;
            AppStatus = (uint)K5Constants.Application.APP_UNDEFINED;
            FireProjectStatusEvent();
        }

        /// <summary>
        /// Refreshes the status of the project.
        /// </summary>
        public void RefreshProjectStatus()
        {
            // Polls MW into the fields by ref while holding the lock. A disconnected project is
            // reported as CNX_DISCONNECTED and APP_NOT_LOADED without calling MW. Writing the
            // fields directly bypasses the AppStatus setter, so a polled APP_LOADED does not set
            // LoadComplete.
            lock (locker)
            {
                if (IsProjectConnected)
                {
                    MW.GetStatus(MiddlewareClient, MiddlewareProject, ref comStatus, ref appStatus);
                }
                else
                {
                    comStatus = (uint)K5Constants.CommunicationLinkStatus.CNX_DISCONNECTED;
                    appStatus = (uint)K5Constants.Application.APP_NOT_LOADED;
                }
            }
        }
      
        /// <summary>
        /// Refreshes status of project with firing projectstatusevent
        /// </summary>
        public void RefreshProjectStatusEx(bool fireStatusEvent = true)
        {
            RefreshProjectStatus();
            // NeedUpdateProfiles is recomputed on every refresh from the profiles and the
            // connection state.
            NeedUpdateProfiles = Profiles != null && Profiles.ContainsVars && IsProjectConnected;
            if (fireStatusEvent)
            {
                FireProjectStatusEvent();
            }
        }
        #endregion

        #region RefreshProjectStatusCrossThread
        public void RefreshProjectStatusCrossThread(IProgrammingModelEventPublisher eventPublisher)
        {
            RefreshProjectStatusCrossThread(eventPublisher as ProgrammingModel);
        }


        public void RefreshProjectStatusCrossThread(ProgrammingModel programmingModel)
        {
            programmingModel.CrossThreadCall(RefreshProjectStatus);
        }
        #endregion

        #region GetProjectStatus

        public string GetProjectStatus()
        {
            // Each of these reads a named status string through MW.GetStringValue and converts the
            // returned pointer as ANSI text.
            return Marshal.PtrToStringAnsi(MW.GetStringValue(MiddlewareClient, MiddlewareProject, "<MainStatus>", String.Empty));
        }

        public string GetComStatus()
        {
            return Marshal.PtrToStringAnsi(MW.GetStringValue(MiddlewareClient, MiddlewareProject, "<CnxStatus>", String.Empty));
        }

        public string GetAppStatus()
        {
            return Marshal.PtrToStringAnsi(MW.GetStringValue(MiddlewareClient, MiddlewareProject, "<AppStatus>", String.Empty));
        }

        #endregion

        #region TranslateErrorStatus
        public string TranslateErrorStatus()
        {
            // The message text for ErrStatus is looked up through DBSrv.GetMessage.
            return DBSrv.GetMessage(ErrStatus);
        }

        public void ResetErrorStatus()
        {
            lock (locker)
            {
                errStatus = (uint)K5Constants.StraStatus.OK;
            }
        }
       
        #endregion
        
        #region Force To Stop Debugging
        public void SetForceToStopDebugging()
        {
            lock (locker)
            {
                forceToStopDebugging = true;
            }
        }

        public void ResetForceToStopDebugging()
        {
            lock (locker)
            {
                forceToStopDebugging = false;
            }
        }
        #endregion

        #region Force To Disconnect
        public void SetForceToDisconnect()
        {
            lock (locker)
            {
                forceToDisconnect = true;
                breakpointsEventCounter = 0;
            }
        }

        public void ResetForceToDisconnect()
        {
            lock (locker)
            {
                forceToDisconnect = false;
            }
        }
        #endregion

        #region BreakpointsActivation
        public void SetBreakpointsActivation()
        {
            lock (locker)
            {
                // Also zeroes the event counter, so counting restarts for the newly activated set
                // of breakpoints.
                breakpointsActivation = true;
                breakpointsEventCounter = 0;
            }
        }

        public void ResetBreakpointsActivation()
        {
            lock (locker)
            {
                breakpointsActivation = false;
            }
        }
        #endregion

        #region BreakpointsWereInstalled
        /// <summary>
        /// Returns true exactly on the event that brings the counter to BreakpointsNumber; later
        /// events push it past and return false.
        /// </summary>
        public bool BreakpointsEventCounterIncrement()
        {
            lock (locker)
            {
                breakpointsEventCounter++;
                return breakpointsEventCounter == BreakpointsNumber;
            }
        }

        public bool BreakpointsWereInstalled()
        {
            lock (locker)
            {
                // A BreakpointsNumber of 0 never counts as installed, so without a subscription
                // WaitForBreakpoints runs until its timeout.
                return (BreakpointsNumber != 0 && breakpointsEventCounter == BreakpointsNumber);
            }
        }

        public bool WaitForBreakpoints(int waitTimeout = 5000)
        {
            // Runs waitTimeout / 2 rounds, at least one, of DoEvents, check and a 2 ms sleep. 5000
            // gives 2500 rounds, about 5 s of sleep plus message handling. Returns true as soon as
            // all expected breakpoint events have arrived.
            int t = Math.Max(waitTimeout / 2, 1);
            for (int i = 0; i < t; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                if (BreakpointsWereInstalled())
                {
                    return true;
                }
                Thread.Sleep(SingleTimeout);
            }
            return false;
        }
        #endregion

        #region WaitForStatus

        public bool WaitForAppStatus(uint aStatus, int waitTimeout = 5000)
        {
            // Same polling scheme as WaitForBreakpoints, but the status is refreshed from MW on
            // every round. WaitForComStatus and WaitForStatus follow the same pattern for the link
            // code and for both codes together.
            int t = Math.Max(waitTimeout / 2, 1);
            for (int i = 0; i < t; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                RefreshProjectStatus();
                if (AppStatus == aStatus)
                {
                    return true;
                }
                Thread.Sleep(SingleTimeout);
            }
            return false;
        }

        public bool WaitForComStatus(uint cStatus, int waitTimeout = 5000)
        {
            int t = Math.Max(waitTimeout / 2, 1);
            for (int i = 0; i < t; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                RefreshProjectStatus();
                if (ComStatus == cStatus)
                {
                    return true;
                }
                Thread.Sleep(SingleTimeout);
            }
            return false;
        }

        public bool WaitForStatus(uint cStatus, uint aStatus, int waitTimeout = 5000)
        {
            int t = Math.Max(waitTimeout / 2, 1);
            for (int i = 0; i < t; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                RefreshProjectStatus();
                if (ComStatus == cStatus && AppStatus == aStatus)
                {
                    return true;
                }
                Thread.Sleep(SingleTimeout);
            }
            return false;
        }
        #endregion

        #region ProjectStatusEvent
        public event ProjectEventHandler ProjectStatusEvent;

        public void FireProjectStatusEvent(DebuggingParams dbgParams)
        {
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between the check and the call cannot cause a null invocation.
            ProjectEventHandler handler = ProjectStatusEvent;
            if (handler != null)
            {
                handler(this, ComStatus, AppStatus, dbgParams);
            }
        }

        public void FireProjectStatusEvent()
        {
            // A plain status change with no debugging payload.
            FireProjectStatusEvent(new DebuggingParams(DebuggingEvent.DoNotUse, ""));
        }

        public void FireProjectStatusEventStepping()
        {
            // The stepping location is read from MW at the moment of firing and sent as
            // SetStepPos.
            FireProjectStatusEvent(new DebuggingParams(DebuggingEvent.SetStepPos, GetSteppingLocation()));
        }

        public void FireProjectStatusEventResetStepPos()
        {
            FireProjectStatusEvent(new DebuggingParams(DebuggingEvent.ResetStepPos, ""));
        }

        public void FireProjectStatusEventSteppingEx(int timeout = 500)
        {
            // A positive timeout defers the event to a background task, which fires only if the
            // application is still at a breakpoint after about timeout milliseconds. Zero or less
            // stops any pending task and fires at once.
            if (timeout > 0)
            {
                StartSteppingTask(timeout);
            }
            else
            {
                StopSteppingTask();
                FireProjectStatusEventStepping();
            }
        }

        Task steppingTask;
        CancellationTokenSource steppingToken; 

        /// <summary>
        /// The loop sleeps 1 ms per round and checks the current token field each time, so
        /// StopSteppingTask, which cancels the token and nulls the field, ends the wait early. The
        /// event is then raised from the background task, not from the caller's thread.
        /// </summary>
        private void StartSteppingTask(int timeout)
        {
            steppingToken = new CancellationTokenSource();
            steppingTask = Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < timeout; i++)
                {
                    Thread.Sleep(1);
                    if (steppingToken == null || steppingToken.IsCancellationRequested)
                    {
                        return;
                    }
                }
                if (AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT)
                {
                    FireProjectStatusEventStepping();
                }
            }, steppingToken.Token);
        }

        /// <summary>
        /// Cancels the token, waits up to 5 ms, logs a cancelled task if the wait throws, and
        /// always clears both fields. Returns at once when nothing was started.
        /// </summary>
        private void StopSteppingTask()
        {
            if (steppingToken == null || steppingTask == null)
            {
                return;
            }
            steppingToken.Cancel();
            try
            {
                steppingTask.Wait(5);
            }
            catch (AggregateException e)
            {
                foreach (var v in e.InnerExceptions)
                {
                    var canceled = v as TaskCanceledException;
                    if (canceled != null && canceled.Task != null)
                    {
                        Print(String.Format(Resources.Model_Task_was_cancelled, canceled.Task.Id));
                        break;
                    }
                }
            }
            finally
            {
                steppingToken = null;
                steppingTask = null;
            }
        }
        #endregion

        #region Check Communication
        public void CheckCommunication()
        {
            // MW.IsCommOK's result goes straight into ErrStatus; CheckCommunicationEx and
            // CheckCommunicationCrossThread compare it with StraStatus.OK.
            ErrStatus = MW.IsCommOK(MiddlewareClient, MiddlewareProject);
        }

        public bool CheckCommunicationEx()
        {
            CheckCommunication();
            return ErrStatus == (uint)K5Constants.StraStatus.OK;
        }

        public bool CheckCommunicationCrossThread(ProgrammingModel programmingModel)
        {
            programmingModel.CrossThreadCall(CheckCommunication);
            return ErrStatus == (uint)K5Constants.StraStatus.OK;
        }

        #endregion

        #region Execute Command
        /// <summary>
        /// Zero from MW.Execute is success. Only successful commands are remembered in
        /// LastExecutedCommand, which LastExecutedCommandIsStep reads. Exceptions become false, and
        /// every attempt is logged with its result.
        /// </summary>
        public bool ExecuteCommand(string command)
        {
            bool result;
            try
            {
                result = MW.Execute(MiddlewareClient, MiddlewareProject, command) == 0;
                if (result)
                {
                    LastExecutedCommand = command;
                }
            }
            catch
            {
                result = false;
            }
            Print(String.Format(Resources.Model_Execute_command, command, result));
            return result;
        }

        public void ExecuteCommandEx(string command)
        {
            // void form for CrossThreadCall: the outcome is passed back through errStatus as OK or
            // NOK.
            errStatus = (uint)(ExecuteCommand(command) ? K5Constants.StraStatus.OK : K5Constants.StraStatus.NOK);
        }

        /// <summary>
        /// Returns false for a null model. syncCall is passed through to CrossThreadCall, and the
        /// result is read from errStatus right afterwards, so it reflects the command only once the
        /// marshaled call has run.
        /// </summary>
        public bool ExecuteCommandThreadSafe(ProgrammingModel programmingModel, string command, bool syncCall = true)
        {
            if (programmingModel == null)
            {
                return false;
            }
            programmingModel.CrossThreadCall(ExecuteCommandEx, command, syncCall);
            return errStatus == (uint) K5Constants.StraStatus.OK;
        }
        // to analyze steping
        public string LastExecutedCommand { get; private set; }

        /// <summary>
        /// Matches CycleStep, StepIn, StepOut and StepOver, ignoring case. A null
        /// LastExecutedCommand matches none and gives false.
        /// </summary>
        public bool LastExecutedCommandIsStep()
        {
            if (String.Compare("CycleStep", LastExecutedCommand, StringComparison.InvariantCultureIgnoreCase) == 0) return true;
            if (String.Compare("StepIn", LastExecutedCommand, StringComparison.InvariantCultureIgnoreCase) == 0) return true;
            if (String.Compare("StepOut", LastExecutedCommand, StringComparison.InvariantCultureIgnoreCase) == 0) return true;
            if (String.Compare("StepOver", LastExecutedCommand, StringComparison.InvariantCultureIgnoreCase) == 0) return true;
            return false;
        }
        #endregion

        #region Dispath Event
        public bool DispatchEvent(uint prjEvent, uint prjEventArg = 0)
        {
            bool result = DBSrv.DispatchEvent(DatabaseClient, DatabaseProject, prjEvent, prjEventArg) == 0;
            Print(String.Format(Resources.Model_Dispatch_Event, prjEvent, result));
            return result;
        }

        public void DispatchEventEx(uint prjEvent, uint prjEventArg = 0)
        {
            errStatus = (uint) (DispatchEvent(prjEvent, prjEventArg) ? K5Constants.StraStatus.OK : K5Constants.StraStatus.NOK);
        }

        public bool DispatchEventCrossThread(ProgrammingModel programmingModel, uint prjEvent, uint prjEventArg = 0)
        {
            programmingModel.CrossThreadCall(DispatchEventEx, prjEvent, prjEventArg);
            return errStatus == (uint)K5Constants.StraStatus.OK;
        }
        #endregion

        #region Commands
        public bool DownloadProject(bool onlineChange = false)
        {
            // LoadComplete is cleared first, so the next APP_LOADED can be told apart from an
            // earlier one. The command also needs an error-free link and existing target code;
            // onlineChange picks LoadChangeLater instead of LoadCode, followed by a colon and the
            // full code path.
            LoadComplete = false;
            if (!IsProjectConnectionNoError)
            {
                return false;
            }
            string targetCodePath = TargetCodePath;
            if (!File.Exists(targetCodePath))
            {
                return false;
            }

            // "LOADCODE:c:\RTMSAMPLE\appli.xtm", LoadChangeLater
            string command = String.Format("{0}:{1}", onlineChange ? "LoadChangeLater" : "LoadCode", targetCodePath);
            return ExecuteCommand(command);
        }

        public bool DownloadProjectThreadSafe(ProgrammingModel programmingModel, bool onlineChange = false, bool syncCall = true)
        {
            LoadComplete = false;
            if (!IsProjectConnectionNoError)
            {
                return false; 
            }
            string targetCodePath = TargetCodePath;
            if (!File.Exists(targetCodePath))
            {
                return false;
            }

            // "LOADCODE:c:\RTMSAMPLE\appli.xtm", LoadChangeLater
            string command = String.Format("{0}:{1}", onlineChange ? "LoadChangeLater" : "LoadCode", targetCodePath);
            return ExecuteCommandThreadSafe(programmingModel, command, syncCall); 
        }

        public bool DownloadProjectThreadSafe(IProgrammingModelEventPublisher eventPublisher, bool onlineChange = false, bool syncCall = true)
        {
            return DownloadProjectThreadSafe(eventPublisher as ProgrammingModel, onlineChange, syncCall); 
        }

        protected bool StartApplication(string cmd)
        {
            if (!IsProjectConnectionNoError)
            {
                return false;
            }
            // Every start command first refreshes CycleTimingRuntime from the cycle setting, so
            // later disconnect waits use the current cycle.
            InitCycleTimingRuntime();
           return ExecuteCommand(cmd);
        }

        protected bool StartApplicationThreadSafe(string cmd, ProgrammingModel programmingModel)
        {
            if (!IsProjectConnectionNoError)
            {
                return false; 
            }
            InitCycleTimingRuntime();
            return ExecuteCommandThreadSafe(programmingModel, cmd, true);
        }

        public bool StartApplicationCold()
        {
            // AppStart, AppStartW, AppStartCC and AppStartWCC are sent as they are, and no status
            // is awaited after any of them.
            return StartApplication("AppStart");
        }

        public bool StartApplicationColdThreadSafe(ProgrammingModel programmingModel)
        {
            return StartApplicationThreadSafe("AppStart", programmingModel); 
        }

        public bool StartApplicationColdThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return StartApplicationColdThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool StartApplicationWarm()
        {
            return StartApplication("AppStartW");
        }

        public bool StartApplicationWarmThreadSafe(ProgrammingModel programmingModel)
        {
            return StartApplicationThreadSafe("AppStartW", programmingModel);
        }

        public bool StartApplicationWarmThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return StartApplicationWarmThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool StartApplicationColdCycleByCycle()
        {
            return StartApplication("AppStartCC");
        }

        public bool StartApplicationColdCycleByCycleThreadSafe(ProgrammingModel programmingModel)
        {
            return StartApplicationThreadSafe("AppStartCC", programmingModel);
        }

        public bool StartApplicationColdCycleByCycleThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return StartApplicationColdCycleByCycleThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool StartApplicationWarmCycleByCycle()
        {
            return StartApplication("AppStartWCC");
        }

        public bool StartApplicationWarmCycleByCycleThreadSafe(ProgrammingModel programmingModel)
        {
            return StartApplicationThreadSafe("AppStartWCC", programmingModel);
        }

        public bool StartApplicationWarmCycleByCycleThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return StartApplicationWarmCycleByCycleThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool StopApplicationExecute()
        {
            // Sends AppStop only on a link without error and does not wait; StopApplicationAndWait
            // adds a wait for CNX_NOAPP.
            return IsProjectConnectionNoError && ExecuteCommand("AppStop");
        }        
        
        public bool StopApplicationThreadSafe(ProgrammingModel programmingModel)
        {
            if (!IsProjectConnectionNoError)
            {
                return false; 
            }
            // ExecuteCommandEx is marshaled with syncCall true, and the outcome is read back from
            // errStatus.
            programmingModel.CrossThreadCall(ExecuteCommandEx, "AppStop", true);
            return errStatus == (uint)K5Constants.StraStatus.OK;
        }

        public bool StopApplicationThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return StopApplicationThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool StopApplicationAndWaitThreadSafe(ProgrammingModel programmingModel, int waitTimeout = 5000)
        {
            // The wait for CNX_NOAPP runs on the calling thread after the marshaled stop.
            return StopApplicationThreadSafe(programmingModel) && WaitForComStatus((uint)K5Constants.CommunicationLinkStatus.CNX_NOAPP, waitTimeout);
        }

        public bool StopApplicationAndWait(int waitTimeout = 5000)
        {
            return StopApplicationExecute() && WaitForComStatus((uint)K5Constants.CommunicationLinkStatus.CNX_NOAPP, waitTimeout);
        }

        public bool PauseApplication()
        {
            return IsProjectConnectionNoError && ExecuteCommand("Pause");
        }

        public bool PauseApplicationThreadSafe(ProgrammingModel programmingModel)
        {
            return IsProjectConnectionNoError && ExecuteCommandThreadSafe(programmingModel, "Pause");
        }

        public bool ResumeApplication()
        {
            return IsProjectConnectionNoError && ExecuteCommand("Resume");
        }

        public bool ResumeApplicationThreadSafe(ProgrammingModel programmingModel)
        {
            if (programmingModel == null)
            {
                return false;
            }
            return IsProjectConnectionNoError && ExecuteCommandThreadSafe(programmingModel, "Resume");
        }

        public bool ResumeApplicationThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return ResumeApplicationThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool ApplicationSingleCycleStep()
        {
            return IsProjectConnectionNoError && ExecuteCommand("CycleStep");
        }

        public bool ApplicationSingleCycleStepThreadSafe(ProgrammingModel programmingModel)
        {
            return IsProjectConnectionNoError && ExecuteCommandThreadSafe(programmingModel, "CycleStep");
        }

        public bool ApplicationSingleCycleStepThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return ApplicationSingleCycleStepThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool ApplicationStepInto()
        {
            return IsProjectConnectionNoError && ExecuteCommand("StepIn");
        }

        public bool ApplicationStepIntoThreadSafe(ProgrammingModel programmingModel)
        {
            return IsProjectConnectionNoError && ExecuteCommandThreadSafe(programmingModel, "StepIn");
        }

        public bool ApplicationStepIntoThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return ApplicationStepIntoThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool ApplicationStepOver()
        {
            return IsProjectConnectionNoError && ExecuteCommand("StepOver");
        }

        public bool ApplicationStepOverThreadSafe(ProgrammingModel programmingModel)
        {
            return IsProjectConnectionNoError && ExecuteCommandThreadSafe(programmingModel, "StepOver");
        }

        public bool ApplicationStepOverThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return ApplicationStepOverThreadSafe(eventPublisher as ProgrammingModel);
        }

        public bool ApplicationStepOut()
        {
            return IsProjectConnectionNoError && ExecuteCommand("StepOut");
        }

        public bool ApplicationStepOutThreadSafe(ProgrammingModel programmingModel)
        {
            return IsProjectConnectionNoError && ExecuteCommandThreadSafe(programmingModel, "StepOut");
        }

        public bool ApplicationStepOutThreadSafe(IProgrammingModelEventPublisher eventPublisher)
        {
            return ApplicationStepOutThreadSafe(eventPublisher as ProgrammingModel);
        }

        #endregion

        #region SteppingLocation
        public string GetSteppingLocation()
        {
            return MW.GetSteppingLocation(MiddlewareClient, MiddlewareProject);
        }

        public string GetSteppingProgramName()
        {
            return GetSteppingProgramName(GetSteppingLocation());
        }

        public static string GetSteppingProgramName(string location)
        {
            if (String.IsNullOrEmpty(location))
            {
                return String.Empty;
            }
            // Takes the text before the first colon, trimmed: "Main : 12" gives "Main". A colon at
            // position 0, or no colon at all, gives an empty string.
            int ind = location.IndexOf(':');
            if (ind < 1)
            {
                return String.Empty;
            }
            string cut = location.Substring(0, ind);
            return cut.Trim();
        }
        #endregion

        #region ID-based
        public string GetIDString(uint id)
        {
            return MW.GetIDStringValue(MiddlewareClient, MiddlewareProject, id);
        }
        #endregion

        #region Call Stack

        public string GetCallStack()
        {
            // FirstLoopID is always 1, the same ID used when subscribing to breakpoints and to the
            // call stack.
            return MW.GetCallStackString(MiddlewareClient, MiddlewareProject, FirstLoopID, 1);
        }

        public void GetCallStack(IntPtr outputHandle)
        {
            // Fills the control at outputHandle, then logs the call stack text obtained from a
            // second query.
            MW.GetCallStackLB(MiddlewareClient, MiddlewareProject, FirstLoopID, outputHandle, 1);
            Print(String.Format("{0} {1}", Resources.Model_CallStack, GetCallStack()));
        }

        #endregion

        #region Add Breakpoints
        public void AddBreakpointAndFireEvent(uint id, string breakpointInfo)
        {
            // Adds the breakpoint to the local collection and raises SetBreakpoint with the same
            // info text; does nothing when Breakpoints is null.
            if (Breakpoints == null)
            {
                return;
            }
            Breakpoints.AddBreakpoint(id, breakpointInfo);
            FireProjectStatusEvent(new DebuggingParams(DebuggingEvent.SetBreakpoint, breakpointInfo));
        }

        public void AddBreakpoint(BreakpointType type, BreakpointLocation location)
        {
            // Under the lock, errStatus is reset, then an open project, room below APP_MAX_BPTS
            // and no breakpoint at the same location are required. While connected, the breakpoint
            // goes to MW.SetBreakpoint, errStatus takes the result and the local list is left
            // alone; offline, it is added locally under the first free ID as a breakpoint or a
            // tracepoint. A duplicate or a full list gives ALREADY; no open project gives NOK.
            lock (locker)
            {
                ResetErrorStatus();
                if (IsProjectOpened)
                {
                    if (Breakpoints != null &&
                        Breakpoints.Count < (uint)K5Constants.Application.APP_MAX_BPTS &&
                        !Breakpoints.ContainsBreakpoint(location.ProgramName, location.SfcLocation,
                                                location.SfcActionBlock, location.X, location.Y))
                    {
                        if (IsProjectConnectionNoError)
                        {
                            // location.X and location.Y are passed by ref, so MW can write values
                            // back into the location.
                            errStatus = MW.SetBreakpoint(MiddlewareClient, MiddlewareProject, (uint)type,
                                                                   location.ProgramName, location.SfcLocation,
                                                                   location.SfcActionBlock,
                                                                   ref location.X, ref location.Y);
                            // need to wait
                            System.Windows.Forms.Application.DoEvents();
                        }
                        else
                        {
                            if (type == BreakpointType.Breakpoint)
                            {
                                Breakpoints.AddBreakpoint(Breakpoints.GetFirstFreeID(), location.Program, location.X, location.Y, location.SfcLocation, location.SfcActionBlock, location.SfcLevelTwoLanguage);
                            }
                            else
                            {
                                Breakpoints.AddTracepoint(Breakpoints.GetFirstFreeID(), location.Program, location.X, location.Y, location.SfcLocation, location.SfcActionBlock, location.SfcLevelTwoLanguage);
                            }
                        }
                    }
                    else
                    {
                        errStatus = (uint)K5Constants.StraStatus.ALREADY;
                    }
                }
                else
                {
                    errStatus = (uint)K5Constants.StraStatus.NOK;
                }
            }
        }

        public void AddBreakpoint(BreakpointModel breakpoint)
        {
            AddBreakpoint(breakpoint.Type, (BreakpointLocation)breakpoint);
        }

        public bool AddBreakpointEx(BreakpointType type, BreakpointLocation location)
        {
            AddBreakpoint(type, location);
            // The outcome is read from IsErrStatusOk after AddBreakpoint has set errStatus.
            return IsErrStatusOk;
        }

        public bool AddBreakpointEx(BreakpointModel breakpoint)
        {
            AddBreakpoint(breakpoint);
            return IsErrStatusOk;
        }
        #endregion

        #region Add Breakpoints Crossthread
        public void AddBreakpointCrossThread(ProgrammingModel programmingModel, BreakpointType type, BreakpointLocation location)
        {
            programmingModel.CrossThreadCall(AddBreakpoint, type, location);
        }

        public void AddBreakpointCrossThread(ProgrammingModel programmingModel, BreakpointModel breakpoint)
        {
            programmingModel.CrossThreadCall(AddBreakpoint, breakpoint.Type, (BreakpointLocation)breakpoint);
        }
        #endregion

        #region Remove Breakpoints
        public void RemBreakpointAndFireEvent(uint id)
        {
            if (Breakpoints == null)
            {
                return;
            }
            // Looks the breakpoint up by ID, removes it from the local list and raises
            // DelBreakpoint with its info text.
            BreakpointModel breakpoint = Breakpoints.SelectBreakpoint(id);
            if (breakpoint == null)
            {
                return;
            }
            Breakpoints.RemBreakpoint(breakpoint);
            FireProjectStatusEvent(new DebuggingParams(DebuggingEvent.DelBreakpoint, breakpoint.GetBreakpointInfo(false)));
        }

        public void RemBreakpoint(BreakpointLocation location)
        {
            // Mirror of AddBreakpoint. Online removal sends type 0 to MW.SetBreakpoint for the
            // location; offline removal drops the breakpoint from the local list. A location with
            // no breakpoint gives ALREADY.
            lock (locker)
            {
                ResetErrorStatus();
                BreakpointModel breakpoint;
                if (IsProjectOpened && Breakpoints != null)
                {
                    // First, find the breakpoint by name:
                    breakpoint = Breakpoints.SelectBreakpoint(location.ProgramName, location.SfcLocation,
                                                              location.SfcActionBlock, location.X, location.Y);
                    if (breakpoint != null)
                    {
                        if (IsProjectConnectionNoError)
                        {
                            errStatus = MW.SetBreakpoint(MiddlewareClient, MiddlewareProject, 0,
                                                                   location.ProgramName, location.SfcLocation,
                                                                   location.SfcActionBlock,
                                                                   ref location.X, ref location.Y);
                            // need to wait
                            System.Windows.Forms.Application.DoEvents();
                        }
                        else
                        {
                            Breakpoints.RemBreakpoint(breakpoint);
                        }
                    }
                    else
                    {
                        errStatus = (uint)K5Constants.StraStatus.ALREADY;
                    }
                }
                else
                {
                    errStatus = (uint)K5Constants.StraStatus.NOK;
                }
            }
        }

        public bool RemBreakpointEx(BreakpointLocation location)
        {
            RemBreakpoint(location);
            return IsErrStatusOk;
        }

        #endregion

        #region Remove Breakpoints Crossthread
        public void RemBreakpointCrossThread(ProgrammingModel programmingModel, BreakpointLocation location)
        {
            programmingModel.CrossThreadCall(RemBreakpoint, location);
        }

        public void RemBreakpointCrossThread(ProgrammingModel programmingModel, BreakpointModel bpk)
        {
            programmingModel.CrossThreadCall(RemBreakpoint, (BreakpointLocation)bpk);
        }
        #endregion

        #region Remove All Breakpoints

        /// <summary>
        /// Three outcomes: a project that is not open gives false; during a debug run the target
        /// removes them through BkpRemoveAll and updateUI stays false; otherwise the local list is
        /// cleared and updateUI asks for a redraw.
        /// </summary>
        public bool RemAllBreakpoints(out bool updateUI)
        {
            if (!IsProjectOpened)
            {
                updateUI = false;
                return false;
            }
            if (IsProjectApplicationRunDebug)
            {
                updateUI = false;
                return RemAllBreakpointsExecute();
            }
            if (Breakpoints != null)
            {
                Breakpoints.RemAllBreakpoints();
            }
            updateUI = true;
            return true;
        }

        public bool RemAllBreakpointsExecute()
        {
            return IsProjectConnectionNoError && ExecuteCommand("BkpRemoveAll");
        }

        public void RemAllBreakpoints(ProgrammingModel programmingModel)
        {
            bool updateUI;
            bool result = RemAllBreakpoints(out updateUI);
            if (result)
            {
                if (updateUI)
                {
                    programmingModel.FireShowAllProjectBreakpoints(this);
                }
            }
        }

        public void RemAllBreakpointsCrossThread(ProgrammingModel programmingModel)
        {
            programmingModel.CrossThreadCall(RemAllBreakpoints);
        }

        public void RemAllBreakpointsCrossThread(IProgrammingModelEventPublisher eventPublisher)
        {
            RemAllBreakpointsCrossThread(eventPublisher as ProgrammingModel);
        }


        #endregion

        #region Subscribe To Breakpoints
        public void SubscribeToBreakpoints()
        {
            // BreakpointsNumber becomes the count MW returns, which arms the comparison in
            // BreakpointsEventCounterIncrement.
            BreakpointsNumber = MW.SubscribeToBreakpoints(MiddlewareClient, MiddlewareProject, FirstLoopID);
            MW.SubscribeToCallStack(MiddlewareClient, MiddlewareProject, FirstLoopID);
        }

        public void SubscribeToBreakpointsCrossThread(IProgrammingModelEventPublisher eventPublisher)
        {
            SubscribeToBreakpointsCrossThread(eventPublisher as ProgrammingModel);
        }

        public void SubscribeToBreakpointsCrossThread(ProgrammingModel programmingModel)
        {
            if (programmingModel == null) return;
            programmingModel.CrossThreadCall(SubscribeToBreakpoints);
        }
        #endregion

        #region ActivateBreakpoints
        public void ActivateBreakpointsCrossThread(IProgrammingModelEventPublisher eventPublisher)
        {
            ActivateBreakpointsCrossThread(eventPublisher as ProgrammingModel);
        }

        /// <summary>
        /// Clones the current breakpoints and empties the list, subscribes, then re-adds each clone
        /// through AddBreakpointCrossThread so it is sent to the target. Returns how many were
        /// re-added, or 0 when there were none.
        /// </summary>
        public int ActivateBreakpointsCrossThread(ProgrammingModel programmingModel)
        {
            Breakpoints breakpoints = null;
            if (Breakpoints != null && Breakpoints.Count > 0)
            {
                breakpoints = (Breakpoints)Breakpoints.Clone(); // the copy of breakpoints will be added
                Breakpoints.RemAllBreakpoints(); // and the old ones will be removed.
            }
            SubscribeToBreakpointsCrossThread(programmingModel);
            if (breakpoints != null)
            {
                foreach (var v in breakpoints)
                {
                    AddBreakpointCrossThread(programmingModel, v.Value);
                }
            }
            return breakpoints == null ? 0 : breakpoints.Count;
        }
        #endregion
        
        #region LoopDictionary
        public Dictionary<string, uint> LoopDictionary { get; protected set; }
        #endregion

        #region Subscribe To Notification
        public uint GetLoopIdByName(string syb, string parent, out string loop)
        {
            // The key is the symbol alone or parent:symbol, and the handle is the key's string
            // hash cast to uint. String hashes are not guaranteed stable across processes or
            // runtimes, so these handles only mean something within the current process.
            loop = String.IsNullOrEmpty(parent) ? syb : String.Format("{0}{1}{2}", parent, LoopDelimeter, syb);
            return (uint)loop.GetHashCode(); 
        }

        public bool SubscribeToNotification(string syb, string parent)
        {
            string loop;
            uint hLoop = GetLoopIdByName(syb, parent, out loop);
            // A key that is already subscribed returns true without a call; a new subscription is
            // recorded only when MW returns OK.
            if (LoopDictionary.ContainsKey(loop))
            {
                return true;
            }
            if (MW.Subscribe(MiddlewareClient, MiddlewareProject, hLoop, syb, parent) == (uint)K5Constants.StraStatus.OK)
            {
                LoopDictionary.Add(loop, hLoop);
                return true;
            }
            return false;
        }

        public bool UnsubscribeFromNotification(string syb, string parent)
        {
            string loop;
            uint hLoop = GetLoopIdByName(syb, parent, out loop);
            // Unknown keys count as already unsubscribed.
            if (!LoopDictionary.ContainsKey(loop))
            {
                return true;
            }
            if (MW.Unsubscribe(MiddlewareClient, MiddlewareProject, hLoop) == (uint)K5Constants.StraStatus.OK)
            {
                LoopDictionary.Remove(loop);
                return true;
            }
            return false;
        }

        private void UnsubscribeFromAllNotifications()
        {
            // The results of the unsubscribe calls are ignored, and the dictionary is cleared
            // regardless.
            foreach (var pair in LoopDictionary)
            {
                MW.Unsubscribe(MiddlewareClient, MiddlewareProject, pair.Value);
            }
            LoopDictionary.Clear();
        }

        private void SubscribeToSystemParameters()
        {
            // Subscribes with an empty parent, so the keys are just the symbol names, which
            // GetIDStringValue(string) later hashes the same way.
            SubscribeToNotification("<SYSELAPSEDS>", "");
            SubscribeToNotification("<SYSDBSIZE>", "");
        }
        #endregion

        #region Get Binary Value
        public uint GetBinValue(string syb, string parent="")
        {
            uint length = 0;
            uint type = 0;
            byte[] desc = new byte[4];
            // Reads into a 4-byte buffer and returns it as a 32-bit value through BitHelper32; the
            // length and type outputs are discarded.
            MW.GetBinValue(MiddlewareClient, MiddlewareProject, syb, parent, desc, ref length, ref type);
            BitHelper32 bit = new BitHelper32(desc);
            return bit.Value;
        }

        public string GetStringValue(string syb, string parent="")
        {
            IntPtr stringValue = MW.GetStringValue(MiddlewareClient, MiddlewareProject, syb, parent);
            return Marshal.PtrToStringAnsi(stringValue);
        }
        #endregion

        #region Get ID-based Binary Value
        public uint GetIDBinValue(uint hLoop)
        {
            uint length = 0;
            uint type = 0;
            byte[] desc = new byte[4];
            
            MW.GetIDBinValue(MiddlewareClient, MiddlewareProject, hLoop, desc, ref length, ref type);
            BitHelper32 bit = new BitHelper32(desc);
            return bit.Value;
        }

        public uint GetIDBinValue(string syb)
        {
            if (String.IsNullOrEmpty(syb))
            {
                return 0;
            }
            // Hashes the symbol the way GetLoopIdByName does for an empty parent, so only symbols
            // subscribed without a parent are found.
            uint hLoop = (uint)syb.GetHashCode();
            return GetIDBinValue(hLoop);
        }

        public string GetIDStringValue(uint hLoop)
        {
            return MW.GetIDStringValue(MiddlewareClient, MiddlewareProject, hLoop);
        }

        public string GetIDStringValue(string syb)
        {
            if (String.IsNullOrEmpty(syb))
            {
                return String.Empty;
            }
            uint hLoop = (uint)syb.GetHashCode();
            return GetIDStringValue(hLoop);
        }
        #endregion
        
        #region Application Diagnostic info

        public string GetLocalAppVers()
        {
            return GetStringValue("<LocalAppVers>");
        }

        public string GetLocalAppTimeStamp()
        {
            return GetStringValue("<LocalAppTimeStamp>");
        }

        public string GetTargetAppVers()
        {
            return GetStringValue("<TargetAppVers>");
        }

        public string GetTargetAppTimeStamp()
        {
            return GetStringValue("<TargetAppTimeStamp>");
        }

        public string GetTargetAppCycleCurrent()
        {
            return GetStringValue("<CycleCurrent>");
        }

        public string GetTargetAppCycleAllowed()
        {
            return GetStringValue("<CycleAllowed>");
        }

        public string GetTargetAppCycleMaximum()
        {
            return GetStringValue("<CycleMaximum>");
        }

        public string GetTargetAppCycleOverflow()
        {
            return GetStringValue("<CycleOverflow>");
        }

        public string GetAppElapsedTimeS()
        {
            return GetIDStringValue("<SYSELAPSEDS>");
        }

        public string GetAppDBSize()
        {
            return GetIDStringValue("<SYSDBSIZE>");
        }

        public string GetApplicationStatistics()
        {
            // Builds one text block from several MW string queries. The version and time-stamp
            // labels are reused for both the local and the target section.
            return String.Format(
                "{0}: \n   {1} = {2} \n   {3} = {4} \n{5}: \n   {1} = {6} \n   {3} = {7} \n{8}: {9} bytes ", Resources.Model_Local_Application,
                                   Resources.Model_Version, GetLocalAppVers(), Resources.Model_Time_Stamp, GetLocalAppTimeStamp(),
                                           Resources.Model_Target_Application,
                                   GetTargetAppVers(),GetTargetAppTimeStamp(), Resources.Model_Application_DB_Size, GetAppDBSize() 
                );
        }
        public string GetCycleTimeStatistics()
        {
            // Values are inserted exactly as returned; the ms and s units are fixed in the format
            // string.
            return String.Format(
                "{0}:\n   {1} = {2} ms\n   {3} = {4} ms \n   {5} = {6} ms\n   {7} = {8} ms \n{9}: {10} s \n",
                Resources.Model_Application_cycle_time,
                Resources.Model_Last, GetTargetAppCycleCurrent(), Resources.Model_Allowed, GetTargetAppCycleAllowed(),
                Resources.Model_Maximum, GetTargetAppCycleMaximum(), Resources.Model_Overflow, GetTargetAppCycleOverflow(),
                Resources.Model_Application_elapsed_time ,GetAppElapsedTimeS()
                );
        }
        #endregion

        #region Console mode

        public bool HexMode
        {
            get
            {
                // While disconnected, reading gives false and writing is ignored.
                if (!IsProjectConnected) return false;
                return (MW.GetHexMode(MiddlewareClient, MiddlewareProject) != 0);
            }
            set
            {
                if (!IsProjectConnected) return;
                MW.SetHexMode(MiddlewareClient, MiddlewareProject, value ? 1u : 0u);
            }
        }

        public bool DecMode
        {
            get
            {
                // Simply the inverse of HexMode, so DecMode reads true while disconnected.
                return !HexMode;
            }
            set
            {
                HexMode = !value;
            }
        }
        #endregion

        #region IXmlSerializers

        public XmlSchema GetSchema()
        {
            // this is not used now
            return null;
        }

        /// <summary>
        /// For an IXmlSerializable type, the serializer writes the outer element, so WriteXml
        /// writes only the children while ReadXml must also consume the wrapper: "ProjectModel" at
        /// the root, the property's name where a project is a member of another object. Only Name
        /// and Folder are restored. The project is not opened.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            // ReadStartElement checks each name, so ProjectName must come before ProjectPath, the
            // order WriteXml produces.
            reader.ReadStartElement(ProjectNameTag);
            Name = reader.ReadString();
            reader.ReadEndElement();
            reader.ReadStartElement(ProjectPathTag);
            Folder = reader.ReadString();
            reader.ReadEndElement();
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes Name and then Folder, the order ReadXml expects.
            writer.WriteStartElement(ProjectNameTag);
            writer.WriteString(Name);
            writer.WriteEndElement();
            writer.WriteStartElement(ProjectPathTag);
            writer.WriteString(Folder);
            writer.WriteEndElement();
        }

        #endregion

        #region Global configurations
        private static string GetCpoFilePath(string folder)
        {
            // appli.cpo holds the build options as text: [GROUP] header lines, each followed by
            // KEY=VALUE lines.
            return System.IO.Path.Combine(folder, "appli.cpo");
        }

        public static string GetCpoFilePathEx(string folder)
        {
            string cpo = GetCpoFilePath(folder);
            // Clears a read-only attribute before returning the path, because the option writers
            // rewrite the file.
            RemoveReadOnlyAttribute(cpo);
            return cpo;
        }

        /// <summary>
        /// When the file is read-only, all its attributes are replaced by Archive, not just the
        /// read-only bit. Returns true for any existing file unless setting the attributes throws.
        /// </summary>
        public static bool RemoveReadOnlyAttribute(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                if ((File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(path, FileAttributes.Archive);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Recursively sets the folder, its files and its subfolders to Normal. The first exception
        /// stops the walk and returns false, leaving later entries unchanged.
        /// </summary>
        public static bool RemoveReadOnlyAttribute(DirectoryInfo parentDirectory)
        {
            if (parentDirectory == null)
            {
                return false;
            }
            try
            {
                parentDirectory.Attributes = FileAttributes.Normal;
                foreach (FileInfo setFile in parentDirectory.GetFiles())
                {
                    setFile.Attributes = FileAttributes.Normal;
                }
                foreach (DirectoryInfo sub in parentDirectory.GetDirectories())
                {
                    RemoveReadOnlyAttribute(sub);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Every line is upper-cased as it is written, which is why all lookups in these helpers
        /// compare against upper-case keys. Any exception returns false.
        /// </summary>
        public static bool SetAllProjectFileParameters(string file, ArrayList lines)
        {
            try
            {
                FileHelper.MakeBackup(file, true);
                StreamWriter sw = new StreamWriter(file);
                foreach (string line in lines)
                {
                    sw.WriteLine(line.ToUpper());
                }
                sw.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool SetAllProjectParameters(string folder, ArrayList lines)
        {
            return SetAllProjectFileParameters(GetCpoFilePathEx(folder), lines);
        }

        /// <summary>
        /// Every line is also upper-cased on reading, so keys and values come back in upper case
        /// whatever the file holds. A missing file gives false with lines null.
        /// </summary>
        public static bool GetAllProjectFileParameters(string file, out ArrayList lines)
        {
            if (!File.Exists(file))
            {
                lines = null;
                return false;
            }
            lines = new ArrayList();
            StreamReader sr = new StreamReader(file);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                lines.Add(line.ToUpper());
            }
            sr.Close();
            return true;
        }

        public static bool GetAllProjectParameters(string folder, out ArrayList lines)
        {
            return GetAllProjectFileParameters(GetCpoFilePathEx(folder), out lines);
        }

        /// <summary>
        /// Lookup without a group: the first line starting with param, compared case-sensitively,
        /// in any section. For example, param "DEBUG=" and the line "DEBUG=ON" give "ON".
        /// </summary>
        public static string GetProjectFileParameter(string file, string param)
        {
            ArrayList lines;
            if (!GetAllProjectFileParameters(file, out lines))
            {
                return String.Empty;
            }
            foreach (var line in from string line in lines where line.IndexOf(param, StringComparison.Ordinal) == 0 select line)
            {
                return line.Substring(param.Length);
            }
            return String.Empty;
        }

        public static string GetProjectParameter(string folder, string param)
        {
            return GetProjectFileParameter(GetCpoFilePathEx(folder), param);
        }

        /// <summary>
        /// Finds the first line that starts with the group, then the first later line that starts
        /// with param. The search continues past the next group header, so a key from a following
        /// section can be returned.
        /// </summary>
        public static string GetProjectFileParameter(string file, string group, string param)
        {
            group = group.ToUpper();
            param = param.ToUpper();
            ArrayList lines;
            if (!GetAllProjectFileParameters(file, out lines))
            {
                return String.Empty;
            }
            int ptr = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i] as string;
                if (line != null && line.IndexOf(group, StringComparison.Ordinal) == 0)
                {
                    ptr = i;
                    break;
                }
            }
            if (ptr == -1)
            {
                return String.Empty;
            }
            for (int i = ptr + 1; i < lines.Count; i++)
            {
                var line = lines[i] as string;
                if (line != null && line.IndexOf(param, StringComparison.Ordinal) == 0)
                {
                    return line.Substring(param.Length);
                }
            }
            return String.Empty; 
        }

        public static string GetProjectParameter(string folder, string group, string param)
        {
            return GetProjectFileParameter(GetCpoFilePathEx(folder), group, param);
        }

        /// <summary>
        /// Overwrites the first line anywhere in the file that starts with param. Otherwise the
        /// entry is inserted right after the group header; if the header is missing, a blank line,
        /// the header and the entry are appended. Example: adding CTSEG= with value on to a file
        /// without [OPTIONS] appends "", "[OPTIONS]" and "CTSEG=ON".
        /// </summary>
        public static bool AddProjectFileParameter(string file, string group, string param, string value)
        {
            group = group.ToUpper();
            param = param.ToUpper();
            value = value.ToUpper();
            ArrayList lines;
            if (!GetAllProjectFileParameters(file, out lines))
            {
                return false;
            }
            bool found = false;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i] as string;
                if (line != null && line.IndexOf(param, StringComparison.Ordinal) == 0)
                {
                    lines[i] = param + value;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    var line = lines[i] as string;
                    if (line != null && line.IndexOf(group, StringComparison.Ordinal) == 0)
                    {
                        lines.Insert(i + 1, param + value);
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                lines.Add("");
                lines.Add(group);
                lines.Add(param + value);
            }
            return SetAllProjectFileParameters(file, lines);
        }

        public static bool AddProjectParameter(string folder, string group, string param, string value)
        {
            return AddProjectFileParameter(GetCpoFilePathEx(folder), group, param, value);
        }

        /// <summary>
        /// Rewrites the file in place, keeping every line that does not start with the upper-cased
        /// param. FileHelper.MakeBackup is not called on this path.
        /// </summary>
        public static bool RemoveProjectFileParameter(string file, string param)
        {
            param = param.ToUpper();
            ArrayList lines;
            if (!GetAllProjectFileParameters(file, out lines))
            {
                return false;
            }
            bool result = true;
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(file);
                foreach (var line in from object l in lines select l as string into line where line == null || line.IndexOf(param, StringComparison.Ordinal) != 0 select line)
                {
                    sw.WriteLine(line);
                }
                sw.Flush();
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (sw != null) sw.Close();
            }
            return result;
        }

        public static bool RemoveProjectParameter(string folder, string param)
        {
            return RemoveProjectFileParameter(GetCpoFilePathEx(folder), param);
        }

        /// <summary>
        /// Group-aware upsert. A missing group is appended together with the entry. Otherwise the
        /// first line after the header that starts with param is replaced, or the entry is inserted
        /// directly below the header. Like GetProjectFileParameter, the param search runs past
        /// later headers.
        /// </summary>
        public static bool ResetProjectFileParameter(string file, string group, string param, string value)
        {
            group = group.ToUpper();
            param = param.ToUpper();
            value = value.ToUpper();
            ArrayList lines;
            if (!GetAllProjectFileParameters(file, out lines))
            {
                return false;
            }
            int ptrG = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i] as string;
                if (line != null && line.IndexOf(group, StringComparison.Ordinal) == 0)
                {
                    ptrG = i;
                    break;
                }
            }
            // -1 => no this group and no this param
            if (ptrG == -1)
            {
                // make a new group
                lines.Add("");
                lines.Add(group);
                lines.Add(param + value);
            }
            else
            {
                // yes - a correct group
                // now group+param
                bool found = false;
                for (int i = ptrG + 1; i < lines.Count; i++)
                {
                    var line = lines[i] as string;
                    if (line != null && line.IndexOf(param, StringComparison.Ordinal) == 0)
                    {
                        lines[i] = param + value;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // Both branches place the entry right after the header; Add covers a header on
                    // the last line.
                    if (lines.Count > ptrG + 1)
                    {
                        // insert
                        lines.Insert(ptrG + 1, param + value);
                    }
                    else
                    {
                        // add
                        lines.Add(param + value);
                    }
                }
            }
            return SetAllProjectFileParameters(file, lines);
        }

        public static bool ResetProjectParameter(string folder, string group, string param, string value)
        {
            return ResetProjectFileParameter(GetCpoFilePathEx(folder), group, param, value);
        }

        public static ProjectConfiguration GetProjectParameterConfiguration(string folder)
        {
            // Only DEBUG=ON reads as Debug, searched without a group; a missing file or key reads
            // as Release.
            string value = GetProjectParameter(folder, "DEBUG=");
            return String.Compare(value, "ON", StringComparison.OrdinalIgnoreCase) == 0 ? ProjectConfiguration.Debug : ProjectConfiguration.Release;
        }

        public static bool ResetProjectParameterConfiguration(string folder, ProjectConfiguration config)
        {
            string debugOn = (config == ProjectConfiguration.Debug ? "ON" : "OFF");
            // Writes all six options as ON or OFF under [OPTIONS]. && stops at the first failed
            // write and leaves the remaining options unchanged.
            return ResetProjectParameter(folder, "[OPTIONS]", "DEBUG=", debugOn)
                && ResetProjectParameter(folder, "[OPTIONS]", "TRACE=", debugOn)
                && ResetProjectParameter(folder, "[OPTIONS]", "TRACETIME=", debugOn)
                && ResetProjectParameter(folder, "[OPTIONS]", "MWLOG=", debugOn)
                && ResetProjectParameter(folder, "[OPTIONS]", "TRACEPOUSIZE=", debugOn)
                && ResetProjectParameter(folder, "[OPTIONS]", "WARNING=", debugOn);
        }

        public static bool ResetProjectParameterPrefixError(string folder)
        {
            return ResetProjectParameter(folder, "[OPTIONS]", "PREFIXERRORS=", "ON");
        }
        public static RuntimeSystemType GetProjectParameterRuntimeSystemType(string folder)
        {
            // Only the value ON in the [TARGETCODE] endian flag means big-endian. The
            // little-endian branch below writes FALSE, which also reads as little-endian.
            string value = GetProjectParameter(folder, "[TARGETCODE]", "MOTOROLAENDIAN=");
            return String.Compare(value, "ON", StringComparison.OrdinalIgnoreCase) == 0 ? RuntimeSystemType.BigEndian : RuntimeSystemType.LittleEndian;
        }

        /// <summary>
        /// Rewrites six [TARGETCODE] entries for the chosen byte order and stops at the first
        /// failure. The suffix written matches what TargetCodeSuffix returns for the same order.
        /// </summary>
        public static bool ResetProjectParameterRuntimeSystemType(string folder, RuntimeSystemType runtimeSystemType)
        {
            if (runtimeSystemType != RuntimeSystemType.BigEndian)
            {
                return ResetProjectParameter(folder, "[TARGETCODE]", "TARGET=", "T5RTI")
                    && ResetProjectParameter(folder, "[TARGETCODE]", "SUFFIX=", TargetCodeSuffixIntel)
                    && ResetProjectParameter(folder, "[TARGETCODE]", "MOTOROLAENDIAN=", "FALSE")
                    && ResetProjectParameter(folder, "[TARGETCODE]", "T5STYLE=", "ON")
                    && ResetProjectParameter(folder, "[TARGETCODE]", "CONFIGNAME=", "T5RTI")
                    && ResetProjectParameter(folder, "[TARGETCODE]", "COMMENT=", "STRATON T5 RUNTIME (INTEL LIKE BYTE ORDERING)");
            }
            return ResetProjectParameter(folder, "[TARGETCODE]", "TARGET=", "T5RTM")
                && ResetProjectParameter(folder, "[TARGETCODE]", "SUFFIX=", TargetCodeSuffixMotorola)
                && ResetProjectParameter(folder, "[TARGETCODE]", "MOTOROLAENDIAN=", "ON")
                && ResetProjectParameter(folder, "[TARGETCODE]", "T5STYLE=", "ON")
                && ResetProjectParameter(folder, "[TARGETCODE]", "CONFIGNAME=", "T5RTM")
                && ResetProjectParameter(folder, "[TARGETCODE]", "COMMENT=", "STRATON T5 RUNTIME (MOTOROLA LIKE BYTE ORDERING)");
        }

        public static bool GetProjectParameterSeparateSegmentUsing(string folder)
        {
            // CTSEG=ON under [OPTIONS] means separate segments; anything else, including a missing
            // key, reads as false.
            string value = GetProjectParameter(folder, "[OPTIONS]", "CTSEG=");
            return String.Compare(value, "ON", StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool ResetProjectParameterSeparateSegmentUsing(string folder, bool val)
        {
            return ResetProjectParameter(folder, "[OPTIONS]", "CTSEG=", val ? "ON" : "OFF");
        }

        public static bool GetProjectParameterSyntaxExtensionFB(string folder)
        {
            // CFBFORMALCT=ON under [OPTIONS] turns the extension on; anything else reads as false.
            string value = GetProjectParameter(folder, "[OPTIONS]", "CFBFORMALCT=");
            return String.Compare(value, "ON", StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool ResetProjectParameterSyntaxExtensionFB(string folder, bool val)
        {
            return ResetProjectParameter(folder, "[OPTIONS]", "CFBFORMALCT=", val ? "ON" : "OFF");
        }

        public static bool ResetProjectParametersForRelease(string folder, RuntimeSystemType runtimeSystemType)
        {
            // Release preset, applied in order and stopping at the first failure: the given byte
            // order, Release options, separate segments on, syntax extension on.
            return ResetProjectParameterRuntimeSystemType(folder, runtimeSystemType)
                   && ResetProjectParameterConfiguration(folder, ProjectConfiguration.Release)
                   && ResetProjectParameterSeparateSegmentUsing(folder, true)
                   && ResetProjectParameterSyntaxExtensionFB(folder, true);
        }
        #endregion

        #region Extended parameters
        protected string XpoFilePath
        {
            // appli.xpo uses the same group and KEY=VALUE layout as appli.cpo and is parsed with
            // the same helpers.
            get { return System.IO.Path.Combine(Folder, "appli.xpo"); }
        }

        public string GetXpoFilePath()
        {
            string xpo = XpoFilePath;
            RemoveReadOnlyAttribute(xpo);
            return xpo;
        }

        protected bool GetXpoFileParam(string paramGrp, string paramName)
        {
            // ON, YES or TRUE, ignoring case, read as true; an empty value or anything else reads
            // as false.
            string value = ProjectModel.GetProjectFileParameter(GetXpoFilePath(), paramGrp, paramName);
            if (String.IsNullOrEmpty(value))
            {
                return false;
            }
            return (String.Compare(value, "ON", StringComparison.InvariantCultureIgnoreCase) == 0) ||
                   (String.Compare(value, "YES", StringComparison.InvariantCultureIgnoreCase) == 0) ||
                   (String.Compare(value, "TRUE", StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// When the file does not exist, it is created holding just the group header and the entry;
        /// otherwise the entry is upserted through ResetProjectFileParameter.
        /// </summary>
        protected void SetXpoFileParam(string paramGrp, string paramName, bool value)
        {
            string setValue = value ? "ON" : "OFF";
            string xpo = GetXpoFilePath();
            
            if (File.Exists(xpo))
            {
                ProjectModel.ResetProjectFileParameter(xpo, paramGrp, paramName, setValue);
            }
            else
            {
                FileHelper.CreateTextFile(xpo, String.Format("{0}\n{1}{2}", paramGrp, paramName, setValue), true);
            }
        }

        public bool LoadRetainVariables
        {
            get { return GetXpoFileParam("[OPTIONS]", "LOADRETAINVARS="); }
            set { SetXpoFileParam("[OPTIONS]", "LOADRETAINVARS=", value); }
        }

        public bool CycleSteppingMode
        {
            get { return GetXpoFileParam("[OPTIONS]", "STEPPINGMODE="); }
            set { SetXpoFileParam("[OPTIONS]", "STEPPINGMODE=", value); }
        }
        #endregion

        #region Object overrides
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            ProjectModel proj = (ProjectModel)obj;
            // Two projects are equal when FileHelper.IsSameFolders accepts their folders; names
            // and handles do not matter.
            return FileHelper.IsSameFolders(Folder, proj.Folder);
        }

        public override int GetHashCode()
        {
            // Hash of the Folder string; an empty or null folder hashes to 0.
            return !String.IsNullOrEmpty(Folder) ? Folder.GetHashCode() : 0;
        }

        public static bool operator == (ProjectModel objA, ProjectModel objB)
        {
            // The static object.Equals tests for null without recursing into this operator.
            if (Equals(objA, null) && Equals(objB, null))
            {
                return true;
            }
            if (Equals(objA, null) || Equals(objB, null))
            {
                return false;
            }
            return objA.Equals(objB);
        }

        public static bool operator != (ProjectModel objA, ProjectModel objB)
        {
            return !(objA == objB);
        }

        public static implicit operator ProjectContainer(ProjectModel obj)
        {
            // Wraps the project together with its name; null maps to null.
            if (obj != null)
            {
                return new ProjectContainer(obj.Name, obj);
            }
            return null;
        }
        #endregion

        #region Editor context
        public IEditorContext EditorContext { get; set; }

        public FolderModel FolderContext
        {
            get
            {
                return folderContext != null && folderContext.IsAlive ? folderContext.Target as FolderModel : null;
            }
            // The setter retargets an existing WeakReference, or creates one on first use.
            set
            {
                if (folderContext != null)
                {
                    folderContext.Target = value;
                }
                else
                {
                    folderContext = new WeakReference(value);
                }
            }
        }
        #endregion

        #region Library
        /// <summary>
        /// ValidateProjectName enforces this limit, so a 16-character name is rejected.
        /// </summary>
        public static readonly int MaxProjectNameLength = 15;
        public static readonly int MaxPouNameLength = 127;
        public static readonly int MaxVariableNameLength = 254;
        /// <summary>
        /// ID 1 gives MsgDB 16386 and MsgMW 16387. IsMsgDB, IsMsgMW and GetProjectID rely on this
        /// even and odd split.
        /// </summary>
        public uint MsgDB { get { return BaseMessageDB + ID * 2; } }
        public uint MsgMW { get { return BaseMessageMW + ID * 2; } }
        /// <summary>
        /// Constant 1, used as the loop ID for breakpoint and call-stack subscriptions and queries.
        /// </summary>
        public uint FirstLoopID { get { return 1U; } }

        #endregion

        #region Static

        public static bool IsMsgDB(uint msg)
        {
            // Only parity decides, so any even number counts, even one outside the range of
            // project messages.
            return (msg % 2 == 0);
        }

        public static bool IsMsgMW(uint msg)
        {
            return (msg % 2 == 1);
        }

        public static uint GetProjectID(uint msg)
        {
            // Inverts MsgDB and MsgMW: 16390 is even, so (16390 - 16384) / 2 = 3; 16391 is odd, so
            // (16391 - 16385) / 2 = 3. The arithmetic is unsigned, so a message below the base
            // wraps around.
            return (msg % 2 == 0 ? (msg - BaseMessageDB) / 2 : (msg - BaseMessageMW) / 2);
        }

        public static uint GetProjectID(uint msg, out bool isMsgDB)
        {
            if (msg % 2 == 0)
            {
                isMsgDB = true;
                return (msg - BaseMessageDB) / 2;
            }
            isMsgDB = false;
            return (msg - BaseMessageMW) / 2;
        }
        #endregion

        #region Log

        public void Print(string message)
        {
            // Logging is skipped silently when there is no log helper.
            if (loger == null) return;
            loger.Print(message);
        }

        public void PrintIf(bool condition, string message)
        {
            if (loger == null) return;
            loger.PrintIf(condition, message);
        }

        public void PrintStatus()
        {
            Print(ParseStatus());
        }
        #endregion

        #region Log
        public List<string> GetLog()
        {
            return loger == null ? null : loger.Read();
        }
        #endregion

        #region SFC Grid
        /// <summary>
        /// Returns true when the project has any SFCGRID programs and, unless showError is false,
        /// shows a warning listing them. project must not be null.
        /// </summary>
        public static bool ContainsSFCGridPrograms(ProjectModel project, bool showError = true)
        {
            if (project.Programs == null)
            {
                return false;
            }
            Programs sfcgPrograms = project.Programs.SelectByLanguage(ProgramLanguage.SFCGRID);
            if (sfcgPrograms == null || sfcgPrograms.Count==0)
            {
                return false;
            }
            if (showError)
            {
                ErrorHelper.ShowWarningMessage(ErrorHelper.IdSFCGridProgram, sfcgPrograms.ToString());
            }
            return true;
        }
        #endregion

    }
}

namespace SyreLio.GmasIEC61131Programming.Model {
    ///<summary> Used for error reporting when a project is loaded </summary>
    public class ProjectLoadingError {
        /// <summary>
        /// The checks run in order and stop at the first problem, so ErrorID names the first
        /// failure: missing folder, missing appli.k5p, invalid folder name, read-only file, no
        /// access rights, then missing libraries. For example, a read-only project that also lacks
        /// a library reports only ReadOnlyFile.
        /// </summary>
        public ProjectLoadingError (string folder) {
            ProjectFolder = folder;
            var dir = new DirectoryInfo (ProjectFolder);
            if (!dir.Exists) {
                ErrorText = string.Format (Properties.Resources.Model_X_is_not_a_valid_directory, folder);
                ErrorID = ID.InvalidFolder;
                return;
            }

            ProjectFile = Path.Combine (ProjectFolder, "appli.k5p");
            if (!File.Exists (ProjectFile)) {
                ErrorText = string.Format (Properties.Resources.Model_X_is_not_a_valid_file, ProjectFile);
                ErrorID = ID.InvalidFile;
                return;
            }

            ProjectName = dir.Name;
            string errorMessage;
            if (!ProjectModel.ValidateProjectName (ProjectName, out errorMessage)) {
                ErrorText = errorMessage;
                ErrorID = ID.InvalidName;
                return;
            }

            if ((File.GetAttributes (ProjectFile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                ErrorText = string.Format (Properties.Resources.Model_File_is_read_only, ProjectFile);
                ErrorID = ID.ReadOnlyFile;
                return;
            }

            if (!FileHelper.HasAccessRightsToFile (ProjectFile)) {
                ErrorText = string.Format (Properties.Resources.Model_Insufficient_access_rights_for_using_file, ProjectFile);
                ErrorID = ID.InaccessibleFile;
                return;
            }

            var libraries = ProjectModel.GetMissingLibraries (ProjectFolder);
            if (libraries != null && libraries.Count > 0) {
                // The text starts with the singular or plural word and the project name, followed
                // by the missing library names joined by ", ".
                ErrorText = string.Format (Properties.Resources.Model_Missing_for_project, libraries.Count == 1 ? Properties.Resources.Model_library : Properties.Resources.Model_libraries, ProjectName);
                bool doneOnce = true;
                foreach (var library in libraries) {
                    if (doneOnce) {
                        doneOnce = false;
                        ErrorText += library.Key;
                    }
                    else {
                        ErrorText += ", " + library.Key;
                    }
                }
                ErrorID = ID.NumberOfMissingLibraries;
                return;
            }

            ErrorID = ID.NoError;
        }

        /// <summary> Returns the error text </summary>
        public override string ToString () {
            return ErrorText;
        }

        /// <summary> Defines the error ID of the project </summary>
        public ID ErrorID { get; set; }

        /// <summary> Defines the text of the error of the project </summary>
        public string ErrorText { get; set; }

        /// <summary> Defines the folder of the project </summary>
        public string ProjectFolder { get; set; }

        /// <summary> Defines the exeution file of the project </summary>
        public string ProjectFile { get; set; }

        /// <summary> Defines the name of the project </summary>
        public string ProjectName { get; set; }

        /// <summary> Check if the project can be opened </summary>
        public bool IsOK => ErrorID == ID.NoError;

        /// <summary> Check if the project IsReadOnlyOrInaccessible or HasNumberOfMissingLibraries </summary>
        public bool IsExists => IsReadOnlyOrInaccessible || HasNumberOfMissingLibraries;

        /// <summary> Check if the project file is read-only or inaccessible </summary>
        public bool IsReadOnlyOrInaccessible => IsReadOnly || IsInaccessible;

        /// <summary> Check if the project IsReadOnly == true </summary>
        public bool IsReadOnly => ErrorID == ID.ReadOnlyFile;

        /// <summary> Check if the project IsInaccessible == true </summary>
        public bool IsInaccessible => ErrorID == ID.InaccessibleFile;

        /// <summary> Check if the project has NumberOfMissingLibraries == true </summary>
        public bool HasNumberOfMissingLibraries => ErrorID == ID.NumberOfMissingLibraries;

        /// <summary> Defines the error ID of the project </summary>
        public enum ID {

            ///<summary> Defining specific error type </summary>
            NoError = 0,

            ///<summary> Defining specific error type </summary>
            InvalidFolder = 1,

            ///<summary> Defining specific error type </summary>
            InvalidFile = 2,

            ///<summary> Defining specific error type </summary>
            InvalidName = 3,

            ///<summary> Defining specific error type </summary>
            ReadOnlyFile = 4,

            ///<summary> Defining specific error type </summary>
            InaccessibleFile = 5,

            ///<summary> Defining specific error type </summary>
            NumberOfMissingLibraries = 6
        }
    }

    ///<summary> Generic list of the project loading error </summary>
    public class ProjectLoadingErrorCollection : List<ProjectLoadingError> {

        ///<summary> Check the project existance </summary>
        public bool CheckProject (string folder) {
            // Returns true when the folder can still be used, that is with no error or with only
            // missing libraries. Every result other than NoError is added to the collection.
            var error = new ProjectLoadingError (folder);
            if (error.IsOK) return true;

            Add (error);
            return error.HasNumberOfMissingLibraries;
        }

        ///<summary> Returns projects only which cannot be opened </summary>
        public ProjectLoadingErrorCollection CannotBeOpened () {
            var errors = new ProjectLoadingErrorCollection ();
            // Keeps the errors that are neither read-only or inaccessible nor missing-library
            // ones, which leaves invalid folder, file and name errors.
            errors.AddRange (this.Where (error => !error.IsExists));
            return errors;
        }

        ///<summary> Returns projects only which can be opened </summary>
        public ProjectLoadingErrorCollection CanBeOpened () {
            var errors = new ProjectLoadingErrorCollection ();
            errors.AddRange (this.Where (error => error.IsExists));
            return errors;
        }

        ///<summary> Returns only read-only or inaccessible projects </summary>
        public ProjectLoadingErrorCollection ReadOnly () {
            var errors = new ProjectLoadingErrorCollection ();
            errors.AddRange (this.Where (error => error.IsReadOnlyOrInaccessible));
            return errors;
        }
    }
}
namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors {
    using System.ComponentModel;
    using SyreLio.Core.UI.DynamicProperty;

    ///<summary> Project group dynamic editor </summary>
    public class ProjectGroupsTypeEditor : DropDownUITypeEditor {
        /// <summary>
        /// Lists the name of every variable group of the context's project, then selects value when
        /// it matches an item. Returns false when there is no project.
        /// </summary>
        protected override bool FillListBoxItems (ListBox listBox, ITypeDescriptorContext context, object value) {
            var container = context.Instance as IProjectContainer;
            if (container == null || container.Project == null) return false;

            var nbGroup = DBSrv.GetNbGroup (container.Project.DatabaseClient, container.Project.DatabaseProject);
            // The group count sizes the array handed to GetGroups.
            var groups = new uint[nbGroup];
            DBSrv.GetGroups (container.Project.DatabaseClient, container.Project.DatabaseProject, groups);
            for (uint index = 0; index < nbGroup; index++) {
                uint set = 0, enable = 0, sort = 0, type = 0, nb = 0;
                var description = Marshal.PtrToStringAnsi (DBSrv.GetGroupDesc (container.Project.DatabaseClient, container.Project.DatabaseProject, groups[index], ref set, ref enable, ref sort, ref type, ref nb));
                if (!string.IsNullOrEmpty (description)) {
                    listBox.Items.Add (description);
                }
            }

            listBox.SelectedItem = value;
            return true;
        }

        protected override object PrepareValidReturnValue (ListBox listBox, ITypeDescriptorContext context, object value) {
            if (listBox.SelectedItems.Count > 0) {
                value = listBox.SelectedItems[0];
            }
            // Falls back to "(Global)" when nothing is selected and the incoming value is null.
            return value ?? "(Global)";
        }

        protected override object PrepareInvalidReturnValue (ITypeDescriptorContext context, object value) {
            return value ?? "(Global)";
        }
    }
}
