/*
 * A grouping node for a tree of IChildrenContainer items that holds no data of its own. It always
 * reports that it has children and raises PropertyChanged when its expanded state changes, so a
 * bound view can follow it. Other properties change without notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace SyreLio.Tools.Model
{
    public class HeaderDataUnit : IChildrenContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty list of IChildrenContainer, but the setter accepts any IList, and
        /// replacing it raises no notification.
        /// </summary>
        private IList _children = new List<IChildrenContainer>();
        private bool isExpanded;
        public virtual IList Children
        {
            get { return _children; }
            set { _children = value; }
        }
        public string Name { get; set; }
        public bool HasChildren
        {
            get { return true; }
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
        /// <summary>
        /// Callers can use this to raise notifications for any property name, not just IsExpanded.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
