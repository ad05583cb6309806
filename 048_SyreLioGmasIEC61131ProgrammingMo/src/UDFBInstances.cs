namespace SyreLio.GmasIEC61131Programming.Model
{
    #region using directives

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;

    using SyreLio.GmasIEC61131Programming.Wrappers.K5;

    #endregion using directives

    /// <summary>
    /// <para>
    /// :::en
    /// UDFB instances collection
    /// :::ja
    /// UDFBインスタンスのコレクション
    /// :::
    /// </para>
    /// </summary>
    public class UDFBInstances : POUInstances
    {
        #region Public methods

        /// <summary>
        /// :::en
        /// Gets all instances declared in program with <paramref name="withArrayMemebrs"/> and <paramref name="groups"/> as parameters
        /// :::ja
        /// 引数として<paramref name="withArrayMemebrs"/>と<paramref name="groups"/>が設定されたプログラム内で定義すべてのインスタンスを取得します。
        /// :::
        /// </summary>
        /// <param name="program">
        /// :::en
        /// Program to receive its instances
        /// :::ja
        /// インスタンスを受け取る必要のあるプログラム
        /// :::
        /// </param>
        /// <param name="groups">
        /// :::en
        /// Group names to skip. If null or empty all groups will be tested
        /// :::ja
        /// スキップするグループ名。Null、もしくは空の場合、すべてのグループがテストを行います。
        /// :::
        /// </param>
        /// <param name="withArrayMemebrs">
        /// :::en
        /// If true and instance is an array. All instances with all indexes is collected
        /// :::ja
        /// インスタンスの配列についてはtrueである場合、すべてのインデックスを持つすべてのインスタンスが収集されます。
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// UDFB instances
        /// :::ja
        /// UDFBインスタンス
        /// :::
        /// </returns>
        public static UDFBInstances CollectInstances(ProgramModel program, string[] groups, bool withArrayMemebrs = true)
        {
            // A null program or a program with no project yields null rather than an empty
            // collection, so callers must check for null.
            if (program == null || program.Project == null)
            {
                return null;
            }

            // Only UDFB programs have instances; any other program kind returns null.
            if (!program.IsUDFB())
            {
                return null;
            }

            var udfbId = program.TypeID;
            // A type id of zero means the UDFB has no type registered, and no variable could be
            // matched against it.
            if (udfbId == 0)
            {
                return null;
            }

            var instances = new UDFBInstances();

            // Groups are enumerated in two calls: first the count, then the ids are filled into an
            // array of exactly that size.
            var nbGroup = DBSrv.GetNbGroup(program.Project.DatabaseClient, program.Project.DatabaseProject);
            var groupsId = new uint[nbGroup];
            DBSrv.GetGroups(program.Project.DatabaseClient, program.Project.DatabaseProject, groupsId);

            for (uint i = 0; i < nbGroup; i++)
            {
                uint nb = 0, id = 0, grp = 0, ro = 0, @private = 0;
                var grpName = Marshal.PtrToStringAnsi(DBSrv.GetGroupDesc(program.Project.DatabaseClient, program.Project.DatabaseProject, groupsId[i], ref nb, ref id, ref grp, ref ro, ref @private));

                // A group is skipped when its name matches any entry in groups, ignoring case. A
                // null or empty list skips nothing.
                if (groups != null
                    && groups.Length > 0
                    && groups.Any(name => string.Compare(name, grpName, StringComparison.InvariantCultureIgnoreCase) == 0))
                {
                    continue;
                }

                var nbVar = DBSrv.GetNbVar(program.Project.DatabaseClient, program.Project.DatabaseProject, groupsId[i]);
                var varsId = new uint[nbVar];

                DBSrv.GetVars(program.Project.DatabaseClient, program.Project.DatabaseProject, groupsId[i], varsId);
                for (uint j = 0; j < nbVar; j++)
                {
                    // Only type and dim are used below; eld and pid are required by the call but
                    // their outputs are ignored.
                    uint type = 0, dim = 0, eld = 0, pid = 0;
                    var varName = Marshal.PtrToStringAnsi(DBSrv.GetVarDesc(program.Project.DatabaseClient, program.Project.DatabaseProject, groupsId[i], varsId[j], ref type, ref dim, ref eld, ref pid));

                    // Only variables whose type id equals the UDFB type id count as instances of
                    // this block.
                    if (udfbId != type)
                    {
                        continue;
                    }

                    // Instances in the global or retain group are recorded with an empty group
                    // name; all others keep their group name.
                    var grupnameInst = VariableModel.IsGlobalOrRetainGroup(grpName) ? string.Empty : grpName;
                    // With withArrayMemebrs false, an array variable is added once under its bare
                    // name, like a scalar.
                    if (dim > 0 && withArrayMemebrs)
                    {
                        // Property 3 holds the dimension text. If parsing fails or gives no dims,
                        // the code falls through to the single-index loop that uses dim.
                        if (VariableModel.ParseVariableDimensions(DBSrv.GetProperty(program.Project.DatabaseClient, program.Project.DatabaseProject, varsId[j], (uint)K5Constants.VariableProperties.ARRAYSIZE), out var res, out var dims)
                            && dims != null)
                        {
                            // For a two-dimensional array with dims {2,3}, this adds six names,
                            // from name[0,0] to name[1,2], with zero-based indices.
                            if (dims.Length == 2)
                            {
                                for (var ind0 = 0; ind0 < dims[0]; ind0++)
                                {
                                    for (var ind1 = 0; ind1 < dims[1]; ind1++)
                                    {
                                        instances.Add(new UDFBInstanceModel(string.Format("{0}[{1},{2}]", varName, ind0, ind1), grupnameInst, program));
                                    }
                                }

                                // This continue skips the one-dimensional loop below so the
                                // elements are not added a second time.
                                continue;
                            }

                            // For three dimensions with dims {2,2,2}, this adds eight names, from
                            // name[0,0,0] to name[1,1,1].
                            if (dims.Length == 3)
                            {
                                for (var ind0 = 0; ind0 < dims[0]; ind0++)
                                {
                                    for (var ind1 = 0; ind1 < dims[1]; ind1++)
                                    {
                                        for (var ind2 = 0; ind2 < dims[2]; ind2++)
                                        {
                                            instances.Add(new UDFBInstanceModel(string.Format(CultureInfo.InvariantCulture, "{0}[{1},{2},{3}]", varName, ind0, ind1, ind2), grupnameInst, program));
                                        }
                                    }
                                }

                                continue;
                            }
                        }

                        // Used for one-dimensional arrays, for parsed dims of any other length,
                        // and when parsing fails. A dim of 3 gives name[0], name[1] and name[2].
                        for (var index = 0; index < dim; index++)
                        {
                            instances.Add(new UDFBInstanceModel($"{varName}[{index}]", grupnameInst, program));
                        }
                    }
                    else
                    {
                        instances.Add(new UDFBInstanceModel(varName, grupnameInst, program));
                    }
                }
            }

            return instances;
        }

        /// <summary>
        /// :::en
        /// Gets all local and global by <paramref name="withArrayMemebrs"/> instances with <paramref name="project"/> declared in program with <paramref name="programName"/> name
        /// :::ja
        /// 取得指定されたプログラムでの<paramref name="project"/>および<paramref name="withArrayMemebrs"/>宣言された、
        /// すべてのローカルとクローバルのインスタンスのコレクション
        /// :::
        /// </summary>
        /// <param name="programName">
        /// :::en
        /// Program name to find
        /// :::ja
        /// 検索されるプログラム
        /// :::
        /// </param>
        /// <param name="project">
        /// :::en
        /// Project to find program
        /// :::ja
        /// プログラムを検索するプロジェクト
        /// :::
        /// </param>
        /// <param name="groups">
        /// :::en
        /// Groups to skip
        /// :::ja
        /// スキップするグループ
        /// :::
        /// </param>
        /// <param name="withArrayMemebrs">
        /// :::en
        /// if <paramref name="withArrayMemebrs"/> is true and the instance is an array - all array elements will in collection
        /// :::ja
        /// <paramref name="withArrayMemebrs"/>がtrueで、インスタンスが配列場合、配列の要素はすべてコレクション内に存在します。
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// N/A
        /// :::ja
        /// N/A
        /// :::
        /// </returns>
        public static UDFBInstances CollectInstances(string programName, ProjectModel project, string[] groups, bool withArrayMemebrs = true)
        {
            // A null project yields null. A program name that is not found is passed on, and the
            // overload above then returns null.
            return project != null
                       ? CollectInstances(project.GetProgram(programName), groups, withArrayMemebrs)
                       : null;
        }

        /// <summary>
        /// :::en
        /// Gets all local instances with <paramref name="withArrayMemebrs"/> declared in program
        /// :::ja
        /// プログラム内で<paramref name="withArrayMemebrs"/>宣言されたすべてのローカルインスタンス
        /// :::
        /// </summary>
        /// <param name="program">
        /// :::en
        /// Program to receive instances
        /// :::ja
        /// インスタンスを取得するプログラム
        /// :::
        /// </param>
        /// <param name="withArrayMemebrs">
        /// :::en
        /// if <paramref name="withArrayMemebrs"/> is true and instance is an array - all array elements will bin collection.
        /// :::ja
        /// <paramref name="withArrayMemebrs"/>がtrueでインスタンスが配列の場合、結合部内のすべての配列要素
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// N/A
        /// :::ja
        /// N/A
        /// :::
        /// </returns>
        public static UDFBInstances CollectInstances(ProgramModel program, bool withArrayMemebrs = true)
        {
            return CollectInstances(program, null, withArrayMemebrs);
        }

        /// <summary>
        /// :::en
        /// Gets all local and global by <paramref name="withArrayMemebrs"/> instances with <paramref name="project"/> declared in program with <paramref name="programName"/> name
        /// :::ja
        /// <paramref name="programName"/>プログラムで、<paramref name="project"/>と<paramref name="withArrayMemebrs"/>宣言されたすべてのローカルとグロバールのインスタンス
        /// :::
        /// </summary>
        /// <param name="programName">
        /// :::en
        /// Program name to find
        /// :::ja
        /// 検索されるプログラム
        /// :::
        /// </param>
        /// <param name="project">
        /// :::en
        /// Project to find program
        /// :::ja
        /// プログラムを検索するプロジェクト
        /// :::
        /// </param>
        /// <param name="withArrayMemebrs">
        /// :::en
        /// if <paramref name="withArrayMemebrs"/> is true and the instance is an array - all array elements will in collection
        /// :::ja
        /// <paramref name="withArrayMemebrs"/>がtrueで、インスタンスが配列場合、配列の要素はすべてコレクション内に存在します。
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// N/A
        /// :::ja
        /// N/A
        /// :::
        /// </returns>
        public static UDFBInstances CollectInstances(string programName, ProjectModel project, bool withArrayMemebrs = true)
        {
            return CollectInstances(programName, project, null, withArrayMemebrs);
        }

        #endregion Public methods
    }
}
