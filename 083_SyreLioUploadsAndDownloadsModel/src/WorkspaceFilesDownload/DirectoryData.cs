using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Communication.GMAS;
using SyreLio.UploadsAndDownloads.Model.Properties;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// The object handles the file directory data. File name, device to Download from/Upload to and Target Path.
    /// </summary>
    public class DirectoryData : INotifyPropertyChanged,ISelectedTreeItem
    {
        private ObservableCollection<FileData> _fileList;
        private GMASUserDirectoryEnum _directoryName;

        /// <summary>
        /// Collection of File objects on the target's file system
        /// </summary>
        public ObservableCollection<FileData> FileList
        {
            get { return _fileList; }
            set
            {
                // This class has no dirty tracking. Replacing or editing the list only notifies
                // the view.
                _fileList = value;
                OnPropertyChanged("FileList");
            }
        }
        /// <summary>
        /// folder name
        /// </summary>
        public GMASUserDirectoryEnum DirectoryName
        {
            get { return _directoryName; }
            set
            {
                _directoryName = value;
                OnPropertyChanged("DirectoryName");
            }
        }

        /// <summary>
        /// Used tree collection
        /// </summary>
        public ICollectionView ChildrenCollectionView { get; set; }
        /// <summary>
        ///  the localized name of the directory
        /// </summary>
        public string DirectoryNameDisplay
        {
            get
            {
                // Builds the resource key from the enum name plus "DirectoryName", so a value
                // named Logs reads "LogsDirectoryName". The text follows the current UI culture,
                // and GetString returns null when no such key exists.
                return Resources.ResourceManager.GetString(string.Format("{0}DirectoryName", DirectoryName.ToString()));    
            }
            
        }

        /// <summary>
        /// Directories are container nodes, never files.
        /// </summary>
        public bool IsFile { get { return false; } }

        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Implements the interface INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name, bool validate = true)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
