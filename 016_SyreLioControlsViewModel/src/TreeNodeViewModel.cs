using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SyreLio.Settings.Model.Annotations;

namespace SyreLio.Controls.ViewModel
{
	/// <summary>
	/// Represents an entry(node) in the tree view
	/// </summary>
	public class TreeNodeViewModel : INotifyPropertyChanged
    {
        #region | Ctor |
        /// <summary>
        /// A node with no parent is a root; expansion stops climbing here.
        /// </summary>
        public TreeNodeViewModel() : this(null)
        {
        }

        public TreeNodeViewModel(TreeNodeViewModel parent)
        {
            _parent = parent;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Parent of this node
        /// </summary>
        public TreeNodeViewModel Parent
        {
            get { return _parent; }
            // The parent can be replaced after construction. IsExpanded climbs through whatever
            // parent is set at that moment.
            set { _parent = value; }
        }
        protected TreeNodeViewModel _parent;

        /// <summary>
        /// Child nodes for this node
        /// </summary>
        public ReadOnlyCollection<TreeNodeViewModel> Children
        {
            get { return _children; }
            // Setting Children raises no change notification, so assign it before the node is
            // bound.
            set { _children = value; }
        }

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is selected.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Notifies only on a real change, so setting the same value again raises nothing.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            // The upward walk runs even when the value is unchanged. Setting true on a node that
            // is already expanded still expands any collapsed ancestors. Collapsing never touches
            // the parent.
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;
            }
        }
        #endregion

        #region Fields

        protected ReadOnlyCollection<TreeNodeViewModel> _children;
		private bool _isSelected;
		private bool _isExpanded;
		#endregion

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Raised when a property on this object has a new value.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises this object's PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The property that has a new value.</param>
		[NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
            // Copying the handler first means an unsubscribe between the check and the call cannot
            // turn it null.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
		#endregion
	}
}
