/*
 * Backs a new-project dialog. It holds the target location, the project name, the program file
 * name derived from it, the create-folder choice and the compilation mode, and it exposes Browse,
 * Create and Cancel commands that receive the dialog window. Setting ProjectName also sets
 * ProgramName. Changes to Location or ProjectName make the Create command re-run canCreate, which
 * checks the name and path text. ProjectFolder and ProgramPath are rebuilt from these values on
 * each read. Create closes the window and sets Created, while Cancel only closes it, so Created
 * stays false.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.IO;

using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Dialogs;

using SyreLio.Core.Base;
using SyreLio.Core.Base.Utils;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.Core.Programs;

namespace SyreLio.DriveProgramming.ViewModel
{
    /// <summary>
    /// NewProjectViewModel - ViewModel of New Project dialog
    /// </summary>
    public class NewProjectViewModel : ObservableObject, INewProjectViewModel
    {
        private string _title;
        private string _location;
        private string _projectName;
        private string _programName;
        private bool _createFolder;
        private bool _createEmptyProgram;
        private bool _created;

        private CompilationMode[] _CompilationModes;
        private CompilationMode _CompilationMode;
        
        public NewProjectViewModel()
        {
            // Initialize commands
            cmdBrowse = new Microsoft.Practices.Prism.Commands.DelegateCommand(OnBrowse);
            // canCreate is re-queried only when RaiseCanExecuteChanged is called. The Location and
            // ProjectName setters do this, so the Create button follows edits to either field.
            cmdCreate = new Microsoft.Practices.Prism.Commands.DelegateCommand<Window>(OnCreate, canCreate);
            cmdCancel = new Microsoft.Practices.Prism.Commands.DelegateCommand<Window>(OnCancel);
            // A fresh dialog counts as not created until OnCreate runs.
            Created = false;
            ModeSaveAs = false;
            // Only these two modes are offered, and Development is preselected.
            CompilationModes = new CompilationMode[] {CompilationMode.Development, CompilationMode.Release };
            CompilationMode = CompilationMode.Development;
        }

        /// <summary>
        /// Title 
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Location
        /// </summary>
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                RaisePropertyChanged("Location");
                // Location feeds the root and invalid-character checks in canCreate, so the Create
                // state must be refreshed here.
                cmdCreate.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// ProjectName
        /// </summary>
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            set
            {
                _projectName = value;
                RaisePropertyChanged("ProjectName");
                // The program name always tracks the project name and overwrites any earlier
                // ProgramName. For example, "Pump" gives "Pump.ehl", and a null ProjectName gives
                // ".ehl".
                ProgramName = ProjectName + ".ehl";
                cmdCreate.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// ProgramName
        /// </summary>
        public string ProgramName
        {
            get
            {
                return _programName;
            }
            set
            {
                _programName = value;
                RaisePropertyChanged("ProgramName");
            }
        }

        /// <summary>
        /// CreateFolder
        /// </summary>
        public bool CreateFolder
        {
            get
            {
                return _createFolder;
            }
            set
            {
                _createFolder = value;
                RaisePropertyChanged("CreateFolder");
            }
        }

        /// <summary>
        /// CreateEmptyProgram
        /// </summary>
        public bool CreateEmptyProgram
        {
            get
            {
                return _createEmptyProgram;
            }
            set
            {
                _createEmptyProgram = value;
                RaisePropertyChanged("CreateEmptyProgram");
            }
        }

        /// <summary>
        /// Created
        /// </summary>
        public bool Created
        {
            get
            {
                return _created;
            }
            set
            {
                // No change notification is raised here, so a binding to Created will not see
                // updates.
                _created = value;
            }
        }

        /// <summary>
        /// Returns path of project's folder depending on CreateFolder flag.
        /// </summary>
        public string ProjectFolder
        {
            get
            {
                // With CreateFolder false the project goes straight into Location. With it true,
                // Location "C:\Work" and ProjectName "Pump" give "C:\Work\Pump". Path.Combine
                // throws if either value is null.
                string projectFolder = Location;
                if (CreateFolder)
                {
                    projectFolder = Path.Combine(Location, ProjectName);
                }
                return projectFolder;
            }
        }

        /// <summary>
        /// Returns path of program's folder depending on CreateFolder flag.
        /// </summary>
        public string ProgramPath
        {
            get
            {
                // Continuing the example, this gives "C:\Work\Pump\Pump.ehl", or
                // "C:\Work\Pump.ehl" without the subfolder.
                string programPath = Path.Combine(ProjectFolder, ProgramName);
                return programPath;
            }
        }

        /// <summary>
        /// ModeSaveAs, true if new project dialog triggered from Save As command.
        /// </summary>
        public bool ModeSaveAs { get; set; }

        /// <summary>
        /// The setter raises no notification, so replacing the array after binding does not refresh
        /// the list in the view.
        /// </summary>
        public CompilationMode[] CompilationModes
        {
            get { return _CompilationModes; }
            set { _CompilationModes = value; }
        }

        public CompilationMode CompilationMode
        {
            get
            {
                return _CompilationMode;
            }
            set
            {
                _CompilationMode = value;
                RaisePropertyChanged("CompilationMode");
            }
        }
            
        // Declare commands
        public Microsoft.Practices.Prism.Commands.DelegateCommandBase cmdBrowse { get; private set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommandBase cmdCreate { get; private set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommandBase cmdCancel { get; private set; }

        private void OnBrowse()
        {      
            OperatingSystem OS = Environment.OSVersion;
            string folderPath = null;
            
            // On major version 6 and above, the Windows API Code Pack folder picker is used. Older
            // systems fall back to the WinForms FolderBrowserDialog.
            if (OS.Version.Major >= 6) // support for Vista and above
            {
                // Strip file name from path
                Location = GetExistingLocation(Location);

                CommonOpenFileDialog dlg = new CommonOpenFileDialog();
                dlg.InitialDirectory = Location;
                dlg.IsFolderPicker = true;
                dlg.EnsurePathExists = true;

                if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    folderPath = dlg.FileName;
                }
            }
            else
            {
                FolderBrowserDialog dlg = new FolderBrowserDialog();
                dlg.SelectedPath = Location;
                dlg.ShowNewFolderButton = true;
                DialogResult res = dlg.ShowDialog();
                if (res == System.Windows.Forms.DialogResult.OK)
                {
                    folderPath = dlg.SelectedPath;
                }
            }
            // A cancelled dialog leaves folderPath null, so Location keeps its current value.
            if(!string.IsNullOrEmpty(folderPath))
            {
                Location = folderPath;
            }
        }

        /// <summary>
        /// When CommonUtils.IsValidFolderName accepts the path, this walks up parent by parent with
        /// Path.GetDirectoryName until a directory exists. For "C:\Work\New\Sub", where only
        /// "C:\Work" exists, it returns "C:\Work". It returns null if the check fails or if no
        /// ancestor exists, because GetDirectoryName of a root is null.
        /// </summary>
        private string GetExistingLocation(string path)
        {
            string retval = null;
            
            if(CommonUtils.IsValidFolderName(path))
            {
                retval = path;
                while (!string.IsNullOrEmpty(retval))
                {
                    if (Directory.Exists(retval))
                    {
                        break;
                    }
                    else
                    {
                        retval = Path.GetDirectoryName(retval);
                    }
                }
            }
            return retval;
        }

        private void OnCreate(Window window)
        {
            if(window != null)
            {
                window.Close();
            }
            // The window is closed first, then the result flag is set.
            Created = true;
        }

        private bool canCreate(Window window)
        {
            // Create is disabled while the project name is null or empty.
            if (string.IsNullOrEmpty(ProjectName))
            {
                return false;
            }
            else
            {
                // Any exception from the path calls below, such as one from the FileInfo
                // constructor on a malformed or overlong path, also disables Create.
                try
                {
                    // Check location validity
                    string drive = Path.GetPathRoot(Location);
                    // A relative or empty Location has no root, for example "Work" gives an empty
                    // root, so it is rejected.
                    if (string.IsNullOrEmpty(drive))
                    {
                        return false;
                    }
                    // The project file name is built only so the full path can be scanned for
                    // invalid path characters.
                    string file = Path.Combine(Location, ProjectName + ".GallerexPRJ");
                    FileInfo fileInfo = new FileInfo(file);
                    char[] invalid = Path.GetInvalidPathChars();
                    if (file.IndexOfAny(invalid) >= 0)
                    {
                        return false;
                    }
                    // Check filename 
                    if (ProjectName.LastIndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        return false;
                    }
                }
                catch (System.Exception)  // a variety of exceptions possible
                {
                    return false;
                }
            }
            return true;
        }

        private void OnCancel(Window window)
        {
            // Only the window is closed, and Created keeps its current value.
            if (window != null)
            {
                window.Close();
            }
        }               
    }
}
