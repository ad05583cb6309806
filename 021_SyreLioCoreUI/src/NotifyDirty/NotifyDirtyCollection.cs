using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace SyreLio.Core.UI.NotifyDirty
{
    /// <summary>
    /// Observable list that raises DirtyChanged when one of its items raises DirtyChanged and,
    /// while NotifyOnCollectionChanged is true (the default), when items are added, removed,
    /// moved or replaced.
    /// </summary>
    public class NotifyDirtyCollection<T> : ObservableCollection<T>, INotifyDirtyChanged
    {
        public NotifyDirtyCollection()
        {
            NotifyOnCollectionChanged = true;
        }

        public bool NotifyOnCollectionChanged { get; set; }

        public event Action DirtyChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Detach(e.OldItems);
            Attach(e.NewItems);
            base.OnCollectionChanged(e);
            if (NotifyOnCollectionChanged)
            {
                OnDirtyChanged();
            }
        }

        protected override void ClearItems()
        {
            // A reset notice carries no old items, so they are detached here.
            Detach(this);
            base.ClearItems();
        }

        private void Attach(IList items)
        {
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                INotifyDirtyChanged dirtyItem = item as INotifyDirtyChanged;
                if (dirtyItem != null)
                {
                    dirtyItem.DirtyChanged += OnDirtyChanged;
                }
            }
        }

        private void Detach(IList items)
        {
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                INotifyDirtyChanged dirtyItem = item as INotifyDirtyChanged;
                if (dirtyItem != null)
                {
                    dirtyItem.DirtyChanged -= OnDirtyChanged;
                }
            }
        }

        private void OnDirtyChanged()
        {
            if (DirtyChanged != null)
            {
                DirtyChanged();
            }
        }
    }
}
