using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// Texts to pick one from, as shown by InputSimpleListPanel; CurrentItem is the picked one.
    /// </summary>
    public class ObservableStringListWithSelection : ObservableCollection<string>
    {
        private string currentItem;

        /// <summary>
        /// Gets or sets the picked text; null when nothing is picked.
        /// </summary>
        public string CurrentItem
        {
            get { return currentItem; }
            set
            {
                currentItem = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CurrentItem"));
            }
        }

        public void AddRange(IEnumerable<string> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Picks the first text, or nothing when the list is empty.
        /// </summary>
        public void FirstAsCurrent()
        {
            CurrentItem = Count > 0 ? this[0] : null;
        }

        /// <summary>
        /// Sorts the texts ordinally; the picked text stays picked.
        /// </summary>
        public void Sort()
        {
            var sorted = this.OrderBy(x => x, StringComparer.Ordinal).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int from = IndexOf(sorted[i], i);
                if (from != i)
                {
                    Move(from, i);
                }
            }
        }

        private int IndexOf(string item, int start)
        {
            for (int i = start; i < Count; i++)
            {
                if (this[i] == item)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
