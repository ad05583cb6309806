/*
 * A bindable item that exposes a text, a name, a color and a checked flag to a WPF view. Each
 * setter stores its value and raises PropertyChanged with the property's name. Setting IsChecked
 * also raises CheckedChangedEvent.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace SyreLio.Tuner.Model.CurrentLoop
{
    public class PlantModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after the PropertyChanged notification for IsChecked, with EventArgs.Empty and
        /// this item as sender.
        /// </summary>
        public event EventHandler CheckedChangedEvent; 

        private string _text;

        public string Text
        {
            get { return _text; }
            set { _text = value; OnPropertyChanges("Text"); }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanges("Name"); }
        }

        private Color _color;

        public Color Color
        {
            get { return _color; }
            set { _color = value; OnPropertyChanges("Color"); }
        }

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            // No equality check is made, so assigning the current value again still raises both
            // events.
            set { _isChecked = value; OnPropertyChanges("IsChecked");
                if (CheckedChangedEvent != null)
                {
                    CheckedChangedEvent(this, EventArgs.Empty);
                }
            }
        }
        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; otherwise passes propertyName through
        /// unchanged.
        /// </summary>
        public void OnPropertyChanges(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
