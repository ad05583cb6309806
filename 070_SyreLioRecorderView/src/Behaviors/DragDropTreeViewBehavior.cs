/*
 * Drag-and-drop editing for the signals dialog: items are dragged from the signal tree, the
 * analyses tree or a chart tree and dropped onto a chart tree. On Loaded, handlers are wired to
 * the dialog's named lists. A left-button press records the start position and the pressed item
 * and sets _isDrag. A mouse move past the system drag distance calls DoDragDrop: Copy for signals
 * and analyses, Move for chart items. DragOver and Drop both resolve the target node's list and
 * ask CheckCorrectDragOverAndDrop, which applies the ViewModel's rules, whether the item is
 * accepted; Drop then inserts it and, for moves, removes it from the source node saved when the
 * drag started.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SyreLio.Recorder.ViewModel;
using System.Windows.Interactivity;
using System.Windows.Controls;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.Model.Setup;
using System.Windows.Media;
using System.Collections;
using System.Windows.Input;

namespace SyreLio.Recorder.View.Behaviors
{
    /// <summary>
    /// Reaches into named members of SignalsEditDialog (chartList, analysesList, signalList and the
    /// secondSetup_ copies), so the dialog must expose them before Loaded fires.
    /// </summary>
    public class DragDropTreeViewBehavior : Behavior<SignalsEditDialog>
    {
        // Using a DependencyProperty as the backing store for myProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(SignalsEditViewModel), typeof(DragDropTreeViewBehavior), new UIPropertyMetadata(null));

        public SignalsEditViewModel ViewModel
        {
            get { return (SignalsEditViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        #region Attached properties

        // Using a DependencyProperty as the backing store for myProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsAllowDraggingProperty =
            DependencyProperty.RegisterAttached("IsAllowDragging", typeof(bool), typeof(DragDropTreeViewBehavior), new UIPropertyMetadata(false));

        public static bool GetIsAllowDragging(DependencyObject obj)
        {
            return ((bool)obj.GetValue(IsAllowDraggingProperty));
        }

        public static void SetIsAllowDragging(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAllowDraggingProperty, value);
        }

        #endregion

        /// <summary>
        /// Press position in coordinates relative to the root (GetPosition(null)); it is shared by
        /// every list, so the most recent press in any list wins.
        /// </summary>
        private Point _dragAndDropStartPosition;
        /// <summary>
        /// Tree node that owned the dragged chart item, captured just before DoDragDrop so
        /// chartList_Drop can remove the moved item from its list.
        /// </summary>
        private TreeViewItem parentDragSource;
        /// <summary>
        /// Item under the pointer at the last left press in each list; the matching MouseMove does
        /// nothing while it is null.
        /// </summary>
        private TreeViewItem chartListItemSelection;
        private TreeViewItem analysesListItemSelection;
        private TreeViewItem signalListItemSelection;
        private ListBoxItem searchListItemSelection;

        protected override void OnAttached()
        {
            // Control-level handlers are attached in Loaded rather than here, because the dialog's
            // named lists are wired only once it is loaded.
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;

            base.OnDetaching();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Both chart trees share the same handlers and fields, so a drag from one setup's
            // chart can be dropped on the other's.
            AssociatedObject.chartList.PreviewMouseRightButtonDown += chartList_PreviewMouseRightButtonDown;
            AssociatedObject.chartList.Drop += chartList_Drop;
            AssociatedObject.chartList.MouseMove += chartList_MouseMove;
            AssociatedObject.chartList.PreviewMouseLeftButtonDown += chartList_PreviewMouseLeftButtonDown;
            AssociatedObject.chartList.DragEnter += chartList_DragEnter;
            AssociatedObject.chartList.DragOver += chartList_DragOver;
            AssociatedObject.analysesList.PreviewMouseLeftButtonDown += analysesList_PreviewMouseLeftButtonDown;
            AssociatedObject.analysesList.MouseMove += analysesList_MouseMove;
            AssociatedObject.signalList.PreviewMouseLeftButtonDown += signalList_PreviewMouseLeftButtonDown;
            AssociatedObject.signalList.MouseMove += signalList_MouseMove;
            // Registered with handledEventsToo = true, so a release anywhere in the dialog ends
            // drag intent even when a child has already handled the mouse-up.
            AssociatedObject.AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(AssociatedObject_MouseUp), true);

            AssociatedObject.secondSetup_chartList.PreviewMouseRightButtonDown += chartList_PreviewMouseRightButtonDown;
            AssociatedObject.secondSetup_chartList.Drop += chartList_Drop;
            AssociatedObject.secondSetup_chartList.MouseMove += chartList_MouseMove;
            AssociatedObject.secondSetup_chartList.PreviewMouseLeftButtonDown += chartList_PreviewMouseLeftButtonDown;
            AssociatedObject.secondSetup_chartList.DragEnter += chartList_DragEnter;
            AssociatedObject.secondSetup_chartList.DragOver += chartList_DragOver;
            AssociatedObject.secondSetup_signalList.PreviewMouseLeftButtonDown += signalList_PreviewMouseLeftButtonDown;
            AssociatedObject.secondSetup_signalList.MouseMove += signalList_MouseMove;
        }

        /// <summary>
        /// Set by each preview left press and cleared on mouse-up or after a drag completes; the
        /// MouseMove handlers start a drag only while it is true.
        /// </summary>
        private bool _isDrag = false;
        private bool canDropOver = true;

        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _isDrag = false;

            analysesListItemSelection = null;
            chartListItemSelection = null;
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.chartList.PreviewMouseRightButtonDown -= chartList_PreviewMouseRightButtonDown;
            AssociatedObject.chartList.Drop -= chartList_Drop;
            AssociatedObject.chartList.MouseMove -= chartList_MouseMove;
            AssociatedObject.chartList.PreviewMouseLeftButtonDown -= chartList_PreviewMouseLeftButtonDown;
            AssociatedObject.chartList.DragEnter -= chartList_DragEnter;
            AssociatedObject.chartList.DragOver -= chartList_DragOver;
            AssociatedObject.analysesList.PreviewMouseLeftButtonDown -= analysesList_PreviewMouseLeftButtonDown;
            AssociatedObject.analysesList.MouseMove -= analysesList_MouseMove;
            AssociatedObject.signalList.PreviewMouseLeftButtonDown -= signalList_PreviewMouseLeftButtonDown;
            AssociatedObject.signalList.MouseMove -= signalList_MouseMove;
            AssociatedObject.RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(AssociatedObject_MouseUp));            
        }

        /// <summary>
        /// Resolves the drop container under the pointer. If the innermost TreeViewItem has no
        /// ItemsSource, it is a leaf signal, so the search climbs to its owning node. For example,
        /// hovering a signal under an axis node resolves to that axis node. The drop is then
        /// refused if no node is found, if validation rejects the data, or if an analysis is aimed
        /// at the Horizontal axis.
        /// </summary>
        private void chartList_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            TreeViewItem parent = FindVisualParent<TreeViewItem>((UIElement)e.OriginalSource);

            if (parent != null && parent.ItemsSource == null)
            {
                // The search starts at the leaf's visual parent because FindVisualParent returns
                // the starting element itself when it already matches.
                parent = FindVisualParent<TreeViewItem>(VisualTreeHelper.GetParent(parent));
            }

            if (parent == null)
            {
                e.Effects = DragDropEffects.None;
                canDropOver = false;
                return;
            }

            // A chart node keeps its signals in SignalDescriptorsList; any other node uses its
            // bound ItemsSource as the target list.
            IList parentSource = parent.DataContext is SignalDescriptorsListByChart ? ((SignalDescriptorsListByChart)parent.DataContext).SignalDescriptorsList : (IList)parent.ItemsSource;
            bool isRemoveFromParent;
            SignalSetupBase newItem = CheckCorrectDragOverAndDrop(parentSource, e.Data, out isRemoveFromParent);

            if (newItem == null || (newItem is AnalysisSetupModel && parent.DataContext is AxisDisplayDescriptor && ((AxisDisplayDescriptor)parent.DataContext).Name == "Horizontal"))
            {
                e.Effects = DragDropEffects.None;
                canDropOver = false;
            }
        }

        /// <summary>
        /// Moves focus to the tree item under the right-click and marks the event handled so it
        /// routes no further; clicks outside any item pass through unchanged.
        /// </summary>
        private void chartList_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }

        private void chartList_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Only the three formats this class puts on the clipboard (SignalSetupBase,
            // SignalSetup, Analysis) are accepted; anything else shows the no-drop cursor.
            if (!e.Data.GetDataPresent(typeof(SignalSetupBase)) && !e.Data.GetDataPresent(typeof(SignalSetup)) && !e.Data.GetDataPresent(typeof(Analysis)))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Starts a Move drag of a chart entry. Only SignalSetupBase entries other than the time
        /// X-axis entry can be dragged, and only after the pointer leaves the system drag rectangle
        /// around the press point.
        /// </summary>
        private void chartList_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            TreeView TreeView = sender as TreeView;
            //if we are not on TreeView control
            if (TreeView == null)
                return;

            if (chartListItemSelection == null)
                return;

            bool checkCanDrag = (chartListItemSelection.DataContext is SignalSetupBase && (chartListItemSelection.DataContext as SignalSetupBase).Name != Properties.Resources.XAXIS_NAME_TIME);

            if (!checkCanDrag)
                return;

            //grab currnet mouse position
            Point currentPosition = e.GetPosition(null);

            //if we are not in drag mode we get out
            if (_isDrag == false)
            {
                return;
            }

            // Either axis alone exceeding its system minimum is enough. For example, a 5-pixel
            // horizontal move starts the drag when the horizontal minimum is 4.
            if ((Math.Abs(currentPosition.X - _dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(currentPosition.Y - _dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                // The payload is the tree's SelectedItem, while chartListItemSelection serves as
                // the drag source and as the anchor for finding the parent node.
                SignalSetupBase item = TreeView.SelectedItem as SignalSetupBase;
                if (item != null)
                {
                    TreeViewItem cljp = FindVisualParent<TreeViewItem>(VisualTreeHelper.GetParent(chartListItemSelection));
                    parentDragSource = cljp;
                    // DoDragDrop blocks until the drop finishes, so chartList_Drop runs while
                    // parentDragSource still refers to this drag's source node.
                    DragDrop.DoDragDrop(chartListItemSelection, new DataObject(typeof(SignalSetupBase), item), DragDropEffects.Move);
                    chartListItemSelection = null;
                    _isDrag = false;
                    
                }
            }
        }

        /// <summary>
        /// Fires for both chart trees; the pressed TreeViewItem may be null when the click lands
        /// outside any item.
        /// </summary>
        private void chartList_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isDrag = true;
            _dragAndDropStartPosition = e.GetPosition(null);
            chartListItemSelection = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
        }        

        /// <summary>
        /// Starts a Copy drag of the selected SignalSetup from the signal tree.
        /// CheckCorrectDragOverAndDrop later builds a fresh SignalSetup from it, so the source
        /// entry is never inserted itself.
        /// </summary>
        private void signalList_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            TreeView TreeView = sender as TreeView;

            if (e.LeftButton != MouseButtonState.Pressed || TreeView == null || signalListItemSelection == null)
                return;

            //grab currnet mouse position
            Point currentPosition = e.GetPosition(null);

            if (_isDrag && (Math.Abs(currentPosition.X - _dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(currentPosition.Y - _dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                if (TreeView != null)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        SignalSetup item = TreeView.SelectedItem as SignalSetup;
                        if (item != null)
                        {
                            DragDrop.DoDragDrop(signalListItemSelection, new DataObject(typeof(SignalSetup), item), DragDropEffects.Copy);
                            _isDrag = false;
                        }
                    }
                }
            }
        }

        private void signalList_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isDrag = true;
            _dragAndDropStartPosition = e.GetPosition(null);
            signalListItemSelection = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Same press bookkeeping as the tree lists, but it records the pressed ListBoxItem.
        /// </summary>
        private void searchList_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isDrag = true;
            _dragAndDropStartPosition = e.GetPosition(null);
            searchListItemSelection = FindVisualParent<ListBoxItem>(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Copy drag of a SignalSetup selected in a ListBox; the drop side handles it exactly like
        /// a drag from the signal tree.
        /// </summary>
        private void searchList_MouseMove(object sender, MouseEventArgs e)
        {
            ListBox ListBox = sender as ListBox;

            if (e.LeftButton != MouseButtonState.Pressed || ListBox == null || searchListItemSelection == null)
                return;

            //grab currnet mouse position
            Point currentPosition = e.GetPosition(null);

            if (_isDrag && (Math.Abs(currentPosition.X - _dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(currentPosition.Y - _dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                if (ListBox != null)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        SignalSetup item = ListBox.SelectedItem as SignalSetup;
                        if (item != null)
                        {
                            DragDrop.DoDragDrop(searchListItemSelection, new DataObject(typeof(SignalSetup), item), DragDropEffects.Copy);
                            _isDrag = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copy drag of the selected Analysis; the tree itself is the drag source, and the drop
        /// side turns the Analysis into a new AnalysisSetupModel.
        /// </summary>
        private void analysesList_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            TreeView TreeView = sender as TreeView;

            if (e.LeftButton != MouseButtonState.Pressed || TreeView == null || analysesListItemSelection == null)
                return;

            //grab currnet mouse position
            Point currentPosition = e.GetPosition(null);

            if (_isDrag && (Math.Abs(currentPosition.X - _dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(currentPosition.Y - _dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                Analysis item = TreeView.SelectedItem as Analysis;
                if (item != null)
                {
                    DragDrop.DoDragDrop(TreeView, new DataObject(typeof(Analysis), item), DragDropEffects.Copy);
                    _isDrag = false;
                }
            }
        }

        private void analysesList_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isDrag = true;
            _dragAndDropStartPosition = e.GetPosition(null);
            analysesListItemSelection = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Uses the same target resolution as DragOver, then validates with isdrop = true so the
        /// ViewModel also assigns the final name. The Horizontal axis holds a single entry: a
        /// non-analysis item replaces everything in it and is coloured black, while an analysis is
        /// ignored. Any other node appends the item. Chart-to-chart moves are then removed from the
        /// source node.
        /// </summary>
        public void chartList_Drop(object sender, System.Windows.DragEventArgs e)
        {
            TreeViewItem parent = FindVisualParent<TreeViewItem>((UIElement)e.OriginalSource);

            if (parent != null && parent.ItemsSource == null)
            {
                parent = FindVisualParent<TreeViewItem>(VisualTreeHelper.GetParent(parent));
            }

            if (parent == null)
            {
                return;
            }

            bool isRemoveFromParent;

            bool isHorizonalParent = false;

            isHorizonalParent = parent.DataContext is AxisDisplayDescriptor && ((AxisDisplayDescriptor)parent.DataContext).Name == "Horizontal";
           
            IList parentSource = parent.DataContext is SignalDescriptorsListByChart ? ((SignalDescriptorsListByChart)parent.DataContext).SignalDescriptorsList : (IList)parent.ItemsSource;

            SignalSetupBase newItem = CheckCorrectDragOverAndDrop(parentSource, e.Data, out isRemoveFromParent, true);

            if (newItem != null)
            {                   
                if (isHorizonalParent)
                {
                    if (!(newItem is AnalysisSetupModel))
                    {
                        //remove all
                        while (parentSource.Count > 0)
                        {
                            parentSource.RemoveAt(0);
                        }
                        newItem.HtmlColor = "black";

                        parentSource.Add(newItem);
                    }
                    else
                    {
                        return;
                    }
                                        
                }
                else
                {
                    parentSource.Add(newItem);
                }

                // Set only for SignalSetupBase data, which comes only from a chart-tree drag, so
                // parentDragSource was captured in chartList_MouseMove.
                if (isRemoveFromParent)
                {
                    (parentDragSource.ItemsSource as IList).Remove(newItem);

                    if (parentDragSource.DataContext is AxisDisplayDescriptor && ((AxisDisplayDescriptor)parentDragSource.DataContext).Name == "Horizontal")
                    {
                        // When an item is moved off the Horizontal axis, a black time signal is
                        // put back so that axis is never left empty.
                        SignalSetup timeSignal = new SignalSetup() { HtmlColor = "black", Name = Properties.Resources.XAXIS_NAME_TIME };
                        (parentDragSource.ItemsSource as IList).Add(timeSignal);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the item to insert, or null to refuse, and checks formats in the order
        /// SignalSetup, SignalSetupBase, Analysis. A SignalSetup is refused when the ViewModel's
        /// signal limit is reached or the target already contains an FFT analysis; otherwise a new
        /// SignalSetup is built with copied metadata and a decorated name. SignalSetupBase data is
        /// returned as-is with isRemoveFromParent set, marking a move. Analysis data becomes a new
        /// AnalysisSetupModel. A null list refuses everything.
        /// </summary>
        private SignalSetupBase CheckCorrectDragOverAndDrop(IList itemsSource, IDataObject data, out bool isRemoveFromParent, bool isdrop = false)
        {
            isRemoveFromParent = false;

            if (itemsSource == null)
            {
                return null;
            }

            SignalSetup signal = data.GetData(typeof(SignalSetup)) as SignalSetup;
            SignalSetupBase newItem;
            if (signal != null)
            {
                if (this.ViewModel.CheckMaxSingalsAmount(signal) == false)
                {
                    return null;
                }

                if (this.ViewModel.ContainsFFTAnalysis(itemsSource))
                {
                    return null;
                }

                newItem = new SignalSetup() { Name = signal.Name, MetaData = signal.MetaData, PIData = signal.PIData };

                // For the listed target kinds, the name is prefixed with the target's name, so
                // target "T1" and signal "Speed" give "T1.Speed".
                if (signal.Target != null
                    && (signal.Target.IsMaestro() ||
                        SyreLio.Target.Model.TargetType.MAC == signal.Target.TargetType ||
                        SyreLio.Target.Model.TargetType.MicroMac == signal.Target.TargetType ||
                        SyreLio.Target.Model.TargetType.MaestroGPIO == signal.Target.TargetType ||
                        SyreLio.Target.Model.TargetType.MaestroADC == signal.Target.TargetType))
                {
                    newItem.Name = string.Format("{0}.{1}", signal.Target.Name, signal.Name);
                }
                else if (signal.MetaData.AxisRelated)
                {
                    // Axis-related names pass AxisOrSocketIndex + 1, so index 0 is shown as axis
                    // 1. Socket-related names below pass the raw index.
                    newItem.Name = string.Format(SyreLio.Recorder.Action.Properties.Resources.AxisRelatedSignalNameFormat,
                        signal.AxisOrSocketIndex + 1, signal.Name);
                }
                else if (signal.MetaData.SocketRelated)
                {
                    newItem.Name = string.Format(SyreLio.Recorder.Action.Properties.Resources.SocketRelatedSignalNameFormat,
                                                 signal.AxisOrSocketIndex, signal.Name);
                }
                else
                {
                    newItem.Name = signal.Name;
                }

                (newItem as SignalSetup).Target = signal.Target;
                (newItem as SignalSetup).AxisOrSocketIndex = signal.AxisOrSocketIndex;

                if (this.ViewModel.CanAddSignal(newItem, itemsSource))
                {
                    // Renaming happens only on the actual drop, so repeated DragOver checks leave
                    // the ViewModel's names alone.
                    if (isdrop)
                    {
                        this.ViewModel.UpdateSignalName(newItem);
                    }

                    return newItem;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                SignalSetupBase signalBase = data.GetData(typeof(SignalSetupBase)) as SignalSetupBase;
                if (signalBase != null)
                {
                    AnalysisSetupModel analysisSetupSignalBase = signalBase as AnalysisSetupModel;
                    if (analysisSetupSignalBase != null)
                    {
                        // The list's first entry decides FFT compatibility: an FFT_Imp analysis
                        // may join only an empty list or one that starts with FFT_Imp, and any
                        // other analysis is refused when the list starts with FFT_Imp. For
                        // example, [FFT_Imp] accepts another FFT_Imp, and an empty list accepts
                        // either kind.
                        if ((analysisSetupSignalBase.Type == AnalysisType.FFT_Imp && itemsSource != null && itemsSource.Count > 0 && !(itemsSource[0] is AnalysisSetupModel && (((AnalysisSetupModel)itemsSource[0]).Type == AnalysisType.FFT_Imp))) ||
                        (analysisSetupSignalBase.Type != AnalysisType.FFT_Imp && itemsSource != null && itemsSource.Count > 0 && itemsSource[0] is AnalysisSetupModel && ((AnalysisSetupModel)itemsSource[0]).Type == AnalysisType.FFT_Imp)
                        )
                        {
                            return null;
                        }
                    }


                    if (this.ViewModel.CanAddSignal(signalBase, itemsSource))
                    {
                        // Tells chartList_Drop that this is a move, so it takes the same object
                        // out of parentDragSource after inserting it.
                        isRemoveFromParent = true;
                        return signalBase;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    Analysis analysis = data.GetData(typeof(Analysis)) as Analysis;

                    if (analysis != null)
                    {
                        if ((analysis.Type == AnalysisType.FFT_Imp && itemsSource != null && itemsSource.Count > 0 && !(itemsSource[0] is AnalysisSetupModel && (((AnalysisSetupModel)itemsSource[0]).Type == AnalysisType.FFT_Imp))) ||
                        (analysis.Type != AnalysisType.FFT_Imp && itemsSource != null && itemsSource.Count > 0 && itemsSource[0] is AnalysisSetupModel && ((AnalysisSetupModel)itemsSource[0]).Type == AnalysisType.FFT_Imp)
                        )
                        {
                            return null;
                        }

                        // A new AnalysisSetupModel is built per drop and named after its analysis
                        // type until UpdateSignalName runs on the drop.
                        newItem = new AnalysisSetupModel(analysis.Type) { Name = analysis.Type.ToString() };

                        if (isdrop)
                        {
                            this.ViewModel.UpdateSignalName(newItem);
                        }

                        return newItem;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the given object, including the object itself, and returns
        /// the first element of type T, or null at the root. Passing null returns null at once.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject dependencyObject) where T : UIElement
        {
            for (DependencyObject current = dependencyObject; current != null; current = VisualTreeHelper.GetParent(current))
            {
                T found = current as T;
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }
    }
}
