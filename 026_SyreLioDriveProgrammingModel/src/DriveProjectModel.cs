/*
 * Keeps one drive-programming project in memory: its name, ID, directory, single active program,
 * entry point, compilation mode, breakpoints, watch list and per-version symbol parsers, and
 * writes it as indented XML to "<ProjectName>.GallerexPRJ" in the project directory. Static
 * loaders read either the current format (root "DriveProjectModel") or an older "Project" layout,
 * and LoadModel can also copy a deserialized project into an existing instance. Most setters only
 * raise IsDirty, and SaveModel writes the file only when that flag is set. Breakpoint and program
 * edits call SaveModel themselves. Entry point and mode changes save only through
 * InvokeProjectChangeEvent, and only when OnProjectChanged has subscribers. A Messenger
 * subscription updates ProgramLineCount, and SaveModel uses it to drop breakpoints past the end of
 * the active program.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Common.Logging;
using SyreLio.Core.Programs;
using System.Xml;
using SyreLio.Core.Base.Collections;
using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
using SyreLio.Core.Base.Utils;
using System.Xml.Linq;
using SyreLio.Core.XML;
using SyreLio.Target.Model;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.Core.Base.Prism;
using SyreLio.Common.Interfaces;
using System.Xml.Serialization;
using System.Linq;
using SyreLio.DriveProgramming.Debugger;
using SyreLio.Common.Interfaces.DriveProgramming;
namespace SyreLio.DriveProgramming.Model
{

    [Serializable]
    public class DriveProjectModel : IProgramModel, IDriveProjectModel
    {

        /// <summary>
        /// Delegate signatures for project notifications; only ProjectChanged and ProjectLoaded
        /// back events declared in this class.
        /// </summary>
        public delegate void BreakpointAdded(Breakpoint brp, DriveProjectModel model);
        public delegate void BreakpointRemoved(Breakpoint brp, DriveProjectModel model);
        public delegate void BreakpointChanged(string path, int line, BreakpointStatus status, DriveProjectModel model);
        public delegate void ProjectChanged(TypeOfChanges type, DriveProjectModel model);
        public delegate void ProjectLoaded(DriveProjectModel model);
        

        /// <summary>
        /// One shared logger for all instances; loading and saving failures are logged here instead
        /// of being thrown to the caller.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DriveProjectModel));


        /// <summary>
        /// Set from DateTime.Now.ToBinary() in the public constructor, so each new project gets a
        /// time-derived ID; loaded projects take the stored attribute value.
        /// </summary>
        private long _projID;

        [XmlAttribute]
        public long ProjectID
        {
            get { return _projID; }
            set
            {
                // IsDirty is raised only on a real change, so assigning the same ID does not force
                // a rewrite on the next SaveModel.
                if (!_projID.Equals(value))
                {
                    _projID = value;
                    IsDirty = true;
                }
            }
        }


        private string _projName;
        [XmlAttribute]
        public string ProjectName
        {
            get
            {
                return _projName;
            }
            set
            {
                // Ordinal string comparison; null and null count as equal, so assigning null to a
                // new model leaves it clean.
                if (!string.Equals(_projName, value))
                {
                    _projName = value;
                    IsDirty = true;
                }
            }
        }

        private string _projectDirectory;
        private string _activeProgramPath;
        /// <summary>
        /// Serialized as PathesToProgram; the rest of the model works with the single
        /// ActiveProgramPath rather than this list.
        /// </summary>
        private SerializableList<string> _programPathes;
        private string _entryPoint;

        private CompilationMode _compilationMode;

        private DateTime _breakpointsChangeTime;
        private DateTime _lastModificationTime;
        private WatchModel _watchModel;
        /// <summary>
        /// Gate for SaveModel: nothing is written while it is false.
        /// </summary>
        private bool _IsDirty;
        private DateTime _compilationTime;

        /// <summary>
        /// Exposed as MapDataObject and marked XmlIgnore, so it is rebuilt empty for each instance
        /// and never persisted.
        /// </summary>
        private RecordVariableMapContext _mapObject;

        /// <summary>
        /// CPP 
        /// </summary>
        [XmlAttribute]
        public string EntryPoint
        {
            get { return _entryPoint; }
            set
            {
                // The change event below is raised even when the value is unchanged; with a
                // subscriber attached that also calls SaveModel.
                if (_entryPoint != value)
                {
                    _entryPoint = value;
                    IsDirty = true;
                }
                InvokeProjectChangeEvent(TypeOfChanges.EntryPoint);
            }
        }

        /// <summary>
        /// Debug or Release
        /// </summary>
        [XmlAttribute]
        public CompilationMode Mode
        {
            get { return _compilationMode; }
            set
            {
                // As with EntryPoint, IsDirty tracks real changes while the notification (and its
                // possible save) runs on every assignment.
                if (_compilationMode != value)
                {
                    _compilationMode = value;
                    IsDirty = true;
                }
                InvokeProjectChangeEvent(TypeOfChanges.Mode);
            }
        }


        /// <summary>
        /// Writer settings for SaveModel: indented output, each attribute on its own line, newlines
        /// entitized and no XML declaration at the top.
        /// </summary>
        private XmlWriterSettings settings = new XmlWriterSettings();
        /// <summary>
        /// Symbol parsers keyed by version string; filled by LoadSymbols, read by GetParser and
        /// emptied by ClearParsers.
        /// </summary>
        private Dictionary<string, SimpleIQImageParser> _parsers = new Dictionary<string, SimpleIQImageParser>();
        private SerializableList<Breakpoint> _breakpoints = new SerializableList<Breakpoint>();
        /// <summary>
        /// Default constructor
        /// </summary>
        private DriveProjectModel()
        {
            
            // Writer options are fixed once per instance here, so every SaveModel call formats the
            // file the same way.
            settings.Indent = true;
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.NewLineOnAttributes = true;
            settings.OmitXmlDeclaration = true;

            _programPathes = new SerializableList<string>();

            _breakpoints = new SerializableList<Breakpoint>();
            MapDataObject = new RecordVariableMapContext();

            WatchModel = new WatchModel();
            // Until a ProgramChangedNotification for the active program arrives, int.MaxValue
            // means no breakpoint is removed by RemoveNoneValidBreakpoints for lying past the end
            // of the program.
            ProgramLineCount = int.MaxValue;

            // Every instance, including temporary ones built during loading, subscribes to program
            // change notifications for line count updates.
            Messenger.Instance.GetEvent<ProgramChangedNotification>().Subscribe(OnProgramChanged);
            
        }


        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="projectName">The project name.</param>
        /// <param name="projectDir">The project path</param>
        public DriveProjectModel(string projectName , string projectDir) : this()
        {
            // Assigned to the field directly so a freshly created project does not start dirty
            // from the ID alone.
            _projID = DateTime.Now.ToBinary();
            HexView = false;

            ProjectName = projectName;
            ProjectDirectory = projectDir;

            // A non-empty directory is created if missing, so the later SaveModel can write the
            // project file there; an empty string skips this.
            if (ProjectDirectory != string.Empty)
            {
                if (!Directory.Exists(ProjectDirectory))
                    Directory.CreateDirectory(ProjectDirectory);
            }
            // Defaults go to the backing fields, bypassing the setters, so no change event fires
            // and no save happens during construction.
            _entryPoint = "main()";
            _compilationMode = CompilationMode.Debug;
            _breakpointsChangeTime = DateTime.Now;
            _lastModificationTime = DateTime.Now;
        }
        /// <summary>
        /// Event for project changed
        /// </summary>
        public event ProjectChanged OnProjectChanged;

        /// <summary>
        /// Event for project loaded
        /// </summary>
        public event ProjectLoaded OnProjectLoaded;
        /// <summary>
        /// This is an utility function loads an EAS1.X project to a 2.X DriveProjectModel.
        /// </summary>
        /// <param name="path">Path to the EAS1.X project file.</param>
        /// <returns></returns>
        private static DriveProjectModel LoadDriveProjectModelOldVersion(string path)
        {
            // Builds a model through the XML wrapper and then reads the same file again with
            // LoadModel.
            DriveProjectModel dpm = null;
            try
            {
                DriveProjectModelXmlWrapper dpmw = new DriveProjectModelXmlWrapper(path);

                dpmw.Load();
                dpm = new DriveProjectModel();
                // When the wrapper reports the file is not the new version, null is returned and
                // the caller gets no model.
                if (!dpmw.IsNewVersion) return null;
                dpm.LoadModel(path);

            }
            catch (Exception e)
            {
                // Any failure, including FileNotFoundException or a rethrown deserialization error
                // from LoadModel, becomes a logged error and a null result.
                log.Error(string.Format("Fail to load DriveProjectModel LoadDriveProjectModel 'OldVersion version' path={0}\n{1}", path, e.ToString()));
                return null;
            }
            return dpm;
        }

        /// <summary>
        /// This is an utility function loads an EAS1.X/2.X project to a .NET an object.
        /// </summary>
        /// <param name="path">Path to the EAS1.X/2.X project file.</param>
        /// <returns>DriveProjectModel</returns>
        public static DriveProjectModel LoadDriveProjectModel(string path)
        {
            DriveProjectModel model = null;

            // The current-format reader runs first; only a null result (missing file, unreadable
            // XML or unknown content) falls back to the wrapper-based reader.
            model = Load(path);
            if(model == null)
            {
                try
                {
                    model = LoadDriveProjectModelOldVersion(path);
                }
                catch(Exception ex)
                {
                    log.Error(ex.ToString());
                }
            }
            return model;
        }
        /// <summary>
        /// Reads an EAS2.X project file and return DriveProjectModel.
        /// </summary>
        /// <param name="path">Path path to the project file.</param>
        /// <returns></returns>
        private static DriveProjectModel Load(string path)
        {

            

            DriveProjectModel model = null;
            try
            {
                if (File.Exists(path))
                {
                    XDocument doc;
                    // DTDs are prohibited and no resolver is used, so external entities in the
                    // project file are not fetched while parsing.
                    using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                        doc = XDocument.Load(reader);
                    if (doc != null)
                    {
                        XElement root = doc.Root;
                        if(root != null)
                        {
                            // The root name selects the format: "DriveProjectModel" goes through
                            // the LoadObject extension, and every other root is passed to
                            // LoadEAS1Project, which returns null unless the root is "Project".
                            if(root.Name == "DriveProjectModel")
                            {
                                model = root.LoadObject<DriveProjectModel>();
                            }
                            else
                            {
                                model = LoadEAS1Project(root, path);
                            }

                            if (model != null)
                                model.ProjectDirectory = Path.GetDirectoryName(path);


                        }
                    }
                }
            }
            catch(Exception e)
            {
                log.Error(string.Format("Error loading project\n{0}",e.ToString()));
            }
            finally
            {
                // Runs even after a caught exception, so a partly built model still has
                // breakpoints with Line below 1 removed (such as the 0 default of the older
                // format) and its project path recorded.
                if (model != null)
                {
                    if(model.Breakpoints.Count > 0)
                    {
                        model.Breakpoints.RemoveAll(x => { return x.Line < 1; });
                    }
                    model._projectPath = path;
                }                    

            }
            return model;
        }

        /// <summary>
        /// This method loads an EAS 1.X Project into a DriveProjectModel object.
        /// </summary>
        /// <param name="root">The project root.</param>
        /// <param name="path">The project path.</param>
        /// <returns></returns>
        private static DriveProjectModel LoadEAS1Project(XElement root, string path)
        {
            // Stays null unless the root element is named "Project"; exceptions are logged and
            // whatever model was built so far is returned.
            DriveProjectModel model = null;
            try
            {
                if (root.Name == "Project")
                {
                    model = new DriveProjectModel();
                    string name = Path.GetFileNameWithoutExtension(path);
                    string projectDir = Path.GetDirectoryName(path);
                    // Set through the public-facing setters, so the new model is already dirty
                    // when breakpoints are added below.
                    model.ProjectName = name;
                    model.ProjectDirectory = projectDir;

                    XElement props = root.Element("Properties");
                    if (props != null)
                    {
                        XElement elm = props.Element("DebugMode");
                        if (elm != null)
                        {
                            // A missing Enabled attribute defaults to "Yes"; any other text, for
                            // example "No", selects Release.
                            string val = elm.GetAttributeValue<string>("Enabled", "Yes");
                            if (val == "Yes")
                                model.Mode = CompilationMode.Debug;
                            else
                                model.Mode = CompilationMode.Release;
                        }
                        elm = props.Element("EntryPoint");
                        if (elm != null)
                        {
                            string val = elm.GetAttributeValue<string>("Name", null);
                            model.EntryPoint = val;
                        }
                    }
                    XElement program = root.Element("Programs");
                    if (program != null)
                    {
                        // Only the first Program element is read; it becomes the active program
                        // and the breakpoints nested inside it are added against that path.
                        XElement prog = program.Element("Program");
                        if (prog != null)
                        {
                            model.ActiveProgramPath = prog.GetAttributeValue<string>("Path", null);
                            foreach (XElement breakpoints in prog.Elements("Breakpoint"))
                            {
                                // A missing Line attribute yields 0; such breakpoints are later
                                // stripped by Load's finally block, which drops lines below 1.
                                int line = breakpoints.GetAttributeValue<int>("Line", 0);
                                // Each added breakpoint triggers SaveModel, so reading this format
                                // writes a .GallerexPRJ file into the project's directory.
                                model.AddBreakpoint(model.ActiveProgramPath, line);
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                log.Error(string.Format("Error loading project\n{0}",e.ToString()));
            }
            return model;
        }

        /// <summary>
        /// Test existence of breakpoints in the project
        /// </summary>
        /// <param name="brp"></param>
        /// <returns></returns>
        private Breakpoint BreakpointExist(Breakpoint brp)
        {
            if (this._breakpoints == null)
                this._breakpoints = new SerializableList<Breakpoint>();
            if (this._breakpoints != null)
            {
                foreach (Breakpoint bp in this._breakpoints)
                {
                    if (bp.Line == brp.Line && bp.Path == brp.Path)
                        return bp;
                }
            }

            return null;
        }
        /// <summary>
        /// Same lookup as the overload above but without allocating a Breakpoint first; used by
        /// RemoveBreakpoint.
        /// </summary>
        private Breakpoint BreakpointExist(int line, string path)
        {
            if (this._breakpoints == null)
                this._breakpoints = new SerializableList<Breakpoint>();
            foreach (Breakpoint bp in this._breakpoints)
            {
                if (bp.Line == line && bp.Path == path)
                    return bp;
            }
            return null;
        }

        /// <summary>
        /// Adds breakpoint to specific line and path.
        /// </summary>
        /// <param name="path">Breakpoint file path.</param>
        /// <param name="line">Breakpoint line</param>
        /// <returns><see cref="bool"/></returns>
        public bool AddBreakpoint(string path, int line)
        {
            log.Info(string.Format("AddBreakpoint project={0}, line={1}, path={2}", this.ProjectName, line, path));

            // Built before the duplicate check because BreakpointExist compares against a
            // Breakpoint instance.
            Breakpoint brp = new Breakpoint(line, path);

            if (this._breakpoints == null)
                this._breakpoints = new SerializableList<Breakpoint>();

            // A breakpoint already present at the same line and path is not added again; the
            // caller gets false and nothing is saved.
            if (this.BreakpointExist(brp) == null)
            {
                this._breakpoints.Add(brp);
                IsDirty = true;
                // Saves immediately so the project file reflects the new breakpoint without a
                // separate save call.
                SaveModel();

                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes breakpoint from a specific line and path.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public bool RemoveBreakpoint(string path, int line)
        {
            log.Info(string.Format("RemoveBreakpoint project={0}, line={1}, path={2}", this.ProjectName, line, path));
            // Matches on both line and path; a breakpoint at the same line in another file is left
            // alone.
            Breakpoint brp = this.BreakpointExist(line, path);
            if (brp != null)
            {
                this._breakpoints.Remove(brp);
                
                IsDirty = true;
                SaveModel();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the new breakpoint line when the preceding line change.
        /// </summary>
        /// <param name="brp"></param>
        /// <param name="newLine"></param>
        public void RepositionBreakpoint(Breakpoint brp, int newLine)
        {
            
                // Changes the given breakpoint object in place and only marks the model dirty; the
                // file is written on the next SaveModel.
                brp.Line = newLine;
                IsDirty = true;
                return;
        }
        /// <summary>
        /// Removes all breakpoints.
        /// </summary>
        /// <returns></returns>
        public void RemoveAllBreakpoints()
        {
            // Goes through the Breakpoints property, then saves right away, as AddBreakpoint and
            // RemoveBreakpoint do.
            Breakpoints.Clear();
            IsDirty = true;
            SaveModel();

        }

        /// <summary>
        /// Return true if a breakpoint is on a specific line.
        /// </summary>
        /// <param name="line">Line to be checked</param>
        /// <returns><see cref="bool"/></returns>
        public bool IsBreakpointOnLine(int line)
        {
            // Checks only the line number, so a breakpoint on that line in any file path counts;
            // null entries are skipped.
            foreach (Breakpoint brp in _breakpoints)
            {
                if(brp != null)
                    if (brp.Line == line)
                        return true;
            }
            return false;
        }
        /// <summary>
        /// Retruns a string ->'ProjectName'.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("DriveProjectModel ->'{0}'",this.ProjectName);
        }

     
        private void OnProgramChanged(ProgramChangedData data)
        {
            // Ignores changes to other programs; the comparison uses the ActiveProgramPath getter,
            // so when the path is stored relative the notification must carry the full combined
            // path.
            if (data != null && String.Equals(data.path,ActiveProgramPath)) 
                ProgramLineCount = data.Lines.Count();
        }


        public void LoadSymbols(string imagePath,string version)
        {
            // A new parser is created for each call; if the image file does not exist nothing is
            // stored and any earlier parser for that version stays.
            SimpleIQImageParser parser = new SimpleIQImageParser();
            if (File.Exists(imagePath))
            {
                parser.ImageFile = imagePath;
                if (parser.Init())
                {
                    List<SymbolInfo> list = parser.GetVariableList();

                    if (list.Count > 0)
                    {
                        // Only global variable symbols reach the property editor's shared variable
                        // list, while the published notification carries the full symbol list.
                        IEnumerable<string> enumerable = from s in list where s.SymbolType == SymbolType.GlobalVariable select s.Name;
                        StringBoxTypeEditor.VarList = enumerable.ToList<string>();

                        Messenger.Instance.GetEvent<ActiveProjectChangeNotification>().Publish(new ActiveProjectChangeNotificationData() { Symbols = list, Project = this });

                    }

                }

                // The parser is stored under its version even when Init returned false, replacing
                // any parser already held for that version.
                if (_parsers.ContainsKey(version))
                {
                    _parsers[version] = parser;
                }
                else
                {
                    _parsers.Add(version, parser);
                }
            }
        }
        [XmlIgnore]
        public string ProjectDirectory
        {
            get { return _projectDirectory; }
            private set
            {
                // The private setter is used by the constructors, the loaders and CopyFrom.
                log.Debug(string.Format("Set ProjectDirectory: Value='{0}', _activeProgramPath={1}, _projDir={2}", value, _activeProgramPath, _projectDirectory));
                _projectDirectory = value;
                // A non-empty relative active path is kept as is; it is resolved against the new
                // directory by the ActiveProgramPath getter.
                if (!String.IsNullOrEmpty(_activeProgramPath) && !Path.IsPathRooted(_activeProgramPath))
                    return;
                if (!string.IsNullOrEmpty(value))
                {
                    string dir = Path.GetDirectoryName(value);
                    if (!string.IsNullOrEmpty(_projectDirectory) && !string.IsNullOrEmpty(dir) && dir.IndexOf(_projectDirectory) == 0)
                    {
                        _pathIsRelative = true;
                        _activeProgramPath = value.Substring(_projectDirectory.Length + 1);

                    }
                }
            }
        }

        [XmlAttribute]
        public string ActiveProgramPath
        {
            get
            {
                // While SaveModel is writing, the stored relative text is returned instead of the
                // combined path, so the file keeps the path relative to the project directory.
                if (_pathIsRelative && !string.IsNullOrEmpty(ProjectDirectory) && !_saveInProccess)
                {
                    if (String.IsNullOrEmpty(_activeProgramPath))
                        return string.Empty;
                    return Path.Combine(ProjectDirectory, _activeProgramPath);
                }
                return _activeProgramPath;
            }
            set
            {
                if (_activeProgramPath != value)
                {
                    // Any change of program resets the compilation time to tick 0, which also
                    // raises OnProjectChanged with Compilation through the CompilationTime setter.
                    CompilationTime = new DateTime(0);
                }
                

                // Relative values, including null and empty (Path.IsPathRooted returns false for
                // them), are stored as given and return before IsDirty is set.
                if (!Path.IsPathRooted(value))
                {
                    _pathIsRelative = true;
                    _activeProgramPath = value;
                    return;
                }

                string dir = Path.GetDirectoryName(value);
                // A rooted path under the project directory is stored relative: with directory
                // "C:\proj" and value "C:\proj\main.c", the folder "C:\proj" starts with the
                // directory, and Substring(8) leaves "main.c".
                if (!string.IsNullOrEmpty(ProjectDirectory) && !String.IsNullOrEmpty(value) && dir.IndexOf(ProjectDirectory) == 0)
                {
                    _pathIsRelative = true;
                    _activeProgramPath = value.Substring(ProjectDirectory.Length + 1);
                }
                else
                {
                    _pathIsRelative = false;
                    _activeProgramPath = value;
                }
                IsDirty = true;
            }
        }

        [XmlIgnore]
        public bool PathIsRelative
        {
            get { return _pathIsRelative; }
            private set
            {
                _pathIsRelative = value;
            }
        }

        [XmlIgnore]
        public DateTime CompilationTime
        {
            get
            {
                return _compilationTime;
            }
            set
            {
                // Every assignment notifies OnProjectChanged with Compilation; unlike
                // InvokeProjectChangeEvent it does not call SaveModel, and the value is not
                // serialized.
                _compilationTime = value;
                if (OnProjectChanged != null)
                    OnProjectChanged(TypeOfChanges.Compilation, this);
            }

        }

        [XmlAttribute]
        public DateTime BreakpointsChangeTime
        {
            get { return _breakpointsChangeTime; }
            set
            {
                _breakpointsChangeTime = value;
            }
        }
        [XmlAttribute]
        public DateTime ModificationTime
        {
            get { return _lastModificationTime; }
            set
            {
                _lastModificationTime = value;
            }
        }

        /// <summary>
        /// True only during SaveModel's serialization; it switches the ActiveProgramPath getter to
        /// return the stored relative form.
        /// </summary>
        private bool _saveInProccess;

        [XmlElement]
        public SerializableList<string> PathesToProgram
        {
            get
            {
                return _programPathes;
            }
            set
            { 
                _programPathes = value;
            }
        }
        [XmlElement]
        public SerializableList<Breakpoint> Breakpoints
        {
            get { return _breakpoints; }
            set { _breakpoints = value; }      
        }

        /// <summary>
        /// Saves the project to a file just when IsDirty is true.
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool SaveModel()
        {
            // Runs before the IsDirty check because removing duplicate or out-of-range breakpoints
            // itself marks the model dirty and so forces a write.
            RemoveNoneValidBreakpoints();
            if (IsDirty)
            {
                _saveInProccess = true;
                XmlSerializer ser = new XmlSerializer(typeof(DriveProjectModel));
                // The file name comes from ProjectName, so renaming the project writes to a new
                // file instead of overwriting the old one.
                string path = Path.Combine(ProjectDirectory, this.ProjectName + ".GallerexPRJ");

                try
                {
                    using (XmlWriter xw = XmlWriter.Create(path, settings))
                    {
                        ser.Serialize(xw, this);
                        xw.Close();

                    }
                }
                catch (Exception e)
                {
                    // A failed write is only logged; the flag below is still cleared and the
                    // method returns true.
                    log.Error(String.Format("Fail To Save model [{0}]\n{1}", path, e.ToString()));
                }

                _saveInProccess = false;


                IsDirty = false;

            }
            return true;
        }

        private void RemoveNoneValidBreakpoints()
        {
            // Keyed by line alone, so two breakpoints on the same line count as duplicates even if
            // their paths differ.
            Dictionary<int, Breakpoint> brDict = new Dictionary<int, Breakpoint>();
            List<Breakpoint> todelete = new List<Breakpoint>();

            foreach(Breakpoint br in Breakpoints)
            {
                if(brDict.ContainsKey(br.Line) || br.Line > ProgramLineCount)
                {
                    todelete.Add(br);
                }
                else
                {
                    brDict.Add(br.Line, br);
                }
            }

            // Removal happens in a second pass because the list cannot be changed while the loop
            // above enumerates it.
            foreach(Breakpoint br in todelete)
            {
                Breakpoints.Remove(br);
                IsDirty = true;
            }

        }
        /// <summary>
        /// Copies a loaded project to 'this'.
        /// </summary>
        /// <param name="path"></param>
        public void LoadModel(string path)
        {
            string pathes = path;
            // A null or empty path returns without change, while a path to a missing file throws
            // FileNotFoundException.
            if (String.IsNullOrEmpty(pathes)) return;
            if (!File.Exists(pathes))
                throw new FileNotFoundException("File not found", pathes);
            DriveProjectModel dpm = null;
            using (XmlReader xr = XmlReader.Create(pathes))
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(DriveProjectModel));
                    dpm = (DriveProjectModel)ser.Deserialize(xr);
                    // The directory comes from the file location, so the copied model resolves
                    // relative program paths against where the file is now.
                    dpm.ProjectDirectory = Path.GetDirectoryName(pathes);
                    // Copying uses this instance's setters; Mode and EntryPoint raise
                    // OnProjectChanged during the copy, so subscribers see those events before the
                    // loaded event.
                    CopyFrom(dpm);
                    InvokeLoadedEvent(this);
                    dpm = null;
                }
                catch (Exception e)
                {
                    xr.Close();
                    throw e;
                }
                finally
                {
                    xr.Close();
                }
            }

            // Cleared after the copy because CopyFrom's setters mark the model dirty, and a
            // freshly loaded project should not be rewritten until it changes.
            IsDirty = false;
        }

        /// <summary>
        /// Returns true when program name is identical as to the active program.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool ProgramExist(string path)
        {
            // Compares against the getter's value, which is the combined full path when the stored
            // path is relative.
            if (ActiveProgramPath == path)
                return true;
            return false;
        }

        /// <summary>
        /// Adds a deserialized project to 'this'.
        /// </summary>
        /// <param name="model"></param>
        private void CopyFrom(DriveProjectModel model)
        {


            this.ProjectName = model.ProjectName;
            this.ProjectID = model.ProjectID;

            this.ProjectID = model.ProjectID;

            // The directory is copied before ActiveProgramPath so the active program setter can
            // relate a rooted path to this project's directory.
            this.ProjectDirectory = model.ProjectDirectory;
            this.PathesToProgram = model.PathesToProgram;

            this.ModificationTime = model.ModificationTime;
            this.Mode = model.Mode;
            this.EntryPoint = model.EntryPoint;
            this.BreakpointsChangeTime = model.BreakpointsChangeTime;
            // The breakpoint and program-path lists are shared with the source model rather than
            // duplicated.
            this.Breakpoints = model.Breakpoints;

            this.ActiveProgramPath = model.ActiveProgramPath;
            this.HexView = model.HexView;
            
        }
        /// <summary>
        /// Calls the event loaded if one is specified.
        /// </summary>
        /// <param name="dpm"></param>
        private void InvokeLoadedEvent(DriveProjectModel dpm)
        {
            if (OnProjectLoaded != null)
                OnProjectLoaded(dpm);
        }

        private bool _pathIsRelative;
        /// <summary>
        /// Calls the event project changed if one is specified.
        /// </summary>
        /// <param name="type"></param>
        private void InvokeProjectChangeEvent(TypeOfChanges type)
        {
            // The save happens only when someone listens; without subscribers neither the event
            // nor the SaveModel call runs.
            if (OnProjectChanged != null)
            {
                OnProjectChanged(type, this);
                SaveModel();
            }
        }

        /// <summary>
        /// Adds program to the project.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool AddProgram(string path)
        {
            // Adding the current program again returns false and changes nothing.
            if (!ProgramExist(path))
            {
                ActiveProgramPath = path;
                // Switching programs discards all breakpoints, cached parsers and built image and
                // pdb files that belonged to the previous program.
                _breakpoints.Clear();
                ClearParsers();
                // Reset to MinValue after the setter already reset it to tick 0; both assignments
                // raise a Compilation change notification.
                CompilationTime = DateTime.MinValue;
                InvokeProjectChangeEvent(TypeOfChanges.Add);
                return true;
            }
            return false;

        }

        private void ClearParsers()
        {
            _parsers.Clear();

            // The patterns are built from the project name, so the files removed are
            // "<ProjectName>.img" and "<ProjectName>.pdb" as found by CommonUtils.GetFiles in the
            // project directory.
            string pattern = string.Format("{0}.img", ProjectName);

            string[] imgs = CommonUtils.GetFiles(ProjectDirectory, pattern);

            pattern = string.Format("{0}.pdb", ProjectName);

            string[] pdb = CommonUtils.GetFiles(ProjectDirectory, pattern);

            List<string> todelete = new List<string>(imgs);

            todelete.AddRange(pdb);

            foreach(string s in todelete)
            {
                CommonUtils.DeleteFile(s);
            }
        }
        /// <summary>
        /// Removes program from a project.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool RemoveProgram(string path)
        {
            // Only the current active program can be removed; any other path returns false.
            if (!ProgramExist(path))
                return false;
            // Clears the active program and entry point; EntryPoint's setter raises its own change
            // event before the Remove event below. Breakpoints are not cleared here.
            ActiveProgramPath = string.Empty;
            EntryPoint = string.Empty;
            
            ClearParsers();
            
            InvokeProjectChangeEvent(TypeOfChanges.Remove);
            return true;
        }
        // Returns a link to the project itself, this link is used to remove it later after coping all the links.  
        public LinkToDriveProjectModel GetLink()
        {
            // Uses the same file name rule as SaveModel, so the link points to the file SaveModel
            // writes.
            string path = Path.Combine(ProjectDirectory, ProjectName + ".GallerexPRJ");
            return  LinkToDriveProjectModel.CreateProject(ProjectID, this.ProjectName, path);
            
        }

        [XmlIgnore]
        public string ProgramName
        {
            get
            {
                // Despite the name, this is the file name of the loaded project file (for example
                // "Demo.GallerexPRJ"), or empty when the model was not created by Load.
                string pname = string.Empty;

                if (!string.IsNullOrEmpty(ProjectPath))
                    return Path.GetFileName(ProjectPath);
                return pname;
            }
        }
        
        [XmlIgnore]
        private string _projectPath;


        /// <summary>
        /// Set by Load after a successful read, and settable by callers.
        /// </summary>
        public string ProjectPath { get

            {
              
                    return _projectPath;
            }
            set { _projectPath = value; } }

        [XmlAttribute]
        public bool HexView { get; set; }

        public WatchModel WatchModel
        {
            get { return _watchModel; }
            set
            {
                // Moves the change handler from the old watch model to the new one, so only the
                // current watch list can mark the project dirty.
                if(_watchModel != value)
                {
                    if(_watchModel != null)
                    {
                        _watchModel.OnWatchModelChanged -= OnWatchModelChanged;
                    }

                    _watchModel = value;

                    if(_watchModel != null)
                    {
                        _watchModel.OnWatchModelChanged += OnWatchModelChanged;
                    }
                }
            }
        }

        public void OnWatchModelChanged(WatchPair pair, WatchPairChangeType change)
        {
            // Only List and Variable changes mark the project dirty; the change is written on the
            // next SaveModel.
            if(change == WatchPairChangeType.List || change == WatchPairChangeType.Variable)
            {
                IsDirty = true;
            }
        }

        [XmlIgnore]
        public bool IsDirty
        {
            get { return _IsDirty; }
            set
            {
                _IsDirty = value;
            }
        }

        #region  IDriveProjectModel implementation

        [XmlIgnore]
        public RecordVariableMapContext MapDataObject
        {
            get
            {
                return _mapObject;
            }
            set
            {
                _mapObject = value;
            }
        }

        /// <summary>
        /// Upper bound used by RemoveNoneValidBreakpoints; updated from ProgramChangedNotification
        /// data for the active program.
        /// </summary>
        [XmlIgnore]
        public int ProgramLineCount { get; set; }
        /// <summary>
        /// Returns the image path for Device
        /// </summary>
        /// <param name="target">The controller target</param>
        /// <returns></returns>
        public string GetImageForTarget(TargetModel target)
        {
            string imagePath = null;
            // A null target yields null without consulting DriveProgrammingUtils.
            if (target != null)
            {
                imagePath = DriveProgrammingUtils.GetImagePath(this, target);
            }
            return imagePath;
        }



        public SyreLio.DriveProgramming.Debugger.SimpleIQDebugger.SimpleIQImageParser GetParser(string ver)
        {
            // With no version given, the parser under whichever key Keys.First() yields is
            // returned; with a version, only an exact key match is returned, and anything else
            // gives null.
            if (ver == null && _parsers.Count > 0)
            {
                string key = _parsers.Keys.First();
                return _parsers[key];
            }
            else if (ver != null && _parsers.ContainsKey(ver))
            {
                return _parsers[ver];
            }

            return null;
        }
        
        #endregion
    }
}
