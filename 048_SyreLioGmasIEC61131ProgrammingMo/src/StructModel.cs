/*
 * Models one structure of an IEC 61131 project by tying a database group, identified by StructID,
 * to an optional editor in Dictionary and to the selected variable. Each action calls its own Can
 * check first, so callers may skip that check, and a refused action returns false without touching
 * the editor. Most edits go through the editor, while the variable lookup and the rename go to the
 * project database.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    using SyreLio.GmasIEC61131Programming.Wrappers.K5;
    using SyreLio.GmasIEC61131Programming.Wrappers.W5;
    using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
    using System;

    public class StructModel : ProjectContainer
    {
        public StructModel(ProjectModel prj, EditTL edit = null) : base("NewStruct", prj)
        {
            StructID = 0;
            Dictionary = edit;
        }

        public StructModel(string name, ProjectModel prj, EditTL edit = null) : base(name, prj)
        {
            // StructID is looked up by name in the project database, and it stays 0 when there is
            // no project.
            StructID = (prj != null) ? prj.FindProgramInDB(name) : 0U;
            Dictionary = edit;
        }

        /// <summary>
        /// prj must not be null here, because the base call reads the group name from it before
        /// this body runs.
        /// </summary>
        public StructModel(uint groupID, ProjectModel prj, EditTL edit = null) : base(prj.GetGroupName(groupID), prj)
        {
            StructID = groupID;
            Dictionary = edit;
        }

        public bool IsStructVariabel(string name)
        {
            // A nonzero id from the group lookup means the variable belongs to this structure.
            return DBSrv.FindVarInGroup(base.DatabaseClient, base.DatabaseProject, StructID, name) != 0;
        }

        public bool CanInsertStruct()
        {
            return Dictionary != null && Dictionary.CanInsertStructure();
        }

        public bool InsertStruct()
        {
            if (!CanInsertStruct())
            {
                return false;
            }
            Dictionary.InsertStructure();
            return true;
        }

        public bool CanDeleteStruct()
        {
            // Deleting the structure is allowed only while no variable is selected, and
            // CanDeleteVar requires the opposite, so the two Clear paths never both apply.
            return SelectedVariable == null && Dictionary != null && Dictionary.CanClear();
        }

        public bool DeleteStruct()
        {
            if (!CanDeleteStruct())
            {
                return false;
            }
            Dictionary.Clear();
            return true;
        }

        public bool CanInsertVar()
        {
            return Dictionary != null && Dictionary.CanInsertSymbol();
        }

        public bool InsertVar()
        {
            if (!CanInsertVar())
            {
                return false;
            }
            var tempPtr = Dictionary.Handle;
            // Sends WM_KEYDOWN with the Insert key to the editor window, so a new
            // variable is added the same way as a key press.
            CWnd.SendMessage(tempPtr, CWnd.WM_KEYDOWN, CWnd.VK_INSERT, IntPtr.Zero);
            return true;
        }

        public bool CanDeleteVar()
        {
            return SelectedVariable != null && Dictionary != null && Dictionary.CanClear();
        }

        public bool DeleteVar()
        {
            if (!CanDeleteVar())
            {
                return false;
            }
            Dictionary.Clear();
            return true;
        }

        public bool CanRename()
        {
            // Renaming reuses the editor's structure-insert check as its gate and also needs a
            // project.
            return (base.Project != null) && (Dictionary != null) && Dictionary.CanInsertStructure();
        }

        public bool Rename(string name)
        {
            // The database rename runs only when CanRename passes, and its result is returned.
            return (CanRename() && base.Project.RenameProgramInDB(StructID, name));
        }

        public uint StructID { get; set; }

        public EditTL Dictionary { get; set; }

        public VariableModel SelectedVariable { get; set; }
    }
}
