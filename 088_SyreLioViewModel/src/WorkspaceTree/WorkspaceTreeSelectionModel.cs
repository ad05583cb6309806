/*
 * Extends the tree selection model so that selecting workspace tree nodes also selects their
 * targets, in a separate target selection held in _targetSelection. OnSelectionChanged is the
 * bridge: the base class handles each tree change first, and the change is then mirrored onto the
 * target selection as a select, an unselect or a clear. Consumers reach that target selection
 * through GetSelectionModel for TargetModel, or attach and detach handlers on its events through
 * RegisterHandler and UnregisterHandlers. The multi-select flags are copied onto it whenever
 * IsMultiSelect is set, and again each time it is handed out.
 */
using System;
using SyreLio.Core.UI.Selection;
using SyreLio.Core.UI.Tree;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Target.Model;

namespace SyreLio.View.Model.WorkspaceTree
{
    public class WorkspaceTreeSelectionModel : TreeSelectionModel, ISelectionProvider<TargetModel>
    {
        #region Fields

        /// <summary>
        /// Created with the instance and not reassigned here, so every caller of GetSelectionModel
        /// receives this same object and handlers registered on it persist.
        /// </summary>
        private TargetSelectionModel _targetSelection = new TargetSelectionModel();

        #endregion

        #region Events

        // Raised before selection
        public event System.ComponentModel.CancelEventHandler SelectionModelChanging;
        /// <summary>
        /// Exceptions thrown by handlers are caught and discarded, so they never reach the caller,
        /// but handlers after the throwing one in the invocation list do not run.
        /// </summary>
        protected virtual void OnSelectionModelChanging(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.SelectionModelChanging != null)
                {
                    this.SelectionModelChanging(this, e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raised through the same pattern: a null check for no subscribers, and handler exceptions
        /// are discarded.
        /// </summary>
        public event EventHandler SelectionModelChanged;
        protected virtual void OnSelectionModelChanged(EventArgs e)
        {
            try
            {
                if (this.SelectionModelChanged != null)
                {
                    this.SelectionModelChanged(this, e);
                }
            }
            catch { }
        }

        #endregion

        #region ISelectionProvider<TargetModel> Members

        /// <summary>
        /// Only TargetModel is supported; any other type yields null, so callers must check the
        /// result.
        /// </summary>
        public ISelectionModel GetSelectionModel(Type type)
        {
            if (type == typeof(TargetModel))
            {
                // The flags are re-copied on each call because this class has no setter forwarding
                // IsMultiAndSingleSelect, so changes to it reach the target selection only here.
                _targetSelection.IsMultiAndSingleSelect = this.IsMultiAndSingleSelect;
                _targetSelection.IsMultiSelect = this.IsMultiSelect;
                return _targetSelection;
            }
            else
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Subscribes to the target selection's SelectionChanged, not to the tree selection's own
        /// events.
        /// </summary>
        public void RegisterHandler(EventHandler<SelectionChangedEventArgs> selectionChangeHandler)
        {
            if (this._targetSelection != null)
            {
                this._targetSelection.SelectionChanged += selectionChangeHandler;
            }
        }

        /// <summary>
        /// Same as above, but also subscribes to SelectionChanging on the target selection.
        /// </summary>
        public void RegisterHandler(EventHandler<SelectionChangedEventArgs> selectionChangeHandler, EventHandler<SelectionChangingEventArgs> selectionChangingHandler)
        {
            if (this._targetSelection != null)
            {
                this._targetSelection.SelectionChanged += selectionChangeHandler;
                this._targetSelection.SelectionChanging += selectionChangingHandler;
            }
        }


        /// <summary>
        /// Detaches both handlers from the target selection; any exception during removal is caught
        /// and discarded.
        /// </summary>
        public void UnregisterHandlers(EventHandler<SelectionChangedEventArgs> selectionChangeHandler, EventHandler<SelectionChangingEventArgs> selectionChangingHandler)
        {
            if (this._targetSelection != null)
            {
                try
                {
                    this._targetSelection.SelectionChanged -= selectionChangeHandler;
                    this._targetSelection.SelectionChanging -= selectionChangingHandler;
                }
                catch { }
            }
        }

        /// <summary>
        /// Setting the flag updates the base and the target selection together, so both agree on
        /// multi-select mode.
        /// </summary>
        public override bool IsMultiSelect
        {
            get
            {
                return base.IsMultiSelect;
            }

            set
            {
                base.IsMultiSelect = value;
                _targetSelection.IsMultiSelect = value;
            }
        }

        /// <summary>
        /// The base class runs first; a null e.Item means the tree selection was cleared, so every
        /// target is cleared as well.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // No selection 
            if (e.Item == null)
            {
                _targetSelection.Clear();
            }
            else
            {
                // Check if item is a tree node
                if (e.Item is WorkspaceTreeNodeModel)
                {
                    // Only workspace tree nodes carry a Target; other item types, and nodes whose
                    // Target is null, leave the target selection unchanged.
                    var target = ((WorkspaceTreeNodeModel)e.Item).Target;
                    if (target != null)
                    {
                        // Example: selecting node A with target T1 selects T1, and deselecting A
                        // unselects T1; the tree's InMultiSelect context is passed through so both
                        // selections stay in step.
                        if (e.Selected)
                        {
                            _targetSelection.SelectItem(target, true, e.InMultiSelect);
                        }
                        else
                        {
                            _targetSelection.UnselectItem(target, true, e.InMultiSelect);
                        }
                    }
                }
            }
        }       
    }
}
