using System;
using System.Collections.Generic;



namespace SyreLio.Core.Base.Collections
{
    /// <summary>
    /// Collection class with events.
    /// </summary>
    /// <typeparam name="T">Items class type.</typeparam>
    public class CollectionWithEvents<T> : CollectionBase<T>
    {
        /// <summary>
        /// Delegate for events handler fired when collection is changed.
        /// </summary>
        /// <param name="collection">Collection.</param>
        /// <param name="index">Location item at.</param>
        /// <param name="item">Item.</param>
        public delegate void CollectionChange(CollectionWithEvents<T> collection, int index, T item);

        /// <summary>
        /// Delegate for events handler fired when collection is cleared.
        /// </summary>
        /// <param name="collection">Collection.</param>
        /// <param name="oldValues">Old collection items.</param>
        public delegate void CollectionClear(CollectionWithEvents<T> collection, List<T> oldValues);

        /// <summary>
        /// Delegate for events handler fired when collection item is setting.
        /// </summary>
        /// <param name="collection">Collection.</param>
        /// <param name="index">Item index.</param>
        /// <param name="oldValue">Old item value.</param>
        /// <param name="newValue">New item value.</param>
        public delegate void CollectionSet(CollectionWithEvents<T> collection, int index, T oldValue, T newValue);

        /// <summary>
        /// Delegate for events handler fired when collection is setting.
        /// </summary>
        /// <param name="collection">Collection.</param>
        /// <param name="item">Item.</param>
        public delegate void CollectionValidate(CollectionWithEvents<T> collection, T item);

        /// <summary>
        /// Method that is fired before clear collection.
        /// </summary>
        public event CollectionClear ClearStart;

        /// <summary>
        /// Method that is fired after clear collection.
        /// </summary>
        public event CollectionClear ClearComplete;

        /// <summary>
        /// Method that is fired before set collection item.
        /// </summary>
        public event CollectionSet SetStart;

        /// <summary>
        /// Method that is fired after set collection item.
        /// </summary>
        public event CollectionSet SetComplete;

        /// <summary>
        /// Method that is fired before insert collection item.
        /// </summary>
        public event CollectionChange InsertStart;

        /// <summary>
        /// Method that is fired after insert collection item.
        /// </summary>
        public event CollectionChange InsertComplete;

        /// <summary>
        /// Method that is fired before remove collection item.
        /// </summary>
        public event CollectionChange RemoveStart;

        /// <summary>
        /// Method that is fired after remove collection item.
        /// </summary>
        public event CollectionChange RemoveComplete;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CollectionWithEvents()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initialValues">Initial collection values.</param>
        protected CollectionWithEvents(IEnumerable<T> initialValues)
        {
            // Initial values are added straight to storage, so no insert events fire for them.
            InnerList.AddRange(initialValues);
        }

        /// <summary>
        /// Method that is fired before clear collection.
        /// </summary>
        protected override void OnClear()
        {
            // Each hook checks its event for null before raising it, so nothing happens when no
            // handler is attached.
            if (ClearStart != null)
            {
                // Builds a second copy, separate from the snapshot passed later to ClearComplete;
                // handlers changing one do not affect the other.
                ClearStart(this, new List<T>(this));
            }
        }

        /// <summary>
        /// Method that is fired after clear collection.
        /// </summary>
        /// <param name="oldValues"></param>
        protected override void OnClearComplete(List<T> oldValues)
        {
            // oldValues is the snapshot made before the clear, so handlers see every removed item
            // even though the list is now empty.
            if (ClearComplete != null)
            {
                ClearComplete(this, oldValues);
            }
        }

        /// <summary>
        /// Method that is fired before insert collection item.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        protected override void OnInsert(int index, T item)
        {
            // Raised before the item is stored; the index is where it will go, equal to Count when
            // appending.
            if (InsertStart != null)
            {
                InsertStart(this, index, item);
            }
        }

        /// <summary>
        /// Method that is fired after insert collection item.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        protected override void OnInsertComplete(int index, T item)
        {
            // By now the item sits at index and items after it have moved up by one.
            if (InsertComplete != null)
            {
                InsertComplete(this, index, item);
            }
        }

        /// <summary>
        /// Method that is fired before remove collection item.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        protected override void OnRemove(int index, T item)
        {
            // The item is still in the list here; an exception from a handler stops the removal.
            if (RemoveStart != null)
            {
                RemoveStart(this, index, item);
            }
        }

        /// <summary>
        /// Method that is fired after remove collection item.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        protected override void OnRemoveComplete(int index, T item)
        {
            // The item is gone; index is where it was, and later items have shifted down by one.
            if (RemoveComplete != null)
            {
                RemoveComplete(this, index, item);
            }
        }

        /// <summary>
        /// Method that is fired before set collection item.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnSet(int index, T oldValue, T newValue)
        {
            // oldValue is default(T) when index was not below Count; the list is not yet changed.
            if (SetStart != null)
            {
                SetStart(this, index, oldValue, newValue);
            }
        }

        /// <summary>
        /// Method that is fired after set collection item.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnSetComplete(int index, T oldValue, T newValue)
        {
            // newValue is now stored at index; oldValue is no longer in that slot.
            if (SetComplete != null)
            {
                SetComplete(this, index, oldValue, newValue);
            }
        }
    }
}
