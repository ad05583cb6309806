using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreLio.Core.UI.Selection
{
    /// <summary>
    /// Holds the selected items of one kind and a current item (SelectedItem).
    /// In single selection a newly selected item replaces the whole selection. When IsMultiSelect
    /// or IsMultiAndSingleSelect is set, items selected "in multi select" join the selection,
    /// while an item selected outside multi select becomes the current item and the others stay.
    /// Every change can be announced by SelectionChanging (cancellable) and SelectionChanged;
    /// Item is null in both when the whole selection is cleared.
    /// </summary>
    public class SelectionModel<T> : ISelectionModel where T : class, ISelectable
    {
        /// <summary>
        /// Current item.
        /// </summary>
        protected T _item;

        /// <summary>
        /// All selected items, in selection order.
        /// </summary>
        protected List<T> _items = new List<T>();

        private SelectionMode _selectionMode = SelectionMode.Single;
        private bool _notify = true;
        private bool _inMultiSelect;

        public SelectionModel()
        {
        }

        /// <summary>
        /// Key under which the selection is saved (see TargetSelection.TargetForSelectionModels).
        /// </summary>
        public string SelectionModelName { get; set; }

        #region ISelectionModel

        public virtual bool IsMultiSelect
        {
            get { return _selectionMode != SelectionMode.Single; }
            set
            {
                if (value != IsMultiSelect)
                {
                    _selectionMode = value ? SelectionMode.MultipleWithCurrent : SelectionMode.Single;
                }
            }
        }

        public virtual bool IsMultiAndSingleSelect { get; set; }

        public SelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set { _selectionMode = value; }
        }

        public T SelectedItem
        {
            get { return _item; }
        }

        ISelectable ISelectionModel.SelectedItem
        {
            get { return _item; }
        }

        public ReadOnlyCollection<T> SelectedItems
        {
            get { return _items.AsReadOnly(); }
        }

        IEnumerable ISelectionModel.SelectedItems
        {
            get { return SelectedItems; }
        }

        public int SelectedItemsCount
        {
            get { return _items.Count; }
        }

        public bool SelectItem(ISelectable item, bool inMultiSelect)
        {
            return SelectItem(item, true, inMultiSelect);
        }

        /// <summary>
        /// A null item clears the selection. Returns whether the item is selected afterwards.
        /// </summary>
        public bool SelectItem(ISelectable item, bool notify, bool inMultiSelect)
        {
            if (item == null)
            {
                return Clear(notify);
            }

            T typedItem = item as T;
            if (typedItem == null)
            {
                return false;
            }

            RunCore(notify, inMultiSelect, () => SelectItemCore(typedItem));
            return _items.Contains(typedItem);
        }

        public bool UnselectItem(ISelectable item, bool inMultiSelect)
        {
            return UnselectItem(item, true, inMultiSelect);
        }

        /// <summary>
        /// Returns whether the item is no longer selected afterwards.
        /// </summary>
        public bool UnselectItem(ISelectable item, bool notify, bool inMultiSelect)
        {
            T typedItem = item as T;
            if (typedItem == null)
            {
                return false;
            }

            RunCore(notify, inMultiSelect, () => UnselectItemCore(typedItem));
            return !_items.Contains(typedItem);
        }

        /// <summary>
        /// Unselects the item as the single selection, with notification.
        /// </summary>
        public bool UnselectItem(ISelectable item)
        {
            return UnselectItem(item, true, false);
        }

        /// <summary>
        /// Removes the item from the multiple selection (its check), with notification.
        /// </summary>
        public bool UncheckItem(ISelectable item)
        {
            return UnselectItem(item, true, true);
        }

        public bool Clear()
        {
            return Clear(true);
        }

        /// <summary>
        /// Returns whether the selection is empty afterwards.
        /// </summary>
        public bool Clear(bool notify)
        {
            RunCore(notify, false, ClearCore);
            return _items.Count == 0 && _item == null;
        }

        public void SelectItems(IList<ISelectable> items)
        {
            SelectItems(items, true);
        }

        public void SelectItems(IList<ISelectable> items, bool notify)
        {
            if (items == null)
            {
                return;
            }

            foreach (ISelectable item in items)
            {
                if (item != null)
                {
                    SelectItem(item, notify, true);
                }
            }
        }

        public bool IsItemSelected(ISelectable item)
        {
            T typedItem = item as T;
            return typedItem != null && _items.Contains(typedItem);
        }

        /// <summary>
        /// Nothing here stops a preview; tree selection models ask their observers.
        /// </summary>
        public virtual bool CanPreviewSelectedItem(Tree.TreeNodeModelSelectedChangingEventArgs args)
        {
            return true;
        }

        public event EventHandler<SelectionChangingEventArgs> SelectionChanging;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        #endregion

        #region Core

        /// <summary>
        /// Adds the item to the selection; outside multi select it becomes the current item, and
        /// in single selection it replaces every other item.
        /// </summary>
        protected virtual void SelectItemCore(T item)
        {
            if (item == null || !RaiseChanging(item, true))
            {
                return;
            }

            if (!IsMultiSelect && !IsMultiAndSingleSelect)
            {
                _items.Clear();
            }

            if (!_items.Contains(item))
            {
                _items.Add(item);
            }

            if (!_inMultiSelect || _item == null || _selectionMode == SelectionMode.MultipleWithCurrent)
            {
                _item = item;
            }

            RaiseChanged(item, true);
        }

        /// <summary>
        /// Removes the item; when it was the current item, the last remaining one becomes current.
        /// </summary>
        protected virtual void UnselectItemCore(T item)
        {
            if (item == null || (!_items.Contains(item) && _item != item) || !RaiseChanging(item, false))
            {
                return;
            }

            _items.Remove(item);
            if (_item == item)
            {
                _item = _items.Count > 0 ? _items[_items.Count - 1] : null;
            }

            RaiseChanged(item, false);
        }

        protected virtual void ClearCore()
        {
            if (!RaiseChanging(null, false))
            {
                return;
            }

            _items.Clear();
            _item = null;
            RaiseChanged(null, false);
        }

        protected virtual void OnSelectionChanging(SelectionChangingEventArgs e)
        {
            EventHandler<SelectionChangingEventArgs> handler = SelectionChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            EventHandler<SelectionChangedEventArgs> handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Runs a core step with the notify and multi-select flags of the current call; the
        /// multi-select flag counts only when the model allows multiple selection.
        /// </summary>
        private void RunCore(bool notify, bool inMultiSelect, Action core)
        {
            bool oldNotify = _notify;
            bool oldInMultiSelect = _inMultiSelect;
            _notify = notify;
            _inMultiSelect = inMultiSelect && (IsMultiSelect || IsMultiAndSingleSelect);
            try
            {
                core();
            }
            finally
            {
                _notify = oldNotify;
                _inMultiSelect = oldInMultiSelect;
            }
        }

        private bool RaiseChanging(T item, bool selected)
        {
            if (!_notify)
            {
                return true;
            }

            SelectionChangingEventArgs e = new SelectionChangingEventArgs(item, selected, _inMultiSelect);
            OnSelectionChanging(e);
            return !e.Cancel;
        }

        private void RaiseChanged(T item, bool selected)
        {
            if (_notify)
            {
                OnSelectionChanged(new SelectionChangedEventArgs(item, selected, _inMultiSelect));
            }
        }
    }
}
