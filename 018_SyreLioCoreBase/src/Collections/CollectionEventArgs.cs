/*
 * Event data describing a change to one collection item: the kind of action and the old and new
 * item. The changed variant only reports. The changing variant derives from CancelEventArgs, so it
 * also carries a Cancel flag that handlers can set.
 */
using System;
using System.ComponentModel;


namespace SyreLio.Core.Base.Collections
{
    public class CollectionItemChangedEventArgs<T> : EventArgs
    {
        public CollectionItemAction Action { get; private set; }
        public T OldItem { get; private set; }
        public T NewItem { get; private set; }

        public CollectionItemChangedEventArgs(CollectionItemAction action, T oldItem, T newItem)
        {
            Action = action;
            NewItem = newItem;
            OldItem = oldItem;
        }
    }


    public class CollectionItemChangingEventArgs<T> : CancelEventArgs
    {
        public CollectionItemAction Action { get; private set; }
        public T OldItem { get; private set; }
        public T NewItem { get; private set; }

        
        public CollectionItemChangingEventArgs(CollectionItemAction action, T oldItem, T newItem)
        {
            Action = action;
            NewItem = newItem;
            OldItem = oldItem;
        }

        /// <summary>
        /// Passes the initial Cancel value to CancelEventArgs; the other constructor leaves Cancel
        /// false.
        /// </summary>
        public CollectionItemChangingEventArgs(CollectionItemAction action, T oldItem, T newItem, bool cancel) :base(cancel)
        {
            Action = action;
            NewItem = newItem;
            OldItem = oldItem;
        }
    }
}
