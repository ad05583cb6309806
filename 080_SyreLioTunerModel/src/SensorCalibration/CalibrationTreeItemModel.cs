using System.Windows.Forms;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace SyreLio.Tuner.Model.SensorCalibration
{
    #region CalibrationTree Class
    /// <summary>
    /// This class contains the node data
    /// 
    /// </summary>
    public class CalibrationTreeItemModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the text of the node.
        /// </summary>
        private string _text;


        /// <summary>
        /// Holds whether or not node is selected.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Holds node forecolor.
        /// </summary>
        private Brush _forecolor;

        #region Public Properties

        /// <summary>
        /// This property encapsulates the _text member. It is get/set the value of the text.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                // The string must match the property name exactly, because a bound view refreshes
                // only on that name. Renaming Text without changing this string leaves the view
                // stale.
                OnPropertyChanges("Text");
            }
        }

        /// <summary>
        /// This property encapsulates the _isSelected member. It is get/set the value of the node
        /// if true node should be selected.  otherwise it is not.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // There is no equality check, so every assignment raises the event, even when the
                // value is unchanged.
                _isSelected = value;
                OnPropertyChanges("IsSelected");
            }
        }
        /// <summary>
        /// This property encapsulates the _forecolor member. It is gets/sets the node forecolor.
        /// </summary>
        public Brush Color
        {
            get { return _forecolor; }
            set
            {
                // A null Brush is stored and announced like any other value.
                _forecolor = value;
                OnPropertyChanges("Color");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// This property changed event is an implement of the notifying the property is change.
        /// </summary> 
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Methos

        /// <summary>
        /// This method to notify the any properties get/set new value.
        /// </summary>
        /// <param name="propertyName">
        /// Provide the property name.
        /// </param>
        public void OnPropertyChanges(string propertyName)
        {
            // With no subscribers the event field is null, and invoking it would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    #endregion
}
