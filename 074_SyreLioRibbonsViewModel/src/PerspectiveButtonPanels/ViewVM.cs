/*
 * Bindable holder of a tool layout and two image source strings, one small and one large. Each
 * setter stores its value and then raises PropertyChanged with the property name. There is no
 * equality check, so assigning the same value still notifies bound controls.
 */
using System.ComponentModel;
using SyreLio.Core.UI.ToolContainer;


namespace SyreLio.Ribbons.ViewModel.PerspectiveButtonPanels
{
    public class ViewVM : INotifyPropertyChanged
    {
        private ToolLayout _layout;
        public ToolLayout Layout
        {
            get { return _layout; }
            set
            {
                _layout = value;
                OnPropertyChanged("Layout");
            }
        }

        private string _imageSource;
        public string ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        private string _largeImageSource;
        public string LargeImageSource
        {
            get { return _largeImageSource; }
            set
            {
                _largeImageSource = value;
                OnPropertyChanged("LargeImageSource");
            }
        }

        /// <summary>
        /// Public, so a caller can raise a change notification for any property by name without
        /// setting a value.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a bindable property of this class changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
