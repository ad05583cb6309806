using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    /// <summary>
    /// Base of the parameter sets the parameter explorer shows (a drive, a controller, a file): the
    /// tree of headers and rows, the tree grid model built over it, the grid's selection, and
    /// whether the values are compared with a file.
    /// </summary>
    public class ParametersModel : INotifyPropertyChanged
    {
        #region Nested types

        /// <summary>
        /// Serves the tree grid from the parameter tree: the top level is the given data, below
        /// that each container's children.
        /// </summary>
        public class TreeGridModel : ITreeGridModel
        {
            private readonly IList _data;

            /// <summary>
            /// Null data gives an empty grid.
            /// </summary>
            public TreeGridModel(IList data)
            {
                _data = data;
            }

            public IEnumerable GetChildren(object parent)
            {
                if (parent == null)
                {
                    return _data ?? new object[0];
                }
                IChildrenContainer container = parent as IChildrenContainer;
                return container != null ? container.Children : null;
            }

            public bool HasChildren(object parent)
            {
                if (parent == null)
                {
                    return true;
                }
                IChildrenContainer container = parent as IChildrenContainer;
                return container != null && container.HasChildren;
            }

            public bool InitialExpanded(object parent)
            {
                if (parent == null)
                {
                    return true;
                }
                IChildrenContainer container = parent as IChildrenContainer;
                return container != null && container.IsExpanded;
            }
        }

        #endregion

        #region Fields

        private ObservableCollection<IChildrenContainer> _data = new ObservableCollection<IChildrenContainer>();
        private ITreeGridModel _model;
        private bool _compare;
        private IList _selectedItems;
        private IChildrenContainer _selectedItem;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when Data is replaced, with the old and the new collection.
        /// </summary>
        public event EventHandler<DataChangedEventArgs> DataChanged;

        public event EventHandler CompareChanged;

        public event EventHandler SelectedItemsChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The top level of the parameter tree (headers, each holding rows).
        /// </summary>
        public ObservableCollection<IChildrenContainer> Data
        {
            get { return _data; }
            set
            {
                ObservableCollection<IChildrenContainer> old = _data;
                _data = value;
                if (DataChanged != null)
                {
                    DataChanged(this, new DataChangedEventArgs { Old = old, New = value });
                }
                OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// The tree grid model the view shows.
        /// </summary>
        public ITreeGridModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        /// <summary>
        /// True while the values are shown side by side with the values of a file.
        /// </summary>
        public bool Compare
        {
            get { return _compare; }
            set
            {
                if (_compare != value)
                {
                    _compare = value;
                    if (CompareChanged != null)
                    {
                        CompareChanged(this, EventArgs.Empty);
                    }
                    OnPropertyChanged("Compare");
                }
            }
        }

        /// <summary>
        /// The grid's selected nodes (TreeNode items).
        /// </summary>
        public IList SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                if (SelectedItemsChanged != null)
                {
                    SelectedItemsChanged(this, EventArgs.Empty);
                }
                OnPropertyChanged("SelectedItems");
            }
        }

        /// <summary>
        /// The node to select in the grid.
        /// </summary>
        public IChildrenContainer SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// The grid's current row.
        /// </summary>
        public TreeNode SelectedRow { get; set; }

        /// <summary>
        /// True for a controller's parameters (live or from a controller file).
        /// </summary>
        public bool IsGmasTarget { get; set; }

        /// <summary>
        /// True when the parameters come from a file rather than from a target.
        /// </summary>
        public bool IsFromFile { get; set; }

        /// <summary>
        /// True for a system file, which holds the parameter files of several targets.
        /// </summary>
        public bool IsSystem { get; set; }

        #endregion

        #region Methods

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
