namespace SyreLio.GmasIEC61131Programming.Model
{
    #region using directives

    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    using SyreLio.GmasIEC61131Programming.Wrappers.K5;

    #endregion using directives

    /// <summary>
    /// Profile Definition
    /// </summary>
    public class Profile : AbstractProfile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Profile"/> class.
        /// :::en
        /// Initializes a new instance of the Profile class based on the specified profile name.
        /// :::ja
        /// 指定したプロファイル名に基づいて、Profileクラスの新しいインスタンスを初期化します。
        /// :::
        /// </summary>
        /// <param name="name">
        /// profile name
        /// </param>
        /// <param name="id">
        /// profile id value
        /// </param>
        /// <param name="project">
        /// project. This value can be null
        /// </param>
        public Profile(string name, uint id, ProjectModel project) : base(name, project)
        {
            ProfileID = id;
            Project = project;

            // Refresh runs from the constructor, so building a Profile reads the profile text and,
            // when a project is given, scans every project variable.
            Refresh();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Profile"/> class.
        /// :::en
        /// Initializes a new instance of the Profile class based on the specified profile id.
        /// :::ja
        /// 指定したプロファイルIDに基づいて、Profileクラスの新しいインスタンスを初期化します。
        /// :::
        /// </summary>
        /// <param name="id">
        /// profile id
        /// </param>
        /// <param name="project">
        /// project
        /// </param>
        public Profile(uint id, ProjectModel project) : this(
            Marshal.PtrToStringAnsi(DBReg.GetProfileName(id)), id, project)
            
        {
        }
        #region Refresh

        /// <summary>
        /// The method refresh all profile fields and also variables in this profile.
        /// </summary>
        /// <returns>
        /// True if refresh is successfully otherwise false.
        /// </returns>
        public bool Refresh()
        {
            // A profile with no fields stops here, and the variables are not refreshed.
            if (RefreshFields() == 0)
            {
                return false;
            }

            // Without a project, only the fields are loaded and the result is false.
            return Project != null && RefreshVars();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Divide text on variable's fields.
        /// </summary>
        /// <param name="text">
        /// profile text, which describes variables.
        /// </param>
        /// <returns>
        /// Return a set of variable descriptions
        /// or null if the text has not include any variable declaration.
        /// </returns>
        private string[] GetVarFields(string text)
        {
            var divider = new[] { "var ", "const " };
            // Splitting on "var " and "const " gives one declaration per piece. Text like "var a;
            // const b;" becomes "a; " and "b;".
            return text.Split(divider, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Divide text and return a sets of constant variable fields.
        /// </summary>
        /// <param name="text">
        /// profile text, which describes variables.
        /// </param>
        /// <returns>
        /// return a sets of constant variable fields.
        /// Return null if there are not const variables in the profile.
        /// </returns>
        private string[] GetConstVarFields(string text)
        {
            var divider = new[] { "const " };
            var varFields = text.Split(divider, StringSplitOptions.RemoveEmptyEntries);

            // After splitting on "const " only, a piece that starts with "var " belongs to a
            // non-const declaration. Every other piece begins with a const declaration.
            var cntConsts =
                varFields.Count(@var => !(@var.IndexOf("var ", StringComparison.Ordinal) == 0));
            string[] constFields = null;
            
            if (cntConsts > 0)
            {
                var index = 0;
                constFields = new string[cntConsts];
                foreach (var @field in varFields.Where(@var => !(@var.IndexOf("var ", StringComparison.Ordinal) == 0)))
                {
                    constFields[index++] = field;
                }
            }

            return constFields;
        }
        
        /// <summary>
        /// Refresh bindings to the variables, which fields are described in the profile.
        /// </summary>
        /// <returns>
        /// return number of the fields.
        /// </returns>
        private int RefreshFields()
        {
            var text = Marshal.PtrToStringAnsi(DBReg.GetProfileText(ProfileID));

            // Empty profile text clears Fields to null rather than to an empty set.
            if (string.IsNullOrEmpty(text))
            {
                Fields = null;
                return 0;
            }

            var varFields = GetVarFields(text);
            var constFields = GetConstVarFields(text);

            Fields = new ProfileFields();

            foreach (var value in varFields)
            {
                var @fieldVal = value.Trim();
                if (string.IsNullOrEmpty(@fieldVal))
                {
                    continue;
                }

                var @fieldName = ProfileField.FindFieldName(@fieldVal);
                // Add with a field name that already exists probably throws, if ProfileFields
                // behaves like a dictionary.
                Fields.Add(@fieldName, new ProfileField(@fieldVal, IsConstVar(@fieldName, constFields)));
            }

            // return number of fields
            return Fields.Count;
        }

        /// <summary>
        /// Check if the variable (fieldname) is const variable.
        /// </summary>
        /// <param name="varName">
        /// variable name.
        /// </param>
        /// <param name="constVars">
        /// Set of the const variables.
        /// </param>
        /// <returns>
        /// Return true if the variable is const othewise false.
        /// </returns>
        private static bool IsConstVar(string varName, string[] constVars)
        {
            // A field is const when its name matches the name parsed from any const piece.
            return constVars != null && constVars.Length!=0 && constVars.Any(constVar => varName == ProfileField.FindFieldName(constVar));
        }

        /// <summary>
        /// Refresh bindings to variables in the project.
        /// </summary>
        /// <returns>
        /// Return true if all binding refreshed succesefuly, otherwise false
        /// </returns>
        private bool RefreshVars()
        {
            var grpNum = DBSrv.GetNbGroup(Project.DatabaseClient, Project.DatabaseProject);
            // A project with no groups leaves Variables null and reports failure.
            if (grpNum == 0)
            {
                Variables = null;
                return false;
            }

            Variables = new Variables();
            var grps = new uint[grpNum];
            DBSrv.GetGroups(Project.DatabaseClient, Project.DatabaseProject, grps);
            foreach (var grpID in grps)
            {
                string grpName;
                // The helper returns the @private output of GetGroupDesc as the variable count,
                // and the group name through the out parameter.
                var varsInGrpNum = GetVarsNumberInTheGroup(grpID, out grpName);
                
                if (varsInGrpNum == 0)
                {
                    continue;
                }

                var vars = new uint[varsInGrpNum];
                DBSrv.GetVars(Project.DatabaseClient, Project.DatabaseProject, grpID, vars);
                
                for (uint index = 0; index < varsInGrpNum; index++)
                {
                    // check if the current variable belongs to the profile
                    var varName = GetVarName(grpID, vars[index]);

                    if (string.IsNullOrEmpty(varName))
                    {
                        continue;
                    }

                    var profileName = GetVarProfileName(vars[index]);
                    
                    // A variable is kept only when its profile name matches this profile's name
                    // exactly and case-sensitively. When a name repeats across groups, the first
                    // group wins.
                    if (string.IsNullOrEmpty(profileName) 
                        || string.CompareOrdinal(profileName, this.Name) != 0
                        || Variables.ContainsKey(varName))
                    {
                                        continue;
                    }

                    var var = new VariableModel(varName, grpName, Project);
                    Variables.Add(varName, var);
                }
            }

            return true;
        }

        /// <summary>
        /// Get variable profile name.
        /// </summary>
        /// <param name="varID">
        /// variable id
        /// </param>
        /// <returns>
        /// variable profile name.
        /// </returns>
        private string GetVarProfileName(uint varID)
        {
            // Property 2 is the variable's profile name.
            return DBSrv.GetProperty(Project.DatabaseClient, Project.DatabaseProject, varID, 2);
        }

        /// <summary>
        /// Get variable name by group id and variable id.
        /// </summary>
        /// <param name="grpID">
        /// group id
        /// </param>
        /// <param name="varID">
        /// variable id
        /// </param>
        /// <returns>
        /// variable name
        /// </returns>
        private string GetVarName(uint grpID, uint varID)
        {
            uint nOurce = 0;
            uint dim = 0;
            uint eld = 0;
            uint pid = 0;
            var res = Marshal.PtrToStringAnsi(DBSrv.GetVarDesc(
                Project.DatabaseClient,
                Project.DatabaseProject,
                grpID,
                varID,
                ref nOurce,
                ref dim,
                ref eld,
                ref pid));

            return res;
        }

        /// <summary>
        /// Get number of the variables in specified group.
        /// </summary>
        /// <param name="grpID">
        /// group id
        /// </param>
        /// <param name="grpName">
        /// group name
        /// </param>
        /// <returns>
        /// returns number of the variables
        /// </returns>
        private uint GetVarsNumberInTheGroup(uint grpID, out string grpName)
        {
            uint nOurce = 0;
            uint id = 0;
            uint grp = 0;
            uint ro = 0;
            uint @private = 0;
            var grpname = Marshal.PtrToStringAnsi(DBSrv.GetGroupDesc(
                Project.DatabaseClient,
                Project.DatabaseProject,
                grpID,
                ref nOurce,
                ref id,
                ref grp,
                ref ro,
                ref @private));

            grpName = grpname;

            return @private;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Remove all variables from the profile
        /// </summary>
        /// <returns>
        /// if all variables, which are in profile, are removed return true
        /// otherwise false
        /// </returns>
        public bool RemoveAll()
        {
            if (Variables == null || Variables.Count == 0)
            {
                return false;
            }

            // All stops at the first variable that fails to leave the profile. The variables are
            // refreshed only when every removal succeeds.
            return Variables.All(pair => pair.Value.RemoveFromProfile()) && RefreshVars();
        }

        #endregion
    }
}
