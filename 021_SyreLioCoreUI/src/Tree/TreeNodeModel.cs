/*
 * Holds the state of one node in a tree view model: its text, image index, check, expansion, mark,
 * edit and selection flags, plus a context menu list, a parent link and a child collection. Most
 * setters store the value and raise PropertyChanged with the property name so bound views refresh;
 * some also raise dedicated events or call virtual hooks that subclasses override. AddChild links
 * a child back through ParentNode and gives it the selection-changed handlers the parent has at
 * that moment, so a subtree built this way reports selection to the same subscribers. A selection
 * can be vetoed first through CanPreviewSelected, and Dispose drops every subscriber and disposes
 * the subtree recursively.
 */
#region Using Directives

using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Selection;
using System;

#endregion Using Directives

namespace SyreLio.Core.UI.Tree
{
    public class TreeNodeModel : ISelectable, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields

        #region Private

        private int _imageIndex;
        private string _text;
        private string _additionalData;
        /// <summary>
        /// Nodes start expanded, so a new node's children are shown until Expanded is set to false.
        /// </summary>
        private bool _expanded = true;
        private bool isChecked = false;
        private BetterObservableCollectionUI<MenuItemModel> contextMenuList = new BetterObservableCollectionUI<MenuItemModel>();
        private TreeNodeType _nodeType;
        private bool showCheckBoxes = false;
        private bool _visibility = true;
        private bool _marked = false;
        private bool _allowEdit = false;
        private bool _allowEditOnClick = false;
        private bool _isOnEdit = false;
        private bool selected = false;
        private bool enabled = false;

        #endregion Private

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Editing on click is turned on here, overriding the field's false default; AllowEdit
        /// itself stays false, so IsOnEdit cannot change until it is enabled.
        /// </summary>
        public TreeNodeModel()
        {
            _allowEditOnClick = true;
        }

        #endregion Constructors

        #region Public Properties

        public int ImageIndex
        {
            get { return this._imageIndex; }
            set { this._imageIndex = value; }
        }

