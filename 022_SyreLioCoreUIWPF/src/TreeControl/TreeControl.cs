/*
 * Supplies a WPF tree view whose item containers are TreeItemControl instances, with optional
 * checkboxes, inline renaming, per-item images and rules that stop some items from being selected.
 * TreeControl creates the containers and announces each one through an event; nested items do the
 * same through a bubbling routed event. TreeControl.OldSelection and TreeControl.IsChangedSelected
 * are shared state that the IsSelected callback on every item reads and writes to keep a single
 * selectable item selected. Keyboard and mouse overrides drive the IsEdit rename mode, which
 * pushes or discards the text binding of the rename box. When a selected data node is removed, its
 * neighbours and then its ancestors are searched for an enabled node to select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Prism.Events;
using SyreLio.Core.UI.Tree;

namespace SyreLio.Core.UI.WPF.TreeControl
{ 
    /// <summary>
    /// Tree view root that makes every generated container a TreeItemControl and holds the
    /// selection state that those items coordinate through.
    /// </summary>
    public class TreeControl : TreeView
    {
        /// <summary>
        /// Off by default; it is only stored here, for the control's style to read.
        /// </summary>
        public static readonly DependencyProperty ShowItemsCheckBoxesProperty =
           DependencyProperty.Register("ShowItemsCheckBoxes", typeof(bool), typeof(TreeControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Plain CLR event raised for each top-level container this control generates; nested
        /// containers raise their own routed event instead.
        /// </summary>
        public event EventHandler<DataEventArgs<TreeItemControl>> CreatingNewItem;

        public bool ShowItemsCheckBoxes
        {
            get { return (bool)GetValue(ShowItemsCheckBoxesProperty); }
            set { SetValue(ShowItemsCheckBoxesProperty, value); }
        }

        /// <summary>
        /// Makes WPF look up the default style keyed on TreeControl rather than on TreeView.
        /// </summary>
        static TreeControl()
        {
            // Override the default StylePropertyKey         
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeControl), new FrameworkPropertyMetadata(typeof(TreeControl)));
        }

        public TreeControl()
        { }

        /// <summary>
        /// The handler runs before the container is returned, so subscribers can configure the new
        /// item before WPF attaches it to its data item.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            var item = new TreeItemControl();
            if (CreatingNewItem != null)
            {
                CreatingNewItem(this, new DataEventArgs<TreeItemControl>(item));
            }
            return item;

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

        }

        /// <summary>
        /// Items that are already TreeItemControl instances are shown directly instead of being
        /// wrapped in another container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeItemControl;
        }

        /// <summary>
        /// Reentrancy guard: set to true around IsSelected writes made by the item selection
        /// callback, so the callback this write triggers on another item returns at once.
        /// </summary>
        public bool IsChangedSelected { get; set; }
        /// <summary>
        /// Last selectable item that lost selection; the selection callback restores it when a
        /// non-selectable item gets selected.
        /// </summary>
        public TreeItemControl OldSelection;
    }

    #region TreeViewItem :: TreeItemControl
    /// <summary>
    /// Defines a single item that handles special checkbox
    /// handling.
    /// </summary>
    public class TreeItemControl : TreeViewItem, IDisposable
    {
        public static readonly DependencyProperty ExpanderFillProperty =
           DependencyProperty.Register("ExpanderFill", typeof(Brush), typeof(TreeItemControl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty LeftImageSourceProperty =
           DependencyProperty.Register("LeftImageSource", typeof(ImageSource), typeof(TreeItemControl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty RightImageSourceProperty =
          DependencyProperty.Register("RightImageSource", typeof(ImageSource), typeof(TreeItemControl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty AdditionalDataProperty =
           DependencyProperty.Register("AdditionalData", typeof(string), typeof(TreeItemControl), new PropertyMetadata(String.Empty));

        /// <summary>
        /// Changed only through the property or a binding; the code below raises the Checked and
        /// Unchecked events from the template checkbox, not from this property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
          DependencyProperty.Register("IsChecked", typeof(bool), typeof(TreeItemControl), new UIPropertyMetadata(false));

        public static readonly DependencyProperty AllowEditProperty =
          DependencyProperty.Register("AllowEdit", typeof(bool), typeof(TreeItemControl), new PropertyMetadata(false));
        public static readonly DependencyProperty AllowEditOnClickProperty =
          DependencyProperty.Register("AllowEditOnClick", typeof(bool), typeof(TreeItemControl), new PropertyMetadata(false));
        
        /// <summary>
        /// Coerced by CoerceIsEdit, so it can only hold true while AllowEdit is true.
        /// </summary>
        public static readonly DependencyProperty IsEditProperty =
          DependencyProperty.Register("IsEdit", typeof(bool), typeof(TreeItemControl),
              new FrameworkPropertyMetadata(false, null, new CoerceValueCallback(TreeItemControl.CoerceIsEdit)));
        
        /// <summary>
        /// When false, the IsSelected callback immediately undoes any selection of this item.
        /// </summary>
        public static readonly DependencyProperty SelectableProperty =
          DependencyProperty.Register("Selectable", typeof(bool), typeof(TreeItemControl), new UIPropertyMetadata(true));

        public static readonly DependencyProperty CheckableProperty =
          DependencyProperty.Register("Checkable", typeof(bool), typeof(TreeItemControl), new UIPropertyMetadata(true));

        public static readonly DependencyProperty MouseOverBackgroundProperty =
            DependencyProperty.Register("MouseOverBackground", typeof(Brush), typeof(TreeItemControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsLastOneProperty =
          DependencyProperty.Register("IsLastOne", typeof(bool), typeof(TreeViewItem), new UIPropertyMetadata(false));

        public Brush ExpanderFill
        {
            get { return (Brush)GetValue(ExpanderFillProperty); }
            set { SetValue(ExpanderFillProperty, value); }
        }
        public ImageSource LeftImageSource
        {
            get { return (ImageSource)GetValue(LeftImageSourceProperty); }
            set { SetValue(LeftImageSourceProperty, value); }
        }
        public ImageSource RightImageSource
        {
            get { return (ImageSource)GetValue(RightImageSourceProperty); }
            set { SetValue(RightImageSourceProperty, value); }
        }
        public string AdditionalData
        {
            get { return (string)GetValue(AdditionalDataProperty); }
            set { SetValue(AdditionalDataProperty, value); }
        }
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        public bool AllowEdit
        {
            get { return (bool)GetValue(AllowEditProperty); }
            set { SetValue(AllowEditProperty, value); }
        }
        public bool AllowEditOnClick
        {
            get { return (bool)GetValue(AllowEditOnClickProperty); }
            set { SetValue(AllowEditOnClickProperty, value); }
        }
        
        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }
        public bool Selectable
        {
            get { return (bool)GetValue(SelectableProperty); }
            set { SetValue(SelectableProperty, value); }
        }
        public bool Checkable
        {
            get { return (bool)GetValue(CheckableProperty); }
            set { SetValue(CheckableProperty, value); }
        }
        public Brush MouseOverBackground
        {
            get { return (Brush)GetValue(MouseOverBackgroundProperty); }
            set { SetValue(MouseOverBackgroundProperty, value); }
        }
        public bool IsLastOne
        {
            get { return (bool)GetValue(IsLastOneProperty); }
            set { SetValue(IsLastOneProperty, value); }
        }

        #region Events
        /// <summary>
        /// Bubbling event, so a handler on the tree or on an ancestor item receives Unchecked from
        /// any nested item.
        /// </summary>
        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent(
            "Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TreeItemControl));

        /// <summary>
        /// Occurs when the <see cref="TreeItemControl.IsChecked"/> property becomes false.
        /// </summary>
        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        /// <summary>
        /// Raises the <see cref="Unchecked"/> event.
        /// </summary>
        void RaiseUncheckedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(TreeItemControl.UncheckedEvent);
            RaiseEvent(newEventArgs);
        }

        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent(
            "Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TreeItemControl));

        /// <summary>
        /// Occurs when the <see cref="TreeItemControl.IsChecked"/> property becomes true.
        /// </summary>
        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        /// <summary>
        /// Raises the <see cref="Checked"/> event.
        /// </summary>
        void RaiseCheckedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(TreeItemControl.CheckedEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Bubbles to ancestors, so a single handler higher up sees every nested container created
        /// through GetContainerForItemOverride.
        /// </summary>
        public static readonly RoutedEvent CreatingNewItemNewItemEvent = EventManager.RegisterRoutedEvent(
           "CreatingNewItem", RoutingStrategy.Bubble, typeof(CreatingItemEventHandler), typeof(TreeItemControl));

        public delegate void CreatingItemEventHandler(object sender, CreateItemEventArgs e);

        public event CreatingItemEventHandler CreatingNewItem
        {
            add { AddHandler(CreatingNewItemNewItemEvent, value); }
            remove { RemoveHandler(CreatingNewItemNewItemEvent, value); }
        }

        #endregion


        /// <summary>
        /// Besides the style key, replaces IsSelected metadata with a changed callback that
        /// enforces the Selectable rules, and replaces ItemsSource metadata with one carrying a
        /// callback.
        /// </summary>
        static TreeItemControl()
        {
            // Override the default StylePropertyKey         
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeItemControl), new FrameworkPropertyMetadata(typeof(TreeItemControl)));
            TreeViewItem.IsSelectedProperty.OverrideMetadata(typeof(TreeItemControl), new FrameworkPropertyMetadata(false, IsSelectedCoerceValueCallback));
            ItemsControl.ItemsSourceProperty.OverrideMetadata(typeof(TreeItemControl), new FrameworkPropertyMetadata(null, ItemsSourceCoerceValueCallback));
            
        }

        public TreeItemControl()
        {
            // Records the index of removed child containers for the reselection logic; Dispose
            // removes this handler.
            ItemContainerGenerator.ItemsChanged += new System.Windows.Controls.Primitives.ItemsChangedEventHandler(this.ItemContainerGenerator_ItemsChanged);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            var item = new TreeItemControl();
            // The container is announced to bubbling handlers before WPF binds it, mirroring
            // TreeControl.CreatingNewItem for nested levels.
            RaiseEvent(new CreateItemEventArgs() { RoutedEvent = TreeItemControl.CreatingNewItemNewItemEvent, Item = item });
            return item;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeItemControl;
        }
        /// <summary>
        /// Gets called when the visual tree for this control is built.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The template parts are optional; when a part is missing its behaviour, the checkbox
            // events or the rename focus handling, is simply not wired.
            base.OnApplyTemplate();

            // Get template parts.
            CheckBox checkBox = GetTemplateChild("checkBox") as CheckBox;
            if (checkBox != null)
            {
                checkBox.Checked += new RoutedEventHandler(checkBox_Checked);
                checkBox.Unchecked += new RoutedEventHandler(checkBox_Unchecked);
            }

            var textBoxRename = GetTemplateChild("txtRename") as TextBox;
            if (textBoxRename != null)
            {
                textBoxRename.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(textBox_LostFocus);
                textBoxRename.IsVisibleChanged += new DependencyPropertyChangedEventHandler(textBox_IsVisibleChanged);
            }
        }

        /// <summary>
        /// Keys are handled only on the selected item. Return pushes the rename text to its source
        /// and Escape reloads it from the source, both through the TextBox.Text binding on the
        /// element that raised the key; F2 only asks for edit mode, which CoerceIsEdit turns back
        /// to false when AllowEdit is false.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!IsSelected)
                return;
            if (e.Key == Key.Return)
            {
                DoUpdateSource(e.Source);
                IsEdit = false;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                DoUpdateTarget(e.Source);
                IsEdit = false;
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                IsEdit = true;
                e.Handled = true;
            }

        }
        /// <summary>
        /// On a selected item a double click starts editing only when AllowEditOnClick is set, yet
        /// it is marked handled in both cases.
        /// </summary>
        protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (IsSelected)
            {
                if (AllowEditOnClick)
                {
                    IsEdit = true;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Pushes the Text binding of the element that raised the key back to its source; if that
        /// element is not a UIElement or has no binding on TextBox.TextProperty, nothing is done.
        /// </summary>
        private void DoUpdateSource(object source)
        {
            DependencyProperty property = TextBox.TextProperty;
            if (property == null)
            {
                return;
            }
            UIElement elem = source as UIElement;
            if (elem == null)
                return;
            BindingExpression binding = BindingOperations.GetBindingExpression(elem, property);
            if (binding != null)
            {
                binding.UpdateSource();
            }
        }
        /// <summary>
        /// Counterpart of DoUpdateSource that reloads the Text binding from its source, throwing
        /// away what was typed in the box.
        /// </summary>
        private void DoUpdateTarget(object source)
        {
            DependencyProperty property = TextBox.TextProperty;
            if (property == null)
            {
                return;
            }
            UIElement elem = source as UIElement;
            if (elem == null)
                return;
            BindingExpression binding = BindingOperations.GetBindingExpression(elem, property);
            if (binding != null)
            {
                binding.UpdateTarget();
            }
        }

        /// <summary>
        /// These two handlers are the only callers that raise the Unchecked and Checked routed
        /// events, so those events follow the template checkbox.
        /// </summary>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            RaiseUncheckedEvent();
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            RaiseCheckedEvent();
        }

        /// <summary>
        /// Walks up the visual tree starting with the object itself, so an object that already is a
        /// T is returned; returns null once the root is passed without a match.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject dependencyObject) where T : UIElement
        {
            DependencyObject parent = dependencyObject;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// Every generator change resets the stored index, so IndexRemove only holds a value right
        /// after a removal, e.g. removing the third child stores 2.
        /// </summary>
        void ItemContainerGenerator_ItemsChanged(object sender,
                                                 System.Windows.Controls.Primitives.ItemsChangedEventArgs e)
        {
            IndexRemove = -1;
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                IndexRemove = e.Position.Index;
            }
        }

        /// <summary>
        /// Acts only if the first removed item is a TreeNodeModel that was selected and a removal
        /// index is still recorded, then hands selection to a neighbour or ancestor; IndexRemove is
        /// cleared afterwards in all cases but the early returns.
        /// </summary>
        void notify_CollectionChanged(object sender,
                                      System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                var nodes = e.OldItems.SyncRoot as object[];
                if (nodes == null)
                    return;

                var nod = nodes.First() as TreeNodeModel;
                if (nod == null || !nod.Selected || IndexRemove == -1)
                    return;
                FindParentNodeToSelected(this, IndexRemove);
            }
            IndexRemove = -1;
        }

        /// <summary>
        /// -1 means no pending removal; otherwise the container index of the last removed child.
        /// </summary>
        private int IndexRemove { get; set; }

        #region private function
        /// <summary>
        /// Scans containers from index back to 0 and marks the model of the first enabled
        /// TreeNodeModel as Selected. The start index itself is checked, which after a removal is
        /// the item that slid into the removed slot.
        /// </summary>
        private bool FindUp(int index, ItemContainerGenerator  listToSearch)
        {
            TreeViewItem foundItem = null;
            for (int i = index; i >= 0; i--)
            {
                foundItem = listToSearch.ContainerFromIndex(i) as TreeViewItem;
                if (foundItem != null
                    && foundItem.DataContext is TreeNodeModel
                    && (foundItem.DataContext as TreeNodeModel).Enabled
                    )
                {
                    (foundItem.DataContext as TreeNodeModel).Selected = true;
                    return true;
                }
                foundItem = null;
            }
            return false;
        }

        /// <summary>
        /// Scans from index up to stopIndex, exclusive, and selects the first enabled TreeNodeModel
        /// found; with 4 remaining children and index 2 it checks 2 and 3.
        /// </summary>
        private bool FindDown(int index, int stopIndex, ItemContainerGenerator listToSearch)
        {
            TreeViewItem foundItem = null;
            for (int i = index ; i < stopIndex; i++)
            {
                foundItem = listToSearch.ContainerFromIndex(i) as TreeViewItem;
                if (foundItem != null
                    && foundItem.DataContext is TreeNodeModel
                    && (foundItem.DataContext as TreeNodeModel).Enabled
                    )
                {
                    (foundItem.DataContext as TreeNodeModel).Selected = true;
                    return true;
                }
                foundItem = null;
            }
            return false;
        }

        /// <summary>
        /// Tries later siblings first, then earlier ones, then climbs to the nearest ancestor
        /// TreeViewItem and repeats there from this item's own index, so with no enabled sibling
        /// the parent itself is the first candidate. Climbing stops with false when no TreeViewItem
        /// ancestor is left.
        /// </summary>
        private bool FindParentNodeToSelected(TreeViewItem treeViewItem, int index)
        {
            if (treeViewItem == null) 
                return false;

            if (FindDown(index, treeViewItem.Items.Count, treeViewItem.ItemContainerGenerator))
                return true;

            if (FindUp(index, treeViewItem.ItemContainerGenerator))
                return true;

            var f = FindVisualParent<System.Windows.Controls.TreeViewItem>(System.Windows.Media.VisualTreeHelper.GetParent(treeViewItem));
            if (f == null)
                return false;

            // IndexFromContainer gives this item's position among the parent's children, so the
            // parent's search starts at this item and then moves outward.
            return FindParentNodeToSelected(f, f.ItemContainerGenerator.IndexFromContainer(treeViewItem));
        }
        
        /// <summary>
        /// Moves keyboard focus into the rename box as soon as the template shows it, so typing
        /// starts without an extra click.
        /// </summary>
        private void textBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                if (textBox.Visibility == Visibility.Visible)
                {
                    textBox.Focus();
                }
            }
        }
        /// <summary>
        /// Leaving the rename box ends edit mode, but unlike Return it does not call UpdateSource
        /// itself.
        /// </summary>
        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                IsEdit = false;
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// Example: with AllowEdit false, setting IsEdit to true yields false; with AllowEdit true
        /// the requested value passes through.
        /// </summary>
        private static object CoerceIsEdit(DependencyObject d, Object baseValue)
        {
            TreeItemControl treeItemControl = d as TreeItemControl;

            if (treeItemControl != null)
            {
                return treeItemControl.AllowEdit && ((bool)baseValue == true);
            }
            return false;
        }
        #endregion

        #region set IsSelected
        /// <summary>
        /// Changed callback registered for IsSelected in the static constructor. When VisualHelper
        /// yields no TreeControl, or the tree is already inside one of these guarded changes,
        /// nothing is done.
        /// </summary>
        private static void IsSelectedCoerceValueCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeItemControl me = d as TreeItemControl;
            var treeControl = VisualHelper.FindVisualParent<TreeControl>(me);
            if (treeControl == null)
                return;

            if (treeControl.IsChangedSelected) return;

            if (treeControl != null)
            { 
                if (me.IsSelected)
                {
                    // Selecting a non-selectable item restores the previous selectable selection
                    // and then clears this item; clearing it re-enters this callback in the
                    // deselect branch, which leaves OldSelection alone because the item is not
                    // selectable.
                    if (!me.Selectable)
                    {
                        if (treeControl.OldSelection != null && treeControl.OldSelection.Selectable)
                        {
                            treeControl.IsChangedSelected = true;
                            treeControl.OldSelection.IsSelected = true;
                            treeControl.IsChangedSelected = false;
                        }
                        me.IsSelected = false;
                        return;
                    }
                        
                    else
                    {
                        // Comparing DataContext keeps an item from deselecting a container that
                        // shows the same data item as itself.
                        if (treeControl.OldSelection != null && treeControl.OldSelection.DataContext != me.DataContext)
                        {
                            treeControl.IsChangedSelected = true;
                            treeControl.OldSelection.IsSelected = false;
                            treeControl.IsChangedSelected = false;
                        }
                    }
                }
                else
                {
                    // OldSelection therefore tracks the most recent selectable item that lost its
                    // selection.
                    if (me.Selectable)
                        treeControl.OldSelection = me;
                }
            }
        }

        private static void ItemsSourceCoerceValueCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null) return;

            TreeItemControl me = d as TreeItemControl;

            if (me != null)
            { var itemsSource = me.ItemsSource; }
            
        }
        
        /// <summary>
        /// Coerce-shaped variant of the same rules: it refuses selection of a non-selectable item
        /// by returning false, after marking the previous item's TreeNodeModel as Selected, instead
        /// of undoing the change afterwards.
        /// </summary>
        private static object IsSelectedCoerceValueCallback(DependencyObject d, object value)
        {
            TreeItemControl me = d as TreeItemControl;
            var treeControl = VisualHelper.FindVisualParent<TreeControl>(me);
            if (treeControl == null) return value;
            
            if (treeControl != null)
            {
                if ((bool)value)
                {
                    if (!me.Selectable)
                    {
                        if (treeControl.OldSelection != null)
                            (treeControl.OldSelection.DataContext as TreeNodeModel).Selected = true;

                        return false;
                    }
                    else
                    {
                        if (treeControl.OldSelection != null)
                            treeControl.OldSelection.IsSelected = false;

                        return value;
                    }
                }
                else
                {
                    if (me.Selectable)
                        treeControl.OldSelection = me;
                }
            }
            return value;
            
        }
        #endregion
        /// <summary>
        /// Only detaches the ItemsChanged handler added in the constructor; the delegate built here
        /// matches the one added because it points to the same method on the same instance.
        /// </summary>
        public void Dispose()
        {
            ItemContainerGenerator.ItemsChanged -= new System.Windows.Controls.Primitives.ItemsChangedEventHandler(this.ItemContainerGenerator_ItemsChanged);
        }

        /// <summary>
        /// Clicks on the template toggle named Expander always pass through. For a selectable item,
        /// a click whose element carries this item's own TreeNodeModel is marked handled when the
        /// model's CanPreviewSelected returns false. Because preview events tunnel through ancestor
        /// items first, the DataContext comparison keeps an ancestor from judging a click that
        /// belongs to a nested child.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            GotFocusFromMouseRightButtonDown = false;
            var tb = e.Source as System.Windows.Controls.Primitives.ToggleButton;
            if (tb == null || tb.Name != "Expander")
            {
                if (Selectable)
                {
                    var fe = e.OriginalSource as FrameworkElement;
                    if (fe == null)
                        fe = this;
                    var nodeModel = fe.DataContext as TreeNodeModel;
                    if (nodeModel != null && nodeModel == DataContext && !nodeModel.CanPreviewSelected())
                    {
                        // Marking the preview handled also marks the paired bubbling
                        // MouseLeftButtonDown as handled, so handlers that ignore handled events
                        // do not react to this click.
                        e.Handled = true;
                    }
                }
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Static, so the flag is shared by every TreeItemControl: a right-button press on any item
        /// affects the next OnGotFocus of whichever item gets focus.
        /// </summary>
        private static bool GotFocusFromMouseRightButtonDown = false;
        /// <summary>
        /// Focus gained right after a right-button press skips the base TreeViewItem focus handling
        /// and only raises the event again; the flag is cleared either way, so only one focus
        /// change is affected.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (GotFocusFromMouseRightButtonDown)
            {
                RaiseEvent(e);
            }
            else 
            { 
                base.OnGotFocus(e);
            }
            GotFocusFromMouseRightButtonDown = false;
        }

        /// <summary>
        /// Sets the flag after the base handling, so the focus change that follows this press goes
        /// through the right-button path in OnGotFocus.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);
            GotFocusFromMouseRightButtonDown = true;

        }
    }
    #endregion
}
