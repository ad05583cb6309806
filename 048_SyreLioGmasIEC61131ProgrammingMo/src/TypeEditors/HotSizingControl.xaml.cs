/*
 * A WPF control that sets itself as its own data context, so its XAML binds to the HotSizingItems
 * and Comment properties. Both setters raise PropertyChanged, and the event's add and remove use a
 * compare-and-swap loop to keep subscriptions thread-safe. When the grid's selection changes, the
 * selected item's Description is copied into Comment.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors
{
    public partial class HotSizingControl:UserControl,INotifyPropertyChanged
    {
        #region Constructors
        public HotSizingControl(HotSizingItems items)
        {
            InitializeComponent();
            HotSizingItems = items;
            // Set last, so bindings read the already-assigned HotSizingItems when the context
            // appears. The notification raised above usually has no subscriber yet.
            DataContext =this;
        }
        #endregion
        #region Properties
        private  HotSizingItems _hotSizingItems;
        public HotSizingItems HotSizingItems
        {
            get { return _hotSizingItems; }
            set
            {
                _hotSizingItems  = value;
                OnPropertyChanged("HotSizingItems");
            }
        }
        #endregion

        #region Variables
        private string _comment;
        private PropertyChangedEventHandler _propertyChanged;
        #endregion

        #region Methods

        
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldHandler, curHandler;
                // Combine with a snapshot and store it only if the field still holds that
                // snapshot. If another thread changed the field first, the loop retries, so no
                // subscription is lost.
                do
                {
                    oldHandler = _propertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, oldHandler);
                }
                    while ((object)curHandler != (object)oldHandler);
            }
            remove
            {
                PropertyChangedEventHandler oldHandler, curHandler;
                do
                {
                    oldHandler = _propertyChanged;
                    // Removing the last handler leaves the field null, which OnPropertyChanged
                    // checks for.
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, oldHandler);
                }
                    while ((object)curHandler != (object)oldHandler);
            }
        }

          protected void OnPropertyChanged(string name)
           {
                // The local copy keeps a concurrent removal from nulling the handler between the
                // check and the call.
                PropertyChangedEventHandler handler = _propertyChanged;
                if (handler != null)
                {                
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
        #endregion

        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment=value;
                OnPropertyChanged("Comment");
            }
         }

        private void GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null)
                return;
            // The cast fails if the selected row is not a HotSizingItem. A cleared selection gives
            // null and leaves Comment unchanged.
            var hotSizingItem = (HotSizingItem)grid.SelectedItem;
            if (hotSizingItem == null)
                return;
            Comment = hotSizingItem.Description;
        }

    }
}
