using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SyreLio.Core.Base.Collections
{
    /// <summary>
    /// List that tells of each change: ItemChanging before it (a handler may set Cancel to stop
    /// it), ItemChanged after it, and Cleared after Clear. Derived lists change the storage
    /// through the *Core methods. Written to XML as one "item" element per entry, each with its
    /// type, as <see cref="SerializableList{T}"/> does.
    /// </summary>
    public class ListWithEvents<T> : IList<T>, IXmlSerializable
    {
        public const string s_Item = "item";

        private readonly List<T> _items = new List<T>();

        public event EventHandler<CollectionItemChangingEventArgs<T>> ItemChanging;

        public event EventHandler<CollectionItemChangedEventArgs<T>> ItemChanged;

        public event EventHandler Cleared;

        /// <summary>
        /// Setting an index raises the Replace action, with the old and new items.
        /// </summary>
        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                T oldItem = _items[index];
                if (!OnItemChanging(CollectionItemAction.Replace, oldItem, value))
                {
                    return;
                }

                SetCore(index, value);
                OnItemChanged(CollectionItemAction.Replace, oldItem, value);
            }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            if (!OnItemChanging(CollectionItemAction.Add, default(T), item))
            {
                return;
            }

            AddCore(item);
            OnItemChanged(CollectionItemAction.Add, default(T), item);
        }

        public void Insert(int index, T item)
        {
            if (!OnItemChanging(CollectionItemAction.Add, default(T), item))
            {
                return;
            }

            InsertCore(index, item);
            OnItemChanged(CollectionItemAction.Add, default(T), item);
        }

        /// <summary>
        /// False, with no event, when the item is not in the list; false too when a handler
        /// cancels.
        /// </summary>
        public bool Remove(T item)
        {
            if (!_items.Contains(item) || !OnItemChanging(CollectionItemAction.Remove, item, default(T)))
            {
                return false;
            }

            bool removed = RemoveCore(item);
            if (removed)
            {
                OnItemChanged(CollectionItemAction.Remove, item, default(T));
            }

            return removed;
        }

        public void RemoveAt(int index)
        {
            T item = _items[index];
            if (!OnItemChanging(CollectionItemAction.Remove, item, default(T)))
            {
                return;
            }

            RemoveAtCore(index);
            OnItemChanged(CollectionItemAction.Remove, item, default(T));
        }

        /// <summary>
        /// Not cancellable; raises Cleared only, even when the list was empty.
        /// </summary>
        public void Clear()
        {
            ClearCore();
            var handler = Cleared;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Exchanges two entries, raising the Swap action with the item at index1 as the old
        /// item and the one at index2 as the new.
        /// </summary>
        public void SwapItems(int index1, int index2)
        {
            T first = _items[index1];
            T second = _items[index2];
            if (!OnItemChanging(CollectionItemAction.Swap, first, second))
            {
                return;
            }

            SetCore(index1, second);
            SetCore(index2, first);
            OnItemChanged(CollectionItemAction.Swap, first, second);
        }

        public bool Contains(T item)
        {
            return _items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return _items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Storage

        protected virtual void AddCore(T item)
        {
            _items.Add(item);
        }

        protected virtual void InsertCore(int index, T item)
        {
            _items.Insert(index, item);
        }

        protected virtual bool RemoveCore(T item)
        {
            return _items.Remove(item);
        }

        protected virtual void RemoveAtCore(int index)
        {
            _items.RemoveAt(index);
        }

        protected virtual void SetCore(int index, T item)
        {
            _items[index] = item;
        }

        protected virtual void ClearCore()
        {
            _items.Clear();
        }

        #endregion

        #region Events

        /// <summary>
        /// Returns false when a handler cancelled the change.
        /// </summary>
        protected virtual bool OnItemChanging(CollectionItemAction action, T oldItem, T newItem)
        {
            var handler = ItemChanging;
            if (handler == null)
            {
                return true;
            }

            var args = new CollectionItemChangingEventArgs<T>(action, oldItem, newItem);
            handler(this, args);
            return !args.Cancel;
        }

        protected virtual void OnItemChanged(CollectionItemAction action, T oldItem, T newItem)
        {
            var handler = ItemChanged;
            if (handler != null)
            {
                handler(this, new CollectionItemChangedEventArgs<T>(action, oldItem, newItem));
            }
        }

        #endregion

        #region IXmlSerializable

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Adds the entries read straight to the storage, with no event and no *Core call; an
        /// entry whose type can't be read is skipped. Reads past the end of the element.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
            {
                return;
            }

            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                object value = XmlSerializerHelper.ReadItem(s_Item, reader, typeof(T));
                if (value is T)
                {
                    _items.Add((T)value);
                }

                reader.MoveToContent();
            }

            reader.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            foreach (T item in _items)
            {
                XmlSerializerHelper.WriteItem(item, s_Item, writer);
            }
        }

        #endregion
    }

    public static class ListWithEventsExtensions
    {
        /// <summary>
        /// Exchanges two entries of any list; a <see cref="ListWithEvents{T}"/> tells of it.
        /// </summary>
        public static void SwapItems<T>(this IList<T> list, int index1, int index2)
        {
            var listWithEvents = list as ListWithEvents<T>;
            if (listWithEvents != null)
            {
                listWithEvents.SwapItems(index1, index2);
                return;
            }

            T first = list[index1];
            list[index1] = list[index2];
            list[index2] = first;
        }
    }
}
