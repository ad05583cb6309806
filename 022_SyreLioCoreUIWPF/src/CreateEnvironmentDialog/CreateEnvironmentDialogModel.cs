using System.IO;
using SyreLio.Core.Base;

namespace SyreLio.Core.UI.WPF.CreateEnvironmentDialog
{
    /// <summary>
    /// Model of the createEnvironment dialog
    /// </summary>
    public class CreateEnvironmentDialogModel : ObservableObject
    {
        private string _location;
        private string _name;
        private bool _createFolder;
        /// <summary>
        /// Commited raises no change notification, so bindings on it will not refresh.
        /// </summary>
        private bool _commited;

        /// <summary>
        /// Environment file location
        /// </summary>
        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                RaisePropertyChanged("Location");
            }
        }

        /// <summary>
        /// Environment name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Create folder 'Name' under 'Location folder'
        /// </summary>
        public bool CreateFolder
        {
            get { return _createFolder; }
            set
            {
                _createFolder = value;
                RaisePropertyChanged("CreateFolder");
            }
        }

        /// <summary>
        /// The model parameters are validated and 'OK' button is pressed
        /// </summary>
        public bool Commited
        {
            get { return _commited; }
            // Set only after validation and OK; callers read it once the dialog has closed.
            set { _commited = value; }
        }

        /// <summary>
        /// Get the resulted folder : should contain the environment file if it is new or contain the append result
        /// </summary>
        public string Folder
        {
            get
            {
                string folder = Location;
                // With CreateFolder on, Location "C:\Envs" and Name "Line1" give "C:\Envs\Line1";
                // otherwise the result is Location alone.
                if (CreateFolder)
                {
                    // Path.Combine throws if Location or Name is null or holds invalid path
                    // characters.
                    folder = Path.Combine(Location, Name);
                }
                return folder;
            }
        }

        /// <summary>
        /// Indicates that this is a new environment
        /// </summary>
        public bool IsNew { get; set; }
        
    }
}
