using System;

namespace SyreLio.Core.Base
{
    /// <summary>
    /// A nullable number that tells of its changes: ValueChanged carries the old value, and
    /// PropertyChanged("Value") lets a bound cell follow it.
    /// </summary>
    public class DoubleValue : ObservableObject
    {
        private double? _value;

        public event EventHandler<DoubleValueChangedEventArgs> ValueChanged;

        public DoubleValue()
        {
        }

        public DoubleValue(double? value)
        {
            _value = value;
        }

        /// <summary>
        /// Setting the value it already holds raises nothing.
        /// </summary>
        public double? Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                {
                    return;
                }

                var oldValue = _value;
                _value = value;
                RaisePropertyChanged("Value");
                var handler = ValueChanged;
                if (handler != null)
                {
                    handler(this, new DoubleValueChangedEventArgs(oldValue));
                }
            }
        }

        /// <summary>
        /// The number as the current culture writes it; empty when there is none.
        /// </summary>
        public override string ToString()
        {
            return _value.HasValue ? _value.Value.ToString() : string.Empty;
        }
    }
}
