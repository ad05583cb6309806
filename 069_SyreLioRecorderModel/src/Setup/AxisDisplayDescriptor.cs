/*
 * Holds one named axis group for a hierarchical display, with a display color and a collection of
 * child items. Name and HtmlColor raise PropertyChanged only when the new value differs from the
 * stored one. Items is a plain property, so replacing it raises no notification.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SyreLio.Recorder.Model.Setup
{
    public class AxisDisplayDescriptor : IHierarchicalItem, INotifyPropertyChanged
    {
        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Callers may assign a collection that is shared with other objects, so changes to it
        /// appear wherever else it is referenced.
        /// </summary>
        public ObservableCollection<IHierarchicalItem> Items { get; set; }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private string _htmlColor;

        public string HtmlColor
        {
            get
            {
                return _htmlColor;
            }
            set
            {
                if (_htmlColor != value)
                {
                    _htmlColor = value;
                    OnPropertyChanged("HtmlColor");
                }
            }
        }
    }
}
