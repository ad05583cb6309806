/*
 * Wraps one variable stored in the GMAS project database, which it reaches through DBSrv calls
 * using the DatabaseClient and DatabaseProject handles, and reads the variable's live value
 * through MW calls using the middleware handles. A model is built in one of two ways: the
 * name-and-group constructor looks the variable up through InitVariableData, while LoadVariable
 * fills the properties from IDs that are already known. Every static Create… and Find… method ends
 * in one of these two paths. Dimension lists and profile membership are kept as numbered string
 * properties of the variable (3 for the dimension text, 2 for the profile name, 1 for the profile
 * field text), and this class parses and rebuilds that text. Renaming changes the database entry;
 * RenameVariableInFiles then replaces the previous name in the project's files and reopens the
 * affected editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.XML;
using SyreLio.GmasIEC61131Programming.Model.Properties;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using System.Xml.XPath;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Model of the item variable in the Global group.
    /// </summary>
    public class VariableModel : ProjectContainerMW
    {
        /// <summary>
        /// Shared cache of a value text. InitVariableData fills it with the init value, and
        /// GetVariableValue overwrites it with the live middleware value that VariableValue and
        /// GetVariableValueCrossThread return.
        /// </summary>
        private string runtimeValue = null;

        #region constructor
        /// <summary>
        /// Runs the full database lookup at once. The bool from InitVariableData is ignored, so if
        /// the group or variable is not found the IDs simply stay 0.
        /// </summary>
        public VariableModel(string name, string group, ProjectModel prj)
            : base(name, prj)
        {
            GroupName = group;
            InitVariableData();
        }

        /// <summary>
        /// Defaults the group to "(Global)", the parenthesized form that IsGlobalVariable and
        /// IsGlobalGroup test for.
        /// </summary>
        public VariableModel(string name, ProjectModel prj)
            : this(name, "(Global)", prj)
        {
        }

        /// <summary>
        /// Does no database lookup and leaves the project null. LoadVariable uses this constructor
        /// and then sets Project and every ID and descriptor through an object initializer.
        /// </summary>
        public VariableModel(string name) : base(name, null)
        {
        }
        #endregion

        #region public properties
        /// <summary>
        /// Database ID of the variable. It is 0 until a lookup succeeds, and the implicit uint
        /// conversion returns it.
        /// </summary>
        public uint VariableID { get; set; }
        public uint GroupID { get; set; }
        public uint TypeID { get; set; }
        /// <summary>
        /// These hold the bare names without parentheses, while the group tests in this class
        /// compare against "(Global)" and "(Retain)".
        /// </summary>
        public static readonly string GlobalVarsGrp = "Global";
        public static readonly string RetainVarsGrp = "Retain";
        public string GroupName { get; set; }
        public string TypeName { get; set; }
        /// <summary>
        /// Element count reported by GetVarDesc. For a comma-separated dimension list it is the
        /// product of the sizes, for example 6 for "2,3".
        /// </summary>
        public uint Dimension { get; set; }
        /// <summary>
        /// The dimension list text read from property 3. It is only read when Dimension is above 0
        /// and is otherwise empty.
        /// </summary>
        public string Dimensions { get; set; }
        public uint StringLength { get; set; }
        public uint Attribute { get; set; }
        /// <summary>
        /// Name-to-value pairs parsed from the property 1 text. InitVariableData fills them only
        /// for profile members, and GetProfileFields replaces them on every call.
        /// </summary>
        public SerializableDictionary<string, string> ProfileFields { get; set; }

        /// <summary>
        /// Group tests use an invariant, case-insensitive comparison, so "(global)" also counts as
        /// global.
        /// </summary>
        public bool IsGlobalVariable { get { return 0 == string.Compare("(Global)", GroupName, StringComparison.InvariantCultureIgnoreCase); } }
        public bool IsRetainVariable { get { return 0 == string.Compare("(Retain)", GroupName, StringComparison.InvariantCultureIgnoreCase); } }
        /// <summary>
        /// Any group other than "(Global)" and "(Retain)" counts as local, including a program's
        /// own group and a null GroupName.
        /// </summary>
        public bool IsLocalVariable { get { return !IsGlobalVariable && !IsRetainVariable; } }
        public bool IsString { get { return 0 == String.Compare(TypeName, "String", StringComparison.InvariantCultureIgnoreCase); } }

        /// <summary>
        /// The comment text associated with the data item.
        /// </summary>
        public string Description
        {
            // The comment is stored in the project under VariableID, so it is only meaningful
            // after the ID has been resolved. Without a project the getter returns an empty
            // string.
            get { return Project == null ? string.Empty : Project.GetComment(VariableID, CommentType.Long); }
            set
            {
                // Without a project there is nowhere to store the comment, so the new value is
                // silently dropped.
                if (Project == null)
                {
                    return;
                }

                Project.SetComment(VariableID, value, CommentType.Long);
            }
        }

        public bool MustBeEmbedded { get; set; }
        #endregion

        #region protected methods
        /// <summary>
        /// Gets the variable initialization value.
        /// </summary>
        /// <returns>variable initialization value on success; otherwise empty string.</returns>
        protected string GetVariableInitValue()
        {
            // The error code is filled in by the call but not returned, so callers cannot tell a
            // failure from a real init value.
            uint error = 0;
            return DBSrv.GetVarInitValue(DatabaseClient, DatabaseProject, GroupID, VariableID, ref error);
        }

        /// <summary>
        /// Sets the variable initialization value.
        /// </summary>
        /// <param name="value">new init value to set.</param>
        /// <returns>true on success; otherwise false.</returns>
        protected bool SetVariableInitValue(string value)
        {
            // The && means the value is only written after CheckVarInitValue returns 0. An invalid
            // value leaves the stored init value unchanged.
            return (DBSrv.CheckVarInitValue(DatabaseClient, DatabaseProject, GroupID, VariableID, value) == 0)
                && (DBSrv.SetVarInitValue(DatabaseClient, DatabaseProject, GroupID, VariableID, value) == 0);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Initializes the variable data.
        /// </summary>
        /// <returns>true on success; otherwise false.</returns>
        public bool InitVariableData()
        {
            // The steps run in a fixed order because each one needs the ID found in the step
            // before: group name to GroupID, then variable name to VariableID, then the descriptor
            // to TypeID. Returning early leaves every later property at its earlier value.
            GroupID = DBSrv.FindGroup(DatabaseClient, DatabaseProject, GroupName);
            if (GroupID == 0)
            {
                return false;
            }

            VariableID = DBSrv.FindVarInGroup(DatabaseClient, DatabaseProject, GroupID, Name);
            if (VariableID == 0)
            {
                return false;
            }

            uint typeID = 0;
            uint dim = 0;
            uint strLen = 0;
            uint attribute = 0;

            // GetVarDesc returns the variable name as its result, but the name is already known
            // here, so only the ref outputs are used.
            DBSrv.GetVarDesc(DatabaseClient, DatabaseProject, GroupID, VariableID, ref typeID, ref dim, ref strLen, ref attribute);
            Dimension = dim;
            // The dimension text is only asked for when the variable has an element count, so a
            // scalar keeps Dimensions empty rather than null.
            Dimensions = dim > 0 ? DBSrv.GetProperty(DatabaseClient, DatabaseProject, VariableID, 3u) : string.Empty;       
            StringLength = strLen;
            Attribute = attribute;

            // Dimension, StringLength and Attribute are already stored at this point, so a
            // variable whose type cannot be resolved still carries them when false is returned.
            if (typeID == 0)
            {
                return false;
            }

            TypeID = typeID;
            // GetTypeDesc writes into its ref argument, which reuses the local attribute variable.
            // Attribute was copied before this call, so it keeps the variable's own attribute.
            IntPtr typeNameBuf = DBSrv.GetTypeDesc(DatabaseClient, DatabaseProject, typeID, ref attribute);
            TypeName = Marshal.PtrToStringAnsi(typeNameBuf);

            // IsProfileMember reads property 2 from the database, so this check needs VariableID,
            // which is only set once the lookups above succeed.
            if (IsProfileMember)
            {
                ProfileFields = GetProfileFields();
            }

            // Seeds the runtime value cache with the init value. VariableValue replaces it with
            // the live value the first time it is read.
            runtimeValue = GetVariableInitValue();

            return true;
        }

        /// <summary>
        /// Builds the property object an editor uses. Description and VariableInitValue are read
        /// from the database at conversion time, not taken from cached fields.
        /// </summary>
        public static implicit operator VariableProperties(VariableModel var)
        {
            if (var == null)
            {
                return null;
            }

            // Prefers the stored dimension list, then falls back to the element count. For
            // example, Dimensions "" with Dimension 8 gives "8", and Dimension 0 gives an empty
            // string.
            string dimensions = !string.IsNullOrEmpty(var.Dimensions)
                                    ? var.Dimensions
                                    : var.Dimension == 0
                                          ? string.Empty
                                          : var.Dimension.ToString(CultureInfo.InvariantCulture);

            return new VariableProperties(var.Name, var.Description, var.GroupName, var.TypeName, dimensions,
                                          var.StringLength, var.Attribute, var.VariableInitValue, var.Project, false);
        }

        /// <summary>
        /// A null model converts to 0, the same value the DBSrv lookups use for "not found".
        /// </summary>
        public static implicit operator uint(VariableModel variable)
        {
            if (variable == null)
            {
                return 0;
            }

            return variable.VariableID;
        }

        /// <summary>
        /// Removes the variable from GMAS.
        /// </summary>
        /// <returns>
        /// true on success; otherwise false.
        /// </returns>
        public bool RemoveVariableEx(out uint error)
        {
            // DeleteVar returns an error code where 0 means success. The model's IDs are left as
            // they were, so the object still holds the deleted variable's ID.
            error = DBSrv.DeleteVar(DatabaseClient, DatabaseProject, GroupID, VariableID);
            return error == 0;
        }

	    /// <summary>
	    /// Same as RemoveVariableEx for callers that do not need the error code.
	    /// </summary>
	    public bool RemoveVariable()
        {
            uint error;
            return RemoveVariableEx(out error);
        }

        /// <summary>
        /// Gets or sets the variable initialization value.
        /// </summary>
        /// <value>
        /// The variable initialization value.
        /// </value>
        public string VariableInitValue
        {
            // Each read goes to the database. The cached runtimeValue field is neither used nor
            // updated here.
            get
            {
                return GetVariableInitValue();
            }
            // The setter cannot report failure. Use SetVariableInitValueEx to get the check or set
            // error code.
            set
            {
                SetVariableInitValue(value);
            }
        }

        /// <summary>
        /// Returns the first non-zero error code: the one from the check if the value is rejected,
        /// otherwise the one from the set call. A result of 0 means the value was stored.
        /// </summary>
        public uint SetVariableInitValueEx(string value)
        {
	        uint error = DBSrv.CheckVarInitValue(DatabaseClient, DatabaseProject, GroupID, VariableID, value);
			if ( error != 0 )
			{
				return error;
			}
			return DBSrv.SetVarInitValue(DatabaseClient, DatabaseProject, GroupID, VariableID, value);
        }

        /// <summary>
        /// Gets the variable value.
        /// </summary>
        /// <value>
        /// The variable value.
        /// </value>
        public string VariableValue
        {
            // Always fetches again from the middleware before returning, so each read gives the
            // current runtime value, not the init value seeded by InitVariableData.
            get
            {
		        GetVariableValue();
                return runtimeValue;
            }
        }
        /// <summary>
        /// Gets the variable value.
        /// </summary>
        protected void GetVariableValue()
        {
            // The middleware finds the variable by name and group name, not by database ID, so
            // this call needs Name and GroupName to match the downloaded project.
            runtimeValue = Marshal.PtrToStringAnsi(MW.GetStringValue(MiddlewareClient, MiddlewareProject, Name, GroupName));
        }

        /// <summary>
        /// Gets the variable value.
        /// </summary>
        /// <param name="programmingModel">The programming model.</param>
        /// <returns></returns>
        public string GetVariableValueCrossThread(ProgrammingModel programmingModel)
        {
            // With no programming model the read runs on the calling thread. Otherwise
            // GetVariableValue is passed to CrossThreadCall, and its result comes back through the
            // shared runtimeValue field that is read afterwards.
            if (programmingModel == null)
            {          
                GetVariableValue(); 
            }
            else
            {
                programmingModel.CrossThreadCall(GetVariableValue, true);
            }     
            return runtimeValue;
        }

        /// <summary>
        /// Gets the variable dump value.
        /// </summary>
        /// <value>
        /// The variable dump value.
        /// </value>
        public string VariableDumpValue
        {

            get
            {
                // Like VariableValue, this asks the middleware by name and group on every read,
                // and it caches nothing.
                return MW.GetDumpValue(MiddlewareClient, MiddlewareProject, Name, GroupName);
            }
        }

        /// <summary>
        /// Gets the variable prev name.
        /// </summary>
        /// <value>
        /// The variable prev name.
        /// </value>
        public string VariablePrevName
        {
            get
            {
                // The previous name comes from the database by ID. RenameVariableInFiles uses it
                // as the text to search for in the project's files.
                return DBSrv.GetVarPrevName(DatabaseClient, DatabaseProject, VariableID);
            }
        }

        /// <summary>
        /// This method finds if a variable exist in current group
        /// </summary>
        public static uint IsVariableInTheGroup(string name, string group, ProjectModel prj)
        {         
            // Returns the variable's ID, or 0 when the project is null or the lookup fails. The
            // group ID from FindGroup is passed straight into FindVarInGroup.
            return prj == null 
                ? 0 
                : DBSrv.FindVarInGroup(
                    prj.DatabaseClient,
                    prj.DatabaseProject,
                    DBSrv.FindGroup(prj.DatabaseClient, prj.DatabaseProject, group), name);
        }

        /// <summary>
        /// Loads the variable from GMAS.
        /// </summary>
        /// <param name="varID">The variable ID.</param>
        /// <param name="grpID">The group ID.</param>
        /// <param name="prj">The project containing the variable.</param>
        /// <returns>VariableModel on success; otherwise null.</returns>
        public static VariableModel LoadVariable(uint varID, uint grpID, ProjectModel prj)
        {
            // Only the group name returned by GetGroupDesc is used here. The ref outputs just give
            // the call somewhere to write.
            uint retCode = 0;
            uint blocksCount = 0;
            uint modifiedBlocks = 0;
            uint strLength = 0;
            uint flags = 0;
            IntPtr grpName = DBSrv.GetGroupDesc(prj.DatabaseClient, prj.DatabaseProject, grpID, ref retCode,
                ref blocksCount, ref modifiedBlocks, ref strLength, ref flags);
            string groupName = Marshal.PtrToStringAnsi(grpName);
            uint typeID = 0;
            uint dim = 0;
            uint stringLength = 0;
            uint attribute = 0;

            // The variable name comes back as an ANSI string pointer and is marshalled when the
            // model is built below.
            IntPtr varName = DBSrv.GetVarDesc(prj.DatabaseClient, prj.DatabaseProject, grpID, varID, ref typeID, ref dim, ref stringLength, ref attribute);
            string dimStr = dim > 0 ? DBSrv.GetProperty(prj.DatabaseClient, prj.DatabaseProject, varID, 3u) : string.Empty;
            // A separate copy is given to GetTypeDesc because that call overwrites its ref
            // argument. This way the Attribute set below keeps the variable's attribute rather
            // than the type's.
            uint typeAttribute = attribute;

            // Uses the constructor without a lookup, so unlike InitVariableData this path loads
            // neither profile fields nor the cached init value.
            VariableModel fb = new VariableModel(Marshal.PtrToStringAnsi(varName))
                                   {
                                       Project = prj,
                                       VariableID = varID,
                                       GroupID = grpID,
                                       GroupName = groupName,
                                       TypeID = typeID,
                                       TypeName = Marshal.PtrToStringAnsi(DBSrv.GetTypeDesc(prj.DatabaseClient, prj.DatabaseProject, typeID, ref typeAttribute)),
                                       Dimension = dim,
									   Dimensions = dimStr,
                                       StringLength = stringLength,
                                       Attribute = attribute
                                   };

            return fb;
        }

        /// <summary>
        /// Creates a new Variable in the GMAS.
        /// </summary>
        /// <param name="parameters">Variable properties.</param>
        /// <param name="showError">if set to <c>true</c> shows error message on error.</param>
        /// <returns>
        /// the created variable on success; otherwise null.
        /// </returns>
        public static VariableModel CreateVariable(VariableProperties parameters, bool showError = true)
        {
            // The checks run in order (group, type, name syntax, name uniqueness), and the first
            // one that fails decides which message showError displays.
            if (parameters == null || parameters.Project == null)
            {
                return null;
            }

            uint grpID = DBSrv.FindGroup(parameters.Project.DatabaseClient, parameters.Project.DatabaseProject, parameters.Group);
            if (grpID == 0)
            {
                if (showError)
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdCannotFindGroup, new[] { parameters.Group });
                }
                return null;
            }

            uint typeID = DBSrv.FindType(parameters.Project.DatabaseClient, parameters.Project.DatabaseProject, parameters.DataType);
            if (typeID == 0)
            {
                if (showError)
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdCannotFindType, new[] { parameters.DataType });
                }
                return null;
            }

            if (!parameters.ValidateName())
            {
                if (showError)
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdInvalidVariableName, new[] { parameters.Name });
                }
                return null;
            }

            if (!parameters.CanCreateVariable())
            {
                if (showError)
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdVariableNameAlreadyInUse, new[] {parameters.Name});
                }
                return null;
            }

            // Turns the dimension text into the element count given to CreateVar. For example
            // "2,3" gives dim 6 with isDimStr true, "4" gives dim 4 with isDimStr false, and "1"
            // or "" gives dim 0.
            uint dim;
	        bool isDimStr = ParseVariableDimensions(parameters.Dimension, out dim);

            uint varID = DBSrv.CreateVar(
                parameters.Project.DatabaseClient,
                parameters.Project.DatabaseProject, grpID, uint.MaxValue, typeID,
                dim,	/* var dimension	*/
                (uint)parameters.StringLength,
                parameters.Attribute,
                parameters.Name);

            // This message is shown whether or not showError is set.
            if (varID == 0)
            {
                ErrorHelper.ShowErrorMessage(ErrorHelper.IdCannotCreateVariable, new[]
                        {
                            string.Format(Resources.VariableModel_P_in_the_G_group, parameters.Name, parameters.DataType,
                                          parameters.Group)
                        });
                return null;
            }

            // Only a comma-separated list is stored as property 3. A single size is kept only as
            // the numeric dimension given to CreateVar.
            if (isDimStr)
            {
               DBSrv.SetProperty(parameters.Project.DatabaseClient, parameters.Project.DatabaseProject, varID, 3u, parameters.Dimension);
            }

            if (!string.IsNullOrWhiteSpace(parameters.Description))
            {
                parameters.Project.SetComment(varID, parameters.Description, CommentType.Long);
            }

            // The init value is only written if CheckVarInitValue accepts it. A rejected value is
            // skipped without a message, and the variable is still returned.
            if (!string.IsNullOrWhiteSpace(parameters.InitialValue) && 0 == DBSrv.CheckVarInitValue(parameters.Project.DatabaseClient, parameters.Project.DatabaseProject, grpID, varID, parameters.InitialValue))
            {
                DBSrv.SetVarInitValue(parameters.Project.DatabaseClient, parameters.Project.DatabaseProject, grpID, varID, parameters.InitialValue);
            }

            // The variable is reloaded by ID so the returned model holds the group name, type name
            // and descriptors that the database actually stored.
            VariableModel fb = LoadVariable(varID, grpID, parameters.Project);
            if (fb == null && showError)
            {
                ErrorHelper.ShowErrorMessage(ErrorHelper.IdCannotLoadVariable, new[]
                        {
                            string.Format(
                                Resources.VariableModel_P_in_the_G_group,
                                parameters.Name,
                                parameters.DataType,
                                parameters.Group)
                        });
            }

            return fb;
        }

        //get the dimensions value in a comma separeted string.
        //the dim param will hold the new dimenion size.
		//return true if the dimensions are given as a comma separated list.
        public static bool ParseVariableDimensions(string dimensions, out uint dim)
        {
            // Turns dimension text into a total element count. The return value is true only for a
            // valid comma-separated list. A blank string gives dim 0.
            if (string.IsNullOrWhiteSpace(dimensions))
            {
                dim = 0;
                return false;
            }

            // A single number is accepted as a plain size only if it is above 1. It returns false
            // with dim set to that number, for example "5" gives dim 5. "1", "0" or non-numeric
            // text give dim 0.
            if (dimensions.IndexOf(',') == -1)
            {
                if (uint.TryParse(dimensions, out dim) && dim > 1)
				{
					return false;
				}
                   
                dim = 0;
                return false;
            }

            // Every part must parse as an unsigned integer of at least 2. uint.TryParse allows
            // spaces around the digits, so "2, 3" parses, but "2,1" or "2,,3" make the whole list
            // invalid with dim 0.
            var strarr = dimensions.Split(',');
            var intarr = new uint[strarr.Count()];
            var i = 0;
            foreach (var o in strarr)
            {
                if (!uint.TryParse(o, out intarr[i]) || intarr[i] < 2)
                {
                    dim = 0;
                    return false;
                }

                i++;
            }

            // The element count is the product of all sizes, for example "2,3,4" gives 24.
            dim = intarr.Aggregate((current, u) => current * u);

            return true;
        }

        /// <summary>
        /// Follows the same rules as the two-argument overload, and also returns the per-dimension
        /// sizes in dims. dims is null whenever the result is false, including for a valid single
        /// size.
        /// </summary>
        public static bool ParseVariableDimensions(string dimensions, out uint dim, out uint[] dims)
        {
            if (string.IsNullOrWhiteSpace(dimensions))
            {
                dim = 0;
                dims = null;
                return false;
            }

            if (dimensions.IndexOf(',') == -1)
            {
                if (uint.TryParse(dimensions, out dim) && dim > 1)
                {
                    dims = null;
                    return false;
                }

                dim = 0;
                dims = null;
                return false;
            }

            var strarr = dimensions.Split(',');
            dims = new uint[strarr.Count()];

            var i = 0;
            foreach (var o in strarr)
            {
                // On a failed part, dims is set back to null so callers never see a partly filled
                // array.
                if (!uint.TryParse(o, out dims[i]) || dims[i] < 2)
                {
                    dim = 0;
                    dims = null;
                    return false;
                }

                i++;
            }

            dim = dims.Aggregate((current, u) => current * u);

            return true;
        }

        /// <summary>
        /// Creates a new Variable in the GMAS.
        /// </summary>
        /// <param name="name">model name.</param>
        /// <param name="group">group name.</param>
        /// <param name="type">variable type.</param>
        /// <param name="prj">The project.</param>
        /// <param name="showError">if set to <c>true</c> shows error message on error.</param>
        /// <returns>
        /// the created variable on success; otherwise null.
        /// </returns>
        public static VariableModel CreateVariable(string name, string group, string type, ProjectModel prj, bool showError = true)
        {
            if (prj == null)
            {
                return null;
            }

            uint grpID = DBSrv.FindGroup(prj.DatabaseClient, prj.DatabaseProject, group);
            if (grpID == 0)
            {
                if (showError)
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdCannotFindGroup, new[] { group });
                }
                return null;
            }

            uint typeID = DBSrv.FindType(prj.DatabaseClient, prj.DatabaseProject, type);
            if (typeID == 0)
            {
                if (showError)
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdCannotFindType, new[] { type });
                }
                return null;
            }

            // Uses the static name and uniqueness helpers on VariableProperties, because this
            // overload has no property object to validate.
            if (!VariableProperties.ValidateName(name))
            {
                if (showError)
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdInvalidVariableName, new[] { name });
                }
                return null;
            }

            if (!VariableProperties.CanCreateVariable(name, group, prj))
            {
                if (showError)
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdVariableNameAlreadyInUse, new[] { name });
                }
                return null;
            }

            // Creates a scalar with no string length and no attribute. Comments, dimensions and
            // init values are left for the caller to set.
            uint varID = DBSrv.CreateVar(
                prj.DatabaseClient,
                prj.DatabaseProject, grpID, uint.MaxValue, typeID,
                0,	/* var dimension	*/
                0,  /* string length    */
                0,  /* attribute        */
                name);

            if (varID == 0)
            {
                // As in the other overload, this message is shown even when showError is false.
                ErrorHelper.ShowErrorMessage(ErrorHelper.IdCannotCreateVariable, new[]
                        {
                            string.Format(Resources.VariableModel_P_in_the_G_group, name, type, group)
                        });
                return null;
            }

            VariableModel fb = LoadVariable(varID, grpID, prj);
            if (fb == null && showError)
            {
                ErrorHelper.ShowErrorMessage(ErrorHelper.IdCannotLoadVariable, new[]
                        {
                            string.Format(
                                Resources.VariableModel_P_in_the_G_group,
                                name,
                                type,
                                group)
                        });
            }

            return fb;
        }

        /// <summary>
        /// Creates a new Variable in GMAS.
        /// </summary>
        /// <param name="prj">The prj.</param>
        /// <returns>
        /// the created variable on success; otherwise null.
        /// </returns>
        public static VariableModel CreateVariable(ProjectModel prj)
        {
            if (prj == null)
            {
                return null;
            }

            // find a free name for the variable
            uint i = 1;
            // Picks the first number whose "NewVar" name is free in both the Global and the Retain
            // group, so the new name clashes with neither. For example, if NewVar1 and NewVar2
            // exist in either group, NewVar3 is used.
            while (IsVariableInTheGroup("NewVar" + i, "(Global)", prj) > 0
                || IsVariableInTheGroup("NewVar" + i, "(Retain)", prj) > 0)
            {
                ++i;
            }

            // The new variable is always a BOOL in the "(Global)" group and is created with error
            // messages turned on.
            return CreateVariable("NewVar" + i, "(Global)", "BOOL", prj);
        }

        public static VariableModel FindVariable(uint varID, ProjectModel prj)
        {
            if (prj == null)
            {
                return null;
            }

            // The group count is read first so the array can be sized for GetGroups to fill. The
            // same two-step pattern lists the variables of each group below.
            uint nbGroup = DBSrv.GetNbGroup(prj.DatabaseClient, prj.DatabaseProject);
            uint[] groups = new uint[nbGroup];
            DBSrv.GetGroups(prj.DatabaseClient, prj.DatabaseProject, groups);

            for (uint i = 0; i < nbGroup; ++i)
            {
                uint nbVar = DBSrv.GetNbVar(prj.DatabaseClient, prj.DatabaseProject, groups[i]);
                uint[] vars = new uint[nbVar];
                DBSrv.GetVars(prj.DatabaseClient, prj.DatabaseProject, groups[i], vars);

                for (uint j = 0; j < nbVar; ++j)
                {
                    // Stops at the first match and loads it with the group it was found in. If the
                    // ID is in no group, the method falls through and returns null.
                    if (vars[j] == varID)
                    {
                        return LoadVariable(vars[j], groups[i], prj);
                    }
                }
            }

            return null;
        }

        public static VariableModel FindVariable(string varName, ProjectModel prj)
        {
            if (prj == null || string.IsNullOrWhiteSpace(varName))
            {
                return null;
            }

            uint nbGroup = DBSrv.GetNbGroup(prj.DatabaseClient, prj.DatabaseProject);
            uint[] groups = new uint[nbGroup];
            DBSrv.GetGroups(prj.DatabaseClient, prj.DatabaseProject, groups);

            for (uint i = 0; i < nbGroup; ++i)
            {
                uint nbVar = DBSrv.GetNbVar(prj.DatabaseClient, prj.DatabaseProject, groups[i]);
                uint[] vars = new uint[nbVar];
                DBSrv.GetVars(prj.DatabaseClient, prj.DatabaseProject, groups[i], vars);

                for (uint j = 0; j < nbVar; ++j)
                {
                    // Each variable's descriptor is read only to get its name. The type, dimension
                    // and attribute outputs are thrown away.
                    uint typeID = 0, dim = 0, strLength = 0, attribute = 0;
                    IntPtr nameBuf = DBSrv.GetVarDesc(
                        prj.DatabaseClient,
                        prj.DatabaseProject, groups[i], vars[j], ref typeID,
                        ref dim, ref strLength, ref attribute);
                    string vName = Marshal.PtrToStringAnsi(nameBuf);

                    // Names are compared without regard to case. If groups contain the same name,
                    // the first group in database order wins.
                    if (String.Compare(varName, vName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return LoadVariable(vars[j], groups[i], prj);
                    }
                }
            }

            return null;
        }

        public static VariableModel FindVariableInGlobalOrRetain(string name, ProjectModel prj)
        {
            if (prj != null)
            {
                // Global is checked before Retain, so a name present in both resolves to the
                // Global variable.
                if (IsVariableInTheGroup(name, "(Global)", prj) != 0)
                {
                    // Built with the lookup constructor, so the returned model also has its
                    // profile fields and init value cache filled, unlike models from LoadVariable.
                    return new VariableModel(name, "(Global)", prj);
                }

                if (IsVariableInTheGroup(name, "(Retain)", prj) != 0)
                {
                    return new VariableModel(name, "(Retain)", prj);
                }
            }

            return null;
        }

        public static VariableModel FindVariableInGlobalGroup(string name, ProjectModel prj)
        {
            if (prj == null)
            {
                return null;
            }

            // This and the two methods below check that the variable exists before building it, so
            // the lookup constructor only runs for names that are present.
            return IsVariableInTheGroup(name, "(Global)", prj) == 0 ? null : new VariableModel(name, "(Global)", prj);
        }

        public static VariableModel FindVariableInRetainGroup(string name, ProjectModel prj)
        {
            if (prj == null)
            {
                return null;
            }

            return IsVariableInTheGroup(name, "(Retain)", prj) == 0 ? null : new VariableModel(name, "(Retain)", prj);
        }

        public static VariableModel FindVariableInGroup(string varName, string grpName, ProjectModel prj)
        {
            if (prj == null)
            {
                return null;
            }

            return IsVariableInTheGroup(varName, grpName, prj) == 0 ? null : new VariableModel(varName, grpName, prj); 
        }

        /// <summary>
        /// Creates a new Variable in the program group.
        /// </summary>
        /// <param name="name">variable name</param>
        /// <param name="type">variable type</param>
        /// <param name="dim">variable dimension</param>
        /// <param name="strLen">variable string length</param>
        /// <param name="flag">variable attribute</param>
        /// <param name="description">comment</param>
        /// <param name="program">program where to create the variable</param>
        /// <returns>the created variable on sucess; otherwise null;</returns>
        public static VariableModel CreateProgramVariable(string name, string type, uint dim, uint strLen, uint flag, string description, ProgramModel program)
        {
            if (program == null)
            {
                return null;
            }

            // A program's variables live in a group named after the program. All failures in this
            // method return null without showing a message.
            uint grpID = DBSrv.FindGroup(program.DatabaseClient, program.DatabaseProject, program.Name);
            if (grpID == 0)
            {
                return null;
            }

            uint typeID = DBSrv.FindType(program.DatabaseClient, program.DatabaseProject, type);
            if (typeID == 0)
            {
                return null;
            }

            // A dimension of 1 is stored as 0, so a one-element array is created as a plain
            // scalar.
            if (dim == 1)
            {
                dim = 0;
            }

            uint varID = DBSrv.CreateVar(
                program.DatabaseClient,
                program.DatabaseProject,
                grpID, 
                uint.MaxValue, 
                typeID,
                dim,	    /* var dimension	*/
                strLen,
                flag,       /* attribute        */
                name);

            if (varID == 0)
            {
                return null;
            }

            // The comment is written even when description is empty, which stores an empty
            // comment.
            program.Project.SetComment(varID, description, CommentType.Long);

            return LoadVariable(varID, grpID, program.Project);
        }

        public static VariableModel CreateProgramVariable(
            string name, string type, uint dim, uint strLen, string description, ProgramModel program)
        {
            // Creates an ordinary local variable: attribute 0 sets neither the input nor the
            // output parameter flag.
            return CreateProgramVariable(name, type, dim, strLen, 0, description, program);
        }

        public static VariableModel CreateProgramVariable(ProgramModel program)
        {
            if (program == null)
            {
                return null;
            }

            // find a free name for the variable
            uint i = 1;
            // Finds the first free "NewVar" number inside this program's group only. Global and
            // Retain names are not checked here.
            while (IsProgramVariable("NewVar" + i, program) > 0)
            {
                ++i;
            }

            return CreateProgramVariable("NewVar" + i, "BOOL", 0, 0, 0, "", program);
        }

        public static VariableModel CreateProgramInputParameter(
            string name, string type, uint dim, uint strLen, string description, ProgramModel program)
        {
            // The only difference from a local variable is FLAG_INPUT_PARAMETER in the attribute,
            // which GetProgramParameterName and IsProgramParameter test for.
            return CreateProgramVariable(name, type, dim, strLen, (uint)FlagsIecVar.FLAG_INPUT_PARAMETER, description, program);
        }

        public static VariableModel CreateProgramInputParameter(ProgramModel program)
        {
            if (program == null)
            {
                return null;
            }

            // find a free name for the input parameter
            uint i = 1;
            // Same free-name search as for local variables, using the "InputParam" prefix. The
            // result is a scalar BOOL with no comment.
            while (IsProgramVariable("InputParam" + i, program) > 0)
            {
                ++i;
            }

            return CreateProgramInputParameter(
                "InputParam" + i, "BOOL", 0, 0, "", program);
        }

        public static VariableModel CreateProgramOutputParameter(
            string name, string type, uint dim, uint strLen, string description, ProgramModel program)
        {
            // Same as the input case, but with FLAG_OUTPUT_PARAMETER as the attribute.
            return CreateProgramVariable(name, type, dim, strLen, (uint)FlagsIecVar.FLAG_OUTPUT_PARAMETER, description, program);
        }

        public static VariableModel CreateProgramOutputParameter(ProgramModel program)
        {
            if (program == null)
            {
                return null;
            }

            // find a free name for the output parameter
            uint i = 1;
            // Free-name search with the "OutputParam" prefix inside the program's group.
            while (IsProgramVariable("OutputParam" + i, program) > 0)
            {
                ++i;
            }

            return CreateProgramOutputParameter(
                "OutputParam" + i, "BOOL", 0, 0, "", program);
        }

        /// <summary>
        /// This method finds if a variable exist in current Program (group)
        /// </summary>
        public static uint IsProgramVariable(string name, ProgramModel program)
        {
            // Returns the variable's ID within the program's group, or 0 when it is absent or the
            // program is null.
            return program == null
                ? 0
                : DBSrv.FindVarInGroup(program.DatabaseClient, program.DatabaseProject,
                                DBSrv.FindGroup(program.DatabaseClient, program.DatabaseProject, program.Name), name);
        }

        public static bool IsGlobalGroup(string groupName)
        {
            // These static tests use the same parenthesized names and invariant, case-insensitive
            // comparison as the instance properties above.
            return String.Compare(groupName, "(Global)", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static bool IsRetainGroup(string groupName)
        {
            return String.Compare(groupName, "(Retain)", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static bool IsGlobalOrRetainGroup(string groupName)
        {
            return IsGlobalGroup(groupName) || IsRetainGroup(groupName);
        }

        public static string GetProgramParameterName(uint varID, ProgramModel program)
        {
            if (program == null)
            {
                return string.Empty;
            }

            // The variable's group must be exactly this program's group. A variable from another
            // program or from Global gives an empty string.
            uint grpID = DBSrv.GetVarGroup(program.DatabaseClient, program.DatabaseProject, varID);
            if (grpID == 0 || grpID != program.GroupID)
            {
                return string.Empty;
            }

            uint typeID = 0, dim = 0, strLength = 0, flags = 0;
            IntPtr name = DBSrv.GetVarDesc(program.DatabaseClient, program.DatabaseProject, grpID, varID, ref typeID,
                                           ref dim, ref strLength, ref flags);
            var varName = Marshal.PtrToStringAnsi(name);

            // Returns the name only if the input or output flag is set. Ordinary locals give an
            // empty string, the same result as "not found".
            return 0 == (flags & (uint)FlagsIecVar.FLAG_INPUT_PARAMETER)
                && 0 == (flags & (uint)FlagsIecVar.FLAG_OUTPUT_PARAMETER)
                ? string.Empty : varName;
        }

        public static bool IsProgramParameter(uint varID, ProgramModel program)
        {
            uint typeID = 0, dim = 0, strLength = 0, flags = 0;
            // Reads the descriptor using the program's GroupID. An empty name is treated as "no
            // such variable in this program".
            IntPtr programName = DBSrv.GetVarDesc(program.DatabaseClient, program.DatabaseProject, program.GroupID, varID, ref typeID,
                                  ref dim, ref strLength, ref flags);

            string name = Marshal.PtrToStringAnsi(programName);
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            // Having either parameter flag is enough, so a variable with both flags also counts as
            // a parameter.
            return (flags & (uint)FlagsIecVar.FLAG_INPUT_PARAMETER) == (uint)FlagsIecVar.FLAG_INPUT_PARAMETER
                || (flags & (uint)FlagsIecVar.FLAG_OUTPUT_PARAMETER) == (uint)FlagsIecVar.FLAG_OUTPUT_PARAMETER;
        }

        public bool RenameVariableInFiles(ProgrammingModel programmingModel)
        {
            if (programmingModel == null || Project == null)
            {
                return false;
            }

            // Without a recorded previous name there is nothing to search for, so no files are
            // touched.
            string prevName = VariablePrevName;

            if (string.IsNullOrEmpty(prevName))
            {
                return false;
            }

            // Save GMAS project to files before making any changes
            programmingModel.FireProjectSave(Project);

            // A hidden ListBox is used only as a receiver. ReplaceInFilesMP writes its match lines
            // into it through the window handle, so the helper must read it before the using block
            // disposes it.
            using (ListBox listBox = new ListBox())
            {
                // The return value is the number of replacements. The project folder is searched
                // for the previous name, which is replaced with the current Name.
                int count = K5WrapRef.ReplaceInFilesMP(Project.Folder, prevName, Name, listBox.Handle, 6);
                if (count == 0)
                {
                    // No matches were found. Nothing should be done now.
                    return false;
                }

                // The editors are reopened after the files change so they show the new text, not
                // the content they had loaded before the replacement.
                UpdateEditorsAfterReplacing(programmingModel, Project, listBox);
            }

            return true;
        }

        private static void UpdateEditorsAfterReplacing(ProgrammingModel programmingModel, ProjectModel project, ListBox listBox)
        {
            List<string> lines = new List<string>();
            // Reads the ListBox through Win32 messages: LB_GETCOUNT for the number of lines, then
            // LB_GETTEXT into a 4096-character buffer for each line. Empty lines are skipped.
            int objectsCount = CWnd.SendMessage(listBox.Handle, Const.LB_GETCOUNT, 0, IntPtr.Zero);

            for (int i = 0; i < objectsCount; i++)
            {
                StringBuilder stringBuilder = new StringBuilder(4096);
                CWnd.SendMessage(listBox.Handle, Const.LB_GETTEXT, i, stringBuilder);
                string tempString = stringBuilder.ToString();
                if (!string.IsNullOrEmpty(tempString))
                {
                    lines.Add(tempString);
                }
            }

            // Take by one all the unique names from found lines
            List<string> itemsNames = (from line in lines select new {line, index = line.IndexOf(':')} into temp where temp.index >= 1 select temp.line.Substring(0, temp.index)).ToList();
            // Each line gives the text before its first colon, if that colon is not at position 0.
            // For example, "Main: x := NewVar1" gives "Main". Lines are not deduplicated, so an
            // item listed on several lines is reopened once per line.
            if (itemsNames.Count < 1)
            {
                return;
            }

            // Re-open each file in editors if it is open
            foreach (string itemName in itemsNames)
            {
                // The same name is tried as a program, as a graphic and as the "#define <Global>"
                // entry. Each kind that matches triggers its own reopen.
                ProgramModel program = project.GetProgram(itemName);
                if (program != null)
                {
                    programmingModel.FireReopenProjectsItem(program);
                }
                GraphicModel graphic = project.GetGraphic(itemName);
                if (graphic != null)
                {
                    programmingModel.FireReopenProjectsItem(graphic);
                }

                if (0 == string.Compare(itemName, "#define <Global>", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The "#define <Global>" entry reopens the project item itself.
                    programmingModel.FireReopenProjectsItem(project);
                }
            }
        }

        /// <summary>
        /// A false result covers three cases: no project, a connected project, or a non-zero answer
        /// from CanRenameVar.
        /// </summary>
        public bool CanRenameVariable(string newName)
        {
            if (Project == null)
            {
                return false;
            }

            // Can't rename variable if communication is established
            if (Project.IsProjectConnected)
            {
                return false;
            }

            // Check if a variable with new name doesn't already exist
            return DBSrv.CanRenameVar(DatabaseClient, DatabaseProject, GroupID, VariableID, newName) == 0;
        }

        /// <summary>
        /// Renames the variable.
        /// </summary>
        /// <param name="newName">The new name.</param>
        /// <returns></returns>
        public bool RenameVariable(string newName)
        {
            // Renames by group and variable ID. The local Name is changed only when the database
            // returns 0, so after a failure the model still matches the stored name.
            var result = DBSrv.RenameVar(DatabaseClient, DatabaseProject, GroupID, VariableID, newName) == 0;
            if (result)
            {
                Name = newName;   
            }
            return result;
        }

        /// <summary>
        /// Subscribes to middle-ware notification for this variable.
        /// </summary>
        /// <returns></returns>
        public bool SubscribeToNotification()
        {
            // Subscribes by name and group, as the middleware reads do. Without a project the
            // result is false.
            return Project != null && Project.SubscribeToNotification(Name, GroupName);
        }

        /// <summary>
        /// A variable belongs to a profile when property 2 holds a non-empty profile name. Each
        /// read of this property queries the database.
        /// </summary>
        public bool IsProfileMember { get { return !string.IsNullOrEmpty(GetProfileName()); } }

        public string GetProfileName()
        {
            return DBSrv.GetProperty(DatabaseClient, DatabaseProject, VariableID, 2u);
        }

        public Profile GetProfile()
        {
            if (!IsProfileMember)
            {
                return null;
            }

            // Returns null if the project, its profile table or a matching entry is missing. The
            // profile name is read from the database once for the key test and again for the
            // lookup.
            return Project != null && Project.Profiles != null && Project.Profiles.ContainsKey(GetProfileName()) ? Project.Profiles[GetProfileName()] : null;
        }

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Set")]
        public string GetProfileFieldsString()
        {
            // Raw property 1 text, which GetProfileFields parses and
            // SetProfileFields/SetDefaultProfileFields write back.
            return DBSrv.GetProperty(DatabaseClient, DatabaseProject, VariableID, 1u);
        }

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Set")]
        public bool SetProfileFieldsString(string val)
        {
            // A database result of 0 becomes true.
            return DBSrv.SetProperty(DatabaseClient, DatabaseProject, VariableID, 1u, val) == 0;
        }

        public SerializableDictionary<string, string> GetProfileFields()
        {
            // Reads the stored text again on each call and replaces ProfileFields with the newly
            // parsed result.
            return GetProfileFields(GetProfileFieldsString());
        }

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Set")]
        public SerializableDictionary<string, string> GetProfileFields(string profileFields)
        {
            // The ProfileFields property is replaced before parsing, so the method also changes
            // object state. For empty input it stays an empty dictionary and MustBeEmbedded is
            // left unchanged.
            ProfileFields = new SerializableDictionary<string, string>();

            if (!string.IsNullOrEmpty(profileFields))
            {
                // The "<syb>" marker may appear anywhere, in any letter case. It only sets
                // MustBeEmbedded and is removed by the parenthesis trimming below.
                MustBeEmbedded = profileFields.IndexOf("<syb>", StringComparison.InvariantCultureIgnoreCase) != -1;

                int firstIndex = profileFields.IndexOf('(');
                int lastIndex = profileFields.LastIndexOf(')');

                // Keeps the text between the first '(' and the last ')'. For example,
                // "<syb>(Addr=5\tUnit=mV)" becomes "Addr=5\tUnit=mV". If either parenthesis is
                // missing the whole string, marker included, is split as it is.
                if (firstIndex != -1 && lastIndex != -1 && lastIndex - firstIndex > 0)
                {
                    profileFields = profileFields.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
                }

                if (!string.IsNullOrEmpty(profileFields))
                {
                    // Fields are separated by tabs. Each one is split at its first '=', and name
                    // and value are trimmed, so "Addr=5" gives Addr → "5".
                    string[] fields = profileFields.Split('\t');
                    foreach (string field in fields)
                    {
                        {
                            string fieldName;
                            string fieldValue;

                            int sepPos = field.IndexOf('=');
                            if (sepPos > 0)
                            {
                                fieldName = field.Substring(0, sepPos).Trim();
                                fieldValue = field.Substring(sepPos + 1).Trim();
                            }
                            else
                            {
                                // A field with no '=' or with '=' at position 0 is kept whole as
                                // the name, with an empty value and without trimming.
                                fieldName = field;
                                fieldValue = string.Empty;
                            }

                            ProfileFields.Add(fieldName, fieldValue);
                        }
                    }
                }

            }
            return ProfileFields;
        }

        /// <summary>
        /// Gets the profile field value.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>field value from is exist, null if not</returns>
        public string GetProfileFieldValue(string fieldName)
        {
            // Reads from the database on each call, which also replaces ProfileFields. A missing
            // field gives null, not an empty string.
            SerializableDictionary<string, string> fields = GetProfileFields();

            return (fields == null || !fields.ContainsKey(fieldName)) ? null : fields[fieldName];
        }

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Set")]
        public bool SetProfileFields()
        {
            // Builds the inverse of the GetProfileFields format. For example, embedded with
            // {Addr:5, Unit:mV} gives "<syb>(Addr=5\tUnit=mV)". With no fields only "<syb>" or an
            // empty string is written, without parentheses.
            string profileFields = MustBeEmbedded ? "<syb>" : string.Empty;

            if (ProfileFields != null && ProfileFields.Count > 0)
            {
                profileFields += "(";
                int startLength = profileFields.Length;
                foreach (var profileField in ProfileFields)
                {
                    // The tab separator is added only from the second field on.
                    if (profileFields.Length > startLength)
                    {
                        profileFields += "\t";
                    }
                    profileFields += string.Format("{0}={1}", profileField.Key, profileField.Value);
                }
                profileFields += ")";
            }

            return SetProfileFieldsString(profileFields);
        }

        public bool SetDefaultProfileFields(Profile profile)
        {
            // Unlike SetProfileFields, this always writes parentheses, so a profile with no fields
            // gives "()" or "<syb>()".
            string profileFields = MustBeEmbedded 
                ? "<syb>("
                : "(";
            int startLength = profileFields.Length;

            if (profile != null && profile.Fields != null)
            {
                foreach (var field in profile.Fields)
                {
                    if (profileFields.Length > startLength)
                    {
                        profileFields += "\t";
                    }
                    // Each entry writes the field's own Name with its VarDefValue, taken from the
                    // profile's field definitions.
                    profileFields += string.Format("{0}={1}", field.Value.Name, field.Value.VarDefValue);
                }
            }
            profileFields += ")";

            if (!SetProfileFieldsString(profileFields))
            {
                return false;
            }

            // The written text is parsed back so ProfileFields holds what was stored. This happens
            // only after the database write succeeds.
            ProfileFields = GetProfileFields(profileFields);

            return true;
        }

        public bool RemoveFromProfileEx(out uint error)
        {
            // The in-memory fields are cleared before the database call, so they are gone even if
            // RemoveProperties returns an error.
            if (ProfileFields != null)
            {
                ProfileFields.Clear();
                ProfileFields = null;
            }
            // RemoveProperties returns an error code where 0 means success.
            error = DBSrv.RemoveProperties(DatabaseClient, DatabaseProject, VariableID);
            return error == 0;
        }

        /// <summary>
        /// Removes variable from a profile.
        /// Fields cleared.
        /// </summary>
        /// <returns>true - success; false - failure</returns>
        public bool RemoveFromProfile()
        {
            uint error;
            return RemoveFromProfileEx(out error);
        }

        /// <summary>
        /// Adds variable to a profile.
        /// Fields added with default values
        /// </summary>
        /// <param name="profile">profile to add to</param>
        /// <returns>true - success; false - failure</returns>
        public bool AddToProfile(Profile profile)
        {
            if (profile == null)
            {
                return false;
            }

            // The profile name is stored as property 2 first. Because of the &&, default fields
            // are written only if that succeeds. A false result can therefore leave the name set
            // without fields.
            return DBSrv.SetProperty(DatabaseClient, DatabaseProject, VariableID, 2u, profile.Name) == 0
                   && SetDefaultProfileFields(profile);
        }

        /// <summary>
        /// Adds variable to a profile.
        /// Fields added with default values
        /// </summary>
        /// <param name="profile">profile to add to</param>
        /// <param name="embedded">if set to <c>true</c> is embedded.</param>
        /// <returns>
        /// true - success; false - failure
        /// </returns>
        public bool AddToProfile(Profile profile, bool embedded)
        {
            // MustBeEmbedded is set before delegating because SetDefaultProfileFields reads it to
            // decide the "<syb>" prefix. It stays set even when the profile is null and nothing is
            // written.
            MustBeEmbedded = embedded;
            return AddToProfile(profile);
        }
        #endregion
    }
}
