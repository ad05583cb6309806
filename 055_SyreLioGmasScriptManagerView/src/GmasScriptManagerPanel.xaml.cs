/*
 * A WPF panel that connects a script tool model to a command tree, a script grid and a status
 * panel. It turns keys, menu clicks and drag-and-drop gestures into commands that it fetches from
 * CommandRepository by type and executes with the tool model as their parameter. The ToolModel
 * setter is where the wiring happens: it detaches every handler from the old model, attaches them
 * to the new one and sets the data contexts. Several private flags are shared across handlers:
 * _readyToCopy and _readyToMove arm drags, _isEditing blocks row moves during cell edits, and
 * _isFucos gates the Delete key. A drop locates its target row by hit-testing the generated grid
 * rows, and an insert or move position is passed to the commands through ScriptModel.DropRowIndex.
 */
namespace SyreLio.GmasScriptManager.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using SyreLio.Communication.Base;
    using SyreLio.GmasScriptManager.Command;
    using SyreLio.GmasScriptManager.Command.FileCommands;
    using SyreLio.GmasScriptManager.Command.RunCommands;
    using SyreLio.GmasScriptManager.Model;
    using SyreLio.GmasScriptManager.Model.Commands;
    using SyreLio.GmasScriptManager.ViewModel.CommandTree;
    using SyreLio.Tools.Model;
    using SyreLio.Controller.Command;
    using SyreLio.Core.UI.DynamicDialog;

    using Forms = System.Windows.Forms;

    /// <summary>
    /// Interaction logic for GmasScriptManagerPanel.xaml
    /// </summary>
    public partial class GmasScriptManagerPanel : UserControl
    {
        /// <summary>
        /// The tool model this panel drives; each command executed here receives it as its
        /// parameter. It stays null until ToolModel is set with a GmasScriptManagerToolModel, and
        /// most handlers dereference it without a check.
        /// </summary>
        private GmasScriptManagerToolModel _toolModel;
        /// <summary>
        /// True between the grid's BeginningEdit and CellEditEnding. scriptDataGrid_MouseDown reads
        /// it so that a press inside a cell being edited does not arm a row move.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Armed by a press on a tree item only when the tool model has both a script path and a
        /// file name. commandTreeView_MouseMove starts a copy drag only while this is true, and a
        /// mouse up or a finished drag clears it.
        /// </summary>
        private bool _readyToCopy;
        /// <summary>
        /// Armed by a press over a generated grid row outside edit mode. scriptDataGrid_MouseMove
        /// begins a move drag only while this is set, and clears it after the drag or on mouse up.
        /// </summary>
        private bool _readyToMove;
        /// <summary>
        /// Press position relative to the window, from GetPosition(null). Later moves are measured
        /// against it to decide whether the pointer has passed the system drag thresholds.
        /// </summary>
        private Point origPos;
        /// <summary>
        /// Tracks whether the grid has focus; it is set by the grid's GotFocus handler and cleared
        /// by its LostFocus handler. The Delete key deletes script commands only while it is true.
        /// </summary>
        private bool _isFucos = false;

        /// <summary>
        /// Matches the signature of MouseEventArgs.GetPosition and DragEventArgs.GetPosition.
        /// Either method can therefore be passed as a method group, and the row hit test asks for
        /// the pointer position relative to each row it checks.
        /// </summary>
        public delegate Point GetDropPosition(IInputElement element);

        /// <summary>
        /// The tree's DataContext from construction on; it receives the tool model once one is set.
        /// </summary>
        private CommandTreeModel _commandTreeModel = new CommandTreeModel();

        public GmasScriptManagerPanel()
        {
            InitializeComponent();

            // The tree is bound before any tool model exists, so it starts with a tree model that
            // has no tool model yet.
            this.commandTreeView.DataContext = _commandTreeModel;

            // A relay command with no can-execute predicate; it forwards the tab item to
            // RemoveScriptModelExecute.
            this.RemoveScriptModel = new GalaSoft.MvvmLight.Command.RelayCommand<DefualtLoadGmasScriptModel>(this.RemoveScriptModelExecute);

            // Preview handlers run before the DataGrid's own class handler for
            // DataGrid.DeleteCommand. This lets ExecutedRoutedEventHandler replace the grid's
            // built-in row removal.
            CommandManager.AddPreviewExecutedHandler(this.scriptDataGrid, ExecutedRoutedEventHandler);
        }

        /// <summary>
        /// Marks DataGrid.DeleteCommand as handled, so the grid never removes items from its source
        /// itself. The deletion goes through DeleteScriptCommandCommand against the tool model
        /// instead. Every other routed command passes through untouched.
        /// </summary>
        void ExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == DataGrid.DeleteCommand)
            {
                e.Handled = true;
                DeleteScriptCommandCommand cmd = (DeleteScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DeleteScriptCommandCommand));
                cmd.Execute(_toolModel);
            }
        }

        /// <summary>
        /// Keyboard shortcuts for the script runner and for undo/redo. Modifier tests use equality,
        /// so extra modifiers break a match. For example, Ctrl+Alt+F5 reaches the F5 case but
        /// matches none of its inner cases, so nothing runs.
        /// </summary>
        private void GmasScriptManagerPanel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Key.Cancel is the virtual key Windows reports for Ctrl+Break. The pause runs
                // only when exactly Ctrl and Alt are held.
                case Key.Cancel:
                    {
                        if (Keyboard.PrimaryDevice.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control))
                        {
                            ICommand cmd = CommandRepository.Instance.GetCommand(typeof(PauseScriptCommand));
                            cmd.Execute(_toolModel);
                        }
                        break;
                    }
                case Key.F6:
                    {
                        // Before any run command, the runtime model is pointed at the script model
                        // the tool currently holds, so the run acts on the script being edited.
                        _toolModel.RuntimeModel.ScriptModel = _toolModel.ScriptModel;
                        ICommand cmd = CommandRepository.Instance.GetCommand(typeof(RunFromCursorScriptCommand));
                        cmd.Execute(_toolModel);
                        break;
                    }
                case Key.F5:
                    {
                        _toolModel.RuntimeModel.ScriptModel = _toolModel.ScriptModel;

                        ModifierKeys modifiers = Keyboard.PrimaryDevice.Modifiers;
                        // F5 alone runs, Shift+F5 stops and Ctrl+Shift+F5 restarts. Any other
                        // modifier set, such as Ctrl alone, runs nothing, but
                        // RuntimeModel.ScriptModel has already been reassigned above.
                        switch (modifiers)
                        {
                            case ModifierKeys.None:
                                {
                                    ICommand cmd = CommandRepository.Instance.GetCommand(typeof(RunScriptCommand));
                                    cmd.Execute(_toolModel);
                                    break;
                                }

                            case ModifierKeys.Shift:
                                {
                                    ICommand cmd = CommandRepository.Instance.GetCommand(typeof(StopScriptCommand));
                                    cmd.Execute(_toolModel);
                                    break;
                                }

                            case ModifierKeys.Control | ModifierKeys.Shift:
                                {
                                    ICommand cmd = CommandRepository.Instance.GetCommand(typeof(RestartRunScriptCommand));
                                    cmd.Execute(_toolModel);
                                    break;
                                }
                        }

                        break;
                    }
                // With Alt held, or for F10 itself, WPF reports Key.System and puts the real key
                // in SystemKey. That is why F10 is detected here and not with a case Key.F10.
                case Key.System:
                    {
                        if (e.SystemKey != Key.F10)
                            break;

                        _toolModel.RuntimeModel.ScriptModel = _toolModel.ScriptModel;

                        // F10 alone steps one line and Ctrl+F10 runs to the cursor; any other
                        // modifiers do nothing.
                        switch (Keyboard.PrimaryDevice.Modifiers)
                        {
                            case ModifierKeys.None:
                                {
                                    ICommand cmd = CommandRepository.Instance.GetCommand(typeof(StepScriptCommand));
                                    cmd.Execute(_toolModel);
                                    break;
                                }
                            case ModifierKeys.Control:
                                {
                                    ICommand cmd = CommandRepository.Instance.GetCommand(typeof(RunToCursorScriptCommand));
                                    cmd.Execute(_toolModel);
                                    break;
                                }
                        }
                        break;
                    }
                // Ctrl+Z and Ctrl+Y go straight to the current script's undo/redo manager. Unlike
                // the toolbar buttons, these paths do not call commandProprtyGrid.RefreshUI
                // afterwards.
                case Key.Z:
                    {
                        if (Keyboard.PrimaryDevice.Modifiers == ModifierKeys.Control)
                        {
                            _toolModel.ScriptModel.UndoRedoManager.Undo(_toolModel);
                        }
                        break;
                    }
                case Key.Y:
                    {
                        if (Keyboard.PrimaryDevice.Modifiers == ModifierKeys.Control)
                        {
                            _toolModel.ScriptModel.UndoRedoManager.Redo(_toolModel);
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Exposed as IToolModel, but only a GmasScriptManagerToolModel is kept. Every handler in
        /// this panel that uses _toolModel reads the value stored here.
        /// </summary>
        public SyreLio.Tools.Model.IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }

            set
            {
                // Assigning the instance that is already set does nothing, so handlers are never
                // subscribed twice to the same model.
                if (_toolModel != value)
                {
                    if (_toolModel != null)
                    {
                        // Each handler is detached from the outgoing model first. Otherwise that
                        // model would keep a reference to this panel and keep calling into it
                        // after the swap.
                        _toolModel.RuntimeModel.RunningStateChangedEvent -= new GmasScriptRuntimeModel.RunningStateChangedHandler(RuntimeModel_RunningStateChangedEvent);
                        _toolModel.VisibleChanged -= new EventHandler(_toolModel_VisibleChanged);
                        _toolModel.CanDeactivateRunningScript -= new CanDeactivateRunningScriptHandler(this.CanDeactivateRunningScript);
                        _toolModel.VersionChangedEvent -= new EventHandler(_toolModel_VersionChangedEvent);
                        _toolModel.CommunicationChangedEvent -= new EventHandler<CommunicationEventArgs>(_toolModel_CommunicationChangedEvent);
                        _toolModel.StartRunning -= new EventHandler(_toolModel_StartRunning);
                        _toolModel.StopRunning -= new EventHandler(_toolModel_StopRunning);
                    }

                    // The as cast yields null for any other IToolModel. In that case the wiring
                    // below is skipped, and the data contexts keep pointing at the previous model.
                    _toolModel = value as GmasScriptManagerToolModel;

                    if (_toolModel != null)
                    {
                        this.DataContext = _toolModel;

                        gmasStatusPanel.ToolModel = _toolModel.AxesStatusModel;

                        _commandTreeModel.ToolModel = _toolModel;

                        scriptDataGrid.DataContext = _toolModel;

                        gmasStatusPanel.ToolModel = _toolModel.AxesStatusModel;

                        // These subscriptions mirror the removals above one to one. A new event
                        // added here needs a matching removal there.
                        _toolModel.RuntimeModel.RunningStateChangedEvent += new GmasScriptRuntimeModel.RunningStateChangedHandler(RuntimeModel_RunningStateChangedEvent);
                        _toolModel.VisibleChanged += new EventHandler(_toolModel_VisibleChanged);
                        _toolModel.StartRunning += new EventHandler(_toolModel_StartRunning);
                        _toolModel.StopRunning += new EventHandler(_toolModel_StopRunning);
                        _toolModel.VersionChangedEvent += new EventHandler(_toolModel_VersionChangedEvent);
                        _toolModel.CommunicationChangedEvent += new EventHandler<CommunicationEventArgs>(_toolModel_CommunicationChangedEvent);
                        _toolModel.CanDeactivateRunningScript += new CanDeactivateRunningScriptHandler(this.CanDeactivateRunningScript);
                    }

                }
            }
        }

        private void _toolModel_StopRunning(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Moves keyboard focus into the grid when the model raises StartRunning.
        /// </summary>
        private void _toolModel_StartRunning(object sender, EventArgs e)
        {
            scriptDataGrid.Focus();
        }

        void _toolModel_CommunicationChangedEvent(object sender, CommunicationEventArgs e)
        {
            // The work is queued on the panel's dispatcher instead of running inline, so
            // SetGMASCommunication runs on the UI thread whichever thread raised the event, and
            // the raiser does not wait. The lambda reads _toolModel when it runs, so if the model
            // was swapped in the meantime, the new model receives the call.
            Dispatcher.BeginInvoke(new Action(() =>
               {
                   _toolModel.SetGMASCommunication(e.CommunicationEventType);

               }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        void _toolModel_VersionChangedEvent(object sender, EventArgs e)
        {
            // Uses the same queued pattern as the communication handler: SetParameters runs later
            // on the UI thread, on whatever model is set at that time.
            Dispatcher.BeginInvoke(new Action(() =>
               {
                   _toolModel.SetParameters();
               }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Copies the tool model's Visible flag to the multi-axes motion model behind the status
        /// panel. Both casts use as and are followed directly by member access. The status panel's
        /// DataContext must therefore be a GmasMultiAxesMotionToolViewModel whose ToolModel is a
        /// GmasMultiAxesMotionToolModel.
        /// </summary>
        void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            ((this.gmasStatusPanel.DataContext as SyreLio.View.Model.GMAS.GmasMultiAxesMotionToolViewModel).ToolModel as SyreLio.Tools.Model.MultiAxesMotion.GmasMultiAxesMotionToolModel).Visible = _toolModel.Visible;
        }

        /// <summary>
        /// Answers the model's CanDeactivateRunningScript query by asking the user in a Yes/No
        /// message panel. Yes returns true and allows deactivation; any other result returns false.
        /// </summary>
        private bool CanDeactivateRunningScript(object sender, EventArgs e)
        {
            Forms.DialogResult result = MessagePanel.ShowQuestionMessagePanel(SyreLio.GmasScriptManager.View.Properties.Resources.CanDeactivateMessageTitle, SyreLio.GmasScriptManager.View.Properties.Resources.CanDeactivateMessage, Forms.MessageBoxButtons.YesNo);
            if (result == Forms.DialogResult.Yes)
                return true;

            return false;
        }

        /// <summary>
        /// Acts only when called on the UI thread. A call from another thread returns without doing
        /// anything; it is not marshalled.
        /// </summary>
        private void RuntimeModel_RunningStateChangedEvent(GmasScriptRunningState oldState, GmasScriptRunningState newState)
        {
            if (!this.Dispatcher.CheckAccess())
                return;

            // On a change from a stopped state to a running state, keyboard input is kept
            // available to the grid. If nothing has focus, the grid takes focus at once.
            // Otherwise, a one-shot handler is attached to whatever element currently has focus.
            if (GmasScriptRuntimeModel.IsStoppedState(oldState) && GmasScriptRuntimeModel.IsRunningState(newState))
            {
                IInputElement currentFocusElement = Keyboard.FocusedElement;
                if (currentFocusElement != null)
                {
                    currentFocusElement.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(element_LostKeyboardFocus);
                }
                else
                {
                    Keyboard.Focus(this.scriptDataGrid);
                }
            }
        }

        /// <summary>
        /// Removes itself from the element losing focus, so it fires only once per start of a run.
        /// If the script is still running and focus is moving to nothing, or to an element that is
        /// not focusable, focus goes back to the grid. Focus moving to another focusable element is
        /// left alone.
        /// </summary>
        private void element_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            e.OldFocus.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(element_LostKeyboardFocus);

            if (GmasScriptRuntimeModel.IsRunningState(_toolModel.RuntimeModel.RunningState))
            {
                if (e.NewFocus == null || !e.NewFocus.Focusable)
                {
                    Keyboard.Focus(this.scriptDataGrid);
                }
            }
        }


        /// <summary>
        /// Delete while the grid has focus runs DeleteScriptCommandCommand and is marked handled,
        /// so the grid's own Delete handling does not receive the key.
        /// </summary>
        private void scriptDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (_isFucos)
                {
                    e.Handled = true;
                    DeleteScriptCommandCommand cmd = (DeleteScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DeleteScriptCommandCommand));
                    cmd.Execute(_toolModel);
                }
            }
        }

        private void scriptDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            _isEditing = true;
        }

        private void scriptDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            _isEditing = false;
        }

        private void commandTreeViewItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mark that the user is ready to copy from tree to grid if script parameters are valid
            _readyToCopy = !String.IsNullOrEmpty(_toolModel.ScriptFilePath) && !String.IsNullOrEmpty(_toolModel.ScriptFileName);
        }

        /// <summary>
        /// e.OriginalSource is cast directly, so the Selected event must come from a TreeViewItem,
        /// or this throws.
        /// </summary>
        private void commandTreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = (TreeViewItem)e.OriginalSource;
            treeViewItem.BringIntoView();
        }

        /// <summary>
        /// A copy drag needs both a held left button and _readyToCopy. DoDragDrop blocks until the
        /// drop finishes or is cancelled, so the flag is cleared only after the drag ends.
        /// </summary>
        private void commandTreeView_MouseMove(object sender, MouseEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            if (treeView != null)
            {
                // Check if drag from tree to grid was selected
                if (e.LeftButton == MouseButtonState.Pressed && _readyToCopy)
                {
                    CommandTreeNodeModel commandTreeNodeModel = treeView.SelectedItem as CommandTreeNodeModel;
                    if (commandTreeNodeModel != null)
                    {
                        ScriptCommand command = commandTreeNodeModel.Command;
                        if (command != null)
                        {
                            // The payload is keyed by typeof(ScriptCommand), which is the format
                            // the grid and border drop handlers test for.
                            DataObject data = new DataObject(typeof(ScriptCommand), command);
                            DragDrop.DoDragDrop(treeView, data, DragDropEffects.Copy);

                            // ReadyToCopy is set to false in case the user decided not to drop within the grid and releases the mouse button (will cause drag again)
                            _readyToCopy = false;
                        }
                    }
                }
            }
        }

        private void commandTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            // Mark that the user is no longer dragging from tree to grid
            _readyToCopy = false;
        }

        /// <summary>
        /// Arms a row move only when the press lands on a generated row and no cell is being
        /// edited.
        /// </summary>
        private void scriptDataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                // e.GetPosition is passed as a GetDropPosition, so each candidate row is tested
                // against the pointer position relative to itself.
                DataGridRow currentRow = GetDataGridCurrentRow(e.GetPosition);
                if (currentRow != null && !_isEditing)
                {
                    _readyToMove = true;
                    origPos = e.GetPosition(null);
                }
            }
        }

        private void scriptDataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null && _readyToMove)
            {
                ModifierKeys modifiers = Keyboard.PrimaryDevice.Modifiers;
                // Ctrl alone or Shift alone means the user is extending the selection, so no drag
                // starts. Ctrl and Shift held together do not count as selecting.
                bool isSelecting = modifiers == ModifierKeys.Control || modifiers == ModifierKeys.Shift;

                if (!isSelecting && e.LeftButton == MouseButtonState.Pressed)
                {
                    Point currentPos = e.GetPosition(null);

                    // A drag starts only past the system thresholds. If the vertical threshold
                    // were 4 pixels, a press at Y=100 moved to Y=103 would stay a click, and a
                    // move to Y=105 would start the drag.
                    if (Math.Abs(currentPos.Y - origPos.Y) > SystemParameters.MinimumVerticalDragDistance ||
                                Math.Abs(currentPos.X - origPos.X) > SystemParameters.MinimumHorizontalDragDistance)
                    {
                        object selectedItem = dataGrid.SelectedItem;
                        if (selectedItem != null)
                        {
                            DataGridRow selectedRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem);
                            // Only a single selected row can be dragged; with several rows
                            // selected, no drag starts. The drop handler reads the target row's
                            // DataContext, not this payload.
                            if (selectedRow != null && dataGrid.SelectedItems.Count == 1)
                            {
                                DragDrop.DoDragDrop(selectedRow, selectedItem, DragDropEffects.Move);
                                _readyToMove = false;
                            }
                        }
                    }
                }
            }

            // Every mouse move that reaches this handler is marked handled, whether or not a drag
            // started.
            e.Handled = true;
        }

        private void scriptDataGrid_MouseUp(object sender, MouseEventArgs e)
        {
            _readyToMove = false;
        }

        /// <summary>
        /// During a move drag, a pointer that is over no row gets DragDropEffects.None, so the
        /// cursor shows that no drop is possible there. Copy drags from the tree keep their effect
        /// anywhere over the grid.
        /// </summary>
        private void scriptDataGrid_CheckDropTarget(object sender, DragEventArgs e)
        {
            // Check if drag within grid was selected
            if (e.Effects == DragDropEffects.Move)
            {
                DataGridRow currentRow = GetDataGridCurrentRow(e.GetPosition);
                if (currentRow == null)
                {
                    e.Effects = DragDropEffects.None;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Applies the same rule as scriptDataGrid_CheckDropTarget: a move that enters over no row
        /// is refused, and a copy is left as it is.
        /// </summary>
        private void Border_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Effects == DragDropEffects.Move)
            {
                DataGridRow currentRow = GetDataGridCurrentRow(e.GetPosition);
                if (currentRow == null)
                {
                    e.Effects = DragDropEffects.None;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// A copy from the tree is appended to the script when dropped below all rows, and inserted
        /// at the target row otherwise. A move is placed at the target row's command index, and a
        /// move dropped outside every row does nothing.
        /// </summary>
        private void scriptDataGrid_Drop(object sender, DragEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (e.Effects == DragDropEffects.Copy)
            {
                // e.Data is only checked for a ScriptCommand; the dragged command is not passed
                // on. The Add and Insert commands receive only the tool model.
                if (dataGrid != null && e.Data.GetDataPresent(typeof(ScriptCommand)))
                {
                    GmasScriptModel model = _toolModel.ScriptModel;
                    if (model != null)
                    {
                        DataGridRow dataGridRow = GetDataGridCurrentRow(e.GetPosition);
                        if (dataGridRow == null)
                        {
                            AddScriptCommandCommand cmd = (AddScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(AddScriptCommandCommand));
                            cmd.Execute(_toolModel);
                        }
                        else
                        {
                            // The container index equals the row's position in the grid's items;
                            // dropping on the third row, for example, stores 2.
                            _toolModel.ScriptModel.DropRowIndex = (dataGrid.ItemContainerGenerator.IndexFromContainer(dataGridRow));
                            InsertScriptCommandCommand cmd = (InsertScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(InsertScriptCommandCommand));
                            cmd.Execute(_toolModel);
                        }
                    }
                }
            }
            else if (e.Effects == DragDropEffects.Move)
            {
                DataGridRow dataGridRow = GetDataGridCurrentRow(e.GetPosition);
                if (dataGridRow != null)
                {
                    ScriptCommand commandDrop = (ScriptCommand)dataGridRow.DataContext;
                    if (commandDrop != null)
                    {
                        // Here the index comes from CommandList.IndexOf on the target row's
                        // command, not from the container index. IndexOf returns -1 if the command
                        // is not in the list.
                        _toolModel.ScriptModel.DropRowIndex = (_toolModel.ScriptModel.CommandList.IndexOf(commandDrop));
                        MoveToIndexScriptCommandCommand cmd = (MoveToIndexScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(MoveToIndexScriptCommandCommand));
                        cmd.Execute(_toolModel);
                    }
                }
            }
        }

        /// <summary>
        /// A copy drag dropped on a Rectangle sender appends the command to the script. Moves, and
        /// drops on any other sender type, are ignored.
        /// </summary>
        private void Border_Drop(object sender, DragEventArgs e)
        {
            var border = sender as System.Windows.Shapes.Rectangle;
            if (e.Effects == DragDropEffects.Copy && border != null && e.Data.GetDataPresent(typeof(ScriptCommand)))
            {
                GmasScriptModel model = _toolModel.ScriptModel;
                if (model != null)
                {
                    AddScriptCommandCommand cmd = (AddScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(AddScriptCommandCommand));
                    cmd.Execute(_toolModel);
                }
            }
        }

        /// <summary>
        /// GetDescendantBounds gives the row's rendered bounds in the row's own coordinates, and
        /// getPos returns the pointer relative to the same row, so both values share one coordinate
        /// space. For a row 300 by 24, a pointer at (10, 30) relative to the row lies outside it.
        /// </summary>
        private bool IsMouseOnTargetRow(System.Windows.Media.Visual row, GetDropPosition getPos)
        {
            Rect posRow = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(row);
            Point mousePos = getPos((IInputElement)row);
            return posRow.Contains(mousePos);
        }

        /// <summary>
        /// Returns null while the generator is still creating containers, and for an index whose
        /// row has no container, such as a virtualized row that is off screen.
        /// </summary>
        private DataGridRow GetDataGridRow(int index)
        {
            if (scriptDataGrid.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;

            return scriptDataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }

        /// <summary>
        /// Scans every item in order and returns the first realized row under the pointer. It
        /// returns null when no row matches or when the generator is not ready. Each call costs one
        /// hit test per item.
        /// </summary>
        private DataGridRow GetDataGridCurrentRow(GetDropPosition getPos)
        {
            for (int i = 0; i < scriptDataGrid.Items.Count; ++i)
            {
                DataGridRow row = GetDataGridRow(i);
                if (row != null && IsMouseOnTargetRow(row, getPos))
                {
                    return row;
                }
            }
            return null;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Guarded so the call is a no-op when the grid or its second column does not exist
            // yet.
            if (this.scriptDataGrid != null && this.scriptDataGrid.Columns != null && this.scriptDataGrid.Columns.Count > 1)
            {
                this.scriptDataGrid.Columns[1].Visibility = Visibility.Visible;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hides the second column without the null and count checks used in CheckBox_Checked.
            this.scriptDataGrid.Columns[1].Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A tree selection becomes the tool model's AvailableCommand, which a double-click then
        /// adds to the script. Selecting a node that is not a CommandTreeNodeModel leaves the
        /// previous value in place.
        /// </summary>
        private void commandTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CommandTreeNodeModel commandTreeNodeModel = e.NewValue as CommandTreeNodeModel;
            if (commandTreeNodeModel != null)
                _toolModel.AvailableCommand = commandTreeNodeModel.Command;
        }

        /// <summary>
        /// Hands the grid's SelectedItems collection itself to the script model, so the
        /// selection-based commands see the grid's current selection. The newly selected item is
        /// then scrolled into view.
        /// </summary>
        private void scriptDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GmasScriptModel model = _toolModel.ScriptModel;
            if (model != null)
                model.SelectedCommands = scriptDataGrid.SelectedItems;

            if (scriptDataGrid.SelectedItem != null)
                scriptDataGrid.ScrollIntoView(scriptDataGrid.SelectedItem);
        }

        /// <summary>
        /// Context-menu actions map one to one onto repository commands executed with the tool
        /// model.
        /// </summary>
        private void menuDuplicateButton_Click(object source, EventArgs args)
        {
            DuplicateAfterScriptCommandCommand cmd = (DuplicateAfterScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DuplicateAfterScriptCommandCommand));
            cmd.Execute(_toolModel);
        }

        private void menuDuplicateEndButton_Click(object source, EventArgs args)
        {
            DuplicateScriptCommandCommand cmd = (DuplicateScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DuplicateScriptCommandCommand));
            cmd.Execute(_toolModel);
        }

        private void DeleteButton_Click(object source, EventArgs args)
        {
            DeleteScriptCommandCommand cmd = (DeleteScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DeleteScriptCommandCommand));
            cmd.Execute(_toolModel);
        }

        /// <summary>
        /// The run menu items focus the grid before executing. Unlike the F5, F6 and F10 keys, they
        /// do not reassign RuntimeModel.ScriptModel first.
        /// </summary>
        private void menuRunToThisLine_Click(object sender, RoutedEventArgs e)
        {
            scriptDataGrid.Focus();

            ICommand cmd = CommandRepository.Instance.GetCommand(typeof(RunToCursorScriptCommand));
            cmd.Execute(_toolModel);
        }

        private void menuRunFromThisLine_Click(object sender, RoutedEventArgs e)
        {
            scriptDataGrid.Focus();

            ICommand cmd = CommandRepository.Instance.GetCommand(typeof(RunFromCursorScriptCommand));
            cmd.Execute(_toolModel);
        }

        private void menuRunThisLine_Click(object sender, RoutedEventArgs e)
        {
            scriptDataGrid.Focus();

            ICommand cmd = CommandRepository.Instance.GetCommand(typeof(StepScriptCommand));
            cmd.Execute(_toolModel);
        }

        private void menuCommentThisLine_Click(object sender, RoutedEventArgs e)
        {
            ICommand cmd = CommandRepository.Instance.GetCommand(typeof(CommentScriptCommandCommand));
            cmd.Execute(_toolModel);
        }

        private void menuUncommentThisLine_Click(object sender, RoutedEventArgs e)
        {
            ICommand cmd = CommandRepository.Instance.GetCommand(typeof(UnCommentScriptCommandCommand));
            cmd.Execute(_toolModel);
        }

        /// <summary>
        /// Adds command to grid after selection
        /// </summary>
        private void commandTreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Adds the command chosen in the tree, if any. With no AvailableCommand, the
            // double-click does nothing.
            if (_toolModel.AvailableCommand != null)
            {
                AddScriptCommandCommand cmd = (AddScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(AddScriptCommandCommand));
                cmd.Execute(_toolModel);
            }
        }

        /// <summary>
        /// Scrolls by the raw wheel delta in device-independent units: one notch of 120 upward
        /// moves the view 120 units toward the top. Handling the preview event stops the
        /// ScrollViewer's own line-based wheel scrolling from also running.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }


        /// <summary>
        /// Refreshes the property grid after undo so that it shows the restored values of the
        /// command being edited.
        /// </summary>
        private void Button_ClickUndo(object sender, RoutedEventArgs e)
        {
            _toolModel.ScriptModel.UndoRedoManager.Undo(_toolModel);
            commandProprtyGrid.RefreshUI();
        }

        private void Button_ClickRedo(object sender, RoutedEventArgs e)
        {
            _toolModel.ScriptModel.UndoRedoManager.Redo(_toolModel);
            commandProprtyGrid.RefreshUI();
        }

        /// <summary>
        /// Check what tab was selected and change the script model to the new one
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling event, so selection changes inside a tab's content
            // also arrive here with the TabControl as sender. In that case the call is made with
            // the tab that is still selected.
            if (sender is TabControl)
            {
                if (((TabControl)sender).SelectedItem is SyreLio.GmasScriptManager.Model.DefualtLoadGmasScriptModel)
                {
                    if (ToolModel is SyreLio.GmasScriptManager.Model.GmasScriptManagerToolModel)
                    {
                        (ToolModel as SyreLio.GmasScriptManager.Model.GmasScriptManagerToolModel).ChangedGmasScriptModel((SyreLio.GmasScriptManager.Model.DefualtLoadGmasScriptModel)((TabControl)sender).SelectedItem);
                    }
                }
            }
        }
        /// <summary>
        /// Relay command created in the constructor that removes a loaded script tab.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand<DefualtLoadGmasScriptModel> RemoveScriptModel { get; set; }
        /// <summary>
        /// A null parameter is ignored; otherwise the tool model removes that script.
        /// </summary>
        public void RemoveScriptModelExecute(DefualtLoadGmasScriptModel defualtLoadGmasScriptModelToRemove)
        {
            if (defualtLoadGmasScriptModelToRemove != null)
            {
                this._toolModel.RemoveScript(defualtLoadGmasScriptModelToRemove);
            }
        }

        private void scriptDataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            _isFucos = true;
        }

        private void scriptDataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            _isFucos = false;
        }

        /// <summary>
        /// File commands receive this.ToolModel, which is the same instance as _toolModel typed as
        /// IToolModel.
        /// </summary>
        private void NewScriptFile_Click(object sender, RoutedEventArgs e)
        {
            CommandRepository.Instance.GetCommand(typeof(NewScriptFileCommand)).Execute(this.ToolModel);
        }

        private void LoadScriptFile_Click(object sender, RoutedEventArgs e)
        {
            CommandRepository.Instance.GetCommand(typeof(LoadScriptFileCommand)).Execute(this.ToolModel);
        }

        private void SaveScriptFile_Click(object sender, RoutedEventArgs e)
        {
            CommandRepository.Instance.GetCommand(typeof(SaveScriptFileCommand)).Execute(this.ToolModel);
        }

        private void SaveAsScriptFile_Click(object sender, RoutedEventArgs e)
        {
            CommandRepository.Instance.GetCommand(typeof(SaveAsScriptFileCommand)).Execute(this.ToolModel);
        }

        private void DeleteCommand_Click(object sender, RoutedEventArgs e)
        {
            CommandRepository.Instance.GetCommand(typeof(DeleteScriptCommandCommand)).Execute(this.ToolModel);
        }

        private void MoveUpCommand_Click(object sender, RoutedEventArgs e)
        {
            CommandRepository.Instance.GetCommand(typeof(MoveUpScriptCommandCommand)).Execute(this.ToolModel);
        }

        private void MoveDownCommand_Click(object sender, RoutedEventArgs e)
        {
            CommandRepository.Instance.GetCommand(typeof(MoveDownScriptCommandCommand)).Execute(this.ToolModel);
        }

        /// <summary>
        /// A single button toggles between pause and run. While PauseButtonEnabled is true it
        /// pauses; otherwise it runs. Unlike F5, it does not reassign RuntimeModel.ScriptModel
        /// before running.
        /// </summary>
        private void RunScriptFile_Click(object sender, RoutedEventArgs e)
        {
            if (this._toolModel.PauseButtonEnabled)
            {
                CommandRepository.Instance.GetCommand(typeof(PauseScriptCommand)).Execute(this.ToolModel);
            }
            else
            {
                CommandRepository.Instance.GetCommand(typeof(RunScriptCommand)).Execute(this.ToolModel);
            }
        }

        private void StopScriptFile_Click(object sender, RoutedEventArgs e)
        {
            CommandRepository.Instance.GetCommand(typeof(StopScriptCommand)).Execute(this.ToolModel);
        }

        /// <summary>
        /// Opens the tree's search by setting IsSearchOpen on the tree model, which is the tree's
        /// DataContext.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            this._commandTreeModel.IsSearchOpen = true;
        }
    }
}
