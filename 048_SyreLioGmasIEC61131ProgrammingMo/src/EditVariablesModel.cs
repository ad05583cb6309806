/*
 * Exports one variable group of the project as editable text and imports the edited text back.
 * Changing Group, Format or Sorted re-exports the group, which replaces Variables and clears
 * Errors, so unimported edits are dropped. A failed import fills Errors with the lines of
 * ErrorReport.TXT from the project folder, and IsOK reflects that. The class also builds a default
 * BOOL declaration named with the first free "NewVar" number in the group.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditVariablesModel : ProjectContainer, IEditorContextOwner
    {
        #region Private Members

        private String group;
        private uint format;
        private Boolean sorted;
        private String variables;
        private ObservableCollection<String> errors;
        private IEditorContext editorContext;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes the converted group name to the base while keeping the raw group. It exports
        /// right away so Variables is filled before the first read.
        /// </summary>
        public EditVariablesModel(ProjectModel project, String group, uint format = 0, Boolean sorted = false)
            : base(FBItem.GrpNameFromK5GrpName(group), project)
        {
            this.group = group;
            this.format = format;
            this.sorted = sorted;
            ExportVariables();
        }

        #endregion

        #region Public Members

        public void ExportVariables()
        {
            if (Project == null)
            {
                return;
            }
            // Errors are cleared before each export so earlier import errors do not linger.
            Errors = new ObservableCollection<String>();
            Variables = Project.ExportVariables(Group, Format, Sorted);
        }

        public Boolean ImportVariables()
        {
            if (Project == null)
            {
                return false;
            }

            bool ok = Project.ImportVariables(Variables, Group, Format, Sorted);
            // On success the error list is emptied; otherwise each line of the report file becomes
            // one entry.
            Errors = ok ?
                new ObservableCollection<String>() :
                FileHelper.ReadTextFile(FileHelper.CombinePath(Project.Folder, "ErrorReport.TXT"));

            return ok;
        }

        public Boolean ImportVariables(String value)
        {
            // When the value equals the current text, the setter skips it, and the same
            // text is imported.
            Variables = value;
            return ImportVariables();
        }

        #endregion

        #region Public Properties

        public String Group
        {
            get { return group; }
            set
            {
                // The comparison ignores case, so changing "(global)" to "(Global)" neither
                // notifies nor re-exports.
                if (String.Compare(group, value, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return;
                }
                group = value;
                OnPropertyChanged("Group");
                // Re-exporting overwrites Variables with the text of the new group.
                ExportVariables();
            }
        }

        public UInt32 GroupID
        {
            get { return Project == null ? 0 : Project.GetGroupID(Group); }
        }

        public Boolean IsGlobal
        {
            get
            {
                // Only "(Global)" and "(Retain)" are special group names; any other group is
                // treated as a program's group.
                return String.Compare(Group, "(Global)", StringComparison.InvariantCultureIgnoreCase) == 0;
            }
        }

        public Boolean IsRetain
        {
            get
            {
                return String.Compare(Group, "(Retain)", StringComparison.InvariantCultureIgnoreCase) == 0;
            }
        }

        public Boolean IsProgram
        {
            get { return !IsGlobal && !IsRetain; }
        }

        public ProgramModel Program
        {
            // Returns null for the global and retain groups; otherwise the program is looked up by
            // the group name.
            get { return Project == null || !IsProgram ? null : Project.GetProgramEx(Group); }
        }

        public UInt32 ProgramID
        {
            get { return Program != null ? Program.ProgramID : 0; }
        }

        public uint Format
        {
            get { return format; }
            set
            {
                if (format == value)
                {
                    return;
                }
                format = value;
                OnPropertyChanged("Format");
                ExportVariables();
            }
        }

        public Boolean Sorted
        {
            get { return sorted; }
            set
            {
                if (sorted == value)
                {
                    return;
                }
                sorted = value;
                OnPropertyChanged("Sorted");
                ExportVariables();
            }
        }

        public String Variables
        {
            get { return variables; }
            set
            {
                // Case-sensitive, so edits that only change letter case are stored.
                if (String.Compare(variables, value, StringComparison.Ordinal) == 0)
                {
                    return;
                }
                variables = value;
                OnPropertyChanged("Variables");
                // IsEmpty is derived from Variables, so it is notified with it.
                OnPropertyChanged("IsEmpty");
            }
        }

        public Boolean IsEmpty
        {
            get { return String.IsNullOrWhiteSpace(Variables); }
        }

        public ObservableCollection<String> Errors
        {
            get { return errors; }
            set
            {
                errors = value;
                OnPropertyChanged("Errors");
            }
        }

        public Boolean IsOK
        {
            // A null list and an empty list both count as no errors.
            get { return Errors == null || Errors.Count == 0; }
        }

        #endregion

        #region IEditorContextOwner

        public IEditorContext EditorContext
        {
            get { return editorContext; }
            set
            {
                editorContext = value;
                OnPropertyChanged("EditorContext");
                OnPropertyChanged("IsOK");
            }
        }
        #endregion

        public String GetErrors()
        {
            if (Errors == null)
            {
                return String.Empty;
            }

            String err = String.Empty;
            // The entries are joined with '\n'. While the result is still empty no separator is
            // added, so ["a","b"] gives "a\nb" and ["","a"] gives "a".
            foreach (String s in Errors)
            {
                if (!String.IsNullOrEmpty(err))
                {
                    err += '\n';
                }
                err += s;
            }
            return err;
        }

        public String GroupTitle
        {
            get { return String.Format("{0} Variables", FBItem.GrpNameFromK5GrpName(Group)); }
        }

        public String GetDefaultVariableName()
        {
            UInt32 varNumber = 1;
            // Counts up from 1 while the lookup returns a value above zero. For example, if
            // NewVar1 and NewVar2 exist, the loop stops at 3 and returns "NewVar3".
            while (DBSrv.FindVarInGroup(
                DatabaseClient, DatabaseProject, GroupID, String.Concat("NewVar", varNumber)) > 0)
            {
                varNumber++;
            }

            return String.Format("{0}{1}", "NewVar", varNumber);
        }

        public String GetDefaultVariableString(Boolean syb = false)
        {
            String varName = GetDefaultVariableName();
            const String varType = "BOOL";
            // The project helper derives the initial value for BOOL from an empty default.
            String varInitValue = VariableProperties.PrepareInitialValue(Project, varType, "");
            String varComment = String.Concat("Added ",
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));

            // Produces "NewVarN : BOOL := <init> ; (*$desc=Added <timestamp>*)". The timestamp
            // uses invariant culture in the yyyy/MM/dd HH:mm:ss format.
            String ret = String.Format("{0} : {1} := {2} ; (*$desc={3}*)", varName, varType,
                varInitValue, varComment);

            if (syb)
            {
                // The embed marker is appended after the description only when syb is true.
                ret += " (*$embed=<syb>*)";
            }
            return ret;
        }
    }
}
