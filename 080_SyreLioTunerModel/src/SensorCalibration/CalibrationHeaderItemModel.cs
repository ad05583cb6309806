using System.ComponentModel;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace SyreLio.Tuner.Model.SensorCalibration
{
    /// <summary>
    /// This class contains the root node data.
    /// </summary>
    public class CalibrationHeaderItemModel : INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// This member to hold the root node text.
        /// </summary>
        private string _text;

        /// <summary>
        /// Holds the root node fore color.
        /// </summary>
        private Brush _forecolor;
        /// <summary>
        /// This member to hold the child node items.
        /// </summary>
        private ObservableCollection<CalibrationTreeItemModel> _treeItems;
        /// <summary>
        /// This property encapsulates the _text memeber.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                // As with the step model, this string must match the property name exactly or
                // bound headers stay stale.
                OnPropertyChanges("Text");
            }
        }

        /// <summary>
        /// This property encapsulates the _forecolor member. It is get/sets the root node
        /// fore color.
        /// </summary>
        public Brush Color
        {
            get { return _forecolor; }
            set
            {
                _forecolor = value;
                OnPropertyChanges("Color");
            }
        }

        /// <summary>
        /// This property encapsulates the _treeItem member. It is gets/sets the child nodes.
        /// </summary>
        public ObservableCollection<CalibrationTreeItemModel> TreeItems
        {
            // Nothing here creates the collection, so it stays null until a caller assigns one.
            get { return _treeItems; }
            set
            {
                // Only replacing the whole collection raises TreeItems here. Adding or removing
                // child steps is reported by the ObservableCollection itself, not by this event.
                _treeItems = value;
                OnPropertyChanges("TreeItems");
            }
        }
        #endregion

        #region INotify Members

        /// <summary>
        /// This event is an implement the notifying any property is changed 
        /// to UI Component. 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Pubilc Methods

        /// <summary>
        /// This method to notify the any properties get/set new value.
        /// </summary>
        /// <param name="propertyName">
        /// Provide the property name.
        /// </param>
        public void OnPropertyChanges(string propertyName)
        {
            // With no subscribers the event is null, so this guard skips raising it rather than
            // throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
