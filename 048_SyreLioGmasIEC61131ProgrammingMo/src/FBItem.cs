/*
 * Describes a callable block and renders text about its pins. The block is either a program of the
 * open project (a user function block or a sub-program) or a block registered through DBReg.
 * GetByName looks in the project first through DBSrv, then in the DBReg block list, and fills an
 * item with name, library, display comment, kind flags, pin counts and parameters. GetInfo and
 * GetInfoIS then pick a path from IsDBObject: project items walk Params, database items query
 * DBReg per pin by ID and index. Instance strings of the form group.variable are built by
 * ApplyInstance, split again by the K5 helpers, and listed for this block's type by
 * CollectInstances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Each setter returns early when handed the value it already holds, so PropertyChanged fires
    /// only on real changes. Equals, GetHashCode and CompareTo all work from Name, and Equals also
    /// compares Params. ID, library and kind flags play no part in them.
    /// </summary>
    public class FBItem : IProjectContainer, IProjectModelContainer, INotifyPropertyChanged, IComparable, ICloneable, IDisposable
    {
        #region Consts

        /// <summary>
        /// Indentation put before every pin line and every library, version or build line in the
        /// info texts.
        /// </summary>
        public const string Offset = "    ";
        /// <summary>
        /// Separates a pin name from its type, so pin x of type INT is written as "x : INT".
        /// </summary>
        public const string TypeDelimeter = " : ";
        /// <summary>
        /// Wraps a long comment. Name Motor with comment "drive" becomes "Motor (* drive *)" in
        /// Comment, and the IS texts wrap whole pin lines the same way.
        /// </summary>
        public const string LeftCommentDelimeter = "(* ";
        public const string RightCommentDelimeter = " *)";
        /// <summary>
        /// Section headings written before the input, in/out and output pin groups in GetPrjInfo
        /// and GetDbInfo.
        /// </summary>
        public const string InputsDelimeter = "Inputs:";
        public const string InOutsDelimeter = "In/Outs:";
        public const string OutputsDelimeter = "Outputs:";
        /// <summary>
        /// Line labels for the library name, version and build date in GetPrjInfo and GetDbInfo.
        /// </summary>
        public const string FromLibDelimeter = "From Library:";
        public const string VersionDelimeter = "Version:";
        public const string BuildDelimeter = "Build:";
        /// <summary>
        /// Always used with the invariant culture, so a build date of March 5 is written
        /// 2024/03/05-style with slashes in any locale.
        /// </summary>
        public const string DataTimeFormat = "yyyy/MM/dd";

        public const string LibrariesDelimeter = "Libraries";
        public const string AllDelimeter = "All";
        public const string RecentDelimeter = "Recent";
        /// <summary>
        /// Given as LibName to project programs that report no library name, and searched for
        /// case-insensitively by IsFromProject.
        /// </summary>
        public const string ProjectDelimeter = "Project";
        public const string DefaultDelimeter = "Default";
        /// <summary>
        /// Searched for case-insensitively in LibName by IsFromGallerexLib.
        /// </summary>
        public const string GallerexDelimeter = "Gallerex";
        /// <summary>
        /// Name of the entry whose comment GetGallerexLibVersion reads as a version string.
        /// </summary>
        public const string GallerexIECLib = "GallerexIECLibVers";
        /// <summary>
        /// File inside a library's folder whose last write time GetLibBuildTime reports.
        /// </summary>
        public const string BlocksFile = "Blocks.def";

        /// <summary>
        /// Separates group and variable in Instance. Group G and variable v give "G.v", and the K5
        /// helpers split at the first such character.
        /// </summary>
        public const char InstanceDelimeter = '.';

        #endregion

        #region Constructors

        /// <summary>
        /// Chains with a null project, so DatabaseClient and DatabaseProject start at 0.
        /// </summary>
        public FBItem()
            : this(null)
        {

        }

        /// <summary>
        /// Project is assigned first so its database handles are copied. DateTime.MinValue is the
        /// "build date unknown" value that GetDbInfo tests before printing a date.
        /// </summary>
        public FBItem(ProjectModel project)
        {
            Project = project;
            //Default New
            LibBuild = DateTime.MinValue;
        }

        #endregion

        #region Implementation of IProjectContainer

        /// <summary>
        /// Handles passed to DBSrv calls. The Project setter keeps them in step, but they can also
        /// be set directly.
        /// </summary>
        [Browsable(false)]
        public uint DatabaseClient { get; set; }

        [Browsable(false)]
        public uint DatabaseProject { get; set; }

        /// <summary>
        /// Only a WeakReference to the model is held, so an item does not keep the model alive.
        /// </summary>
        [Browsable(false)]
        public ProjectModel Project
        {
            get
            {
                // Yields null once the model has been collected, while DatabaseClient and
                // DatabaseProject keep the last values copied from it.
                return projectModel != null && projectModel.IsAlive ? (ProjectModel)projectModel.Target : null;
            }
            set
            {
                // Clearing the project also resets both handles to 0, so later DBSrv calls through
                // this item get zero handles.
                if (value == null)
                {
                    projectModel = null;
                    DatabaseClient = 0;
                    DatabaseProject = 0;
                }
                else
                {
                    projectModel = new WeakReference(value);
                    DatabaseClient = value.DatabaseClient;
                    DatabaseProject = value.DatabaseProject;
                }
            }
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Detaches from the project and disposes Params. Params is set to null afterwards, so a
        /// second call only clears Project again.
        /// </summary>
        public void Dispose()
        {
            Project = null;

            if (Params != null)
            {
                Params.Dispose();
                Params = null;
            }
        }

        #endregion

        #region Implementation of ICloneable

        /// <summary>
        /// The clone shares the same project and copies every stored property. Params is duplicated
        /// through its own Clone rather than shared. Icon is fetched again from
        /// DBReg.GetFBIcon(ID), so a project item cloned with Icon zero may end up with whatever
        /// that call returns for its ID.
        /// </summary>
        public object Clone()
        {
            FBItem clone = new FBItem(Project)
            {
                Name = Name,
                Comment = Comment,
                ID = ID,
                InpNum = InpNum,
                OutNum = OutNum,
                IsStandard = IsStandard,
                IsDBObject = IsDBObject,
                IsFunctionBlock = IsFunctionBlock,
                IsSubProgram = IsSubProgram,
                IsOperation = IsOperation,
                LibName = LibName,
                LibBuild = LibBuild,
                LibVersion = LibVersion,
                Icon = DBReg.GetFBIcon(ID),
                Instance = Instance
            };

            if (Params != null)
            {
                clone.Params = (ProgramParameters)Params.Clone();
            }

            return clone;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Project programs win over database blocks of the same name. Null is returned when
        /// neither source has a match.
        /// </summary>
        public static FBItem GetByName(ProjectModel project, string name)
        {
            return GetByNameFromPrj(project, name) ?? GetByNameFromDB(project, name);
        }

        /// <summary>
        /// Names come from program file paths, not from a stored name field. The compare is
        /// case-sensitive. A program whose name matches but is neither a function block nor an
        /// on-call program is skipped, and the search goes on to later programs.
        /// </summary>
        private static FBItem GetByNameFromPrj(ProjectModel project, string name)
        {
            if (project == null)
                return null;

            uint numPrograms = DBSrv.GetNbProgram(project.DatabaseClient, project.DatabaseProject, 255);
            // No project programs means no match from this source, so GetByName falls back to the
            // database.
            if (numPrograms < 1)
                return null;

            // The array is sized from the count just read, and GetPrograms fills it with program
            // ids.
            var programs = new uint[numPrograms];
            DBSrv.GetPrograms(project.DatabaseClient, project.DatabaseProject, 255, programs);

            for (uint i = 0; i < numPrograms; i++)
            {
                // Program structures are never returned as blocks.
                if (ProgramModel.IsProgramStructure(project.DatabaseClient, project.DatabaseProject, programs[i]))
                    continue;
                // The path is written into a buffer with a capacity of 1024 characters.
                var pathSB = new StringBuilder(1024);
                DBSrv.GetProgramPath(project.DatabaseClient, project.DatabaseProject, programs[i], pathSB);
                var fileInfo = new FileInfo(pathSB.ToString());
                // Everything from the last dot onward is cut off, so Motor.st gives Motor and
                // a.b.st gives a.b.
                string progName = fileInfo.Name.Remove(fileInfo.Name.LastIndexOf('.'));
                if (progName != name)
                    continue;

                uint progLanguage = 0;
                uint progSection = 0;
                uint progRef = 0;
                DBSrv.GetProgramDesc(project.DatabaseClient, project.DatabaseProject, programs[i],
                    ref progLanguage, ref progSection, ref progRef);
                // A program counts as a function block when its section is UDFB. It counts as a
                // sub-program only when it is not a function block and its on-call flag equals 1,
                // so the two flags are never both set here.
                bool isFunctionBlock = (progSection == (uint)ProgramSection.UDFB);
                bool isSubProgram = !isFunctionBlock && DBSrv.GetProgramOnCallFlag(project.DatabaseClient, project.DatabaseProject, programs[i]) == 1;

                if (isSubProgram || isFunctionBlock)
                {
                    string libName = ProgramModel.GetProgramLibraryName(project.DatabaseClient, project.DatabaseProject, programs[i]);
                    // A missing library name becomes ProjectDelimeter, which makes IsFromLib and
                    // IsFromProject true for project programs.
                    if (string.IsNullOrEmpty(libName)) libName = ProjectDelimeter;
                    string comment = ProjectModel.GetComment(project.DatabaseClient, project.DatabaseProject, programs[i], CommentType.Long);
                    // With no long comment the display text is the bare name. Otherwise it is
                    // built as "Motor (* drive *)".
                    comment = string.IsNullOrEmpty(comment) ? progName : string.Format("{0} {1}{2}{3}", progName, LeftCommentDelimeter, comment, RightCommentDelimeter);

                    // ObtainParameters may give null, and then both pin counts are 0. Project
                    // items get Icon zero instead of a DBReg icon.
                    var programParams = ProgramParameters.ObtainParameters(project, programs[i]);
                    return new FBItem(project)
                    {
                        ID = programs[i],
                        Name = progName,
                        LibName = libName,
                        Comment = comment,
                        IsDBObject = false,
                        IsStandard = false,
                        IsOperation = false,
                        IsSubProgram = isSubProgram,
                        IsFunctionBlock = isFunctionBlock,
                        InpNum = (uint)(programParams != null ? programParams.GetAllInParametersNumber() : 0),
                        OutNum = (uint)(programParams != null ? programParams.GetOutParametersNumber() : 0),
                        Params = programParams,
                        Icon = IntPtr.Zero
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the block list returned by DBReg for the mask 4095 and builds an item from the
        /// first block whose name matches exactly (case-sensitive). Database items get IsDBObject
        /// true, so their info texts are read live from DBReg by ID.
        /// </summary>
        private static FBItem GetByNameFromDB(ProjectModel project, string name)
        {
            uint numBlocks = DBReg.GetNbBlock(4095);
            var blocks = new uint[numBlocks];
            DBReg.GetBlocks(4095, blocks);

            for (int i = 0; i < numBlocks; i++)
            {
                uint id = blocks[i];
                uint fbFlags = 0;
                uint inpNum = 0;
                uint outNum = 0;
                uint orderNum = 0;
                // The fourth reference argument is orderNum and the fifth is outNum, so the pin
                // counts land in inpNum and outNum.
                IntPtr namePtr = DBReg.GetBlockDesc(id, ref fbFlags, ref inpNum, ref orderNum, ref outNum);
                string fbName = Marshal.PtrToStringAnsi(namePtr);
                if (fbName != name)
                    continue;

                string libName = Marshal.PtrToStringAnsi(DBReg.GetBlockLibName(id));
                // The block is marked standard when GetFBConstraint with uint.MaxValue returns
                // anything other than 0.
                bool isStandard = DBReg.GetFBConstraint(id, uint.MaxValue) != (uint)0;
                // The comment length is queried first. The buffer and the size passed to
                // GetComment get one extra character for the terminator.
                uint commentLength = DBReg.GetCommentLength(1, 1, fbName);
                var commentSB = new StringBuilder((int)commentLength + 1);
                DBReg.GetComment(1, 1, fbName, commentSB, commentLength + 1);
                string comment = commentSB.ToString();
                comment = string.IsNullOrEmpty(comment) ? fbName : string.Format("{0} {1}{2}{3}", fbName, LeftCommentDelimeter, comment, RightCommentDelimeter);

                // Kind flags are read from bits of fbFlags, and several may be true at once. For
                // example, 34 (32 + 2) sets only IsSubProgram, 1025 sets IsOperation and
                // IsFunctionBlock, and 0 sets none.
                return new FBItem(project)
                {
                    ID = id,
                    Name = fbName,
                    LibName = libName,
                    Comment = comment,
                    IsDBObject = true,
                    IsStandard = isStandard,
                    IsOperation = (fbFlags & 1) != 0,
                    IsSubProgram = ((fbFlags & 2) != 0 || (fbFlags & 32) != 0),
                    IsFunctionBlock = ((fbFlags & 4) != 0 || (fbFlags & 64) != 0 || (fbFlags & 1024) != 0),
                    InpNum = inpNum,
                    OutNum = outNum,
                    Params = FBUtil.ObtainParameters(project, id),
                    Icon = DBReg.GetFBIcon(id)
                };
            }
            return null;
        }

        #endregion

        #region Public Properties

        private string name;
        /// <summary>
        /// Used as the lookup key by GetByName, as the key for equality and hashing, and as the
        /// type name CollectInstances matches case-insensitively.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (value == name) return;
                name = value;
                OnPropertyChanged("Name");
            }
        }

        private string comment;
        /// <summary>
        /// Display text: the name alone or the name with its wrapped comment. ToString returns it,
        /// and both GetPrjInfo and GetDbInfo start with it on its own line.
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set
            {
                if (value == comment) return;
                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        private string libName;
        /// <summary>
        /// Drives IsFromLib, IsFromGallerexLib and IsFromProject, and is printed on the From
        /// Library line.
        /// </summary>
        public string LibName
        {
            get { return libName; }
            set
            {
                if (value == libName) return;
                libName = value;
                OnPropertyChanged("LibName");
            }
        }

        private uint id;
        /// <summary>
        /// A program id for project items and a block id for database items. The DBReg pin queries
        /// in GetDbInfo, GetDbInfoIS and Clone's icon lookup pass it as a block id.
        /// </summary>
        public uint ID
        {
            get { return id; }
            set
            {
                if (value == id) return;
                id = value;
                OnPropertyChanged("ID");
            }
        }

        private uint inpNum;
        /// <summary>
        /// Loop bound for the DBReg input pin queries in GetDbInfo and GetDbInfoIS. For project
        /// items it is the parameter count obtained in GetByNameFromPrj.
        /// </summary>
        public uint InpNum
        {
            get { return inpNum; }
            set
            {
                if (value == inpNum) return;
                inpNum = value;
                OnPropertyChanged("InpNum");
            }
        }

        private uint outNum;
        public uint OutNum
        {
            get { return outNum; }
            set
            {
                if (value == outNum) return;
                outNum = value;
                OnPropertyChanged("OutNum");
            }
        }

        private ProgramParameters fbParams;
        /// <summary>
        /// Compared with Equals before assigning, so replacing the set with an object that reports
        /// itself equal raises no event.
        /// </summary>
        public ProgramParameters Params
        {
            get { return fbParams; }
            set
            {
                if (Equals(value, fbParams))
                    return;
                fbParams = value;
                OnPropertyChanged("Params");
            }
        }

        private bool standard;
        public bool IsStandard
        {
            get { return standard; }
            set
            {
                if (value == standard) return;
                standard = value;
                OnPropertyChanged("IsStandard");
            }
        }

        private bool functionBlock;
        public bool IsFunctionBlock
        {
            get { return functionBlock; }
            set
            {
                if (value == functionBlock) return;
                functionBlock = value;
                OnPropertyChanged("IsFunctionBlock");
            }
        }

        private bool subProgram;
        public bool IsSubProgram
        {
            get { return subProgram; }
            set
            {
                if (value == subProgram) return;
                subProgram = value;
                OnPropertyChanged("IsSubProgram");
            }
        }

        private bool operation;
        public bool IsOperation
        {
            get { return operation; }
            set
            {
                if (value == operation) return;
                operation = value;
                OnPropertyChanged("IsOperation");
            }
        }

        private bool dbObject;
        public bool IsDBObject
        {
            get { return dbObject; }
            set
            {
                if (value == dbObject) return;
                dbObject = value;
                OnPropertyChanged("IsDBObject");
            }
        }

        private IntPtr icon;
        /// <summary>
        /// IntPtr.Zero for items built from project programs.
        /// </summary>
        public IntPtr Icon
        {
            get { return icon; }
            set
            {
                if (value.Equals(icon))
                    return;
                icon = value;
                OnPropertyChanged("Icon");
            }
        }

        private DateTime libBuild;
        /// <summary>
        /// DateTime.MinValue means the build date is unknown, and GetDbInfo then omits it.
        /// </summary>
        public DateTime LibBuild
        {
            get { return libBuild; }
            set
            {
                if (value.Equals(libBuild))
                    return;
                libBuild = value;
                OnPropertyChanged("LibBuild");
            }
        }

        private Version libVersion;
        /// <summary>
        /// May be null. string.Format writes a null version as empty text on the Version line.
        /// </summary>
        public Version LibVersion
        {
            get { return libVersion; }
            set
            {
                if (Equals(value, libVersion))
                    return;
                libVersion = value;
                OnPropertyChanged("LibVersion");
            }
        }

        /// <summary>
        /// True for any non-empty LibName, including the ProjectDelimeter given to project
        /// programs.
        /// </summary>
        public bool IsFromLib
        {
            get { return !string.IsNullOrEmpty(LibName); }
        }

        /// <summary>
        /// A substring test in any letter case, so a library name that merely contains
        /// GallerexDelimeter also matches.
        /// </summary>
        public bool IsFromGallerexLib
        {
            get
            {
                return IsFromLib && LibName.IndexOf(GallerexDelimeter, StringComparison.InvariantCultureIgnoreCase) != -1;
            }
        }

        /// <summary>
        /// Also a substring test, so any library whose name contains the word project in any case
        /// counts, not only the ProjectDelimeter value.
        /// </summary>
        public bool IsFromProject
        {
            get
            {
                return IsFromLib && LibName.IndexOf(ProjectDelimeter, StringComparison.InvariantCultureIgnoreCase) != -1;
            }
        }

        /// <summary>
        /// Asks DBReg by Name on every read, so the answer can change without a PropertyChanged
        /// event.
        /// </summary>
        public bool CanBeExtended
        {
            get { return DBReg.BlockCanBeExtended(Name); }
        }

        private string instance;
        /// <summary>
        /// Holds group.variable as built by ApplyInstance. K5GrpNameFromInstance and
        /// K5VarNameFromInstance read the field directly, so it must be set before they are called.
        /// </summary>
        public string Instance
        {
            get { return instance; }
            set
            {
                if (value == instance) return;
                instance = value;
                OnPropertyChanged("Instance");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lists and combo boxes therefore show the name with its comment. The result is null while
        /// Comment is unset.
        /// </summary>
        public override string ToString()
        {
            return Comment;
        }

        /// <summary>
        /// A type that names a block yields that block's info text. Otherwise a string gives
        /// STRING(80)-style text. Two or three dimensions give T[3,4] or T[2,3,4], and any other
        /// array gives T[10] from Dimension. Null input or a variable with no project gives empty
        /// text.
        /// </summary>
        public static string GetVarInfo(VariableModel var, bool needBuildInfo = true)
        {
            if (var == null || var.Project == null)
                return string.Empty;

            var fb = GetByName(var.Project, var.TypeName);
            if (fb != null)
                return fb.GetInfo(needBuildInfo);

            if (var.IsString)
                return string.Format("{0}({1})", var.TypeName, var.StringLength);

            if (var.Dimension > 0)
            {
                if (var.Dimensions != null && var.Dimensions.Length > 1)
                {
                    if (var.Dimensions.Length == 2)
                        return string.Format("{0}[{1},{2}]", var.TypeName, var.Dimensions[0], var.Dimensions[1]);

                    if (var.Dimensions.Length == 3)
                        return string.Format("{0}[{1},{2},{3}]", var.TypeName, var.Dimensions[0], var.Dimensions[1], var.Dimensions[2]);
                }

                return string.Format("{0}[{1}]", var.TypeName, var.Dimension);
            }

            return var.TypeName;
        }

        /// <summary>
        /// Lists the block's non-output pins as commented lines closed by ");". Inputs a : INT and
        /// b : BOOL give "\n    (* a : INT *) ,\n    (* b : BOOL *) \n);", and no pins give "\n);".
        /// </summary>
        public string GetInfoIS()
        {
            return IsDBObject ? GetDbInfoIS() : GetPrjInfoIS();
        }

        /// <summary>
        /// Takes pins from Params and skips only outputs, so in/out parameters appear too. Null
        /// Params gives "\n);".
        /// </summary>
        public string GetPrjInfoIS()
        {
            string inputsInfo = string.Empty;

            if (Params != null)
                foreach (var param in Params)
                {
                    if (param.Attribute == ProgramParameterAttribute.Output)
                        continue;
                    if (!string.IsNullOrEmpty(inputsInfo)) inputsInfo += ",\n";
                    inputsInfo += string.Format("{0}{1}{2}{3}{4}{5} ",
                        Offset, LeftCommentDelimeter, param.Name, TypeDelimeter, param.DataType, RightCommentDelimeter);
                }
            return string.Format(string.IsNullOrEmpty(inputsInfo) ? "\n);" : "\n{0}\n);", inputsInfo);
        }

        /// <summary>
        /// Reads every one of the InpNum input pins from DBReg, including reference pins, and
        /// appends "[]" to array pin types.
        /// </summary>
        public string GetDbInfoIS()
        {
            string inputsInfo = string.Empty;

            for (uint i = 0; i < InpNum; i++)
            {
                if (!string.IsNullOrEmpty(inputsInfo)) inputsInfo += ",\n";

                uint attr = 0;
                string inputName = Marshal.PtrToStringAnsi(DBReg.GetBlockInput(ID, i, ref attr));

                string typeName = Marshal.PtrToStringAnsi(DBReg.GetBlockInputPinTypeName(ID, i));
                if (DBReg.IsBlockInputArray(ID, i))
                    typeName += "[]";

                inputsInfo += string.Format("{0}{1}{2}{3}{4}{5} ",
                    Offset, LeftCommentDelimeter, inputName, TypeDelimeter, typeName, RightCommentDelimeter);
            }

            return string.Format(string.IsNullOrEmpty(inputsInfo) ? "\n);" : "\n{0}\n);", inputsInfo);

        }

        /// <summary>
        /// Both flags default to true. buildInfo adds library, version and build lines, and
        /// typeInfo adds the pin sections.
        /// </summary>
        public string GetInfo(bool buildInfo = true, bool typeInfo = true)
        {
            return IsDBObject ? GetDbInfo(buildInfo, typeInfo) : GetPrjInfo(buildInfo, typeInfo);
        }

        /// <summary>
        /// Sections are always written in the order inputs, in/outs, outputs, whatever order Params
        /// holds. Each section appears only when it has at least one parameter. Project items never
        /// print a version or build line.
        /// </summary>
        public string GetPrjInfo(bool buildInfo = true, bool typeInfo = true)
        {
            string info = string.Format("{0}\n", Comment);
            if (buildInfo)
            {
                if (IsFromLib)
                    info += string.Format("{0}{1} {2}\n", Offset, FromLibDelimeter, LibName);
            }

            if (typeInfo)
            {

                if (Params != null)
                {
                    int numInputs = 0;
                    int numInOuts = 0;
                    int numOutputs = 0;
                    string inputs = string.Format("{0}\n", InputsDelimeter);
                    string inouts = string.Format("{0}\n", InOutsDelimeter);
                    string outputs = string.Format("{0}\n", OutputsDelimeter);

                    // Parameters whose attribute is none of the three cases fall through the
                    // switch and are left out.
                    foreach (var param in Params)
                    {
                        switch (param.Attribute)
                        {
                            case ProgramParameterAttribute.Input:
                                inputs += string.Format("{0}{1}{2}{3}\n", Offset, param.Name, TypeDelimeter, param.DataType);
                                numInputs++;
                                break;
                            case ProgramParameterAttribute.InOut:
                                inouts += string.Format("{0}{1}{2}{3}\n", Offset, param.Name, TypeDelimeter, param.DataType);
                                numInOuts++;
                                break;
                            case ProgramParameterAttribute.Output:
                                outputs += string.Format("{0}{1}{2}{3}\n", Offset, param.Name, TypeDelimeter, param.DataType);
                                numOutputs++;
                                break;
                        }
                    }
                    if (numInputs > 0)
                        info += inputs;

                    if (numInOuts > 0)
                        info += inouts;

                    if (numOutputs > 0)
                        info += outputs;
                }

            }

            return info;
        }

        /// <summary>
        /// Pin names and types are fetched live from DBReg by ID and pin index rather than taken
        /// from Params.
        /// </summary>
        public string GetDbInfo(bool buildInfo = true, bool typeInfo = true)
        {
            string info = string.Format("{0}\n", Comment);

            if (buildInfo)
            {
                if (IsFromLib)
                    info += string.Format("{0}{1} {2}\n", Offset, FromLibDelimeter, LibName);

                // Library names containing "Gallerex" show the version, with the build date in
                // brackets when it is known. Other libraries show a Build line only when the date
                // is known. The date is always written "yyyy/MM/dd" with slashes, whatever the
                // current culture.
                if (IsFromGallerexLib)
                {
                    // The version line carries the build date in brackets only when LibBuild was
                    // set to a known date.
                    if (LibBuild != DateTime.MinValue)
                        info += string.Format("{0}{1} {2} ({3})\n", Offset, VersionDelimeter, LibVersion, LibBuild.ToString(DataTimeFormat, CultureInfo.InvariantCulture));
                    else
                        info += string.Format("{0}{1} {2}\n", Offset, VersionDelimeter, LibVersion);
                }
                else
                {
                    if (LibBuild != DateTime.MinValue)
                        info += string.Format("{0}{1} {2}\n", Offset, BuildDelimeter, LibBuild.ToString(DataTimeFormat, CultureInfo.InvariantCulture));
                }
            }

            if (typeInfo)
            {

                // Input pins that DBReg reports as references are held back and written after the
                // plain inputs under the In/Outs heading, so in/outs are counted in InpNum. The
                // Inputs heading is written whenever InpNum is above zero.
                if (InpNum > 0)
                {
                    info += string.Format("{0}\n", InputsDelimeter);

                    var inOutList = new List<string>();

                    for (uint i = 0; i < InpNum; i++)
                    {
                        uint attr = 0;
                        string inputName = Marshal.PtrToStringAnsi(DBReg.GetBlockInput(ID, i, ref attr));

                        string typeName = Marshal.PtrToStringAnsi(DBReg.GetBlockInputPinTypeName(ID, i));
                        if (DBReg.IsBlockInputArray(ID, i))
                            typeName += "[]";

                        var param = string.Format("{0}{1}{2}{3}\n", Offset, inputName, TypeDelimeter, typeName);
                        if (DBReg.IsBlockInputRef(ID, i))
                            inOutList.Add(param);
                        else
                            info += param;
                    }

                    if (inOutList.Count > 0)
                    {
                        info += string.Format("{0}\n", InOutsDelimeter);
                        // Appends the held-back in/out lines in pin order.
                        info = inOutList.Aggregate(info, (current, s) => current + s);
                    }
                }

                if (OutNum > 0)
                {
                    info += string.Format("{0}\n", OutputsDelimeter);

                    for (uint i = 0; i < OutNum; i++)
                    {
                        uint attr = 0;
                        // Array detection for outputs looks for "[" in the pin name through
                        // IsBlockOutputArray, unlike inputs, which ask DBReg.
                        string outputName = Marshal.PtrToStringAnsi(DBReg.GetBlockOutput(ID, i, ref attr));

                        string typeName = Marshal.PtrToStringAnsi(DBReg.GetBlockOutputPinTypeName(ID, i));
                        //the output pin type name has no "[]" for an output array, so it is added here
                        if (IsBlockOutputArray(outputName))
                            typeName += "[]";

                        string param = string.Format("{0}{1}{2}{3}\n", Offset, outputName, TypeDelimeter, typeName);
                        info += param;
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// When the project has no variable varName in grpName, the group becomes GlobalVarsGrp if
        /// the variable is found in "(Global)" and RetainVarsGrp otherwise, even when it is not
        /// found there either. Without a project, grpName is used as given. Either way Instance
        /// ends up as group.variable.
        /// </summary>
        public void ApplyInstance(string varName, string grpName)
        {
            if (Project != null && Project.FindVariable(varName, grpName) == 0)
                grpName = Project.FindVariable(varName, "(Global)") != 0 ? VariableModel.GlobalVarsGrp : VariableModel.RetainVarsGrp;
            Instance = string.Format("{0}{1}{2}", grpName, InstanceDelimeter, varName);
        }

        public string K5GrpNameFromInstance()
        {
            // The text before the first dot is translated back to the K5 group name. With no dot,
            // the whole instance is treated as the group.
            int dotIndex = instance.IndexOf(InstanceDelimeter);
            return GrpNameToK5GrpName(dotIndex == -1 ? instance : instance.Substring(0, dotIndex));
        }

        public string K5VarNameFromInstance()
        {
            // Everything after the first dot is kept, so "G.v[1,2]" gives "v[1,2]" and "G.a.b"
            // gives "a.b". With no dot, the whole string is returned.
            int dotIndex = instance.IndexOf(InstanceDelimeter);
            return dotIndex == -1 ? instance : instance.Substring(dotIndex + 1);
        }

        /// <summary>
        /// Maps "(Global)" and "(Retain)" in any case to the application's group names and passes
        /// any other name through unchanged.
        /// </summary>
        public static string GrpNameFromK5GrpName(string grpName)
        {
            if (string.Compare(grpName, "(Global)", StringComparison.InvariantCultureIgnoreCase) == 0)
                return VariableModel.GlobalVarsGrp;
            if (string.Compare(grpName, "(Retain)", StringComparison.InvariantCultureIgnoreCase) == 0)
                return VariableModel.RetainVarsGrp;
            return grpName;
        }

        /// <summary>
        /// The reverse of GrpNameFromK5GrpName, also case-insensitive. Unknown names come back
        /// unchanged.
        /// </summary>
        public static string GrpNameToK5GrpName(string grpName)
        {
            if (string.Compare(grpName, VariableModel.GlobalVarsGrp, StringComparison.InvariantCultureIgnoreCase) == 0)
                return "(Global)";
            if (string.Compare(grpName, VariableModel.RetainVarsGrp, StringComparison.InvariantCultureIgnoreCase) == 0)
                return "(Retain)";
            return grpName;
        }

        /// <summary>
        /// "(Global)" and "(Retain)" always count as project groups. Any other group counts only
        /// when it is a key of project.Programs, and a null Programs gives false.
        /// </summary>
        public static bool IsGrpFromProject(ProjectModel project, string grpName)
        {
            if (string.Compare(grpName, "(Global)", StringComparison.InvariantCultureIgnoreCase) == 0)
                return true;
            if (string.Compare(grpName, "(Retain)", StringComparison.InvariantCultureIgnoreCase) == 0)
                return true;
            if (project.Programs != null && project.Programs != null)
                return project.Programs.ContainsKey(grpName);
            return false;
        }

        /// <summary>
        /// Lists, as display strings, every variable whose type name equals Name ignoring case, in
        /// every group or only in project groups. Group names are translated with
        /// GrpNameFromK5GrpName, and arrays expand into one entry per element. Without a project
        /// the list is empty.
        /// </summary>
        public ObservableCollection<string> CollectInstances(bool onlyFromProject = true)
        {
            var instances = new ObservableCollection<string>();

            if (Project != null)
            {
                // The group count sizes the id array that GetGroups fills.
                uint numGroups = DBSrv.GetNbGroup(Project.DatabaseClient, Project.DatabaseProject);

                var grpList = new uint[numGroups];
                DBSrv.GetGroups(Project.DatabaseClient, Project.DatabaseProject, grpList);

                for (uint i = 0; i < numGroups; i++)
                {
                    uint orderNumber = 0;
                    uint dimension = 0;
                    uint sizeOf = (uint)0;
                    uint attrs = 0;
                    uint refCount = 0;
                    string grpName = Marshal.PtrToStringAnsi(DBSrv.GetGroupDesc(Project.DatabaseClient, Project.DatabaseProject, grpList[i], ref orderNumber, ref dimension, ref sizeOf, ref attrs, ref refCount));
                    // With onlyFromProject, groups that IsGrpFromProject rejects are skipped
                    // before their variables are read.
                    if (onlyFromProject && !IsGrpFromProject(Project, grpName))
                        continue;

                    uint varNumber = DBSrv.GetNbVar(Project.DatabaseClient, Project.DatabaseProject, grpList[i]);

                    var varList = new uint[varNumber];
                    DBSrv.GetVars(Project.DatabaseClient, Project.DatabaseProject, grpList[i], varList);

                    for (uint k = 0; k < varNumber; k++)
                    {
                        uint typeId = 0;
                        uint numberOfTypeDimensions = 0;
                        uint type = 0;
                        uint baseOffset = 0;
                        string varName = Marshal.PtrToStringAnsi(DBSrv.GetVarDesc(Project.DatabaseClient, Project.DatabaseProject, grpList[i], varList[k], ref typeId, ref numberOfTypeDimensions, ref type, ref baseOffset));

                        uint kind = 0;
                        // The variable's type id is resolved to a type name, which is compared
                        // with this block's Name.
                        string tName = Marshal.PtrToStringAnsi(DBSrv.GetTypeDesc(Project.DatabaseClient, Project.DatabaseProject, typeId, ref kind));
                        if (string.Compare(Name, tName, StringComparison.InvariantCultureIgnoreCase) != 0)
                            continue;

                        // For array variables the ARRAYSIZE property is parsed. Two or three
                        // dimensions expand fully: sizes 2 and 3 give six entries, v[0,0] to
                        // v[1,2].
                        if (numberOfTypeDimensions > 0)
                        {
                            uint dim;
                            uint[] dims;
                            if (VariableModel.ParseVariableDimensions(DBSrv.GetProperty(Project.DatabaseClient, Project.DatabaseProject, varList[k], (uint)K5Constants.VariableProperties.ARRAYSIZE), out dim, out dims) && dims != null)
                            {
                                if (dims.Length == 2)
                                {
                                    for (int l = 0; l < dims[0]; l++)
                                        for (int m = 0; m < dims[1]; m++)
                                            instances.Add(string.Format("{0}{1}{2}[{3},{4}]", GrpNameFromK5GrpName(grpName), InstanceDelimeter, varName, l, m));
                                    continue;
                                }
                                if (dims.Length == 3)
                                {
                                    for (int l = 0; l < dims[0]; l++)
                                        for (int m = 0; m < dims[1]; m++)
                                            for (int n = 0; n < dims[2]; n++)
                                                instances.Add(string.Format("{0}{1}{2}[{3},{4},{5}]", GrpNameFromK5GrpName(grpName), InstanceDelimeter, varName, l, m, n));
                                    continue;
                                }
                            }
                            // Reached when parsing fails, dims is null or the array has another
                            // number of dimensions. The count of entries is the
                            // numberOfTypeDimensions value from GetVarDesc, giving v[0] up to
                            // v[n-1].
                            for (int j = 0; j < numberOfTypeDimensions; j++)
                                instances.Add(string.Format("{0}{1}{2}[{3}]", GrpNameFromK5GrpName(grpName), InstanceDelimeter, varName, j));
                        }
                        else
                        {
                            instances.Add(string.Format("{0}{1}{2}", GrpNameFromK5GrpName(grpName), InstanceDelimeter, varName));
                        }
                    }
                }
            }

            return instances;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Passes the block id straight to DBReg.GetFBIcon.
        /// </summary>
        public static IntPtr GetIcon(uint fb)
        {
            return DBReg.GetFBIcon(fb);
        }

        /// <summary>
        /// Combines the library folder from DBReg with lib\Blocks.def. A missing file yields
        /// DateTime.MinValue, which GetDbInfo treats as unknown. Otherwise the file's local last
        /// write time is returned.
        /// </summary>
        public static DateTime GetLibBuildTime(string lib)
        {
            var container = new StringBuilder(256);
            DBReg.GetLibFolderPath(container);
            var file = new FileInfo(FileHelper.CombineFolders(container.ToString(), string.Format("{0}\\{1}", lib, BlocksFile)));
            return !file.Exists ? DateTime.MinValue : file.LastWriteTime;
        }

        /// <summary>
        /// The version is stored as the comment of the GallerexIECLibVers entry. Quotes and 'v'/'V'
        /// are trimmed from both ends, so "\"v2.3.1\"" becomes 2.3.1. An empty comment gives
        /// 1.0.0.0. Text that is still not a version after trimming makes the Version constructor
        /// throw.
        /// </summary>
        public static Version GetGallerexLibVersion()
        {
            // The length is queried first, then a buffer one character larger is filled, leaving
            // room for the terminator.
            uint libVersLength = DBReg.GetCommentLength(1, 1, GallerexIECLib);
            var libVersSB = new StringBuilder((int)libVersLength + 1);
            DBReg.GetComment(1, 1, GallerexIECLib, libVersSB, libVersLength + 1);
            string libVersStr = libVersSB.ToString();
            return string.IsNullOrEmpty(libVersStr) ? new Version(1, 0, 0, 0) : new Version(libVersStr.Trim('"', '\'', 'v', 'V'));
        }

        /// <summary>
        /// Any "[" anywhere in the name counts. Null or empty names give false.
        /// </summary>
        public static bool IsBlockOutputArray(string sOutName)
        {
            return (!string.IsNullOrEmpty(sOutName) && sOutName.IndexOf('[') != -1);
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised by every setter after its field changes, with the property name as text.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing field for Project; null while no project is set.
        /// </summary>
        private WeakReference projectModel;

        /// <summary>
        /// The handler is copied to a local so a subscriber removed between the null test and the
        /// call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Overrides of Object

        /// <summary>
        /// Requires the exact same runtime type and a case-sensitive invariant-culture match on
        /// Name. Two null parameter sets match. A single null set does not match. Otherwise
        /// IsEqualParameters decides. A project program and a database block with the same name and
        /// matching parameters are therefore equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            var p = (FBItem)obj;
            if (string.Compare(Name, p.Name, StringComparison.InvariantCulture) != 0)
                return false;

            if (Params == null && p.Params == null)
                return true;

            if (Params == null || p.Params == null)
                return false;

            return Params.IsEqualParameters(p.Params);
        }

        /// <summary>
        /// Hashes Name with the same comparer Equals uses, so equal items share a hash. A null name
        /// hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Name == null ? 0 : StringComparer.InvariantCulture.GetHashCode(Name);
        }

        #endregion

        #region Operator Redefinitions

        /// <summary>
        /// Uses static object.Equals for the null tests, which does not call back into this
        /// operator. Two nulls are equal, and a single null is not.
        /// </summary>
        public static bool operator ==(FBItem objA, FBItem objB)
        {
            if (Equals(objA, null) && Equals(objB, null))
                return true;
            if (Equals(objA, null) || Equals(objB, null))
                return false;

            return objA.Equals(objB);
        }

        public static bool operator !=(FBItem objA, FBItem objB)
        {
            return !(objA == objB);
        }

        #endregion

        #region Implementation of IComparable

        /// <summary>
        /// Returns 0 for an item that Equals accepts; others are ordered by Name, and null and
        /// non-item objects sort first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (Equals(obj))
                return 0;//the same

            var item = obj as FBItem;
            if (ReferenceEquals(item, null))
                return 1;

            // Names are compared case-sensitively with the invariant culture. Two items with the
            // same name but different parameters get 0 here even though Equals rejects them.
            return string.Compare(Name, item.Name, StringComparison.InvariantCulture);
        }

        #endregion
    }
}
