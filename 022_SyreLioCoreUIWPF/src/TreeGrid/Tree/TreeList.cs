using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreLio.Core.UI.WPF.TreeGrid.Tree
{
    /// <summary>
    /// A grid that shows a tree: Model supplies the hierarchy, every shown node is one row (a
    /// TreeListItem) and the rows of a node's children follow it while it is expanded. The
    /// columns are the grid's own; a cell template reaches its node through the row's
    /// DataContext (the TreeNode), whose Tag is the model item.
    /// </summary>
    public class TreeList : DataGrid
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(ITreeGridModel), typeof(TreeList), new UIPropertyMetadata(null, ModelChanged));

        private readonly ObservableCollection<TreeNode> _rows = new ObservableCollection<TreeNode>();
        private readonly ReadOnlyObservableCollection<TreeNode> _readOnlyRows;
        private TreeNode _root;

        public TreeList()
        {
            _readOnlyRows = new ReadOnlyObservableCollection<TreeNode>(_rows);
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            ItemsSource = _rows;
            _root = new TreeNode(this, null, null);
        }

        public ITreeGridModel Model
        {
            get { return (ITreeGridModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// The top-level nodes.
        /// </summary>
        public ReadOnlyCollection<TreeNode> Nodes
        {
            get { return _root.Nodes; }
        }

        /// <summary>
        /// The hidden root above the top-level nodes.
        /// </summary>
        public TreeNode Root
        {
            get { return _root; }
        }

        /// <summary>
        /// The shown nodes, in row order.
        /// </summary>
        public ReadOnlyObservableCollection<TreeNode> Rows
        {
            get { return _readOnlyRows; }
        }

        /// <summary>
        /// The row container at the given row index, brought into view when it was not generated
        /// yet; null when the index is out of range.
        /// </summary>
        public DataGridRow GetRow(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return null;
            }

            var row = ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            if (row == null)
            {
                ScrollIntoView(Items[index]);
                UpdateLayout();
                row = ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            }

            return row;
        }

        /// <summary>
        /// The row container of the selected node, or null.
        /// </summary>
        public DataGridRow GetSelectedRow()
        {
            if (SelectedItem == null)
            {
                return null;
            }

            var row = ItemContainerGenerator.ContainerFromItem(SelectedItem) as DataGridRow;
            if (row == null && SelectedIndex >= 0)
            {
                row = GetRow(SelectedIndex);
            }

            return row;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var row = element as TreeListItem;
            if (row != null)
            {
                row.Node = item as TreeNode;
            }
        }

        /// <summary>
        /// Left collapses and Right expands the selected node, unless a cell is being edited.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            var node = SelectedItem as TreeNode;
            if (node != null && !(e.OriginalSource is TextBox))
            {
                if (e.Key == Key.Left && node.IsExpanded)
                {
                    node.IsExpanded = false;
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.Right && !node.IsExpanded && node.HasChildren)
                {
                    node.IsExpanded = true;
                    e.Handled = true;
                    return;
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Inserts the rows of the node's children (and of their open descendants) under its row.
        /// </summary>
        internal void InsertChildRows(TreeNode node)
        {
            int index = node == _root ? 0 : _rows.IndexOf(node) + 1;
            if (node != _root && index == 0)
            {
                return;
            }

            InsertRows(node, ref index);
        }

        private void InsertRows(TreeNode node, ref int index)
        {
            foreach (var child in node.Nodes)
            {
                _rows.Insert(index++, child);
                if (child.IsExpanded)
                {
                    InsertRows(child, ref index);
                }
            }
        }

        /// <summary>
        /// Removes the rows below the node's row that belong to its descendants.
        /// </summary>
        internal void RemoveChildRows(TreeNode node)
        {
            if (node == _root)
            {
                _rows.Clear();
                return;
            }

            int index = _rows.IndexOf(node);
            if (index < 0)
            {
                return;
            }

            int level = node.Level;
            while (index + 1 < _rows.Count && _rows[index + 1].Level > level)
            {
                _rows.RemoveAt(index + 1);
            }
        }

        private static void ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (TreeList)d;
            tree._root.Detach();
            tree._rows.Clear();
            tree._root = new TreeNode(tree, null, null);
            if (e.NewValue != null)
            {
                tree.InsertChildRows(tree._root);
            }
        }
    }

    /// <summary>
    /// The row container of a TreeList; Node is the row's TreeNode.
    /// </summary>
    public class TreeListItem : DataGridRow
    {
        public static readonly DependencyProperty NodeProperty =
            DependencyProperty.Register("Node", typeof(TreeNode), typeof(TreeListItem), new UIPropertyMetadata(null));

        public TreeNode Node
        {
            get { return (TreeNode)GetValue(NodeProperty); }
            internal set { SetValue(NodeProperty, value); }
        }
    }
}
