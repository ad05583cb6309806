using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// An item with a check mark, as listed by InputListPanel.
    /// </summary>
    public class CheckedListItem<T> : INotifyPropertyChanged
    {
        private T item;
        private bool isChecked;

        public CheckedListItem(T item, bool isChecked = false)
        {
            this.item = item;
            this.isChecked = isChecked;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Item
        {
            get { return item; }
            set { item = value; OnPropertyChanged("Item"); }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        public override string ToString()
        {
            return item == null ? string.Empty : item.ToString();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A text with a check mark.
    /// </summary>
    public class CheckedString : CheckedListItem<string>
    {
        public CheckedString(string item, bool isChecked = false)
            : base(item, isChecked)
        {
        }
    }

    /// <summary>
    /// The texts and check marks edited by InputListPanel.
    /// </summary>
    public class CheckedStringCollection : ObservableCollection<CheckedString>
    {
        /// <summary>
        /// Gets whether the first entry with that text is checked; false when there is none.
        /// </summary>
        public bool IsChecked(string item)
        {
            var entry = this.FirstOrDefault(x => x.Item == item);
            return entry != null && entry.IsChecked;
        }
    }
}
