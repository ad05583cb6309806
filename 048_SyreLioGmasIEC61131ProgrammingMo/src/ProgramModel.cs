using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SyreLio.GmasIEC61131Programming.Wrappers.Enums;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Wrappers.K5License;

using SyreLio.GmasIEC61131Programming.Helper.Tools;

using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.Model
{
    #region Class ProgramModel
    /// <summary>
    /// A class of <see cref="ComponentModel"/> for programs (types, subprograms and programs)
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name = {Name}, Project = {Project.Name}")]
    public class ProgramModel : 
        ComponentModel,
        IBreakpointContext,
        IEditorContextOwner
    {
        #region Fields
        /// <summary>
        /// A weak reference to the project folder
        /// </summary>
        private WeakReference weakRefFolder;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="project">The owner project</param>
        /// <param name="programID">The program ID</param>
        public ProgramModel(ProjectModel project, uint programID)
            : base(string.Format(@"Program {0}", programID), project)
        {
            // The layout has to be set before loading, because LoadFromDatabase and the base class
            // rely on DatabaseClient and DatabaseProject, which come from the project.
            LayoutType = AuxiliariesLayoutType.ShowFirst | AuxiliariesLayoutType.ShowSecond;
            LoadFromDatabase(DatabaseClient, DatabaseProject, programID);

            // The group is looked up by name, so this runs after LoadFromDatabase has set Name.
            GroupID = DBSrv.FindGroup(DatabaseClient, DatabaseProject, Name);
        }
        #endregion

        #region Property Template and updating
        /// <summary>
        /// Loads the template from the database
        /// </summary>
        /// <param name="dbClient">The client ID</param>
        /// <param name="dbProject">The project ID</param>
        /// <param name="programID">The program ID</param>
        protected void LoadFromDatabase(uint dbClient, uint dbProject, uint programID)
        {
            // The native call fills a buffer with a capacity of 1024, and any longer path is cut
            // off by that buffer.
            StringBuilder stringBuilder = new StringBuilder(1024);
            DBSrv.GetProgramPath(dbClient, dbProject, programID, stringBuilder);
            Path = stringBuilder.ToString();
            // Folder is the directory that holds the program file; relative library paths are
            // resolved against it.
            Folder = new FileInfo(Path).DirectoryName;

            uint programType = 0;
            uint sectionType = 0;
            uint parentID = 0;

            // The description call returns a pointer to an ANSI string and fills in the type,
            // section and parent through its ref arguments.
            Name = Marshal.PtrToStringAnsi(DBSrv.GetProgramDesc(dbClient, dbProject, programID, ref programType, ref sectionType, ref parentID));
            ProgramID = programID;
            ParentID =  parentID;
            ProgramLanguage = (ProgramLanguage)(int)programType;
            ProgramSection = (ProgramSection)(int)sectionType;
        }

        /// <summary>
        /// Updates the path. It may be changed by operation "Copy"
        /// </summary>
        public void UpdateProgramPath()
        {
            // Build a path
            StringBuilder stringBuilder = new StringBuilder(1024);
            DBSrv.GetProgramPath(DatabaseClient, DatabaseProject, ProgramID, stringBuilder);
            FileInfo pathInfo = new FileInfo(stringBuilder.ToString());
            
            // Update both the name and the path
            Name = pathInfo.Name.Remove(pathInfo.Name.LastIndexOf('.'));
            Path = stringBuilder.ToString();
            Folder = pathInfo.DirectoryName;
        }

        /// <summary>
        /// Saves changes in the program
        /// </summary>
        /// <returns>If true, the sources succeeded to be saved</returns>
        public bool SaveProgram()
        {
            uint res = DBSrv.SaveProgramChanges(DatabaseClient, DatabaseProject, ProgramID);
            if (res == 0) // OK!
            {
                // Changes are registered only when saving succeeded; any nonzero code from either
                // call counts as failure.
                res = DBSrv.RegisterProgramChanges(DatabaseClient, DatabaseProject, ProgramID);
            }
            return res == 0;
        }

        /// <summary>
        /// Copies the program
        /// </summary>
        /// <param name="destName">The name of the new program</param>
        /// <param name="comment">The comment</param>
        /// <param name="destSection"><see cref="ProgramSection"/></param>
        /// <param name="parentID">The parent program ID if the destination section is SFC</param>
        /// <param name="saveProject">If true, the project will be saved</param>
        /// <returns>ProgramModel</returns>
        public ProgramModel CopyProgram(string destName, string comment, 
            ProgramSection destSection = ProgramSection.BEGIN, uint parentID = 0, bool saveProject = false)
        {
            return Project == null ? 
                null :
                Project.CopyProgram(Name, destName, comment, destSection, parentID, saveProject);
        }

        /// <summary>
        /// Copies the program
        /// </summary>
        /// <param name="destinationProject">The project for the copy</param>
        /// <param name="sourceProgram">The source</param>
        /// <returns>The new program</returns>
        public static ProgramModel CopyProgram(ProjectModel destinationProject, ProgramModel sourceProgram)
        {
            if (destinationProject == null || sourceProgram == null)
            {
                return null;
            }

            // Within the same project the copy keeps the section and parent, receives a free name,
            // and the project is saved.
            if (destinationProject == sourceProgram.Project)
            {
                return sourceProgram.CopyProgram(
                    PrepareNewName(sourceProgram),
                    sourceProgram.Comment,
                    sourceProgram.ProgramSection,
                    sourceProgram.ParentID,
                    true);
            }

            // Prepare a new name, using old
            string name = PrepareNewName(
                destinationProject.DatabaseClient, destinationProject.DatabaseProject,
                sourceProgram.ProgramLanguage, sourceProgram.ProgramSection, 0,
                sourceProgram.Name);

            // Prepare an export path and export
            string src = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Temp.src");
            if (!sourceProgram.ExportProgram(src))
            {
                return null;
            }

            // Import the program
            ProgramModel result = destinationProject.ImportProgram(src, name, false);

            // The temporary file is deleted whether or not the import succeeded.
            FileHelper.DeleteFile(src);

            // Complete
            return result;
        }

        /// <summary>
        /// Exports the program to the specified file
        /// </summary>
        /// <param name="destName">The destination file name</param>
        /// <returns>If true, the program is exported</returns>
        public bool ExportProgram(string destName)
        {
            return Project != null && Project.ExportProgram(ProgramID, destName);
        }
        #endregion

        #region Conversions
        /// <summary>
        /// Converts the program to its properties
        /// </summary>
        /// <param name="program">The program</param>
        /// <returns>The properties</returns>
        public static implicit operator ProgramProperties(ProgramModel program)
        {
            return new ProgramProperties(program);
        }

        /// <summary>
        /// Converts the program to its ID
        /// </summary>
        /// <param name="program">The program</param>
        /// <returns>The program ID or 0</returns>
        public static implicit operator uint(ProgramModel program)
        {
            return program == null ? 0 : program.ProgramID;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The program ID
        /// </summary>
        public uint ProgramID { get; set; }
        
        /// <summary>
        /// The group ID
        /// </summary>
        public uint GroupID { get; private set; }

        /// <summary>
        /// The type ID
        /// </summary>
        public uint TypeID
        {
            get
            {
                return DBSrv.FindType(DatabaseClient, DatabaseProject, Name);
            }
        }

        /// <summary>
        /// The parent ID
        /// </summary>
        public uint ParentID { get; set; }

        /// <summary>
        /// The language of the program
        /// </summary>
        public ProgramLanguage ProgramLanguage { get; protected set; }

        /// <summary>
        /// The section of the program
        /// </summary>
        public ProgramSection ProgramSection { get; set; }
        
        /// <summary>
        /// The path
        /// </summary>
        public override string Path { get; set; }

        /// <summary>
        /// The comment
        /// </summary>
        public override string Comment
        {
            get
            {
                // The comment is kept in the database, not in this object, so every get or set is
                // a round trip to the database.
                return ProjectModel.GetComment(DatabaseClient, DatabaseProject, ProgramID, CommentType.Long);
            }
            set
            {
                ProjectModel.SetComment(DatabaseClient, DatabaseProject, ProgramID, value, CommentType.Long);
            }
        }

        /// <summary>
        /// The project folder
        /// </summary>
        public override FolderModel ProjectTreeFolder
        {
            get
            {
                // The folder is held through a weak reference so that this model does not keep the
                // tree folder alive; once the folder is collected, this returns null.
                return weakRefFolder == null || !weakRefFolder.IsAlive ?
                    null :
                    weakRefFolder.Target as FolderModel;
            }
            set
            {
                weakRefFolder = value == null? null : new WeakReference(value);
            }
        }
        #endregion

        #region Compilation
        /// <summary>
        /// Checks whether the program can be compiled
        /// </summary>
        /// <param name="outputHandle">A window handle to display error messages</param>
        /// <returns>True if the program is good</returns>
        public bool CanBeCompiled(IntPtr outputHandle)
        {
            return Project != null && Project.CheckProgram(Name, outputHandle);
        }
        #endregion

        #region Module functions

        /// <summary>
        /// Checks whether the program is a real program
        /// It is neither a sub-program nor a structure
        /// </summary>
        /// <returns>True if is a program</returns>
        public bool IsProgram()
        {
            // Anything that is neither a sub-program nor a UDFB counts as a program.
            return !IsSubProgram() && !IsUDFB();
        }

        /// <summary>
        /// Checks whether the program is on-call a program
        /// A structure also is on-call program
        /// </summary>
        /// <returns>True if is on-call</returns>
        public bool IsSubProgram()
        {
            // A UDFB is never reported as a sub-program, even when the database sets its on-call
            // flag.
            if (IsUDFB())
            {
                return false;
            }
            uint result = DBSrv.GetProgramOnCallFlag(DatabaseClient, DatabaseProject, ProgramID);
            return result == 1;
        }

        /// <summary>
        /// Checks whether the element is a structure
        /// </summary>
        /// <returns>True if is the structure</returns>
        public bool IsStructure()
        {
            return IsProgramStructure(DatabaseClient, DatabaseProject, ProgramID);
        }

        /// <summary>
        /// Checks whether the program is a SFC or ST UDFB
        /// </summary>
        /// <returns>
        /// True if is an UDFB program
        /// </returns>
        public bool IsUDFB()
        {
            return ProgramSection == ProgramSection.UDFB;
        }
        
        /// <summary>
        /// Checks whether the structure is from library
        /// </summary>
        /// <returns>True is from library</returns>
        public bool IsFromLibrary()
        {
            return IsProgramFromLibrary(DatabaseClient, DatabaseProject, ProgramID);
        }

        /// <summary>
        /// Checks whether the program is sub-program or structure from library
        /// </summary>
        /// <returns>True if module</returns>
        public bool IsModuleFromLibrary()
        {
            return IsFromLibrary() && (IsSubProgram() || IsUDFB());
        }

        /// <summary>
        /// The path to a library
        /// </summary>
        public string LibraryPath
        {
            get
            {
                return GetProgramLibraryAbsolutePath(
                    Folder,
                    GetProgramLibraryPath(DatabaseClient, DatabaseProject, ProgramID));
            }
        }

        /// <summary>
        /// The name of the a library
        /// </summary>
        public string LibraryName
        {
            get
            {
                return GetProgramLibraryName(LibraryPath);
            }
        }

        /// <summary>
        /// The path in library
        /// </summary>
        public string PathInLibrary
        {
            get
            {
                string path = LibraryPath;
                // The result looks like "<library path>\<Name>.src"; it is empty when the program
                // did not come from a library.
                return !string.IsNullOrEmpty(path) ? FileHelper.CombinePath(path, Name + ".src") : string.Empty;
            }
        }
        
        public ProgramModel ParentProgram
        {
            get
            {
                return Project == null ?
                                null :
                                Project.GetProgramByID(ParentID);
            }
        }

        public string ParentProgramName
        {
            get
            {
                return Project == null ?
                                       string.Empty :
                                       Project.GetProgramNameByID(ParentID);
            }
        }
        
        #endregion

        #region Program operations
        /// <summary>
        /// Gets or set the value that indicates whether the program is enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return Project == null ? false : Project.IsProgramEnabled(this, true);
            }
            set
            {
                // The database stores the flag as the text "#TRUE#" or "#FALSE#"; this setter
                // writes even when there is no project, whereas the getter returns false in that
                // case.
                DBSrv.SetProperty(DatabaseClient, DatabaseProject, ProgramID, (uint)ProgramProperty.Enabled, value ? "#TRUE#" : "#FALSE#");
            }
        }     
        #endregion

        #region Editors Support

        /// <summary>
        /// The layout
        /// </summary>
        public IEditorContext EditorContext { get; set; }

        /// <summary>
        /// An auxiliary layout
        /// </summary>
        public IStorableLayout Layout
        {
            get;
            set;
        }
        #endregion

        #region Breakpoints
        /// <summary>
        /// Retrieves all the breakpoints set in the program. SpecificSFCLocation and SpecificSFCActionBlockID are set equal to 0.
        /// </summary>
        public Breakpoints SelectBreakpoints()
        {
            if (Project == null || !Project.ContainsProgram(this))
            {
                return null;
            }
            return Project.SelectBreakpointsForProgram(this);
        }

        /// <summary>
        /// Retrieves all the breakpoints set in the program that match the context specified
        /// </summary>
        public Breakpoints SelectBreakpoints(string sfcLocation,string sfcActionBlock)
        {
            if (Project == null || !Project.ContainsProgram(this))
            {
                return null;
            }
            return Project.SelectBreakpointsForProgram(this, sfcLocation, sfcActionBlock);
        }

        /// <summary>
        /// The location of the program used by the breakpoints
        /// </summary>
        public BreakpointLocation BreakpointContext
        {
            get;
            set;
        }
        #endregion

        #region Schedule

        public ProgramSchedule Schedule
        {
            get
            {
                if (Project == null)
                {
                    // Without a project the default schedule of period 1 and offset 0 is returned,
                    // and setting the value does nothing.
                    return new ProgramSchedule(1, 0);
                }
                return Project.GetProgramSchedule(this);
            }
            set
            {
                if (Project == null)
                {
                    return;
                }
                // Setting the value dereferences it, so a null schedule throws once a project is
                // present.
                Project.SetProgramSchedule(this, value.Period, value.Offset);
            }
        }

        /// <summary>
        /// Retrieves the program's schedule properties
        /// </summary>
        public ProgramSchedule GetProgramSchedule()
        {
            return Project == null?
                        new ProgramSchedule(1,0)
                        :
                        Project.GetProgramSchedule(this);
        }
        /// <summary>
        /// Set the program's schedule properties
        /// </summary>
        public bool SetProgramSchedule(ProgramSchedule ps)
        {
            return Project != null && Project.SetProgramSchedule(this, ps);
        }
        #endregion

        #region Sorting

        /// <summary>
        /// Gets an ordered list of children
        /// </summary>
        /// <returns>ProgramsOrder</returns>
        public ProgramsOrder GetChildrenOrder()
        {
            return Project == null ? null : Project.GetChildrenOrder(this);
        }

        /// <summary>
        /// Gets the specified child program
        /// </summary>
        /// <returns>0 based index for the desired child</returns>
        public int GetChildProgramPosition()
        {
            int siblingCount;
            return GetChildProgramPosition(out siblingCount);
        }

        /// <summary>
        /// Gets the specified child program
        /// </summary>
        /// <param name="num">The number of siblings including it's self</param>
        /// <returns>0 based index for the desired child, -1 if not found</returns>
        public int GetChildProgramPosition(out int num)
        {
            ProgramModel parentProgram = ParentProgram;
            if (parentProgram == null)
            {
                num = 0;
                return -1;
            }
            ProgramsOrder children = parentProgram.GetChildrenOrder();
            if (children == null)
            {
                num = 0;
                return -1;
            }
            int pos = 0;
            foreach (ProgramModel child in children)
            {
                // Siblings are matched by name without regard to case; num gets the sibling count
                // only when a match is found.
                if (string.Compare(child.Name, Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    num = children.Count;
                    return pos;
                }
                pos++;
            }
            num = 0;
            return -1;
        }

        /// <summary>
        /// Moves a programs
        /// </summary>
        /// <param name="movingOrder"><see cref="ProgramMovingOrder"/></param>
        /// <returns>When true, the program has been moved</returns>
        public bool MoveProgram(ProgramMovingOrder movingOrder)
        {
            return Project != null && Project.MoveProgram(this, movingOrder);
        }

        /// <summary>
        /// Moves the program up 
        /// </summary>
        /// <returns>When true, the program has been moved</returns>
        public bool MoveProgramUp()
        {
            return Project != null && Project.MoveProgramUp(this);
        }

        /// <summary>
        /// Moves the program down 
        /// </summary>
        /// <returns>When true, the program has been moved</returns>
        public bool MoveProgramDown()
        {
            return Project != null && Project.MoveProgramDown(this);
        }

        /// <summary>
        /// Moves the program to the "begin" section
        /// </summary>
        /// <returns>When true, the program has been moved</returns>
        public bool MoveProgramToTheBeginSection()
        {
            return Project != null && Project.MoveProgramToTheBeginSection(this);
        }

        /// <summary>
        /// Moves the program to the "end" section
        /// </summary>
        /// <returns>When true, the program has been moved</returns>
        public bool MoveProgramToTheEndSection()
        {
            return Project != null && Project.MoveProgramToTheEndSection(this);
        }

        /// <summary>
        /// Moves the program to the head of the "end" section
        /// </summary>
        /// <returns>When true, the program has been moved</returns>
        public bool MoveProgramToTheHeadOfTheEndSection()
        {
            bool moved = MoveProgramToTheEndSection();
            if (moved)
            {
                // The program is moved up until MoveProgramUp fails, which places it first in the
                // end section; the result depends only on whether the first move succeeded.
                while (MoveProgramUp())
                {
                }
            }
            return moved;
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Gets the file extension
        /// </summary>
        public static string Extension
        {
            get
            {
                return ".src";
            }
        }
        /// <summary>
        /// Gets a path by ID
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="programID">A program ID</param>
        /// <returns>The path retrieved</returns>
        public static string GetProgramPath(uint dbClient, uint dbProject, uint programID)
        {
            StringBuilder stringBuilder = new StringBuilder(1024);
            DBSrv.GetProgramPath(dbClient, dbProject, programID, stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the program name by ID
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="programID">A program ID</param>
        /// <returns>The program name</returns>
        public static string GetProgramName(uint dbClient, uint dbProject, uint programID)
        {
            FileInfo info = new FileInfo(GetProgramPath(dbClient, dbProject, programID));
            // The name is the file name without its last extension, for example "Main.src" gives
            // "Main"; a path without a dot throws.
            return info.Name.Remove(info.Name.LastIndexOf('.'));
        }

        /// <summary>
        /// Gets the program name
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="programID">A program ID</param>
        /// <param name="libElement">A library element type</param>
        /// <returns>The program name</returns>
        public static string GetProgramNameEx(uint dbClient, uint dbProject, uint programID, out LibraryElementType libElement)
        {
            // Get program's type
            uint programType = 0;
            uint sectionType = 0;
            uint parentID = 0;
            string programName = Marshal.PtrToStringAnsi(DBSrv.GetProgramDesc(dbClient, dbProject, programID, ref programType, ref sectionType, ref parentID));

            // Just check
            if (!string.IsNullOrEmpty(programName))
            {
                // Check for a structure
                if (IsProgramStructure(dbClient, dbProject, programID))
                {
                    libElement = LibraryElementType.Struct;
                    return programName;
                }

                // Check for an UDFB
                if (sectionType == (uint)ProgramSection.UDFB)
                {
                    libElement = LibraryElementType.UDFB;
                    return programName;
                }

                // Check for an on-call program
                if (DBSrv.GetProgramOnCallFlag(dbClient, dbProject, programID) == 1)
                {
                    libElement = LibraryElementType.SubProgram;
                    return programName;
                }
            }

            // This is not a library element
            libElement = LibraryElementType.None;

            // Complete
            return programName;
        }

        /// <summary>
        /// A static method that checks whether the program is a structure
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="programID">The program ID</param>
        /// <returns>If true, the program is the structure</returns>
        public static bool IsProgramStructure(uint dbClient, uint dbProject, uint programID)
        {
            string structure = DBSrv.GetProperty(dbClient, dbProject, programID, (uint)ProgramProperty.Structure);
            // Any non-empty Structure property marks the program as a structure.
            return !string.IsNullOrEmpty(structure);
        }

        /// <summary>
        /// A static method that checks whether the program is from library
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="programID">The program ID</param>
        /// <returns>True if is from library</returns>
        public static bool IsProgramFromLibrary(uint dbClient, uint dbProject, uint programID)
        {
            string path = GetProgramLibraryPath(dbClient, dbProject, programID);
            return !string.IsNullOrEmpty(path);
        }

        /// <summary>
        /// Retrieves a library path
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="programID">A program ID</param>
        /// <returns>The library path</returns>
        public static string GetProgramLibraryPath(uint dbClient, uint dbProject, uint programID)
        {
            return DBSrv.GetProperty(dbClient, dbProject, programID, (uint)ProgramProperty.LibraryName);
        }

        /// <summary>
        /// Retrieves the library full path
        /// </summary>
        /// <param name="projectFolder">The project folder</param>
        /// <param name="libraryPath">The library path</param>
        /// <returns>The full path</returns>
        public static string GetProgramLibraryAbsolutePath(string projectFolder, string libraryPath)
        {
            // The library path should exists
            if (string.IsNullOrEmpty(libraryPath))
            {
                return libraryPath;
            }

            // A leading '@' means the path is relative to the K5 root. A leading '|' means it is
            // relative to the parent of the project folder. Any other path is returned unchanged.
            switch (libraryPath[0])
            {
                case '@':
                    libraryPath = FileHelper.MakeAbsolutePath(K5License.K5RootPath, libraryPath.Substring(1));
                    break;
                case '|':
                    DirectoryInfo projectII = new DirectoryInfo( projectFolder );
                    // When the project folder has no parent, the '|' prefix stays on the returned
                    // path.
                    if( projectII.Parent != null )
                    {
                        libraryPath = System.IO.Path.Combine( projectII.Parent.FullName, libraryPath.Substring(1) );
                    }
                    break;
            }

            return libraryPath;
        }

        /// <summary>
        /// Retrieves the library name
        /// </summary>
        /// <param name="libraryPath">The library path</param>
        /// <returns>The library name</returns>
        public static string GetProgramLibraryName(string libraryPath)
        {
            if (string.IsNullOrEmpty(libraryPath))
            {
                return libraryPath;
            }

            // The name is whatever follows the last '\', ':', '|' or '@'; for example
            // "@Libs\Motion" gives "Motion".
            int index = libraryPath.LastIndexOfAny(new [] { '\\', ':', '|', '@' });
            return index != -1 ? libraryPath.Substring(index + 1) : libraryPath;
        }

        /// <summary>
        /// Retrieves the library name
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="programID">A program ID</param>
        /// <returns>The library name</returns>
        public static string GetProgramLibraryName(uint dbClient, uint dbProject, uint programID)
        {
            return GetProgramLibraryName(GetProgramLibraryPath(dbClient, dbProject, programID));
        }

        /// <summary>
        /// Retrieves the library element name
        /// </summary>
        /// <param name="programID">A program ID</param>
        /// <returns>The library element name</returns>
        public static string GetBlockLibName(uint programID)
        {
            return Marshal.PtrToStringAnsi(DBReg.GetBlockLibName(programID));
        }

        /// <summary>
        /// Prepares a new name
        /// </summary>
        /// <param name="program">The program</param>
        /// <param name="name">The name</param>
        /// <returns>The new name</returns>
        public static string PrepareNewName(ProgramModel program, string name = "")
        {
            if (program == null)
            {
                return string.Empty;
            }

            // Use the program name, if not specified
            if (string.IsNullOrEmpty(name))
            {
                name = program.Name;
            }

            // Prepare a new name
            return PrepareNewName(
                program.DatabaseClient, program.DatabaseProject, 
                program.ProgramLanguage, program.ProgramSection, program.ParentID, 
                name);
        }

        /// <summary>
        /// Prepares a new name
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="language"><see cref="ProgramLanguage"/></param>
        /// <param name="section"><see cref="ProgramSection"/></param>
        /// <param name="parent">The parent ID</param>
        /// <param name="name">The new name</param>
        /// <returns>The name</returns>
        public static string PrepareNewName(uint dbClient, uint dbProject,
             ProgramLanguage language = ProgramLanguage.ST, ProgramSection section = ProgramSection.BEGIN, uint parent = 0, string name = "Prg")
        {
            // The plain name is tried first, then name1, name2 and so on up to name1000. If all of
            // them are taken, the loop stops and name1000 is returned without being valid.
            int index = 1;
            string result = name;
            while (!IsValidName(dbClient, dbProject, language, section, parent, result))
            {
                result = string.Format(@"{0}{1}", name, index);
                if (index == 1000)
                {
                    break;
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// Checks whether the name is valid for the new program
        /// </summary>
        /// <param name="dbClient">DB client ID</param>
        /// <param name="dbProject">DB project ID</param>
        /// <param name="language"><see cref="ProgramLanguage"/></param>
        /// <param name="section"><see cref="ProgramSection"/></param>
        /// <param name="parent">The parent ID</param>
        /// <param name="name">The name</param>
        /// <returns>True if the name is valid</returns>
        public static bool IsValidName(uint dbClient, uint dbProject,
            ProgramLanguage language = ProgramLanguage.ST, ProgramSection section = ProgramSection.BEGIN, uint parent = 0, string name = "Prg")
        {
            // A name is usable only when the database reports a zero result code for creating it
            // with this language, section and parent.
            return DBSrv.CanCreateProgram(dbClient, dbProject, (uint)language, (uint)section, parent, name) == 0;
        }
        #endregion

        #region Variables import/export

        /// <summary>
        /// Exports variables
        /// </summary>
        /// <param name="syntax">Code syntax</param>
        /// <param name="sort">Indicates whether to sort the variables or not</param>
        /// <returns>Text</returns>
        public string ExportVariables(uint syntax = 0, bool sort = false)
        {
            return Project != null ? Project.ExportVariables(Name, syntax, sort) : string.Empty;
        }
        
        /// <summary>
        /// Imports variables
        /// </summary>
        /// <param name="text">Text for the variables declaration</param>
        /// <param name="syntax">Code syntax</param>
        /// <param name="sort">Indicates whether to sort the variables or not</param>
        /// <returns>True if operation has been complete</returns>
        public bool ImportVariables(string text, uint syntax = 0, bool sort = false)
        {
            return Project != null && Project.ImportVariables(text, Name, syntax, sort);
        }
        #endregion

        #region Program parameters
        /// <summary>
        /// Retrieves the name of parameter by its ID
        /// </summary>
        /// <param name="varID">The variable ID</param>
        /// <returns>Name of program parameter</returns>
        public string GetProgramParameterName(uint varID)
        {
            return VariableModel.GetProgramParameterName(varID, this);
        }

        /// <summary>
        /// Checks whether the variable is a program parameter
        /// </summary>
        /// <param name="varID">The variable ID</param>
        /// <returns>True if the variable is a program parameter,
        /// false otherwise</returns>
        public bool IsProgramParameter(uint varID)
        {
            return VariableModel.IsProgramParameter(varID, this);
        }

        #endregion
        
        #region Initial instance
        /// <summary>
        /// The instance name that this program has as initial in the database
        /// </summary>
        public string InitialInstance { get; set; }

        /// <summary>
        /// Finds the initial instance
        /// </summary>
        /// <returns>The UDFB model</returns>
        public UDFBInstanceModel FindInitialInstance()
        {
            return FindInstance(InitialInstance);
        }

        /// <summary>
        /// Finds an instance by name
        /// Note: if the name tells us about one of the mandatory in the 
        /// two-levels-instantiation, the model is returned directly
        /// </summary>
        /// <param name="instance">The instance name</param>
        /// <returns>The UDFB model</returns>
        public UDFBInstanceModel FindInstance(string instance)
        {
            if (string.IsNullOrEmpty(instance))
            {
                return null;
            }

            // A name containing '/' after its first character is a two-level instance path; the
            // model is built directly, without checking that the instance exists.
            if (instance.IndexOf('/') > 0)
            {
                return new UDFBInstanceModel(instance, this);
            }

            // The search covers both the global instances and those declared in this program; the
            // name is then matched without regard to case.
            var instances = UDFBInstances.CollectInstances(this, new[] { "(Global)", Name }, true);

            if (instances == null)
            {
                return null;
            }

            return instances.Where(i => string.Compare(instance, i.InstanceName, StringComparison.InvariantCultureIgnoreCase) == 0).
                Select(i => i as UDFBInstanceModel).FirstOrDefault();
        }

        #endregion

        #region Component members
        /// <summary>
        /// The component type
        /// </summary>
        public override ComponentType ComponentType
        {
            get
            {
                return ComponentType.Program;
            }
        }

        /// <summary>
        /// The icon name
        /// </summary>
        public override string IconName
        {
            get
            {
                return ProgramLanguage + @"_program";
            }
        }

        /// <summary>
        /// The tab header name
        /// </summary>
        public override string TabHeader
        {
            get
            {
                return string.Format(Properties.Resources.ProgramTabHeader, Name, ProgramLanguage);
            }
        }

        #endregion
    }
    #endregion
}
