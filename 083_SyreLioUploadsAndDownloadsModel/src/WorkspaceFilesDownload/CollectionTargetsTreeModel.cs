/*
 * Serves as the tree-grid model for the firmware target tree. A null parent stands for the hidden
 * root, whose children are the Children collection, while any other node is a FirmwareTarget whose
 * own Children list gives the next level. The model also relays the DirtyChanged signal of the
 * root collection through its own DirtyChanged event, and moves that subscription whenever
 * Children is replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Target.Model;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class CollectionTargetsTreeModel : ITreeGridModel, INotifyPropertyChanged,INotifyDirtyChanged
    {
        /// <summary>
        ///   all children (fw target devices) of the root node.
        /// </summary>
        private NotifyDirtyCollection<FirmwareTarget> _children;

        public NotifyDirtyCollection<FirmwareTarget> Children
        {
            get { return _children; }
            set
            {
                // Assigning the same instance does nothing. Otherwise the handler is moved from
                // the old collection to the new one, so only the current collection can mark this
                // model dirty; null is allowed on either side.
                if(_children != value)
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
                    OnPropertyChanged("Children");
                }
            }
        }



        public IEnumerable GetChildren(object parent)
        {
            //the root node
            if (parent == null)
                return Children;

            // Any non-null parent is cast to FirmwareTarget, so any other node type throws
            // InvalidCastException.
            return ((FirmwareTarget)parent).Children;
        }

        public bool HasChildren(object parent)
        {
            //the root node will always have targets (children)
            if (parent == null)
                return true;

            // A node with an empty but non-null Children collection still reports true.
            return ((FirmwareTarget)parent).Children != null;
        }

        public bool InitialExpanded(object parent)
        {
            return true;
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
