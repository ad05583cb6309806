/*
 * Holds a plain list of POU instances plus a current selection. Only changes to CurrentItem raise
 * PropertyChanged; adding or removing list entries raises no notification.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class POUInstances : List<IPOUInstance>, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
       #endregion

        public POUInstances()
        {
            // Default... POU container is empty!
            CurrentItem = null;
        }

        public POUInstances(IEnumerable<IPOUInstance> list, IPOUInstance current = null)
        {
            if (list != null)
            {
                foreach (var item in list)
                {
                    Add(item);
                }
            }

            // The current instance is stored as given, without checking that it belongs to the
            // list.
            CurrentItem = current;
        }

        private IPOUInstance currentItem;

        public IPOUInstance CurrentItem
        {
            get { return currentItem; }
            set
            {
                currentItem = value;
                RaisePropertyChanged("CurrentItem");
            }
        }

        public bool FirstAsCurrent()
        {
            try
            {
                // The loop takes the first element and stops. On an empty list CurrentItem keeps
                // its previous value, so the result is true if an earlier selection exists.
                foreach (var item in this)
                {
                    CurrentItem = item;
                    break;
                }

                return (CurrentItem != null);
            }
            catch { return false; }
        }
    }
}
