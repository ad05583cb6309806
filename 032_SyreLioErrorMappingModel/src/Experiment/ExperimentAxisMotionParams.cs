using System.ComponentModel;

namespace SyreLio.ErrorMapping.Model.Experiment
{
    /// <summary>
    /// Model for all the important parameters of the axis being measured during experiment
    /// </summary>
    public class ExperimentAxisMotionParams : INotifyPropertyChanged
    {
        private double _acceleration;
        private double _deceleration;
        private double _velocity;
        /// <summary>
        /// Jerk is a float while the other limits are doubles. A double passed in must be cast and
        /// loses precision beyond about seven significant digits.
        /// </summary>
        private float _jerk;
        /// <summary>Raises when property changed</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the acceleration being used in the experiment
        /// </summary>
        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                // The comparison is exact, as in every setter here. NaN never equals itself, so
                // assigning NaN notifies on every set, even when the stored value is already NaN.
                if (_acceleration != value)
                {
                    _acceleration = value;
                    OnPropertyChanged("Acceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the deceleration being used in the experiment
        /// </summary>
        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration != value)
                {
                    _deceleration = value;
                    OnPropertyChanged("Deceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity being used in the experiment
        /// </summary>
        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity != value)
                {
                    _velocity = value;
                    OnPropertyChanged("Velocity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the jerk being used in the experiment
        /// </summary>
        public float Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk != value)
                {
                    _jerk = value;
                    OnPropertyChanged("Jerk");
                }
            }
        }

        /// <summary>
        /// Calls OnPropertyChanged when property is changed
        /// </summary>
        /// <param name="propertyName">Name of changed property</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Being private, this cannot be used by a derived class to raise notifications.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
