/*
 * Wraps a FileInfo for binding and caches its Name as FileName. Assigning FileProp stores the
 * file, sets the cached name (empty when null) and calls the SetFileVersion hook, then raises
 * PropertyChanged for FileProp and FileName. Subclasses can override the hook and Version; here
 * Version returns an empty string.
 */
using System.ComponentModel;
using System.IO;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{


    public class FileVersion : INotifyPropertyChanged
    {
        #region Members

        FileInfo _fileProp;
        string _fileName;

        #endregion

        #region Properties
        public FileInfo FileProp
        {
            get { return _fileProp; }
            set
            {
                _fileProp = value;
                _fileName = FileProp != null ? FileProp.Name : string.Empty;
                // The hook runs before the events, so a subclass has its state set before
                // listeners react.
                SetFileVersion();
                OnPropertyChanged(nameof(FileProp));
                OnPropertyChanged(nameof(FileName));
            }
        }

        public string FileName
        {
            get { return _fileName; }
        }
        
        public virtual string Version
        {
            get
            {
                return "";
            }
        }
        #endregion

        #region Public Methods
        public void SetFileName(string name)
        {
            // Replaces the cached name without raising PropertyChanged; the next FileProp
            // assignment overwrites it.
            _fileName = name;
        }
        #endregion
        #region Private Methods

        protected virtual void SetFileVersion()
        {
        }
        #endregion

        #region INotifyPropertyChanged Members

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
