/*
 * Lets the user drag signals from the editor's signal list onto a chart tree, and move signals
 * already on the chart between its lists. Both trees record where the left button went down and
 * which item was under it. A later mouse move beyond the system drag distance starts a WPF drag.
 * The drag carries a SignalOriginDescriptor (copy) or a SignalDisplayDescriptor (move). On the
 * chart tree, DragOver and Drop resolve the target list the same way, and both pass it to one
 * validation routine. Drop then removes a moved signal from its old list, picks a line colour that
 * does not clash, and hands the signal to the view model for insertion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Recorder.View.Properties;
using SyreLio.Recorder.ViewModel;
using DraleLix.Common.EASComponents.Recording;
using Color = System.Drawing.Color;

namespace SyreLio.Recorder.View.Behaviors
{
    /// <summary>
    /// Behavior attached to a ChartEditor that works directly on its chartList and signalList
    /// trees; the view model set through ViewModel performs the list changes and decides whether a
    /// signal may be added.
    /// </summary>
    public class DragDropChartEditorTreeViewBehavior : Behavior<ChartEditor>
    {
        #region Fields

        /// <summary>
        /// View model that validates drops and inserts or removes signal descriptors; every
        /// drag-over and drop calls into it, so it must be set before the user drags.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(ChartEditorViewModel), typeof(DragDropChartEditorTreeViewBehavior), new UIPropertyMetadata(null));
        /// <summary>
        /// Attached boolean flag with a default of false; it is reachable through
        /// GetIsAllowDragging and SetIsAllowDragging.
        /// </summary>
        public static readonly DependencyProperty IsAllowDraggingProperty = DependencyProperty.RegisterAttached("IsAllowDragging", typeof(bool), typeof(DragDropChartEditorTreeViewBehavior), new UIPropertyMetadata(false));
        /// <summary>
        /// Window-relative point where the last left press happened; the signal list, the chart
        /// list and the analyses list all use it for the drag-distance test.
        /// </summary>
        private Point _dragAndDropStartPosition;
        /// <summary>
        /// Tree item that contains the chart signal being dragged, captured just before DoDragDrop;
        /// Drop removes the moved signal from this item's ItemsSource and checks whether it was the
        /// horizontal axis.
        /// </summary>
        private TreeViewItem parentDragSource;
        /// <summary>
        /// Chart tree item under the pointer at the last left press; a drag can start only when its
        /// DataContext is a non-time SignalDisplayDescriptor.
        /// </summary>
        private TreeViewItem chartListItemSelection;
        private TreeViewItem analysesListItemSelection;
        private TreeViewItem signalListItemSelection;
        /// <summary>
        /// Set by any left press and cleared on mouse up or after a drag finishes, so one press can
        /// start at most one drag.
        /// </summary>
        private bool _isDrag;
        /// <summary>
        /// Cleared whenever DragOver rejects a target; nothing shown here reads it.
        /// </summary>
        private bool canDropOver = true;

        #endregion//Fields

        #region Properties

        public ChartEditorViewModel ViewModel
        {
            get { return (ChartEditorViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        #endregion//Properties

        #region Methods

        public static bool GetIsAllowDragging(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAllowDraggingProperty);
        }

        public static void SetIsAllowDragging(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAllowDraggingProperty, value);
        }

        protected override void OnAttached()
        {
            // The tree handlers are wired on Loaded rather than here, because chartList and
            // signalList are used through the loaded editor.
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded -= AssociatedObject_Unloaded;

            base.OnDetaching();
        }

        /// <summary>
        /// Subscribes the press, move and drag handlers on both trees; Unloaded removes the same
        /// set, so reloading the editor never leaves duplicate subscriptions.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            this.AssociatedObject.chartList.PreviewMouseRightButtonDown += chartList_PreviewMouseRightButtonDown;
            this.AssociatedObject.chartList.Drop += chartList_Drop;
            this.AssociatedObject.chartList.MouseMove += chartList_MouseMove;
            this.AssociatedObject.chartList.PreviewMouseLeftButtonDown += chartList_PreviewMouseLeftButtonDown;

            this.AssociatedObject.chartList.DragEnter += chartList_DragEnter;
            this.AssociatedObject.chartList.DragOver += chartList_DragOver;

            this.AssociatedObject.signalList.PreviewMouseLeftButtonDown += signalList_PreviewMouseLeftButtonDown;
            this.AssociatedObject.signalList.MouseMove += signalList_MouseMove;

            // Registered with handledEventsToo set to true, so the drag state resets even when a
            // child control has already handled the mouse up.
            this.AssociatedObject.AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(AssociatedObject_MouseUp), true);
        }

        /// <summary>
        /// Ends any pending drag gesture: a release without enough movement leaves no armed drag
        /// and no stale press target for the next mouse move.
        /// </summary>
        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _isDrag = false;
            analysesListItemSelection = null;
            signalListItemSelection = null;
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            this.AssociatedObject.chartList.PreviewMouseRightButtonDown -= chartList_PreviewMouseRightButtonDown;
            this.AssociatedObject.chartList.Drop -= chartList_Drop;
            this.AssociatedObject.chartList.MouseMove -= chartList_MouseMove;
            this.AssociatedObject.chartList.PreviewMouseLeftButtonDown -= chartList_PreviewMouseLeftButtonDown;

            this.AssociatedObject.chartList.DragEnter -= chartList_DragEnter;
            this.AssociatedObject.chartList.DragOver -= chartList_DragOver;

            this.AssociatedObject.signalList.PreviewMouseLeftButtonDown -= signalList_PreviewMouseLeftButtonDown;
            this.AssociatedObject.signalList.MouseMove -= signalList_MouseMove;

            this.AssociatedObject.RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(AssociatedObject_MouseUp));
        }

        /// <summary>
        /// Rejects drops the Drop handler would refuse, using the same target lookup and
        /// validation, so the cursor shows no-drop before the user releases.
        /// </summary>
        private void chartList_DragOver(object sender, DragEventArgs e)
        {
            bool isRemoveFromParent;
            IList target = null;
            var treeViewItem = FindVisualParent<TreeViewItem>((UIElement)e.OriginalSource);
            // An item without ItemsSource is a leaf signal, so the target becomes its parent list;
            // hovering over a signal on an axis therefore targets that axis.
            if (treeViewItem != null && treeViewItem.ItemsSource == null)
            {
                treeViewItem = FindVisualParent<TreeViewItem>(VisualTreeHelper.GetParent(treeViewItem));
            }

            if (treeViewItem == null)
            {
                e.Effects = DragDropEffects.None;
                this.canDropOver = false;
                return;
            }
            
            // A chart-level node exposes its signals through SignalDescriptorsList instead of its
            // ItemsSource.
            if (treeViewItem.DataContext is SignalDescriptorsListByChart)
            {
                target = (treeViewItem.DataContext as SignalDescriptorsListByChart).SignalDescriptorsList;
            }
            else
            {
                target = treeViewItem.ItemsSource as IList;
            }

            // The result is only used as a yes or no here; isdrop stays false, so the view model
            // does not rename anything during hover.
            var signalModelToAdd = this.CheckCorrectDragOverAndDrop(target, e.Data, out isRemoveFromParent);

            if (null == signalModelToAdd ||
                //If it is X axis we dont accept FFt
                ((null != signalModelToAdd.AnalysisModel) && (treeViewItem.DataContext is AxisDisplayDescriptor) && (treeViewItem.DataContext as AxisDisplayDescriptor).Name == "Horizontal"))
            {
                e.Effects = DragDropEffects.None;
                this.canDropOver = false;
                return;
            }
        }

        /// <summary>
        /// Focuses the tree item under a right click and marks the event handled, so tree
        /// processing of that click stops here.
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

        /// <summary>
        /// Refuses data that is neither a signal from the signal list nor a signal already on a
        /// chart; DragOver then decides for accepted data.
        /// </summary>
        private void chartList_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(SignalOriginDescriptor)) &&
                !e.Data.GetDataPresent(typeof(SignalDisplayDescriptor)))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Starts a move drag of a chart signal once the pointer has left the drag threshold around
        /// the press point.
        /// </summary>
        private void chartList_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            TreeView treeView = sender as TreeView;

            if ((treeView == null) || (this.chartListItemSelection == null))
            {
                return;
            }
            
            // The time placeholder on the horizontal axis is never draggable; only real signal
            // display descriptors are.
            bool canBeDragged = this.chartListItemSelection.DataContext is SignalDisplayDescriptor && (this.chartListItemSelection.DataContext as SignalDisplayDescriptor).Name != Resources.XAXIS_NAME_TIME;

            if (!canBeDragged)
            {
                return;
            }
            
            Point position = e.GetPosition(null);
            if (this._isDrag)
            {
                // Example: with a minimum drag distance of 4 on each axis, a press at (100,100)
                // and a move to (103,105) starts the drag, because the vertical offset of 5
                // exceeds 4.
                if (Math.Abs(position.X - this._dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - this._dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The payload is the tree's SelectedItem, not the pressed item's DataContext;
                    // if nothing of that type is selected, no drag starts.
                    SignalDisplayDescriptor selectedDisplaytModel = treeView.SelectedItem as SignalDisplayDescriptor;
                    if (selectedDisplaytModel != null)
                    {
                        // Records the list that owns the dragged signal before the drag begins;
                        // Drop reads it to remove the signal from its old place.
                        TreeViewItem parent = FindVisualParent<TreeViewItem>(VisualTreeHelper.GetParent(this.chartListItemSelection));
                        this.parentDragSource = parent;
                        var args = new DataObject(typeof(SignalDisplayDescriptor), selectedDisplaytModel);
                        // DoDragDrop returns only after the drop or cancel, so Drop has already
                        // run when the flag below is cleared.
                        DragDrop.DoDragDrop(this.chartListItemSelection, args, DragDropEffects.Move);
                        this._isDrag = false;
                    }
                }
            }
        }

        /// <summary>
        /// Arms a possible drag from the chart tree and records the press point and the item under
        /// it for chartList_MouseMove.
        /// </summary>
        private void chartList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._dragAndDropStartPosition = e.GetPosition(null);
            this._isDrag = true;
            this.chartListItemSelection = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Starts a copy drag of a SignalOriginDescriptor from the signal list after the same
        /// threshold test as the chart tree.
        /// </summary>
        private void signalList_MouseMove(object sender, MouseEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            if (e.LeftButton != MouseButtonState.Pressed || treeView == null || this.signalListItemSelection == null)
            {
                return;
            }
            Point position = e.GetPosition(null);
            if (this._isDrag)
            {
                if (Math.Abs(position.X - this._dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - this._dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    if (treeView != null &&
                        e.LeftButton == MouseButtonState.Pressed)
                    {
                        SignalOriginDescriptor selectedDisplaytModel = treeView.SelectedItem as SignalOriginDescriptor;

                        if (null != selectedDisplaytModel)
                        {
                            var args = new DataObject(typeof(SignalOriginDescriptor), selectedDisplaytModel);
                            DragDrop.DoDragDrop(this.signalListItemSelection, args, DragDropEffects.Copy);
                            this._isDrag = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Arms a drag from the signal list; the shared flag and press point also serve the chart
        /// tree.
        /// </summary>
        private void signalList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._isDrag = true;
            this._dragAndDropStartPosition = e.GetPosition(null);

            signalListItemSelection = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Starts a copy drag of the selected Analysis, with the tree itself as the drag source,
        /// after the same threshold test.
        /// </summary>
        private void analysesList_MouseMove(object sender, MouseEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            if (e.LeftButton != MouseButtonState.Pressed || treeView == null || this.analysesListItemSelection == null)
            {
                return;
            }
            Point position = e.GetPosition(null);
            if (this._isDrag)
            {
                if (Math.Abs(position.X - this._dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - this._dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    Analysis selectedDisplaytModel = treeView.SelectedItem as Analysis;
                    if (selectedDisplaytModel != null)
                    {
                        var args = new DataObject(typeof(Analysis), selectedDisplaytModel);
                        DragDrop.DoDragDrop(treeView, args, DragDropEffects.Copy);
                        this._isDrag = false;
                    }
                }
            }
        }

        /// <summary>
        /// Records the press point and item for a drag from an analyses tree.
        /// </summary>
        private void analysesList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._isDrag = true;
            this._dragAndDropStartPosition = e.GetPosition(null);

            this.analysesListItemSelection = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Completes a drop on the chart tree: it resolves the target list, validates the data,
        /// moves or creates the descriptor, assigns a colour and asks the view model to insert it.
        /// </summary>
        public void chartList_Drop(object sender, DragEventArgs e)
        {
            bool isXAxis = false;
            bool isRemoveFromParent;
            IList target = null;
            var tt = FindVisualParent<TreeViewItem>((UIElement)e.OriginalSource);

            // A drop on a leaf signal counts as a drop on the list that contains it, matching
            // chartList_DragOver.
            if (tt != null && tt.ItemsSource == null)
            {
                tt = FindVisualParent<TreeViewItem>(VisualTreeHelper.GetParent(tt));
            }

            if (tt == null)
            {
                return;
            }

            // The horizontal axis takes different rules: it refuses analysis signals, and anything
            // inserted there is drawn in black.
            if (tt.DataContext is AxisDisplayDescriptor && (tt.DataContext as AxisDisplayDescriptor).Name == "Horizontal")
            {
                isXAxis = true;
            }
            
            if (tt.DataContext is SignalDescriptorsListByChart)
            {
                target = (tt.DataContext as SignalDescriptorsListByChart).SignalDescriptorsList;
            }
            else
            {
                target = tt.ItemsSource as IList;
            }

            // With isdrop true, a new descriptor built from a signal-list item also gets its name
            // updated by the view model before insertion.
            var signalModelToAdd = this.CheckCorrectDragOverAndDrop(target, e.Data, out isRemoveFromParent, true);

            if (null != signalModelToAdd)
            {
                // An analysis signal dropped on the horizontal axis is ignored without any change.
                if (!isXAxis || signalModelToAdd.AnalysisModel == null)
                {
                    // Only a descriptor dragged from the chart is removed from its old list; a
                    // copy from the signal list has no source to change.
                    if (isRemoveFromParent)
                    {
                        IList source = this.parentDragSource.ItemsSource as IList;
                        source.Remove(signalModelToAdd);

                        this.ViewModel.OnSignalDescriptorRemoved(signalModelToAdd, source);

                        // Emptying the horizontal axis puts the time placeholder back, so the axis
                        // still holds an entry.
                        if ((parentDragSource.DataContext is AxisDisplayDescriptor) && (parentDragSource.DataContext as AxisDisplayDescriptor).Name == "Horizontal")
                        {
                            var timeModel = new SignalDisplayDescriptor(Resources.XAXIS_NAME_TIME, "black", LineStyleGallerex.Solid, LineWidth.FourPoints);
                            source.Add(timeModel);
                        }
                    }

                    Color color;
                    // A descriptor linked to recorded display data takes its line colour from that
                    // data; otherwise its HtmlColor string is parsed.
                    if (signalModelToAdd.OriginalSignal != null)
                    {
                        color = ((SignalDisplayData)signalModelToAdd.OriginalSignal).LineColor;
                    }
                    else
                    {
                        ///Check VS Color format that it should be html hex color format #ffffff.
                        uint rgb;
                        // Hex strings such as "#00FF00" parse to 0x00FF00; OR-ing in 0xFF000000
                        // makes the colour opaque, giving 0xFF00FF00. Strings that are not hex
                        // fall back to a named colour.
                        if (uint.TryParse(signalModelToAdd.HtmlColor.TrimStart('#'), NumberStyles.HexNumber, null, out rgb))
                        {
                            color = System.Drawing.Color.FromArgb(unchecked((int)0xFF000000 | (int)rgb));
                        }
                        else
                        {
                            color = System.Drawing.Color.FromName(signalModelToAdd.HtmlColor);
                        }
                    }
                    // A signal leaving the horizontal axis was drawn in black, so forceSelection
                    // makes it take a palette colour instead of keeping black.
                    Color htmlColor = GetFirstAvailableColor(target,color, parentDragSource != null && (parentDragSource.DataContext is AxisDisplayDescriptor) && (parentDragSource.DataContext as AxisDisplayDescriptor).Name == "Horizontal");

                    // Stores the colour's Name; for colours built from ARGB values this is the hex
                    // ARGB text, not a named colour.
                    signalModelToAdd.HtmlColor = htmlColor.Name;

                    if (isXAxis)
                    {
                        signalModelToAdd.HtmlColor = "black";
                        this.ViewModel.InsertXSignalToChart(target, signalModelToAdd);
                    }
                    else
                    {
                        this.ViewModel.InsertYSignalToChart(target, signalModelToAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the descriptor to insert into itemsSource, or null when the drop is not allowed;
        /// isRemoveFromParent reports whether it is an existing chart signal to move rather than a
        /// new one.
        /// </summary>
        private SignalDisplayDescriptor CheckCorrectDragOverAndDrop(IList itemsSource, IDataObject data, out bool isRemoveFromParent, bool isdrop = false)
        {
            isRemoveFromParent = false;
            if (itemsSource == null)
            {
                return null;
            }
            // A chart signal being moved takes priority; a signal-list item is checked only when
            // no display descriptor is present.
            var displayModel = data.GetData(typeof(SignalDisplayDescriptor)) as SignalDisplayDescriptor;
            if (displayModel != null)
            {
                // The view model refuses targets where the signal's analysis conflicts with an FFT
                // analysis in the list; this check runs before CanAddSignal.
                if (this.ViewModel.ContainsFFTAnalysis(itemsSource, displayModel.AnalysisModel))
                {
                    return null;
                }
                if (this.ViewModel.CanAddSignal(displayModel, itemsSource))
                {
                    isRemoveFromParent = true;
                    return displayModel;
                }
            }
            else
            {
                var model = data.GetData(typeof(SignalOriginDescriptor)) as SignalOriginDescriptor;
                if (null == model)
                {
                    return null;
                }
                if (this.ViewModel.ContainsFFTAnalysis(itemsSource, model.AnalysisModel))
                {
                    return null;
                }
                // A new descriptor built on every drag-over call; it takes the first palette
                // colour that the target list does not already use.
                Color defaultColor = GetFirstAvailableColor(itemsSource);
                displayModel = new SignalDisplayDescriptor(model.Name, defaultColor.Name, LineStyleGallerex.Solid, LineWidth.FourPoints);
                displayModel.SignalData = model.SignalData;
                displayModel.AnalysisModel = model.AnalysisModel;
                if (this.ViewModel.CanAddSignal(displayModel, itemsSource))
                {
                    if (isdrop)
                    {
                        // Renaming happens only on the real drop; hover checks therefore leave the
                        // view model's naming untouched.
                        this.ViewModel.UpdateSignalName(displayModel);
                    }
                    return displayModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the first configured signal colour as the preferred default, and keeps it when no
        /// colour in the list is close to it.
        /// </summary>
        private static Color GetFirstAvailableColor(IList source)
        {
            return GetFirstAvailableColor(source, EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[0], false);
        }
                
        /// <summary>
        /// Picks a line colour for a new member of source. The default is kept unless
        /// forceSelection is set or a used colour is near it. Otherwise the first palette colour
        /// not in use is returned, and when all are taken the palette is indexed by source.Count
        /// modulo its length.
        /// </summary>
        private static Color GetFirstAvailableColor(IList source, Color defaultColor, bool forceSelection = false)
        {
            Color color = defaultColor;
            List<System.Windows.Media.Color> usedColors = new List<System.Windows.Media.Color>();
            // Each entry's HtmlColor is either hex text or a colour name; both forms become a WPF
            // colour so they can be compared with the palette.
            foreach (SignalDisplayDescriptor model in source)
            {
                uint rgb;
                System.Windows.Media.Color currentColor;
                ///Check correct color format if it is not taken from system than "#" need to be removed
                if (uint.TryParse(model.HtmlColor.TrimStart('#'), NumberStyles.HexNumber, null, out rgb))
                {
                    // Only the low 24 bits are used and alpha is forced to 255, so "#FF0000" and
                    // "FFFF0000" both read as opaque red.
                    currentColor = System.Windows.Media.Color.FromArgb(255, (byte)((rgb & 0xff0000) >> 16), (byte)((rgb & 0xff00) >> 8), (byte)(rgb & 0xff));
                }
                else
                {
                    Color tempColor = Color.FromName(model.HtmlColor);
                    currentColor = System.Windows.Media.Color.FromArgb(tempColor.A, tempColor.R, tempColor.G, tempColor.B);
                }
                usedColors.Add(currentColor);
            }

            // Closeness is Euclidean distance over A, R, G and B. Example: default (255,255,0,0)
            // against a used (255,250,3,0) gives sqrt(25+9) of about 5.8, which is below 10, so
            // another colour is chosen.
            if (forceSelection || usedColors.Any(t => Math.Sqrt(Math.Pow(t.A - defaultColor.A, 2) + Math.Pow(t.R - defaultColor.R, 2) + Math.Pow(t.G - defaultColor.G, 2) + Math.Pow(t.B - defaultColor.B, 2)) < 10))
            {
                if (EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Any(s => !usedColors.Any(t => System.Windows.Media.Color.AreClose(t, System.Windows.Media.Color.FromArgb(s.A, s.R, s.G, s.B)))))
                {
                    color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.First(s => !usedColors.Any(t => System.Windows.Media.Color.AreClose(t, System.Windows.Media.Color.FromArgb(s.A, s.R, s.G, s.B))));
                    return color;
                }
                // Every palette colour is in use, so the palette cycles; with 8 palette colours
                // and 10 signals in the list, index 10 % 8 = 2 is returned.
                color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[source.Count % EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Count];
            }
            return color;
        }

        /// <summary>
        /// Finds parent control base on current source.
        /// </summary>
        /// <typeparam name="T">Control type</typeparam>
        /// <param name="dependencyObject">Current source</param>
        /// <returns></returns>
        public static T FindVisualParent<T>(DependencyObject dependencyObject) where T : UIElement
        {
            // The start object itself is tested first, so an element that already is a T is
            // returned unchanged; the walk ends with null at the visual root.
            for (DependencyObject current = dependencyObject; current != null; current = VisualTreeHelper.GetParent(current))
            {
                T found = current as T;
                if (found != null)
                    return found;
            }
            return null;
        }

        #endregion//Methods
    }
}
