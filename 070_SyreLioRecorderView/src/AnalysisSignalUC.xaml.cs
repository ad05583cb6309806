/*
 * A WPF control for filling two signal collections of an AnalysisSignalViewModel, either with Add
 * buttons or by drag and drop. Signals come from one of two sources, picked by the model's
 * ShowAllSignals: when it is false, a flat list bound to AvailableSignals whose entries are
 * AnalyzedSignalDescriptor; when it is true, a tree whose selected item is a SignalSetup.
 * Assigning AnalysisModel sets the DataContext that every handler casts, binds the flat list, and
 * moves the SelectedSignalSetUpChanged subscription to the new model. The mouse-down, mouse-move
 * and mouse-up handlers share the drag fields. DragOver handlers decide whether a drop is
 * accepted, Drop and Click handlers add entries, and every removal ends with setButtonsEnable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyreLio.Core.Base.Elements;
using SyreLio.Recorder.Action;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.View.Behaviors;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using System.Windows.Data;
using DraleLix.GMAS.MMCLibDotNET.Recording;

namespace SyreLio.Recorder.View
{
    /// <summary>
    /// Interaction logic for AnalysisSignalUC.xaml
    /// </summary>
    public partial class AnalysisSignalUC : UserControl
    {

        #region Data Members

        /// <summary>
        /// Mouse position relative to the window root, taken at the last left press on either
        /// source; mouse-move handlers measure drag distance from here.
        /// </summary>
        private Point _dragAndDropStartPosition;
        /// <summary>
        /// Flat-list item under the last press, or null; while null, no drag can start from the
        /// flat list.
        /// </summary>
        private ListBoxItem _analysisListItemSelection;
        /// <summary>
        /// Tree item under the last press, used as the drag source; while null, no drag can start
        /// from the tree.
        /// </summary>
        private TreeViewItem _signalListItemSelection;
        /// <summary>
        /// The model whose SelectedSignalSetUpChanged is currently handled, kept so the handler can
        /// be detached when AnalysisModel changes.
        /// </summary>
        private AnalysisSignalViewModel _analysisVM;
        /// <summary>
        /// Set on every press and cleared on release or after a drag has run; it gates only the
        /// horizontal part of the drag test.
        /// </summary>
        private bool _isDrag;

        #endregion

        #region Construction
        public AnalysisSignalUC()
        {
            InitializeComponent();
            // Passing true for handledEventsToo makes OnMouseUp run even when a child list, tree
            // or button has already handled the release, so drag state is reset after every
            // release.
            AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp), true);
        }

        #endregion 

        #region Properties

        /// <summary>
        /// A write-only trigger: the assigned value is ignored. Any set detaches the handler from
        /// the previous model and attaches it to the current AnalysisModel. If AnalysisModel is now
        /// null, _analysisVM keeps the old reference, and a later -= on it does nothing.
        /// </summary>
        public bool AnalysisModelChanged
        {
            set
            {
                if (_analysisVM != null)
                {
                    _analysisVM.SelectedSignalSetUpChanged -= AnalysisModel_SelectedSignalSetUpChanged;
                }
                if (AnalysisModel != null)
                {
                    _analysisVM = AnalysisModel;
                    AnalysisModel.SelectedSignalSetUpChanged += AnalysisModel_SelectedSignalSetUpChanged;
                }
            }
        }

        public AnalysisSignalViewModel AnalysisModel
        {
            get { return (AnalysisSignalViewModel)GetValue(AnalysisModelProperty); }
            set { SetValue(AnalysisModelProperty, value); }
        }

        public static readonly DependencyProperty AnalysisModelProperty =
            DependencyProperty.Register("AnalysisModel", typeof(AnalysisSignalViewModel), typeof(AnalysisSignalUC),
            new UIPropertyMetadata(null, OnAnalysisModelChanged));

        /// <summary>
        /// Runs on every change of AnalysisModel. DataContext is set before the binding is created
        /// because the "AvailableSignals" path resolves against DataContext; all handlers also cast
        /// DataContext back to the model.
        /// </summary>
        private static void OnAnalysisModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AnalysisSignalUC ctrl = sender as AnalysisSignalUC;
            if (ctrl.AnalysisModel != null)
            {
                ctrl.DataContext = ctrl.AnalysisModel;
                ctrl.signalsListView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("AvailableSignals"));
                // The flat list shows each entry's Name property.
                ctrl.signalsListView.DisplayMemberPath = "Name";
              
            }
            else
            {
                ctrl.DataContext = null;
            }

            // The value true is arbitrary; the setter only re-wires the event subscription.
            ctrl.AnalysisModelChanged = true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The model reports a change of the selected signal, so the Add buttons are re-evaluated.
        /// </summary>
        private void AnalysisModel_SelectedSignalSetUpChanged(object sender, EventArgs e)
        {
            setButtonsEnable();
        }

        /// <summary>
        /// Overload for tree items (SignalSetup), matched by target and variable identity rather
        /// than by reference.
        /// </summary>
        private bool IsCollectionOneContainsItem(SignalSetup signalSetup)
        {
            return IsCollectionContainsSignal(signalSetup, ((AnalysisSignalViewModel)DataContext).CollectionOne);
        }

        /// <summary>
        /// Overload for flat-list entries, which may wrap a SignalSetup or another signal type.
        /// </summary>
        private bool IsCollectionOneContainsItem(AnalyzedSignalDescriptor signalSetup)
        {
            return IsCollectionContainsItem(signalSetup, ((AnalysisSignalViewModel)DataContext).CollectionOne);
        }

        /// <summary>
        /// A descriptor wrapping a SignalSetup uses the target-and-variable rules. Any other signal
        /// matches an entry only when the entries' Signal values compare equal with ==.
        /// </summary>
        private bool IsCollectionContainsItem(AnalyzedSignalDescriptor signalSetup, ObservableCollection<AnalyzedSignalDescriptor> collection)
        {
            var setup = signalSetup.Signal as SignalSetup;

            if (setup != null)
            {
                return IsCollectionContainsSignal(setup, collection);
            }
            else
            {
                foreach (AnalyzedSignalDescriptor signal in collection)
                {
                    if (signal.Signal == signalSetup.Signal)
                    {
                        return true;
                    }
                }
                return false;
            }         
        }

        private bool IsCollectionTwoContainsItem(AnalyzedSignalDescriptor signalSetup)
        {
            return IsCollectionContainsItem(signalSetup, ((AnalysisSignalViewModel)DataContext).CollectionTwo);
        }

        private bool IsCollectionTwoContainsItem(SignalSetup signalSetup)
        {
            return IsCollectionContainsSignal(signalSetup, ((AnalysisSignalViewModel)DataContext).CollectionTwo);
        }

        /// <summary>
        /// Tells whether a signal is already in the collection. Developer signals match by Equals.
        /// Other signals match when an entry's SignalSetup has the same Target and either the same
        /// VariableGallerexPI InOutType and VarOffset or the same MetaData.SignalIndex. So two
        /// distinct SignalSetup objects for the same variable count as duplicates.
        /// </summary>
        private bool IsCollectionContainsSignal(SignalSetup signalSetup, ObservableCollection<AnalyzedSignalDescriptor> collection)
        {
            // A new SignalsUtils is made for each call; developer signals skip the variable
            // comparison below.
            if (new SignalsUtils().IsDeveloperSignal(signalSetup))
            {
                if(collection.Any(x => x.Signal.Equals(signalSetup)))
                {
                    return true;
                }
            }
            else
            {
                foreach (AnalyzedSignalDescriptor signal in collection)
                {
                    object setup = signal.Signal;
                    if (setup is SignalSetup)
                    {
                        // Target is compared with ==, so both setups must refer to a Target that
                        // compares equal that way.
                        if ((setup as SignalSetup).Target == signalSetup.Target)
                        {
                            // Either test marks a duplicate. Example: both setups have the same
                            // Target and non-null PIData read as VariableGallerexPI, with equal
                            // InOutType and VarOffset 12, so they match even if their MetaData
                            // differ. When both PIData are non-null, both are read as
                            // VariableGallerexPI.
                            if ((((setup as SignalSetup).PIData != null && signalSetup.PIData != null) && ((setup as SignalSetup).PIData as VariableGallerexPI).InOutType == (signalSetup.PIData as VariableGallerexPI).InOutType && ((setup as SignalSetup).PIData as VariableGallerexPI).VarOffset == (signalSetup.PIData as VariableGallerexPI).VarOffset)
                                || ((setup as SignalSetup).MetaData != null && signalSetup.MetaData != null && (setup as SignalSetup).MetaData.SignalIndex == signalSetup.MetaData.SignalIndex) )
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clearing both item references stops a later move with the button held from starting a
        /// drag from a stale item.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isDrag = false;
            _analysisListItemSelection = null;
            _signalListItemSelection = null;
        }

        /// <summary>
        /// The ListBoxItem is looked up from the clicked element; a press on empty space or a
        /// scrollbar yields null, so no drag follows.
        /// </summary>
        private void signalsListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDrag = true;
            _dragAndDropStartPosition = e.GetPosition(null);
            _analysisListItemSelection = DragDropTreeViewBehavior.FindVisualParent<ListBoxItem>(e.OriginalSource as DependencyObject);
        }

        private void signalsListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _analysisListItemSelection != null)
            {
                Point currentPosition = e.GetPosition(null);

                // Because && binds tighter than ||, the horizontal distance counts only while
                // _isDrag is set, but a vertical move beyond the system minimum starts a drag on
                // its own. Example: a press at (100,100) followed by a move to (101,140) starts a
                // drag once 40 exceeds the vertical minimum.
                if ((_isDrag && Math.Abs(currentPosition.X - _dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    Math.Abs(currentPosition.Y - _dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The whole multi-selection, not just the pressed item, is sent under the
                    // IList format; DragOver and Drop read it back and cast each entry to
                    // AnalyzedSignalDescriptor.
                    DataObject data = new DataObject(typeof(IList), signalsListView.SelectedItems);
                    // DoDragDrop returns only when the drag ends, so the resets below prevent the
                    // next move from starting a second drag.
                    DragDrop.DoDragDrop(signalsListView, data, DragDropEffects.Copy);
                    _analysisListItemSelection = null;
                    _isDrag = false;
                }
            }
        }

        /// <summary>
        /// Tree counterpart of the flat-list drag: it shares the same threshold test but sends the
        /// tree's single selected SignalSetup.
        /// </summary>
        private void signalList_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            TreeView treeView = sender as TreeView;

            if (e.LeftButton != MouseButtonState.Pressed || treeView == null || _signalListItemSelection == null)
            {
                return;
            }

            Point currentPosition = e.GetPosition(null);

            if ((_isDrag && Math.Abs(currentPosition.X - _dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                Math.Abs(currentPosition.Y - _dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                if (treeView != null && e.LeftButton == MouseButtonState.Pressed)
                {
                    SignalSetup selectedItem = treeView.SelectedItem as SignalSetup;
                    // If the tree's selection is not a SignalSetup, no drag starts and the state
                    // is kept, so each further move tests again.
                    if (selectedItem != null)
                    {
                        // The TreeViewItem is the drag source and the payload uses the SignalSetup
                        // format, which the Drop handlers wrap in a new descriptor.
                        DragDrop.DoDragDrop(_signalListItemSelection, new DataObject(typeof(SignalSetup), selectedItem), DragDropEffects.Copy);
                        _signalListItemSelection = null;
                        _isDrag = false;
                    }
                }
            }
        }

        private void signalList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDrag = true;
            _dragAndDropStartPosition = e.GetPosition(null);
            _signalListItemSelection = DragDropTreeViewBehavior.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Decides the cursor effect for a drop on the first collection; starting from Copy, any
        /// failing rule switches it to None.
        /// </summary>
        private void collectionOneList_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            // A dragged list is refused as a whole if any entry is already present, or if only one
            // signal is allowed and the collection would then hold more than one. A single
            // SignalSetup is refused when the collection already has one, if it is already
            // present, and also when the data holds neither format.
            if (e.Data.GetData(typeof(IList)) != null)
            {
                foreach (AnalyzedSignalDescriptor signal in e.Data.GetData(typeof(IList)) as IList)
                {
                    // Example: with SingleSignalAllowedOnly set and the collection empty, dragging
                    // two entries gives 0 + 2 > 1 and is refused; dragging one is refused only if
                    // it is already present.
                    if ((((AnalysisSignalViewModel)DataContext).SingleSignalAllowedOnly && ((AnalysisSignalViewModel)DataContext).CollectionOne.Count + (e.Data.GetData(typeof(IList)) as IList).Count > 1)
                        || IsCollectionOneContainsItem(signal))
                    {
                        e.Effects = DragDropEffects.None;
                        break;
                    }
                }
            }
            else if ((((AnalysisSignalViewModel)DataContext).SingleSignalAllowedOnly && ((AnalysisSignalViewModel)DataContext).CollectionOne.Count > 0)
                || (e.Data.GetData(typeof(SignalSetup)) == null || IsCollectionOneContainsItem((SignalSetup)e.Data.GetData(typeof(SignalSetup)))))
            {
                e.Effects = DragDropEffects.None;
            }
            // Marking the event handled keeps the effect chosen here from being changed by other
            // handling of the list.
            e.Handled = true;
        }
        
        /// <summary>
        /// Tree data (SignalSetup) is checked first and wrapped in a new descriptor. Flat-list
        /// entries are added as the same descriptor objects taken from the selection.
        /// </summary>
        private void collectionOneList_Drop(object sender, DragEventArgs e)
        {
            var item = e.Data.GetData(typeof(SignalSetup)) as SignalSetup;
            if (item == null)
            {
                if (e.Data.GetData(typeof(IList)) == null)
                {
                    // Neither format is present, so nothing is added and the button state stays as
                    // it was.
                    return;
                }
                foreach (AnalyzedSignalDescriptor signalSetup in e.Data.GetData(typeof(IList)) as IList)
                {
                    ((AnalysisSignalViewModel)DataContext).CollectionOne.Add(signalSetup);
                }

            }
            else
            {
                ((AnalysisSignalViewModel)DataContext).CollectionOne.Add(GetAnalyzedSignalDescriptorForNewSignalSetup(item));
            }         
            // The Add button stays disabled until the next setButtonsEnable call re-evaluates it.
            btnAddToCollectionOne.IsEnabled = false;
        }

        /// <summary>
        /// Builds a fresh SignalSetup that shares Name, MetaData, PIData and Target with the tree
        /// item. Any renaming happens on the copy, so the tree item's own Name is untouched.
        /// </summary>
        private AnalyzedSignalDescriptor GetAnalyzedSignalDescriptorForNewSignalSetup(SignalSetup signalSetup)
        {
            var signal = new SignalSetup
            {
                Name = signalSetup.Name,
                MetaData = signalSetup.MetaData,
                PIData = signalSetup.PIData,
                Target = signalSetup.Target
            };

            SignalSetupBase baseSignal = signal;
            // Maestro targets and Velocity, Current, UvwAnalyzer and Hse targets get a qualified
            // name. Example: target "Axis1" and signal "Pos" give "Axis1.Pos". Other targets keep
            // the plain signal name.
            if (signalSetup.Target.IsMaestro() || signalSetup.Target.TargetType == TargetType.Velocity ||
                signalSetup.Target.TargetType == TargetType.Current || signalSetup.Target.TargetType == TargetType.UvwAnalyzer ||
                signalSetup.Target.TargetType == TargetType.Hse)
            {
                baseSignal.Name = String.Format("{0}.{1}", signalSetup.Target.Name, signalSetup.Name);
            }
            else
            {
                baseSignal.Name = signalSetup.Name;
            }
            // The same name goes on both the descriptor and its signal, and each new entry is
            // created with IsYAxis true.
            return new AnalyzedSignalDescriptor { Name = baseSignal.Name, IsYAxis = true, Signal = baseSignal };          
        }

        /// <summary>
        /// Mirror of the first collection's drop, except that a missing SignalSetup is followed by
        /// reading the IList data without first checking that it exists.
        /// </summary>
        private void collectionTwoList_Drop(object sender, DragEventArgs e)
        {
            var item = e.Data.GetData(typeof(SignalSetup)) as SignalSetup;
            if (item == null)
            {
                foreach (AnalyzedSignalDescriptor signalSetup in e.Data.GetData(typeof(IList)) as IList)
                {
                    ((AnalysisSignalViewModel)DataContext).CollectionTwo.Add(signalSetup);
                }
            }
            else
            {
                ((AnalysisSignalViewModel)DataContext).CollectionTwo.Add(GetAnalyzedSignalDescriptorForNewSignalSetup(item));
            }
            btnAddToCollectionTwo.IsEnabled = false;
        }

        /// <summary>
        /// Same acceptance rules as the first collection. Here the duplicate test comes first in
        /// the ||, so it runs before the single-signal count check.
        /// </summary>
        private void collectionTwoList_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            if (e.Data.GetData(typeof(IList)) != null)
            {
                foreach (AnalyzedSignalDescriptor signal in e.Data.GetData(typeof(IList)) as IList)
                {
                    if (IsCollectionTwoContainsItem(signal) 
                        || (((AnalysisSignalViewModel)DataContext).SingleSignalAllowedOnly && ((AnalysisSignalViewModel)DataContext).CollectionTwo.Count + (e.Data.GetData(typeof(IList)) as IList).Count > 1))
                    {
                        e.Effects = DragDropEffects.None;
                        break;
                    }
                }
            }
            else if ((((AnalysisSignalViewModel)DataContext).SingleSignalAllowedOnly && ((AnalysisSignalViewModel)DataContext).CollectionTwo.Count > 0)
                || (e.Data.GetData(typeof(SignalSetup)) == null || IsCollectionTwoContainsItem((SignalSetup)e.Data.GetData(typeof(SignalSetup)))))
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Delete removes only SelectedItem, even when several entries are selected; the Add
        /// buttons are then recomputed because the collection shrank.
        /// </summary>
        private void collectionOneList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (collectionOneList.SelectedItem != null && e.Key == Key.Delete)
            {
                ((AnalysisSignalViewModel)DataContext).CollectionOne.Remove((AnalyzedSignalDescriptor)collectionOneList.SelectedItem);
                setButtonsEnable();
            }
        }

        /// <summary>
        /// Same as the first list: only SelectedItem is removed, then the Add buttons are
        /// recomputed.
        /// </summary>
        private void collectionTwoList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (collectionTwoList.SelectedItem != null && e.Key == Key.Delete)
            {
                ((AnalysisSignalViewModel)DataContext).CollectionTwo.Remove((AnalyzedSignalDescriptor)collectionTwoList.SelectedItem);
                setButtonsEnable();
            }
        }

        /// <summary>
        /// A change in the flat-list selection can change both the duplicate checks and the
        /// single-signal count checks.
        /// </summary>
        private void signalsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setButtonsEnable();
        }

        /// <summary>
        /// Works out whether each Add button is enabled. Both start enabled unless only one signal
        /// is allowed and that collection is non-empty; each also starts disabled then
        /// when several list entries are selected. Then any selected signal already present
        /// disables the matching button, and an empty selection disables both.
        /// </summary>
        private void setButtonsEnable()
        {
            // Returns early before a model is assigned. Otherwise AnalysisModel and DataContext
            // are the same object, because the property callback assigns one to the other.
            if (DataContext == null)
            {
                return;
            }
            // Example: with SingleSignalAllowedOnly set, CollectionOne empty, ShowAllSignals false
            // and two entries selected, the button starts disabled; with one entry selected, it
            // starts enabled.
            btnAddToCollectionOne.IsEnabled = !AnalysisModel.SingleSignalAllowedOnly || (((AnalysisSignalViewModel)DataContext).CollectionOne.Count == 0 && (AnalysisModel.ShowAllSignals || signalsListView.SelectedItems.Count <= 1));
            btnAddToCollectionTwo.IsEnabled = !AnalysisModel.SingleSignalAllowedOnly || (((AnalysisSignalViewModel)DataContext).CollectionTwo.Count == 0 && (AnalysisModel.ShowAllSignals || signalsListView.SelectedItems.Count <= 1));

            // ShowAllSignals chooses the source: false uses the flat list's multi-selection, true
            // uses the tree's single SignalSetup.
            if (!AnalysisModel.ShowAllSignals)
            {
                foreach (var selectedSignal in signalsListView.SelectedItems)
                {
                    // The IsEnabled test comes first in each check below, so once a button is
                    // disabled, no further duplicate search runs for it.
                    var analyzedSignalDescriptor = selectedSignal as AnalyzedSignalDescriptor;
                    if (btnAddToCollectionOne.IsEnabled && IsCollectionOneContainsItem(analyzedSignalDescriptor))
                    {
                        btnAddToCollectionOne.IsEnabled = false;
                    }
                    if (btnAddToCollectionTwo.IsEnabled && IsCollectionTwoContainsItem(analyzedSignalDescriptor))
                    {
                        btnAddToCollectionTwo.IsEnabled = false;
                    }
                }

                if (signalsListView.SelectedItems.Count == 0)
                {
                    btnAddToCollectionOne.IsEnabled = false;
                    btnAddToCollectionTwo.IsEnabled = false;
                }
            }
            else
            {
               // In tree mode, a selection that is not a SignalSetup counts as no selection.
               var selectedSignal = signalList.SelectedItem as SignalSetup;
               if (selectedSignal == null)
               {
                   btnAddToCollectionOne.IsEnabled = false;
                   btnAddToCollectionTwo.IsEnabled = false;
               }
               else
               {
                   if (btnAddToCollectionOne.IsEnabled && IsCollectionOneContainsItem(selectedSignal))
                   {
                       btnAddToCollectionOne.IsEnabled = false;
                   }
                   if (btnAddToCollectionTwo.IsEnabled && IsCollectionTwoContainsItem(selectedSignal))
                   {
                       btnAddToCollectionTwo.IsEnabled = false;
                   }
               }
            }   
        }
        
        /// <summary>
        /// Adds without its own duplicate or count checks, relying on the button being enabled only
        /// when setButtonsEnable allowed it. In flat-list mode, every selected descriptor is added
        /// as the same object.
        /// </summary>
        private void btnAddToCollectionOne_Click(object sender, RoutedEventArgs e)
        {
            if (!AnalysisModel.ShowAllSignals)
            {
                foreach (var selectedSignal in signalsListView.SelectedItems)
                {
                    ((AnalysisSignalViewModel)DataContext).CollectionOne.Add((AnalyzedSignalDescriptor)selectedSignal);
                }
            }
            else
            {
                // In tree mode, the selected setup is copied and possibly renamed before being
                // added.
                var selectedSignal = signalList.SelectedItem as SignalSetup;
                if (selectedSignal != null)
                {
                    ((AnalysisSignalViewModel)DataContext).CollectionOne.Add(GetAnalyzedSignalDescriptorForNewSignalSetup(selectedSignal));
                }
            }
            // Disabled right after adding, since the signal just added would now count as a
            // duplicate.
            btnAddToCollectionOne.IsEnabled = false;
        }
        
        /// <summary>
        /// Same as the first collection's Add button, targeting CollectionTwo.
        /// </summary>
        private void btnAddToCollectionTwo_Click(object sender, RoutedEventArgs e)
        {
            if (!AnalysisModel.ShowAllSignals)
            {
                foreach (var selectedSignal in signalsListView.SelectedItems)
                {
                    ((AnalysisSignalViewModel)DataContext).CollectionTwo.Add((AnalyzedSignalDescriptor)selectedSignal);
                }
            }
            else
            {
                var selectedSignal = signalList.SelectedItem as SignalSetup;
                if (selectedSignal != null)
                {
                    ((AnalysisSignalViewModel)DataContext).CollectionTwo.Add(GetAnalyzedSignalDescriptorForNewSignalSetup(selectedSignal));
                }
            }
            btnAddToCollectionTwo.IsEnabled = false;
        }
        
        private void btnRemoveFromCollectionTwo_Click(object sender, RoutedEventArgs e)
        {
            // If the list shows this collection, removing an item also drops it from
            // SelectedItems. Walking from the last index keeps the indices still to visit valid.
            for (var i = collectionTwoList.SelectedItems.Count - 1; i >= 0; i--)
            {
                ((AnalysisSignalViewModel)DataContext).CollectionTwo.Remove((AnalyzedSignalDescriptor)collectionTwoList.SelectedItems[i]);
            }
            setButtonsEnable();
        }
        
        /// <summary>
        /// Clearing the collection can re-enable Add, so the buttons are recomputed afterward.
        /// </summary>
        private void btnRemoveAllFromCollectionTwo_Click(object sender, RoutedEventArgs e)
        {
            ((AnalysisSignalViewModel)DataContext).CollectionTwo.Clear();
            setButtonsEnable();
        }
        
        /// <summary>
        /// Same backward removal as for the second collection, for CollectionOne.
        /// </summary>
        private void btnRemoveFromCollectionOne_Click(object sender, RoutedEventArgs e)
        {
            for (var i = collectionOneList.SelectedItems.Count - 1; i >= 0; i--)
            {
                ((AnalysisSignalViewModel)DataContext).CollectionOne.Remove((AnalyzedSignalDescriptor)collectionOneList.SelectedItems[i]);
            }
            setButtonsEnable();
        }
        
        /// <summary>
        /// Empties CollectionOne, then recomputes the buttons so Add can become enabled again.
        /// </summary>
        private void btnRemoveAllFromCollectionOne_Click(object sender, RoutedEventArgs e)
        {
            ((AnalysisSignalViewModel)DataContext).CollectionOne.Clear();
            setButtonsEnable();
        }

        #endregion
    }
}
