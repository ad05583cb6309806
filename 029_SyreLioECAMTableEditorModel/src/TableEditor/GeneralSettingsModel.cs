using System.ComponentModel;

namespace SyreLio.View.Model.TableEditor
{
    /// <summary>
    /// Settings that every table editor shares: the motion limits drawn on its charts. A limit of 0
    /// means no limit. Kept here, below the cam table model and the editors that build on it.
    /// </summary>
    public class GeneralSettingsModel : INotifyPropertyChanged
    {
        private double _maxVelocity;
        private double _maxAcceleration;
        private double _maxJerk;
        private bool _showUpperLimits;

        public double MaxVelocity
        {
            get { return _maxVelocity; }
            set
            {
                if (_maxVelocity != value)
                {
                    _maxVelocity = value;
                    OnPropertyChanged("MaxVelocity");
                }
            }
        }

        public double MaxAcceleration
        {
            get { return _maxAcceleration; }
            set
            {
                if (_maxAcceleration != value)
                {
                    _maxAcceleration = value;
                    OnPropertyChanged("MaxAcceleration");
                }
            }
        }

        public double MaxJerk
        {
            get { return _maxJerk; }
            set
            {
                if (_maxJerk != value)
                {
                    _maxJerk = value;
                    OnPropertyChanged("MaxJerk");
                }
            }
        }

        /// <summary>
        /// Whether the limits are drawn on the charts.
        /// </summary>
        public bool ShowUpperLimits
        {
            get { return _showUpperLimits; }
            set
            {
                if (_showUpperLimits != value)
                {
                    _showUpperLimits = value;
                    OnPropertyChanged("ShowUpperLimits");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
