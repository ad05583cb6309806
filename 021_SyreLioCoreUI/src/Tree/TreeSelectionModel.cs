/*
 * Tracks tree node selection and a separate current item on top of SelectionModel. Select and
 * unselect requests pass through CanSelectNode. It consults the optional node-type filter first
 * and then raises TreeNodeSelectionChanging so observers can veto; only accepted items reach the
 * base class. The current item lives in _current and changes only through SetCurrentItem, which
 * has its own changing and changed events. Each event raiser swallows handler exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SyreLio.Core.UI.Selection;

namespace SyreLio.Core.UI.Tree
{
    public class TreeSelectionModel : SelectionModel<TreeNodeModel>, ICurrencyProvider<TreeNodeModel>
    {
        protected ITreeNodeSelectionFilter _filter;
        // Let observers know when something is going to be selected/unselected.
        public event EventHandler<TreeNodeModelCancelEventArgs> TreeNodeSelectionChanging;
        protected TreeNodeModel _current;

        #region constructor

        public TreeSelectionModel()
            : base()
        {
        }

        protected override void SelectItemCore(TreeNodeModel item)
        {
            // Null items, the item already held in _item, and items rejected by the filter or by a
            // TreeNodeSelectionChanging handler are ignored and never reach the base selection.
            if (item != null && this._item != item &&this.CanSelectNode( item, true ))
            {
                base.SelectItemCore(item);
            }
        }


        protected override void UnselectItemCore(TreeNodeModel item)
        {
            if (item != null && CanSelectNode( item, false))
            {
                base.UnselectItemCore(item);
            }
        }

        protected override void ClearCore()
        {
            // _item is reset before the base clear. Otherwise a later SelectItemCore call with the
            // previously held node would be skipped by the same-item check.
            this._item = null;
            base.ClearCore();
        }
        #endregion

        #region Properties
        public virtual ITreeNodeSelectionFilter SelectionFilter
        {
            get { return _filter; }
            set { _filter = value; }
        }
        #endregion

        #region Methods
        public virtual bool CanSelectNode(TreeNodeModel node, bool select)
        {
            bool accept = true;
            if (_filter != null)
            {
                // The filter sees only the node type; the other two arguments are null in this
                // call.
                accept = _filter.AcceptSelection(node.NodeType, null, null );
            }
            // A filter rejection returns at once, so TreeNodeSelectionChanging is raised only for
            // nodes the filter accepts. Cancel therefore starts as false and becomes true only if
            // a handler sets it.
            if (!accept)
                return false;

            TreeNodeModelCancelEventArgs e = new TreeNodeModelCancelEventArgs(node, select, !accept);
            this.OnTreeNodeSelectionChanging( e );
            return !e.Cancel;
        }

        public virtual bool CanSelectNode(TreeNodeModel node)
        {
            // This overload raises no event and refuses a node that is the only entry in _items.
            // For example, with _items = {A}, CanSelectNode(A) is false, while CanSelectNode(B)
            // depends only on the filter.
            if (_items.Contains(node) && _items.Count == 1) 
            {
                return false;
            }
            bool accept = true;
            if (_filter != null)
            {
                accept = _filter.AcceptSelection(node.NodeType, null, null); 
            }

            return accept;
        }

        public virtual void ApplySelection( IList<TreeNodeModel> selectedNodes, TreeNodeModel selected )
        {
            // The selection is rebuilt from scratch. It is cleared first; in multi-select modes
            // each listed node is then selected, and selected is applied last. In single-select
            // mode selectedNodes is ignored.
            this.Clear(false);

            if (IsMultiSelect || IsMultiAndSingleSelect)
            {
                if (selectedNodes != null)
                {
                    foreach (TreeNodeModel node in selectedNodes)
                    {
                        this.SelectItem(node, true);
                    }
                }
            }

            this.SelectItem(selected, false);
        }
        
        public void RaisEvent_SavedSelectedTargets_LoadCompleted()
        {
            this.OnSavedSelectedTargets_LoadCompleted(  );
        }

        protected virtual void OnTreeNodeSelectionChanging( TreeNodeModelCancelEventArgs e )
        {

            try
            {
                // A throwing handler is swallowed. Later handlers in the invocation list are not
                // called, and Cancel keeps its current value, so the change proceeds unless an
                // earlier handler cancelled it.
                if (TreeNodeSelectionChanging != null)
                {
                    TreeNodeSelectionChanging(this, e);
                }
            }
            catch
            {
            }
        }

        public event EventHandler SavedSelectedItems_LoadCompleted;

        protected virtual void OnSavedSelectedTargets_LoadCompleted()
        {
            try
            {
                if (SavedSelectedItems_LoadCompleted != null)
                {
                    SavedSelectedItems_LoadCompleted(this, EventArgs.Empty);
                }
            }
            catch
            {
            }
        }
        #endregion

        public TreeNodeModel CurrentItem
        {
            get { return _current; }
        }

        #region ICurrencyProvider Members

        public bool SetCurrentItem(TreeNodeModel item)
        {
            // Setting the same item returns false and raises no events. Otherwise
            // CurrentItemChanging can veto the change, and true is returned only when _current was
            // actually replaced.
            if (_current != item)
            {

                // Handlers receive no reference to the new item, only the chance to cancel;
                // CurrentItem still returns the old item while they run.
                CancelEventArgs e = new CancelEventArgs();
                this.OnCurrentItemChanging( e );
                if (!e.Cancel)
                {
                    _current = item;
                    this.OnCurrentItemChanged( EventArgs.Empty );
                    return true;
                }
            }
            return false;
        }

        public event EventHandler CurrentItemChanged;

        // Raise the CurrentItemChanged event
        protected virtual void OnCurrentItemChanged(EventArgs e)
        {
            try
            {
                if (CurrentItemChanged != null)
                {
                    CurrentItemChanged(this, e);
                }
            }
            catch
            {
            }
        }

        public event CancelEventHandler CurrentItemChanging;

        // Raise the CurrentItemChanging event
        protected virtual void OnCurrentItemChanging(CancelEventArgs e)
        {
            try
            {
                if (CurrentItemChanging != null)
                {
                    CurrentItemChanging(this, e);
                }
            }
            catch
            {
            }
        }

        #endregion
        
        #region ISelectionProvider Members

        /// <summary>
        /// Lets observers cancel an item that is about to be selected in the tree.
        /// The node is marked as selected only when the change was not cancelled.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override bool CanPreviewSelectedItem(TreeNodeModelSelectedChangingEventArgs args)
        {
            // Selected is passed as true because the node is about to be selected.
            TreeNodeModelCancelEventArgs e = new TreeNodeModelCancelEventArgs( args.NewSelectedNode, true);
            this.OnTreeNodeSelectionChanging(e);
            args.Cancel = e.Cancel;

            if(!e.Cancel)
            {
                // The filter is not consulted on this path, so only TreeNodeSelectionChanging
                // handlers can stop the node from being marked selected.
                e.NodeModel.Selected = true;
            }
            // Returns true when the selection was cancelled, matching args.Cancel, and false when
            // it may proceed.
            return args.Cancel;
        }
        #endregion
    }
}
