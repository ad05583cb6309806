using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace SyreLio.Core.UI.WPF.TreeGrid.Tree
{
    /// <summary>
    /// One item of a TreeList's model, wrapped with its place in the tree. Tag is the model item;
    /// the children are read from the tree's ITreeGridModel the first time they are needed and
    /// read again when the model's child collection reports a change. Expanding a node shows its
    /// children as rows under it.
    /// </summary>
    public class TreeNode : INotifyPropertyChanged
    {
        private readonly TreeList _tree;
        private readonly ObservableCollection<TreeNode> _children = new ObservableCollection<TreeNode>();
        private readonly ReadOnlyCollection<TreeNode> _nodes;
        private INotifyCollectionChanged _childrenSource;
        private bool _childrenLoaded;
        private bool _isExpanded;

        internal TreeNode(TreeList tree, object tag, TreeNode parent)
        {
            _tree = tree;
            Tag = tag;
            Parent = parent;
            _nodes = new ReadOnlyCollection<TreeNode>(_children);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The model item this node stands for; null for the hidden root.
        /// </summary>
        public object Tag { get; private set; }

        /// <summary>
        /// The node above; the top-level nodes have the hidden root as parent, the root has none.
        /// </summary>
        public TreeNode Parent { get; private set; }

        public TreeList Tree
        {
            get { return _tree; }
        }

        /// <summary>
        /// The child nodes, read from the model on first use.
        /// </summary>
        public ReadOnlyCollection<TreeNode> Nodes
        {
            get
            {
                EnsureChildren();
                return _nodes;
            }
        }

        /// <summary>
        /// Depth below the hidden root: 0 for top-level nodes.
        /// </summary>
        public int Level
        {
            get { return Parent == null ? -1 : Parent.Level + 1; }
        }

        /// <summary>
        /// Position among the parent's children; -1 for the root.
        /// </summary>
        public int Index
        {
            get { return Parent == null ? -1 : Parent._children.IndexOf(this); }
        }

        /// <summary>
        /// True when the node has (or, before they are read, the model says it has) children.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                if (_childrenLoaded)
                {
                    return _children.Count > 0;
                }

                return _tree.Model != null && _tree.Model.HasChildren(Tag);
            }
        }

        /// <summary>
        /// Alias of HasChildren for templates that show the expander.
        /// </summary>
        public bool IsExpandable
        {
            get { return HasChildren; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                {
                    return;
                }

                if (value)
                {
                    EnsureChildren();
                    _isExpanded = true;
                    if (IsRowVisible)
                    {
                        _tree.InsertChildRows(this);
                    }
                }
                else
                {
                    if (IsRowVisible)
                    {
                        _tree.RemoveChildRows(this);
                    }

                    _isExpanded = false;
                }

                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// True when every ancestor is expanded, so the node's row is shown (the root counts as
        /// shown).
        /// </summary>
        internal bool IsRowVisible
        {
            get
            {
                for (var node = Parent; node != null; node = node.Parent)
                {
                    if (node.Parent != null && !node._isExpanded)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        internal IList<TreeNode> ChildrenList
        {
            get { return _children; }
        }

        /// <summary>
        /// Reads the children from the model once. Children the model wants open start expanded.
        /// </summary>
        internal void EnsureChildren()
        {
            if (_childrenLoaded)
            {
                return;
            }

            _childrenLoaded = true;
            LoadChildren(null);
        }

        private void LoadChildren(ICollection<object> expandedTags)
        {
            _children.Clear();
            if (_childrenSource != null)
            {
                _childrenSource.CollectionChanged -= ChildrenSource_CollectionChanged;
                _childrenSource = null;
            }

            var model = _tree.Model;
            if (model == null)
            {
                return;
            }

            IEnumerable items = model.GetChildren(Tag);
            if (items == null)
            {
                return;
            }

            _childrenSource = items as INotifyCollectionChanged;
            if (_childrenSource != null)
            {
                _childrenSource.CollectionChanged += ChildrenSource_CollectionChanged;
            }

            foreach (var item in items)
            {
                var child = new TreeNode(_tree, item, this);
                bool expand = expandedTags != null ? expandedTags.Contains(item) : model.InitialExpanded(item);
                if (expand && model.HasChildren(item))
                {
                    child.EnsureChildren();
                    child._isExpanded = true;
                }

                _children.Add(child);
            }
        }

        /// <summary>
        /// The model's children changed: read them again, keeping open the children that were.
        /// </summary>
        private void ChildrenSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool shown = (Parent == null || _isExpanded) && IsRowVisible;
            if (shown)
            {
                _tree.RemoveChildRows(this);
            }

            var expandedTags = _children.Where(c => c._isExpanded).Select(c => c.Tag).ToList();
            LoadChildren(expandedTags);

            if (shown)
            {
                _tree.InsertChildRows(this);
            }

            OnPropertyChanged("HasChildren");
            OnPropertyChanged("IsExpandable");
        }

        /// <summary>
        /// Stops listening to the model, for this node and all below it.
        /// </summary>
        internal void Detach()
        {
            if (_childrenSource != null)
            {
                _childrenSource.CollectionChanged -= ChildrenSource_CollectionChanged;
                _childrenSource = null;
            }

            foreach (var child in _children)
            {
                child.Detach();
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return Tag != null ? Tag.ToString() : string.Empty;
        }
    }
}
