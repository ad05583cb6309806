namespace SyreLio.EtherCATDiagnostics.View
{
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Input;
    using SyreLio.Core.UI.Tree;

    /// <summary>
    /// Interaction logic for DiagnosticsFloatingTree.xaml.
    /// </summary>
    public partial class DiagnosticsFloatingTree : UserControl, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsFloatingTree"/> class.
        /// </summary>
        public DiagnosticsFloatingTree()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Handlers

        /// <summary>
        /// Conts the preview mouse right button down first tree.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void cont_PreviewMouseRightButtonDownFirstTree(object sender, MouseButtonEventArgs e)
        {
            // Selects the element(MouseEvent Data) [TreeViewItem] on the Mouse-RightButton with the Binded Header
            // Copy of TreeNodeModel the Datacontext model to the hosted model.
            var item = sender as TreeViewItem;
            // A tree DataContext that is not a TreeModel, or a sender that is not a TreeViewItem,
            // throws NullReferenceException here.
            var treeData = this.FirstTree.DataContext as TreeModel;
            // The node is handed over on the preview pass, before the menu opens, so the menu is
            // built for the node that was right-clicked.
            treeData.UpdateContextMenuExecute(item.DataContext as TreeNodeModel);
        }

        /// <summary>
        /// Doubles the click first tree.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void DoubleClick_FirstTree(object sender, MouseButtonEventArgs e)
        {
            var item = sender as TreeViewItem;
            var treeData = this.FirstTree.DataContext as TreeModel;
            // Forwards the double-clicked node to the tree model. The same non-null DataContext
            // and sender requirements apply as for the right-click handler.
            treeData.DoubleClickCommandExecute(item.DataContext as TreeNodeModel);
        }

        /// <summary>
        /// Contexts the menu opened.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            // Closes a menu that has no items right after it opens, so an empty popup is never
            // left on screen.
            if (!menu.HasItems)
            {
                menu.IsOpen = false;
            }
        }

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="name">The property name.</param>
        private void OnPropertyChanged(string name)
        {
            // Copying the handler to a local before the null test would guard against a subscriber
            // detaching between the test and the call.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
