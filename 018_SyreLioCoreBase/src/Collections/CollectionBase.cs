/*
 * Abstract strongly typed IList<T> backed by a private List<T>. Add, Insert, Remove, RemoveAt,
 * Clear and the indexer setter each call a before-hook, change the list, then call an after-hook.
 * The hooks are empty virtual methods, so subclasses override them to react to changes or to block
 * one by throwing. Reads, searches and enumeration go straight to the backing list and run no
 * hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.Core.Base.Collections
{
    /// <summary>
    /// Provides the abstract base class for a strongly typed generic collection.
    /// </summary>
    public abstract class CollectionBase<T> : IList<T>
    {
        private readonly System.Collections.Generic.List<T> innerList = new System.Collections.Generic.List<T>();

        /// <summary>
        /// Gives direct access to the backing list; changes made through it skip every hook.
        /// </summary>
        public System.Collections.Generic.List<T> InnerList
        {
            get { return innerList; }
        }

        /// <summary>
        /// Returns the collection itself, so changes made through this property still run the
        /// hooks.
        /// </summary>
        public System.Collections.Generic.IList<T> List
        {
            get { return this; }
        }

        protected virtual void OnClear()
        {
        }

        /// <summary>
        /// Receives a copy of the items as they were before the clear, since the backing list is
        /// already empty.
        /// </summary>
        protected virtual void OnClearComplete(List<T> oldValues)
        {
        }

        protected virtual void OnInsert(int index, T item)
        {
        }

        protected virtual void OnInsertComplete(int index, T item)
        {
        }

        protected virtual void OnRemove(int index, T item)
        {
        }

        protected virtual void OnRemoveComplete(int index, T item)
        {
        }

        protected virtual void OnSet(int index, T oldValue, T newValue)
        {
        }

        protected virtual void OnSetComplete(int index, T oldValue, T newValue)
        {
        }

        public virtual void CopyTo(T[] array, int index)
        {
            innerList.CopyTo(array, index);
        }

        public virtual int Count
        {
            get
            {
                return innerList.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            // Appending means inserting at Count; with three items, the hooks receive index 3.
            var index = Count;
            // If a before-hook throws, the list stays unchanged and the after-hook does not run.
            OnInsert(index, item);
            innerList.Insert(index, item);
            OnInsertComplete(index, item);
        }

        public bool Contains(T item)
        {
            return innerList.Contains(item);
        }

        public void Clear()
        {
            OnClear();

            // The copy is taken before clearing so the after-hook can still see the removed items.
            var oldValues = new List<T>(this);

            innerList.Clear();

            OnClearComplete(oldValues);
        }

        public int IndexOf(T item)
        {
            return innerList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            OnInsert(index, item);
            innerList.Insert(index, item);
            OnInsertComplete(index, item);
        }

        public bool Remove(T item)
        {
            // Only the first equal item is removed; when none is found, the method returns false
            // and runs no hook.
            var index = innerList.IndexOf(item);
            if (index != -1)
            {
                RemoveAtImpl(index);
                return true;
            }

            return false;
        }

        public void RemoveAt(int index)
        {
            RemoveAtImpl(index);
        }

        private void RemoveAtImpl(int index)
        {
            T item;

            // The item is read before the hooks so they can receive it; an out-of-range index
            // throws here, before any hook runs.
            item = innerList[index];

            OnRemove(index, item);
            innerList.RemoveAt(index);
            OnRemoveComplete(index, item);

        }

        public T this[int index]
        {
            get { return Get(index); }
            set { Set(index, value); }
        }

        protected T Get(int index)
        {
            return innerList[index];
        }

        protected void Set(int index, T item)
        {
            var current = default(T);

            // A negative index passes this test and throws on the read below, before OnSet runs.
            if (index < innerList.Count)
            {
                // For index equal to Count, the old value stays default(T); OnSet runs, then the
                // assignment throws, because the List<T> indexer cannot append.
                current = innerList[index];
            }

            OnSet(index, current, item);

            innerList[index] = item;

            OnSetComplete(index, current, item);
        }

        /// <summary>
        /// This is the List&lt;T&gt; enumerator, so changing the collection during a foreach makes
        /// the enumerator throw InvalidOperationException.
        /// </summary>
        public virtual IEnumerator<T> GetEnumerator()
        {
            return innerList.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

    }
}
