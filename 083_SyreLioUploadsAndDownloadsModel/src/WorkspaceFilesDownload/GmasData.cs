using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Target.Model;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// Object that holds all GMAS data needed by the view.
    /// </summary>
    public class GmasData : INotifyPropertyChanged, INotifyDirtyChanged,ISelectedTreeItem
    {
        private ObservableCollection<FileData> _fileList;
        private string _gmasName;

        /// <summary>
        /// Collection of File objects on the target's file system
        /// </summary>
        public ObservableCollection<FileData> FileList
        {
            get { return _fileList; }
            set
            {
                // Assigning the same list does nothing. Otherwise only the current list stays
                // hooked, so a replaced list stops marking this entry dirty.
                if (_fileList != value)
                {
                    if (_fileList != null)
                    {
                        _fileList.CollectionChanged -= FileList_CollectionChanged;
                    }

                    _fileList = value; 

                    if (_fileList != null)
                    {
                        _fileList.CollectionChanged += FileList_CollectionChanged;
                    }
                    
                    // Swapping in a new list raises PropertyChanged but not DirtyChanged. Only
                    // later changes to the list's contents mark the entry dirty.
                    OnPropertyChanged("FileList");
                }
            }
        }
        /// <summary>
        /// target as defined in the target model
        /// </summary>
        public TargetModel GmasTarget { get; set; }
        /// <summary>
        /// GMAS data name
        /// </summary>
        public string GmasName
        {
            get { return _gmasName; }
            set
            {
                _gmasName = value;
                OnPropertyChanged("GmasName");
            }
        }

        /// <summary>
        /// A controller entry is a container node, never a file.
        /// </summary>
        public bool IsFile { get { return false; } }

        
        /// <summary>
        /// Any add, remove, move, replace or reset of the list marks the entry dirty. Property
        /// changes inside a FileData already in the list do not.
        /// </summary>
        private void FileList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnDirtyChanged();
        }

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

        #region INotifyDirtyChanged Implementation

        /// <summary>
        /// Gets raised, when the Dirty Bit of this object changes.
        /// </summary>
        public event System.Action DirtyChanged;

        private void OnDirtyChanged()
        {
            if (DirtyChanged != null)
                DirtyChanged();
        }
        #endregion
    }
}
