using SyreLio.Core.Base;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// State of a linear gauge: its range (given when it is made, then set from saved limits), the
    /// red and yellow borders below and above, and the thumb that marks the current value on it.
    /// </summary>
    public class LinearGaugeViewModel : ObservableObject
    {
        /// <summary>
        /// Thumb position for a value that is no number; it lies below every range, so the thumb
        /// shows on no scale.
        /// </summary>
        public const double IlegalTumbIndex = double.MinValue;

        private double _thumbIndex;
        private double _lowerLimit;
        private double _upperLimit;
        private bool _showLowerLimits;
        private bool _showUpperLimits;
        private double _lowerRedBorder;
        private double _lowerYellowBorder;
        private double _upperRedBorder;
        private double _upperYellowBorder;

        public LinearGaugeViewModel(double min, double max)
        {
            _lowerLimit = min;
            _upperLimit = max;
            _thumbIndex = min;
        }

        public double LowerLimit
        {
            get { return _lowerLimit; }
            set { _lowerLimit = value; RaisePropertyChanged("LowerLimit"); }
        }

        public double UpperLimit
        {
            get { return _upperLimit; }
            set { _upperLimit = value; RaisePropertyChanged("UpperLimit"); }
        }

        public bool ShowLowerLimits
        {
            get { return _showLowerLimits; }
            set { _showLowerLimits = value; RaisePropertyChanged("ShowLowerLimits"); }
        }

        public bool ShowUpperLimits
        {
            get { return _showUpperLimits; }
            set { _showUpperLimits = value; RaisePropertyChanged("ShowUpperLimits"); }
        }

        public double LowerRedBorder
        {
            get { return _lowerRedBorder; }
            set { _lowerRedBorder = value; RaisePropertyChanged("LowerRedBorder"); }
        }

        public double LowerYellowBorder
        {
            get { return _lowerYellowBorder; }
            set { _lowerYellowBorder = value; RaisePropertyChanged("LowerYellowBorder"); }
        }

        public double UpperRedBorder
        {
            get { return _upperRedBorder; }
            set { _upperRedBorder = value; RaisePropertyChanged("UpperRedBorder"); }
        }

        public double UpperYellowBorder
        {
            get { return _upperYellowBorder; }
            set { _upperYellowBorder = value; RaisePropertyChanged("UpperYellowBorder"); }
        }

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
