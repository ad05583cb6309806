using System.ComponentModel;

namespace SyreLio.ErrorMapping.Model.Editing
{
    /// <summary>
    /// One point of an error mapping table: its correction value, whether it exceeds the allowed
    /// error and whether it is a zero padding point that may not be edited.
    /// </summary>
    public class CellData : INotifyPropertyChanged
    {
        private double _value;
        private bool _isError;
        private bool _isZeroPadding;

        public event PropertyChangedEventHandler PropertyChanged;

        public double Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public bool IsError
        {
            get { return _isError; }
            set
            {
                if (_isError != value)
                {
                    _isError = value;
                    OnPropertyChanged("IsError");
                }
            }
        }

        public bool IsZeroPadding
        {
            get { return _isZeroPadding; }
            set
            {
                if (_isZeroPadding != value)
                {
                    _isZeroPadding = value;
                    OnPropertyChanged("IsZeroPadding");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
