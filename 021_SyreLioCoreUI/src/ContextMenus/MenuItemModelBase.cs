/*
 * Abstract base for menu item view models, holding visibility, checkable and checked flags and
 * raising PropertyChanged each time one of them is set. Subclasses supply only their kind through
 * MenuItemType.
 */
using System.ComponentModel;

namespace SyreLio.Core.UI.ContextMenus
{
    public abstract class MenuItemModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Read-only and abstract, so each concrete subclass decides its own kind; the base stores
        /// nothing for it.
        /// </summary>
        public abstract MenuItemType MenuItemType { get; }

        /// <summary>
        /// Items start visible; setters here notify on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        bool isVisible = true;

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// If true, this item is sticky
        /// </summary>
        bool isCheckable;

        public bool IsCheckable
        {
            get { return isCheckable; }
            set
            {
                isCheckable = value;
                this.OnPropertyChanged("IsCheckable");
            }
        }

        bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }


        #region INotifyPropertyChanged 
        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
