using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model {
    ///<summary> Used for error reporting when a project is loaded </summary>
    public class ProjectLoadingError {
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so ErrorID and ErrorText
        /// always describe one problem; folder, file, name, read-only, access rights, then
        /// libraries.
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

            // The folder name is the project name, so renaming the folder changes what
            // ValidateProjectName sees.
            ProjectName = dir.Name;
            string errorMessage;
            if (!ProjectModel.ValidateProjectName (ProjectName, out errorMessage)) {
                ErrorText = errorMessage;
                ErrorID = ID.InvalidName;
                return;
            }

            // Read-only is tested before access rights, so a read-only file that is also
            // inaccessible reports ReadOnlyFile.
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
                // The format text is followed by the library keys joined with ", "; for two
                // libraries A and B the text ends in "A, B".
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

            // Reached only when every check passed; ErrorText stays null, so ToString returns null
            // for a valid project.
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
            var error = new ProjectLoadingError (folder);
            if (error.IsOK) return true;

            Add (error);
            // A project with only missing libraries is still reported as openable; every other
            // error makes the check fail while the error stays recorded.
            return error.HasNumberOfMissingLibraries;
        }

        ///<summary> Returns projects only which cannot be opened </summary>
        public ProjectLoadingErrorCollection CannotBeOpened () {
            var errors = new ProjectLoadingErrorCollection ();
            // IsExists is true only for read-only, inaccessible or missing-library errors, so this
            // keeps the errors of projects that cannot be opened at all.
            errors.AddRange (this.Where (error => !error.IsExists));
            return errors;
        }

        ///<summary> Returns projects only which can be opened </summary>
        public ProjectLoadingErrorCollection CanBeOpened () {
            var errors = new ProjectLoadingErrorCollection ();
            // Keeps the errors that still allow opening: read-only, inaccessible or missing
            // libraries.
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
    ///<summary> Project group dynamic editor </summary>
    public class ProjectGroupsTypeEditor : DropDownUITypeEditor {
        protected override bool FillListBoxItems (ListBox listBox, ITypeDescriptorContext context, object value) {
            var p = context.Instance as IProjectContainer;
            // Returning false leaves the list unfilled when the instance has no project.
            if (p == null || p.Project == null) return false;

            // The buffer is sized from the group count read just before, so GetGroups must not
            // report more groups than this count.
            var nbGroup = DBSrv.GetNbGroup (p.Project.DatabaseClient, p.Project.DatabaseProject);
            var groups = new uint[nbGroup];
            DBSrv.GetGroups (p.Project.DatabaseClient, p.Project.DatabaseProject, groups);
            // Indexes run from 0 to nbGroup - 1 over the buffer just filled by GetGroups; a zero
            // count leaves the list empty.
            for (uint num = 0; num < nbGroup; num++) {
                uint set = 0, enable = 0, sort = 0, type = 0, nb = 0;
                // The description pointer is read as an ANSI string; the set, enable, sort, type
                // and nb outputs are not used.
                var description = Marshal.PtrToStringAnsi (DBSrv.GetGroupDesc (p.Project.DatabaseClient, p.Project.DatabaseProject, groups[num], ref set, ref enable, ref sort, ref type, ref nb));
                // Groups with no description are left out, so list positions need not match group
                // indexes.
                if (!string.IsNullOrEmpty (description)) {
                    listBox.Items.Add (description);
                }
            }

            // Preselects the current value when it matches a listed description.
            listBox.SelectedItem = value;
            return true;
        }

        protected override object PrepareValidReturnValue (ListBox listBox, ITypeDescriptorContext context, object value) {
            if (listBox.SelectedItems.Count > 0) {
                value = listBox.SelectedItems[0];
            }
            // A null value with no selection becomes "(Global)", so the property is never returned
            // as null.
            return value ?? "(Global)";
        }

        protected override object PrepareInvalidReturnValue (ITypeDescriptorContext context, object value) {
            // The same "(Global)" default applies when the edit is cancelled or invalid.
            return value ?? "(Global)";
        }
    }
}
