/*
 * Represents one file as a tree item: it wraps a FileInfo, raises PropertyChanged when that object
 * is replaced, and answers IsFile with true, whereas DirectoryData and GmasData answer false.
 */
using System.ComponentModel;
using System.IO;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// Object that holds all file data (view)
    /// </summary>
    public class FileData : ISelectedTreeItem, INotifyPropertyChanged
    {
        private FileInfo fileProp;

        public bool IsFile { get { return true; } }

        public FileInfo FileProp
        {
            get { return fileProp; }
            set
            {
                fileProp = value;
                OnPropertyChanged("FileProp");
            }
        }
        /// <summary>
        /// Parent is a plain auto-property, so changing it raises no PropertyChanged and bound
        /// views will not refresh.
        /// </summary>
        public string Parent { get; set; }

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
