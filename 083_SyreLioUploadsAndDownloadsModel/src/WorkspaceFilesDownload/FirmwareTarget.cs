using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SyreLio.Core.Base;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Target.Model;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// this class handle the information of the fw target tree
    /// </summary>
    public class FirmwareTarget : INotifyPropertyChanged, INotifyDirtyChanged
    {
        #region parameters
        /// <summary>
        ///   all children (fw target devices) of this node.
        /// </summary>
        private NotifyDirtyCollection<FirmwareTarget> _children;
        private string _firmwareTargetName;
        private FirmwareTargetTypeEnum _firmwareType;
        private ObservableCollection<FileVersion> _versionList = new ObservableCollection<FileVersion>();
        private FileVersion _firmwareVersion;
        #endregion
        #region properties
        /// <summary>
        /// All children of this device, needed for WPF data binding
        /// </summary>
        public NotifyDirtyCollection<FirmwareTarget> Children
        {
            get { return _children; }
            set
            {
                // Re-assigning the same collection is a no-op. Otherwise the old collection is
                // unhooked first, so a replaced collection can no longer raise this node's
                // DirtyChanged and no handler is subscribed twice.
                if (_children != value)
                {
                    if (_children != null)
                    {
                        _children.DirtyChanged -= OnDirtyChanged;
                    }

                    _children = value;
                    
                    if (_children != null)
                    {
                        _children.DirtyChanged += OnDirtyChanged;
                    }

                    
                }
            }
        }
        /// <summary>
        /// Target model definition
        /// </summary>
        public TargetModel FirmwareTargetModel { get; set; }
        /// <summary>
        /// name of the firmware target
        /// </summary>
        public string FirmwareTargetName
        {
            get { return _firmwareTargetName; }
            set
            {
                _firmwareTargetName = value;
                OnPropertyChanged("FirmwareTargetName");
            }
        }
        /// <summary>
        /// Firmware type of this target device
        /// </summary>
        public FirmwareTargetTypeEnum FirmwareType
        {
            get { return _firmwareType; }
            set
            {
                _firmwareType = value;
                OnPropertyChanged("FirmwareType");
            }
        }
        /// <summary>
        ///available firmware version for that target 
        /// </summary>
        public FileVersion FirmwareVersion
        {
            get { return _firmwareVersion; }
            set
            {
                // Selecting a version equal to the current one raises neither PropertyChanged nor
                // DirtyChanged.
                if (_firmwareVersion != value)
                {
                    _firmwareVersion = value;
                    OnPropertyChanged("FirmwareVersion");
                    // A version change is the only edit on this node that counts as unsaved. Name,
                    // type and version-list changes only notify the view.
                    OnDirtyChanged();
                }
            }
        }
        /// <summary>
        /// observable collection of all versions of a target collection
        /// </summary>
        public ObservableCollection<FileVersion> VersionList
        {
            get { return _versionList; }
            set
            {
                // Replacing the list of choices does not mark the node dirty and does not clear
                // FirmwareVersion.
                _versionList = value;
                OnPropertyChanged("VersionList");
            }
        }
        /// <summary>
        /// view tree children collection
        /// </summary>
        public ICollectionView FirmwareChildrenCollectionView { get; set; }
        /// <summary>
        /// Parent target property.
        /// </summary>
        public string ParentTarget { get; set; }

        #endregion
        /// <summary>
        /// Returns true if there is a selected file to download.
        /// </summary>
        /// <returns>True if there is a file to download.</returns>
        public bool HasFile()
        {
            // A null version, an empty file name and the None notation all count as no selection.
            // Only a real file name means there is something to download.
            return FirmwareVersion != null && !string.IsNullOrEmpty(FirmwareVersion.FileName) && FirmwareVersion.FileName != Core.Base.Strings.NotationConventions.None;
        }

        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Implements the interface INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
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

        /// <summary>
        /// Also wired to the child collection, so a change anywhere below this node is reported
        /// upward by the same event.
        /// </summary>
        private void OnDirtyChanged()
        {
            if (DirtyChanged != null)
                DirtyChanged();
        }
        #endregion
    }
}
