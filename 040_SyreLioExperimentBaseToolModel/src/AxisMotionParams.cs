/*
 * Holds one axis's motion profile values (acceleration, deceleration, velocity, jerk) plus a
 * boolean IsMcs flag, and reports changes through INotifyPropertyChanged so bound views update.
 * Every setter compares the new value with the stored field and raises PropertyChanged only when
 * they differ, passing the property's name as a string literal.
 */
using System.ComponentModel;


namespace SyreLio.ExperimentBaseTool.Model
{
    public class AxisMotionParams : INotifyPropertyChanged
    {

        #region Fields

        private double acceleration;
        private double deceleration;
        private double velocity;
        private double jerk;
        private bool _isMcs;

        #endregion


        #region Constructors

        /// <summary>
        /// Leaves all four doubles at 0 and IsMcs at false.
        /// </summary>
        public AxisMotionParams() { }

        /// <summary>
        /// Writes the fields directly instead of going through the properties, so no
        /// PropertyChanged is raised during construction; IsMcs keeps its default of false.
        /// </summary>
        public AxisMotionParams(double acceleration, double deceleration, double velocity, double jerk)
        {
            this.acceleration = acceleration;
            this.deceleration = deceleration;
            this.velocity = velocity;
            this.jerk = jerk;
        }

        #endregion


        #region Properties

        public double Acceleration
        {
            get
            {
                return acceleration;
            }
            set
            {
                // The comparison is exact double equality, so a value that differs only in its
                // last bit still counts as a change and notifies.
                if (acceleration != value)
                {
                    acceleration = value;
                    OnPropertyChanged("Acceleration");
                }
            }
        }

        public double Deceleration
        {
            get
            {
                return deceleration;
            }
            set
            {
                if (deceleration != value)
                {
                    deceleration = value;
                    OnPropertyChanged("Deceleration");
                }
            }
        }

        public double Velocity
        {
            get { return velocity; }
            set
            {
                if (velocity != value)
                {
                    velocity = value;
                    OnPropertyChanged("Velocity");
                }
            }
        }

        public double Jerk
        {
            get { return jerk; }
            set
            {
                if (jerk != value)
                {
                    jerk = value;
                    OnPropertyChanged("Jerk");
                }
            }
        }

        public bool IsMcs
        {
            get
            {
                return _isMcs;
            }

            set
            {
                if (_isMcs != value)
                {
                    _isMcs = value;
                    OnPropertyChanged("IsMcs");
                }
            }
        }

        #endregion


        #region INotifyPropertyChanged Implementations

        /// <summary>
        /// With no subscribers this does nothing; the name passed must match a property name
        /// exactly, or bindings to that property will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
