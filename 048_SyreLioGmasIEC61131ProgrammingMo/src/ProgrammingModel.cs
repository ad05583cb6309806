using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreLio.Core.Model;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Helper.XML;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model.Properties;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// The IEC 61131 programming tool: the loaded projects and the active one, the links between
    /// projects and the workspace's controllers, the editor layout, and the events through which
    /// the editors, trees, output and ribbons follow it. A model event carries its parameters as
    /// { event type, this model, active project[, payload] }. The engine's notifications reach it
    /// through a hidden window (<see cref="ProgrammingControl"/>), whose thread cross-thread calls
    /// run on.
    /// </summary>
    public class ProgrammingModel : ToolModel, IProgrammingModelEventPublisher, IActiveProjectOwner, IOutputOwner
    {
        #region Constants

        /// <summary>
        /// Prefix of the help keys of the IEC 61131 topics.
        /// </summary>
        public const string HelpKeyPrefix = "IEC_";

        /// <summary>
        /// The file, in a controller's folder of the workspace, that holds the folder of the
        /// project linked to it.
        /// </summary>
        public const string LinkedProjectFileName = "GmasIEC61131Project.xml";

        #endregion

        #region Data Members

        private ProgrammingControl control;
        private ProgrammingLayoutModel layoutModel;
        private string layoutWorkspaceKey;
        private readonly Dictionary<string, string> linksToTargets = new Dictionary<string, string>();
        private string linksWorkspaceKey;
        private bool projectsLoaded;
        private string loadSaveFile;
        private readonly List<string> unsavedFiles = new List<string>();
        private readonly RuntimeStatusThread runtimeStatusThread = new RuntimeStatusThread();
        private GmasIECProgrammingToolSettingsModel settingsModel;

        #endregion

        #region Constructors

        public ProgrammingModel()
        {
            Projects = new ProjectsCollection();
            ProjectsLoadingErrors = new ProjectLoadingErrorCollection();
        }

        #endregion

        #region Events

        /// <summary>
        /// A model event; its arguments carry the parameters.
        /// </summary>
        public event EventHandler<ProgrammingEventArgs> ProgrammingModelEvent;

        public event EventHandler ActiveProjectChanged;

        /// <summary>
        /// The libraries of a project changed.
        /// </summary>
        public event EventHandler LibrariesEvent;

        /// <summary>
        /// A database notification about programs, types or variables; its arguments are
        /// <see cref="DatabaseEventArgs"/>.
        /// </summary>
        public event EventHandler ProgramsEvent;

        #endregion

        #region Properties

        /// <summary>
        /// The workspace the tool works in.
        /// </summary>
        public WorkspaceModel Workspace
        {
            get { return MainModel.Instance.Workspace; }
        }

        /// <summary>
        /// The editor layout, kept in the workspace's configuration folder; read again when another
        /// workspace is loaded.
        /// </summary>
        public ProgrammingLayoutModel LayoutModel
        {
            get
            {
                string key = WorkspaceKey;
                if (layoutModel == null || !string.Equals(layoutWorkspaceKey, key, StringComparison.InvariantCultureIgnoreCase))
                {
                    layoutWorkspaceKey = key;
                    layoutModel = new ProgrammingLayoutModel(this);
                }
                return layoutModel;
            }
        }

        public ProjectsCollection Projects { get; private set; }

        /// <summary>
        /// The projects of the list that could not be opened as they are.
        /// </summary>
        public ProjectLoadingErrorCollection ProjectsLoadingErrors { get; set; }

        public string[] ProjectsNameList
        {
            get { return Projects.Keys.ToArray(); }
        }

        public ProjectModel ActiveProject
        {
            get { return Projects.ActiveProject; }
            set
            {
                if (Projects.ActiveProject == value)
                {
                    return;
                }
                Projects.SetProjectAsActive(value);
                SaveProjectsList();
                OnActiveProjectChanged();
            }
        }

        public string ActiveProjectName
        {
            get { return Projects.ActiveProjectName; }
            set { ActiveProject = Projects.GetProject(value); }
        }

        /// <summary>
        /// The window that receives the engine's notifications; it is created on first use, on the
        /// calling (UI) thread.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if (control == null)
                {
                    control = new ProgrammingControl(this);
                }
                return control.Handle;
            }
        }

        /// <summary>
        /// The build output window, which the compiler writes to.
        /// </summary>
        public IntPtr OutputBuildHandle { get; set; }

        /// <summary>
        /// The runtime output window.
        /// </summary>
        public IntPtr OutputRuntimeHandle { get; set; }

        /// <summary>
        /// While true, the database notifications about programs are not passed on (a command is
        /// making many changes at once and announces them itself afterwards).
        /// </summary>
        public bool PauseDBEvents { get; set; }

        /// <summary>
        /// Target name → folder of the project linked to it.
        /// </summary>
        public Dictionary<string, string> LinksToTargets
        {
            get
            {
                if (!string.Equals(linksWorkspaceKey, WorkspaceKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    LoadLinksToTargets();
                }
                return linksToTargets;
            }
        }

        public override ToolSettingsModel SettingsModel
        {
            get
            {
                if (settingsModel == null)
                {
                    SettingsModel settings = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (settings.ToolSettings.ContainsKey(ID))
                    {
                        settingsModel = settings.ToolSettings[ID] as GmasIECProgrammingToolSettingsModel;
                    }
                    if (settingsModel == null)
                    {
                        settingsModel = new GmasIECProgrammingToolSettingsModel();
                        settingsModel.ResetFolders(settings.UserFilesSettings);
                        settings.ToolSettings[ID] = settingsModel;
                    }
                }
                return settingsModel;
            }
            set { settingsModel = value as GmasIECProgrammingToolSettingsModel; }
        }

        /// <summary>
        /// The path of the relevant workspace, empty without one.
        /// </summary>
        private string WorkspaceKey
        {
            get { return Workspace.IsRelevant() ? Workspace.Path : string.Empty; }
        }

        #endregion

        #region Tool

        /// <summary>
        /// The first activation loads the projects list; while active, the controllers' runtime
        /// status is followed.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            if (!projectsLoaded)
            {
                LoadProjects();
            }
            runtimeStatusThread.Start(this);
        }

        public override void Deactivate()
        {
            runtimeStatusThread.Abort(RuntimeStatusThread.LoopTimeout);
            base.Deactivate();
        }

        /// <summary>
        /// Asks the open editors which files are modified (they answer with AddUnsavedFile).
        /// </summary>
        public override List<FileModel> GetUnsavedFiles()
        {
            ResetUnsavedFiles();
            FireProgrammingModelEvent(ProgrammingModelEventType.CalculateUnsavedFiles);
            return unsavedFiles.Select(name => new FileModel { ToolModel = ID, FileName = name, CanBeSaved = true }).ToList();
        }

        public void AddUnsavedFile(string name)
        {
            if (!string.IsNullOrEmpty(name) && !unsavedFiles.Contains(name))
            {
                unsavedFiles.Add(name);
            }
        }

        public void ResetUnsavedFiles()
        {
            unsavedFiles.Clear();
        }

        #endregion

        #region Projects

        /// <summary>
        /// Reads the projects list file; its projects are opened on this model's window.
        /// </summary>
        public void LoadProjects()
        {
            Projects = ProjectsCollection.LoadFromW5L(this);
            projectsLoaded = true;
            UpdateTargetAddresses();
            OnActiveProjectChanged();
            FireBuildTree();
        }

        /// <summary>
        /// Writes the projects list file; only once the list has been read, so a partial list never
        /// replaces it.
        /// </summary>
        public bool SaveProjectsList()
        {
            return projectsLoaded && ProjectsCollection.SaveToW5L(Projects, this);
        }

        /// <summary>
        /// The projects list file: "Gallerex.W5L" in the IEC 61131 data folder.
        /// </summary>
        public string GetProjectsListFile()
        {
            return Path.Combine(FileHelper.IECProgrammingDataFolder(), "Gallerex.W5L");
        }

        public bool IsProjectsListFileExists()
        {
            return File.Exists(GetProjectsListFile());
        }

        public bool ContainsProject(string name)
        {
            return Projects.ContainsKey(name);
        }

        public bool ContainsProject(uint id)
        {
            return Projects.ContainsID(id);
        }

        public ProjectModel GetProjectByName(string name)
        {
            return Projects.GetProject(name);
        }

        public ProjectModel GetProjectByID(uint id)
        {
            return Projects[id];
        }

        /// <summary>
        /// Adds the project (a project of the same name is kept instead); the first project becomes
        /// the active one.
        /// </summary>
        public void AddProject(ProjectModel project, bool saveProjectsList = false)
        {
            if (project == null)
            {
                return;
            }

            Projects.Add(project);
            UpdateTargetAddresses();
            if (saveProjectsList)
            {
                SaveProjectsList();
            }
            if (Projects.SetFirstProjectAsActiveIfNeed() && ActiveProject == project)
            {
                OnActiveProjectChanged();
            }
            FireProgrammingModelEvent(ProgrammingModelEventType.ProjectCreated, project);
        }

        /// <summary>
        /// Opens the project in the folder and adds it; null when it cannot be opened or a project
        /// of that name is loaded already.
        /// </summary>
        public ProjectModel AddProjectFromDir(string folder, string comment = "")
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder) || ContainsProject(new DirectoryInfo(folder).Name))
            {
                return null;
            }

            var project = new ProjectModel(Handle, folder);
            if (!project.IsProjectOpened)
            {
                project.CloseProject();
                return null;
            }
            if (!string.IsNullOrEmpty(comment))
            {
                project.Comment = comment;
            }

            AddProject(project, true);
            return project;
        }

        /// <summary>
        /// Imports the project from its XML file into the folder and adds it; null when it cannot be
        /// imported or opened.
        /// </summary>
        public ProjectModel AddProjectFromXML(string folder, string xmlFile)
        {
            if (string.IsNullOrEmpty(folder) || ContainsProject(new DirectoryInfo(folder).Name))
            {
                return null;
            }

            var project = ProjectModel.ImportProjectFromXML(Handle, folder, xmlFile);
            if (project == null || !project.IsProjectOpened)
            {
                return null;
            }

            AddProject(project, true);
            return project;
        }

        /// <summary>
        /// Removes the project from the list (closing it on demand); when it was the active one, the
        /// first remaining project becomes active.
        /// </summary>
        public void RemProject(ProjectModel project, bool closeProject = false)
        {
            if (project == null)
            {
                return;
            }

            bool wasActive = ActiveProject == project;
            Projects.Remove(project);
            if (closeProject)
            {
                project.CloseProject();
            }
            if (wasActive)
            {
                Projects.SetFirstProjectAsActive();
            }
            SaveProjectsList();
            if (wasActive)
            {
                OnActiveProjectChanged();
            }
            if (Projects.Count == 0)
            {
                FireProgrammingModelEvent(ProgrammingModelEventType.LastProjectRemoved);
            }
        }

        public bool SetFirstProjectAsActive()
        {
            var old = ActiveProject;
            bool result = Projects.SetFirstProjectAsActive();
            SaveProjectsList();
            if (old != ActiveProject)
            {
                OnActiveProjectChanged();
            }
            return result;
        }

        /// <summary>
        /// Makes a loaded project the active one; false for a project that is not loaded.
        /// </summary>
        public bool SelectProject(ProjectModel project)
        {
            if (project == null || GetProjectByName(project.Name) != project)
            {
                return false;
            }
            ActiveProject = project;
            return true;
        }

        /// <summary>
        /// True when all the libraries of the project are present; each missing one is reported in
        /// the build output.
        /// </summary>
        public bool CheckMissingLibraries(ProjectModel project)
        {
            if (project == null)
            {
                return false;
            }

            var missing = ProjectModel.GetMissingLibraries(project.Folder);
            if (missing == null || missing.Count == 0)
            {
                return true;
            }

            foreach (var library in missing)
            {
                FireBuildOutputMessage(string.Format(Resources.Model_Missing_library, library.Key));
            }
            return false;
        }

        protected virtual void OnActiveProjectChanged()
        {
            var handler = ActiveProjectChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Load and save locations

        /// <summary>
        /// The folder projects are loaded from and saved to (the tool's settings), or the IEC 61131
        /// data folder.
        /// </summary>
        public string GetLoadSaveFolder()
        {
            string folder = SettingsModel.LoadSavePath;
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : FileHelper.IECProgrammingDataFolder();
        }

        public void SetLoadSaveFolder(string folder)
        {
            if (!string.IsNullOrEmpty(folder))
            {
                SettingsModel.LoadSavePath = folder;
            }
        }

        /// <summary>
        /// The folder that holds the project's folder.
        /// </summary>
        public void SetLoadSaveFolder(ProjectModel project)
        {
            if (project != null)
            {
                SetLoadSaveFolder(FileHelper.GetParentFolder(project.Folder));
            }
        }

        /// <summary>
        /// Remembers the last file loaded or saved.
        /// </summary>
        public void SetLoadSaveFile(string file)
        {
            loadSaveFile = file;
        }

        /// <summary>
        /// The folder of the last file loaded or saved, or the load/save folder.
        /// </summary>
        public string GetLoadSaveFileLocation()
        {
            string folder = string.IsNullOrEmpty(loadSaveFile) ? null : Path.GetDirectoryName(loadSaveFile);
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : GetLoadSaveFolder();
        }

        /// <summary>
        /// The last file loaded or saved when it has the extension, else a file named after the kind
        /// ("Program", "Project") with that extension in its folder.
        /// </summary>
        public string GetLoadSaveFileExt(string kind, string extension)
        {
            if (!string.IsNullOrEmpty(loadSaveFile) && string.Compare(Path.GetExtension(loadSaveFile), extension, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return loadSaveFile;
            }
            return Path.Combine(GetLoadSaveFileLocation(), kind + extension);
        }

        #endregion

        #region Links to targets

        /// <summary>
        /// The project linked to the target, among the loaded ones.
        /// </summary>
        public ProjectModel GetLinkedProject(ITargetModel target)
        {
            string folder;
            if (target == null || !LinksToTargets.TryGetValue(target.Name, out folder))
            {
                return null;
            }
            return Projects.Values.FirstOrDefault(project => FileHelper.IsSameFolders(project.Folder, folder));
        }

        /// <summary>
        /// The names of the targets linked to the project.
        /// </summary>
        public List<string> GetLinkedTargets(ProjectModel project)
        {
            return project == null
                ? new List<string>()
                : LinksToTargets.Where(link => FileHelper.IsSameFolders(link.Value, project.Folder)).Select(link => link.Key).ToList();
        }

        /// <summary>
        /// Every controller of the workspace, checked when it is linked to the project; null without
        /// a workspace.
        /// </summary>
        public CheckedStringCollection GetLinkedTargetsEx(ProjectModel project)
        {
            var targets = Workspace.GetGmasTargets();
            if (targets == null || project == null)
            {
                return null;
            }

            var linked = GetLinkedTargets(project);
            var result = new CheckedStringCollection();
            foreach (var name in targets.Keys)
            {
                result.Add(new CheckedString(name, linked.Contains(name)));
            }
            return result;
        }

        public void LinkProjectToTarget(string target, string projectFolder)
        {
            if (string.IsNullOrEmpty(target) || string.IsNullOrEmpty(projectFolder))
            {
                return;
            }
            LinksToTargets[target] = projectFolder;
            SaveLinksToTargets();
        }

        public void LinkProjectToTarget(string target, ProjectModel project)
        {
            if (project != null)
            {
                LinkProjectToTarget(target, project.Folder);
            }
        }

        public void LinkProjectToTarget(ITargetModel target, ProjectModel project)
        {
            if (target != null)
            {
                LinkProjectToTarget(target.Name, project);
            }
        }

        /// <summary>
        /// Links the project to the checked targets and unlinks it from the unchecked ones.
        /// </summary>
        public void LinkProjectToTarget(CheckedStringCollection targets, ProjectModel project)
        {
            if (targets == null || project == null)
            {
                return;
            }

            foreach (var target in targets)
            {
                string folder;
                if (target.IsChecked)
                {
                    LinksToTargets[target.Item] = project.Folder;
                }
                else if (LinksToTargets.TryGetValue(target.Item, out folder) && FileHelper.IsSameFolders(folder, project.Folder))
                {
                    LinksToTargets.Remove(target.Item);
                }
            }
            SaveLinksToTargets();
        }

        /// <summary>
        /// Links the folder to each target; the links are saved by SaveLinksToTargets.
        /// </summary>
        public void LinkProjectToTargets(IEnumerable<string> targets, string projectFolder)
        {
            if (targets == null || string.IsNullOrEmpty(projectFolder))
            {
                return;
            }
            foreach (var target in targets)
            {
                LinksToTargets[target] = projectFolder;
            }
            UpdateTargetAddresses();
        }

        public void UnlinkProjectFromTarget(string target, string projectFolder)
        {
            string folder;
            if (string.IsNullOrEmpty(target) || !LinksToTargets.TryGetValue(target, out folder) || !FileHelper.IsSameFolders(folder, projectFolder))
            {
                return;
            }
            LinksToTargets.Remove(target);
            SaveLinksToTargets();
        }

        public void UnlinkProjectFromTarget(ITargetModel target, ProjectModel project)
        {
            if (target != null && project != null)
            {
                UnlinkProjectFromTarget(target.Name, project.Folder);
            }
        }

        /// <summary>
        /// Removes every link of the project; the links are saved by SaveLinksToTargets.
        /// </summary>
        public void UnlinkProjectFromTargets(ProjectModel project)
        {
            foreach (var target in GetLinkedTargets(project))
            {
                LinksToTargets.Remove(target);
            }
            UpdateTargetAddresses();
        }

        /// <summary>
        /// Writes, for each controller of the workspace, the folder of its linked project into its
        /// folder of the workspace, or removes that file when it has none.
        /// </summary>
        public void SaveLinksToTargets()
        {
            var targets = Workspace.GetGmasTargets();
            if (targets != null)
            {
                string targetsFolder = Workspace.GetTargetsFolder(true);
                foreach (var name in targets.Keys)
                {
                    string file = Path.Combine(targetsFolder, name, LinkedProjectFileName);
                    string folder;
                    if (linksToTargets.TryGetValue(name, out folder))
                    {
                        FileHelper.CreateFolderIfNeed(Path.GetDirectoryName(file));
                        XmlSerializationHelper<string>.SerializeObject(folder, file);
                    }
                    else if (File.Exists(file))
                    {
                        FileHelper.DeleteFile(file);
                    }
                }
            }
            UpdateTargetAddresses();
        }

        /// <summary>
        /// Reads the links of the workspace's controllers; a link counts only while its folder
        /// holds a project.
        /// </summary>
        private void LoadLinksToTargets()
        {
            linksWorkspaceKey = WorkspaceKey;
            linksToTargets.Clear();
            var targets = Workspace.GetGmasTargets();
            if (targets != null)
            {
                string targetsFolder = Workspace.GetTargetsFolder(true);
                foreach (var name in targets.Keys)
                {
                    string file = Path.Combine(targetsFolder, name, LinkedProjectFileName);
                    string folder = File.Exists(file) ? XmlSerializationHelper<string>.DeserializeObject(file) : null;
                    if (!string.IsNullOrWhiteSpace(folder) && File.Exists(Path.Combine(folder, ProjectModel.ProjectFileName)))
                    {
                        linksToTargets[name] = folder;
                    }
                }
            }
            UpdateTargetAddresses();
        }

        /// <summary>
        /// A project that is not connected takes the address of the (first) target it is linked to,
        /// or none.
        /// </summary>
        private void UpdateTargetAddresses()
        {
            var targets = Workspace.GetGmasTargets();
            foreach (var project in Projects.Values.Where(project => !project.IsProjectConnected))
            {
                TargetModel target = null;
                string name = GetLinkedTargets(project).FirstOrDefault();
                if (name != null && targets != null)
                {
                    targets.TryGetValue(name, out target);
                }
                project.TargetAddress = target == null ? string.Empty : GetConnectionString(target);
            }
        }

        /// <summary>
        /// The address the engine connects to the target's runtime with: its IP address.
        /// </summary>
        public string GetConnectionString(ITargetModel target)
        {
            if (target == null || target.CommunicationInfo == null || target.CommunicationInfo.IpInfo == null || target.CommunicationInfo.IpInfo.Address == null)
            {
                return string.Empty;
            }
            return target.CommunicationInfo.IpInfo.Address.ToString();
        }

        /// <summary>
        /// The controller of the workspace at the project's target address.
        /// </summary>
        public TargetModel GetRelevantTargetByAddress(ProjectModel project)
        {
            var targets = Workspace.GetGmasTargets();
            if (project == null || string.IsNullOrEmpty(project.TargetAddress) || targets == null)
            {
                return null;
            }
            return targets.Values.FirstOrDefault(target => string.CompareOrdinal(GetConnectionString(target), project.TargetAddress) == 0);
        }

        #endregion

        #region Cross-thread calls

        /// <summary>
        /// Runs the action on the thread of this model's window, waiting for it when syncCall is
        /// set; directly when already there or when the window does not exist.
        /// </summary>
        public void CrossThreadCall(Action action, bool syncCall = true)
        {
            if (action == null)
            {
                return;
            }

            var owner = control;
            if (owner == null || !owner.IsHandleCreated || !owner.InvokeRequired)
            {
                action();
                return;
            }

            if (syncCall)
            {
                owner.Invoke(action);
            }
            else
            {
                owner.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Runs the action with this model as its argument.
        /// </summary>
        public void CrossThreadCall(Action<ProgrammingModel> action, bool syncCall = true)
        {
            CrossThreadCall(() => action(this), syncCall);
        }

        public void CrossThreadCall<T>(Action<T> action, T argument, bool syncCall = true)
        {
            CrossThreadCall(() => action(argument), syncCall);
        }

        public void CrossThreadCall<T1, T2>(Action<T1, T2> action, T1 argument1, T2 argument2, bool syncCall = true)
        {
            CrossThreadCall(() => action(argument1, argument2), syncCall);
        }

        #endregion

        #region Model events

        public void FireProgrammingModelEvent(object[] parameters)
        {
            var handler = ProgrammingModelEvent;
            if (handler != null)
            {
                handler(this, new ProgrammingEventArgs(parameters));
            }
        }

        /// <summary>
        /// Raises the event on the thread of this model's window (it may be called from a worker
        /// thread) and waits for its handlers.
        /// </summary>
        public void FireProgrammingModelEvent(ProgrammingModelEventType type, object context = null)
        {
            FireProgrammingModelEventCrossThread(type, context);
        }

        public void FireProgrammingModelEventCrossThread(object[] parameters, bool syncCall = true)
        {
            CrossThreadCall(() => FireProgrammingModelEvent(parameters), syncCall);
        }

        /// <summary>
        /// Raises { type, this model, active project } or, with a context, { type, this model,
        /// active project, context }.
        /// </summary>
        public void FireProgrammingModelEventCrossThread(ProgrammingModelEventType type, object context = null, bool syncCall = true)
        {
            FireProgrammingModelEventCrossThread(context == null
                ? new object[] { type, this, ActiveProject }
                : new object[] { type, this, ActiveProject, context }, syncCall);
        }

        /// <summary>
        /// True when there is no event in the parameters.
        /// </summary>
        public static bool IsProgrammingEventDataEmpty(object[] parameters)
        {
            return parameters == null || parameters.Length == 0 || !(parameters[0] is ProgrammingModelEventType);
        }

        public static ProgrammingModelEventType GetProgrammingEventType(object[] parameters)
        {
            return (ProgrammingModelEventType)parameters[0];
        }

        public void FireLibrariesEvent()
        {
            var handler = LibrariesEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Passes a database notification on, unless they are paused.
        /// </summary>
        public void FireProgramsEvent(uint wParam, uint lParam)
        {
            var handler = ProgramsEvent;
            if (PauseDBEvents || handler == null)
            {
                return;
            }
            handler(this, new DatabaseEventArgs(wParam, lParam));
        }

        public void FireProgramsEventCrossThread(uint wParam, uint lParam)
        {
            CrossThreadCall(() => FireProgramsEvent(wParam, lParam));
        }

        #region Output

        public void FireOutputMessage(string message)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.OutputMessage, message);
        }

        public void FireBuildOutputMessage(string message)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.BuildOutputMessage, message);
        }

        public void FireRuntimeOutputMessage(string message)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RuntimeOutputMessage, message);
        }

        public void FireClearOutputMessage()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ClearOutput);
        }

        public void FireOutputCrossRefMessage(string message)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.OutputCrossRefMessage, message);
        }

        public void FireOutputCrossRefClear()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.OutputCrossRefClear);
        }

        /// <summary>
        /// Selects a line of the cross references: a negative index selects the last one.
        /// </summary>
        public void FireOutputCrossRefSelect(int index)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.OutputCrossRefSelect, index);
        }

        public void FireOutputCrossRefNextLineMessage()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.OutputCrossRefNextLine);
        }

        public void FireOutputCrossRefPrevLineMessage()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.OutputCrossRefPrevLine);
        }

        #endregion

        #region Editors

        public void FireOpenProgramEditor(ProgramModel program)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.AddProgramEditor, program);
        }

        /// <summary>
        /// Opens the UDFB program's editor and selects the instance in it.
        /// </summary>
        public void FireOpenProgramEditor(ProgramModel program, string instance)
        {
            FireOpenProgramEditor(program);
            if (!string.IsNullOrEmpty(instance))
            {
                FireSelectUdfbInstance(new UDFBInstanceModel(instance, program));
            }
        }

        public void FireCloseProgramEditor(ProgramModel program)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.CloseProgramEditor, program);
        }

        public void FireCloseGraphicEditor(GraphicModel graphic)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.CloseGraphicEditor, graphic);
        }

        public void FireTemporaryCloseAllProjectEditors(ProjectModel project)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.TemporaryCloseAllProjectEditors, project);
        }

        public void FireCloseAllProjectEditors(ProjectModel project)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.CloseAllProjectEditors, project);
        }

        public void FireRestoreTemporaryClosedProjectEditors(ProjectModel project)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RestoreTemporaryClosedProjectEditors, project);
        }

        public void FireEditorCommand(EditorCommandArgv command)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.EditorCommand, command);
        }

        public void FireSaveFile(IProjectContainer file)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.SaveFile, file);
        }

        public void FireSaveUnsavedFiles()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.SaveUnsavedFiles);
        }

        public void FireChangeContext(object context)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.Context, context);
        }

        /// <summary>
        /// Asks the editor showing the context (a program) to refresh its editor context.
        /// </summary>
        public void FireUpdateEditorContext(object context)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.UpdateEditorContext, context);
        }

        public void FireFindText(string text)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.FindText, text);
        }

        public void FireSelectVariable(VariableModel variable)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.SelectVariable, variable);
        }

        public void FireSendToSpylist(string variable)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.SendToSpylist, variable);
        }

        public void FireShowFBInfo(FBItem functionBlock)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ShowFBInfo, functionBlock);
        }

        public void FireSelectUdfbInstance(UDFBInstanceModel instance)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.SelectUdfbInstance, instance);
        }

        public void FireRefreshProfiles()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RefreshProfiles);
        }

        #endregion

        #region Debugging

        public void FireEnableDebuggingProject(bool enable)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.EnableDebuggingProject, enable);
        }

        public void FireShowAllProgramBreakpoints(ProgramModel program)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ShowAllProgramBreakpoints, program);
        }

        public void FireShowAllProjectBreakpoints(ProjectModel project)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ShowAllProjectBreakpoints, project);
        }

        #endregion

        #region Project state

        public void FireProjectSave(ProjectModel project)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ProjectSave, project);
        }

        public void FireProjectEditing()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ProjectEditing);
        }

        public void FireProjectBuilding(ProjectModel project)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ProjectBuilding, project);
        }

        public void FireProjectStepping()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ProjectStepping);
        }

        public void FireUpdateAccessibility()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.UpdateAccessibility);
        }

        public void FireAccessDenied()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.AccessDenied);
        }

        public void FireAccessAllowed()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.AccessAllowed);
        }

        #endregion

        #region Trees

        public void FireBuildTree()
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.BuildTree);
        }

        public void FireFindPouInTheTree(object pou)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.FindPouInTheTree, pou);
        }

        public void FireFindFolderInTheTree(object folder)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.FindFolderInTheTree, folder);
        }

        public void FireInsertProjectsItem(object item)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.InsertProjectsItem, item);
        }

        public void FireRemoveProjectsItem(object item)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RemoveProjectsItem, item);
        }

        public void FireRefreshProjectsItem(object item)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RefreshProjectsItem, item);
        }

        public void FireRefreshProjectsItemLayout(object item)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RefreshProjectsItemLayout, item);
        }

        public void FireReopenProjectsItem(object item)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.ReopenProjectsItem, item);
        }

        public void FireRefreshProjectsTreeItem(object item)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RefreshProjectsTreeItem, item);
        }

        public void FireRenamehProjectsTreeItem(object item)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RenameProjectsTreeItem, item);
        }

        public void FireRefreshTargetsTreeItem(object target)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.RefreshTargetsTreeItem, target);
        }

        public void FireUpdateGraphicsTree(ProjectModel project)
        {
            FireProgrammingModelEvent(ProgrammingModelEventType.UpdateGraphicsTree, project);
        }

        #endregion

        #endregion

        #region Messages and help

        public static void ShowError(string message)
        {
            MessageModelHelper.ShowErrorMessage(message, Resources.Model_Maestro_IEC61131_Programming);
        }

        /// <summary>
        /// The help key of an IEC 61131 topic: "IEC_" and the key in capitals, e.g. "IEC_WATCHTAB".
        /// When the help holds no topic for the key, the default key is used instead; without either
        /// there is none.
        /// </summary>
        public static string PrintHelpKeyForIEC(string key, string defaultKey = null)
        {
            string helpKey = string.IsNullOrWhiteSpace(key) ? null : (HelpKeyPrefix + key.Trim()).ToUpperInvariant();
            if (string.IsNullOrWhiteSpace(defaultKey))
            {
                return helpKey;
            }

            var help = EASApplicationContext.Instance.HelpSettingsModel;
            bool known = helpKey != null && help != null && help.HelpTopic != null && help.HelpTopic.ContainsKey(helpKey);
            return known ? helpKey : (HelpKeyPrefix + defaultKey.Trim()).ToUpperInvariant();
        }

        #endregion
    }
}