        public string Text
        {
            get { return this._text; }
            // There is no equality check, so assigning the same text still calls the OnTextChanged
            // hook and raises PropertyChanged; ToolTip is not announced here, see RefreshToolTip.
            set
            {
                _text = value;
                OnTextChanged();
                OnPropertyChanged("Text");
            }
        }
        public string AdditionalData
        {
            get { return _additionalData; }
            set
            {
                if (_additionalData != value)
                {
                    _additionalData = value;
                    OnPropertyChanged("AdditionalData");
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            // Both PropertyChanged and TreeNodeCheckedEvent fire on every assignment, even when
            // the value is unchanged.
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
                if (this.TreeNodeCheckedEvent != null)
                {
                    this.TreeNodeCheckedEvent(this);
                }
            }
        }

        public TreeNodeType NodeType
        {
            get { return this._nodeType; }
            set { this._nodeType = value; }
        }

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                // The guard keeps ExpandedChanged and PropertyChanged from firing when the state
                // does not change, which also makes ExpandSelectedTarget cheap on nodes that are
                // already open.
                if (_expanded != value)
                {
                    _expanded = value;
                    OnExpandedChanged(EventArgs.Empty);
                    OnPropertyChanged("Expanded");
                }
            }
        }

        /// <summary>
        /// Subclasses can override this to show more than the text; since it has no setter,
        /// RefreshToolTip is how a change is announced.
        /// </summary>
        public virtual String ToolTip
        {
            get
            {
                return this.Text;
            }
        }

        public bool IsGmas
        {
            get
            {
                // True for two node types only; every other TreeNodeType gives false.
                return NodeType == TreeNodeType.GMAS || NodeType == TreeNodeType.IOGMASNetwork;
            }
        }

        public BetterObservableCollectionUI<MenuItemModel> ContextMenuList
        {
            get { return contextMenuList; }
            set
            {
                contextMenuList = value;
                OnPropertyChanged("ContextMenuList");
            }
        }

        public bool ShowCheckBoxes
        {
            get
            {
                return showCheckBoxes;
            }
            set
            {
                showCheckBoxes = value;
                OnPropertyChanged("ShowCheckBoxes");
            }
        }

        public bool Visibility
        {
            get { return this._visibility; }
            set
            {
                this._visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        public bool Marked
        {
            get { return this._marked; }
            set
            {
                if (this._marked != value)
                {
                    this._marked = value;
                    OnMarkedChanged(EventArgs.Empty);
                    OnPropertyChanged("Marked");
                }
            }
        }
        public virtual Boolean AllowEdit
        {
            get { return _allowEdit; }
            set
            {
                _allowEdit = value;
                OnPropertyChanged("AllowEdit");
            }
        }

        public virtual Boolean AllowEditOnClick
        {
            get { return _allowEditOnClick; }
            set
            {
                _allowEditOnClick = value;
                OnPropertyChanged("AllowEditOnClick");
            }
        }

        public bool IsOnEdit
        {
            get
            {
                return _isOnEdit;
            }
            // A change is applied only when it differs from the current value and AllowEdit is
            // true; otherwise the assignment is ignored silently, including attempts to leave edit
            // mode while AllowEdit is false.
            set
            {
                if (_isOnEdit != value)
                {
                    if (AllowEdit)
                    {
                        _isOnEdit = value;
                        OnIsEditChanged();
                        OnPropertyChanged("IsOnEdit");
                    }
                }
            }
        }

        /// <summary>
        /// Asks subscribers whether this node may become selected. All handlers receive the same
        /// args object, so whichever handler sets Cancel last decides; with no subscribers the
        /// answer is true.
        /// </summary>
        public bool CanPreviewSelected()
        {
            if (TreeNodeModelSelectedChangingEvent != null)
            {
                TreeNodeModelSelectedChangingEventArgs treeNodeModelSelectedChangingEventArgs = new TreeNodeModelSelectedChangingEventArgs
                {
                    NewSelectedNode = this,
                    Cancel = false
                };
                TreeNodeModelSelectedChangingEvent(treeNodeModelSelectedChangingEventArgs);
                return !treeNodeModelSelectedChangingEventArgs.Cancel;
            }
            return true;
        }

        public bool Selected
        {
            get
            {
                return this.selected;
            }
            // TreeNodeModelSelectedChangedEvent fires only on a change to true, before
            // PropertyChanged; deselecting raises PropertyChanged alone.
            set
            {
                if (this.selected != value)
                {
                    this.selected = value;

                    if (this.selected == true)
                    {
                        if (this.TreeNodeModelSelectedChangedEvent != null)
                        {
                            this.TreeNodeModelSelectedChangedEvent(this);
                        }
                    }

                    OnPropertyChanged("Selected");
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        #endregion Public Properties

        #region Events

        public event TreeNodeModelSelectedChangingHandler TreeNodeModelSelectedChangingEvent;

        public event TreeNodeModelSelectedChanged TreeNodeModelSelectedChangedEvent;

        public event TreeNodeChecked TreeNodeCheckedEvent;

        public event EventHandler ExpandedChanged;

        /// <summary>
        /// Any exception from a handler is caught and discarded, so a failing subscriber cannot
        /// stop the Expanded setter from raising PropertyChanged afterwards; handlers after the
        /// throwing one in the invocation list are not called.
        /// </summary>
        protected virtual void OnExpandedChanged(EventArgs e)
        {
            try
            {
                if (ExpandedChanged != null)
                {
                    ExpandedChanged(this, e);
                }
            }
            catch { }

        }

        public event EventHandler MarkedChanged;

        /// <summary>
        /// Swallows handler exceptions in the same way as OnExpandedChanged, so the Marked setter
        /// still raises PropertyChanged.
        /// </summary>
        protected virtual void OnMarkedChanged(EventArgs e)
        {
            try
            {
                if (MarkedChanged != null)
                {
                    MarkedChanged(this, e);
                }
            }
            catch { }
        }

        public event EventHandler StateChanged;

        protected virtual void OnStateChanged(EventArgs args)
        {
            try
            {
                if (StateChanged != null)
                {
                    StateChanged(this, args);
                }
            }
            catch { }
        }

        #endregion Events

        #region Methods

        #region Public Methods

        public TreeNodeModel ParentNode
        {
            get { return this._parentNode; }
            set
            {
                this._parentNode = value;
                OnPropertyChanged("ParentNode");
            }
        }

        public virtual MTObservableCollection<TreeNodeModel> Children
        {
            get
            {
                return this._children;
            }
            set
            {
                this._children = value;
                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// Because the class declares this field-like event, the assignment replaces the child's
        /// selection handlers with a copy of the parent's current list; handlers added to the
        /// parent later do not reach the child. PropertyChanged for Root is raised even when child
        /// is null.
        /// </summary>
        public void AddChild(TreeNodeModel child)
        {
            if (child != null)
            {
                Children.Add(child);
                child.TreeNodeModelSelectedChangedEvent = TreeNodeModelSelectedChangedEvent;
                child.ParentNode = this;
            }
            OnPropertyChanged("Root");
        }

        /// <summary>
        /// The collection flag is set from onClear around the removal and reset to false right
        /// after, so only a removal made during a clear runs with it set. The child's ParentNode is
        /// cleared, but its event handlers are left in place.
        /// </summary>
        public void RemoveChild(TreeNodeModel child, bool onClear = false)
        {
            if (child != null)
            {
                Children.CollectionChangedEventDisabled = onClear;
                Children.Remove(child);
                Children.CollectionChangedEventDisabled = false;
                child.ParentNode = null;
            }
        }

        /// <summary>
        /// Only an index at or past Count goes through AddChild, which also sets ParentNode and
        /// copies the selection handlers. For example, with 3 children, index 1 inserts directly at
        /// position 1, while index 5 appends as the fourth child.
        /// </summary>
        public void InsertChild(int index, TreeNodeModel child)
        {
            if (index < this.Children.Count)
            {
                this.Children.Insert(index, child);
            }
            else
            {
                this.AddChild(child);
            }
        }

        /// <summary>
        /// Empty hook that the Text setter calls before raising PropertyChanged; subclasses
        /// override it to react to a rename.
        /// </summary>
        public virtual void OnTextChanged()
        {

        }

        /// <summary>
        /// Empty hook that IsOnEdit calls after the flag changes and before PropertyChanged.
        /// </summary>
        public virtual void OnIsEditChanged()
        {

        }

        /// <summary>
        /// Base implementation always returns 0 and is independent of the ImageIndex property;
        /// subclasses override it to compute an image.
        /// </summary>
        public virtual int GetImageIndex()
        {
            return 0;
        }

        public void RefreshToolTip()
        {
            OnPropertyChanged("ToolTip");
        }

        /// <summary>
        /// Writes the field directly, so TreeNodeCheckedEvent subscribers are not notified; only
        /// PropertyChanged listeners see the new state.
        /// </summary>
        public void SetCheked()
        {
            isChecked = true; /*do not Set the property IsChended=true because this will cause a bug:
                              this method uesed before the node opend, in the opening the tree is building and this cause a problem.
                              We dont need to see the IsChecked because the textbacground will be colered */
            this.OnPropertyChanged("IsChecked");
        }

        #region IDisposable Members

        /// <summary>
        /// The isDisposed flag makes repeated calls return at once. Event subscribers are dropped
        /// before the children are disposed, so each child clears its own handlers and its own
        /// subtree before this node empties its collection.
        /// </summary>
        public virtual void Dispose()
        {

            if (this.isDisposed)
            {
                return;
            }

            if (this.TreeNodeModelSelectedChangingEvent != null)
            {
                this.TreeNodeModelSelectedChangingEvent = null;
            }

            if (this.TreeNodeModelSelectedChangedEvent != null)
            {
                this.TreeNodeModelSelectedChangedEvent = null;
            }

            if (this.TreeNodeCheckedEvent != null)
            {
                this.TreeNodeCheckedEvent = null;
            }

            if (this.ExpandedChanged != null)
            {
                this.ExpandedChanged = null;
            }

            if (this.MarkedChanged != null)
            {
                this.MarkedChanged = null;
            }

            if (this.StateChanged != null)
            {
                this.StateChanged = null;
            }

            if (this.Children != null && this.Children.Count > 0)
            {
                foreach (TreeNodeModel item in this.Children)
                {
                    item.Dispose();
                }
                this.Children.Clear();
            }

            this.isDisposed = true;
        }

        #endregion

        #region SetupContextMenus

        /// <summary>
        /// Passes the items and this node to ContextMenuHelper, which receives the node as the
        /// target of the menu setup.
        /// </summary>
        public virtual void updatecontextMenuList(System.Collections.Generic.List<MenuItemModel> menuItems)
        {
            ContextMenuHelper.SetupContextMenuStrip(menuItems, this);
        }

        #endregion SetupContextMenus

        /// <summary>
        /// Recursively try to expand all the tree till it reachs the top root node.
        /// This will caused all the parent nodes to be expanded and the selected node will be visible to the user
        /// </summary>
        /// <param name="parentNode">Node parent</param>
        public void ExpandSelectedTarget(TreeNodeModel parentNode)
        {
            // Walks up through ParentNode until it reaches null, expanding each collapsed node on
            // the way. For a chain A, B, C where C is the target, passing B expands B and then A
            // and stops after A, whose parent is null.
            if (parentNode != null)
            {
                if (parentNode.Expanded == false)
                {
                    parentNode.Expanded = true;
                }
                ExpandSelectedTarget(parentNode.ParentNode);
            }
        }

        #endregion Public Methods

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Public so subclasses and outside code can announce computed properties such as ToolTip
        /// or Root.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        #endregion Methods
        #region internals

        private TreeNodeModel _parentNode;
        /// <summary>
        /// Created with the node, so Children is non-null unless the setter replaces it; Dispose
        /// checks for null in case it was replaced.
        /// </summary>
        private MTObservableCollection<TreeNodeModel> _children = new MTObservableCollection<TreeNodeModel>();
        private bool isDisposed = false;
        #endregion internals
    }
}
