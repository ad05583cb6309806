using SyreLio.Core.Base;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// State of a linear gauge: its range, fixed when it is made, and the thumb that marks the
    /// current value on it.
    /// </summary>
    public class LinearGaugeViewModel : ObservableObject
    {
        /// <summary>
        /// Thumb position for a value that is no number; it lies below every range, so the thumb
        /// shows on no scale.
        /// </summary>
        public const double IlegalTumbIndex = double.MinValue;

        private double _thumbIndex;

        public LinearGaugeViewModel(double min, double max)
        {
            Minimum = min;
            Maximum = max;
            _thumbIndex = min;
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        /// <summary>
        /// The value the thumb marks. Setting the value it already holds raises nothing.
        /// </summary>
        public double ThumbIndex
        {
            get { return _thumbIndex; }
            set
            {
                if (_thumbIndex != value)
                {
                    _thumbIndex = value;
                    RaisePropertyChanged("ThumbIndex");
                }
            }
        }
    }
}
