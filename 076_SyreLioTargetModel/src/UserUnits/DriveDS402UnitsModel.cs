/*
 * Holds the factors that convert between DS402 drive units and user units for one axis, and
 * decides from them whether an API that uses DS402 units should be used. The three Calculate
 * methods read FC[n] parameters from a SingleAxisTargetModel and build the factors as a chain:
 * position first, then velocity from position, then acceleration from velocity, so callers must
 * run them in that order. Each factor setter and the CanUseDS402Units setter recompute
 * UseDS402Units, which has no public setter. Each change raises PropertyChanged through a handler
 * field that subscribers update without a lock.
 */
using System.ComponentModel;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Target.Model.UserUnits
{
    public class DriveDS402UnitsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, which the custom add and remove accessors replace
        /// atomically.
        /// </summary>
        private PropertyChangedEventHandler m_propertyChanged;
        private bool _canUseDS402Units;
        private bool _useDS402Units;
        private double _positionUnitsFactor;
        private double _velocityUnitsFactor;
        private double _accelerationUnitsFactor;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Combines the new handler into a fresh delegate and stores it only if the field still
            // holds the value that was read. If another thread changed the field in the meantime,
            // CompareExchange returns that newer value and the loop retries on it.
            add
            {
                PropertyChangedEventHandler original, current;
                current = m_propertyChanged;
                do
                {
                    original = current;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref m_propertyChanged, updated, original);
                } while (current != original);
            }
            // Uses the same retry loop as add, with Delegate.Remove. Removing a handler that was
            // never subscribed leaves the list unchanged.
            remove
            {
                PropertyChangedEventHandler original, current;
                current = m_propertyChanged;
                do
                {
                    original = current;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref m_propertyChanged, updated, original);
                } while (current != original);
            }
        }

        /// <summary>
        /// This property indicates whether an API that uses DS402 units can be used (this property needs to indicate an <b>inherent</b> ability)
        /// </summary>
        public bool CanUseDS402Units
        {
            get
            {
                return _canUseDS402Units;
            }
            set
            {
                if (_canUseDS402Units != value)
                {
                    _canUseDS402Units = value;
                    // Runs before this property's own notification, so listeners get any
                    // UseDS402Units event first.
                    CheckUseDS402Units();
                    OnPropertyChanged("CanUseDS402Units");
                }
            }
        }

        /// <summary>
        /// This property indicates if an API that uses DS402 units <b>should</b> be used (this propery only evaluates to true if CanUseDS402Units is true, and it's value is not 'ideal')
        /// </summary>
        public bool UseDS402Units 
        {
            get
            {
                return _useDS402Units;
            }
            // Only CheckUseDS402Units assigns this, which keeps it derived from the other
            // properties.
            private set
            {
                if (_useDS402Units != value)
                {
                    _useDS402Units = value;
                    OnPropertyChanged("UseDS402Units");
                }
            }
        }

        public double PositionUnitsFactor
        {
            get
            {
                return _positionUnitsFactor;
            }
            set
            {
                // An unchanged value raises nothing. A NaN never equals itself, so assigning NaN
                // always notifies.
                if (_positionUnitsFactor != value)
                {
                    _positionUnitsFactor = value;
                    CheckUseDS402Units();
                    OnPropertyChanged("PositionUnitsFactor");
                }
            }
        }

        public double VelocityUnitsFactor
        {
            get
            {
                return _velocityUnitsFactor;
            }
            set
            {
                if (_velocityUnitsFactor != value)
                {
                    _velocityUnitsFactor = value;
                    CheckUseDS402Units();
                    OnPropertyChanged("VelocityUnitsFactor");
                }
            }
        }

        public double AccelerationUnitsFactor
        {
            get
            {
                return _accelerationUnitsFactor;
            }
            set
            {
                if (_accelerationUnitsFactor != value)
                {
                    _accelerationUnitsFactor = value;
                    CheckUseDS402Units();
                    OnPropertyChanged("AccelerationUnitsFactor");
                }
            }
        }

        public void CalculatePositionFactor(SingleAxisTargetModel target)
        {
            //Position Factor = FC8 * FC1 * FC5/ (FC7 * FC2 * FC6)

            System.Collections.Generic.Dictionary<int, double> items = new System.Collections.Generic.Dictionary<int, double>();

            for (int i = 1; i <= 8; i++)
            {
                if (i != 3 && i != 4) //ignore FC3,4 as they are used in both of our factors
                    items[i] = target.GetBestParamValueAsInteger(("FC[" + i + "]"));
            }

            // The FC values are held as doubles, so the division is floating-point. For example,
            // FC8=4, FC1=1000 and FC5=1 over FC7=1, FC2=1 and FC6=1 gives 4000. A zero denominator
            // yields Infinity or NaN rather than an exception.
            PositionUnitsFactor = (items[8] * items[1] * items[5]) / (items[7] * items[2] * items[6]);
        }

        public void CalculateVelocityFactor(SingleAxisTargetModel target)
        {
            //FC4 is used as numerator and FC3 is used as denominator, because we're using helper
            //variable "counts/reference period" rather than rpm.
            double FC3 = target.GetBestParamValueAsInteger("FC[9]");
            double FC4 = target.GetBestParamValueAsInteger("FC[10]");
            // Reads the current PositionUnitsFactor, so CalculatePositionFactor must run first.
            // For example, a position factor of 4000 with FC[10]=60 and FC[9]=1 gives 240000.
            VelocityUnitsFactor = PositionUnitsFactor * (FC4 / FC3);
        }

        public void CalculateAccelerationFactor(SingleAxisTargetModel target)
        {
            double FC11 = target.GetBestParamValueAsInteger("FC[11]");
            double FC12 = target.GetBestParamValueAsInteger("FC[12]");
            // Builds on VelocityUnitsFactor, so CalculateVelocityFactor must run first. Assigning
            // through the setter also re-runs CheckUseDS402Units.
            AccelerationUnitsFactor = VelocityUnitsFactor * (FC12 / FC11);
        }

        private void CheckUseDS402Units()
        {
            // True only when CanUseDS402Units is set and at least one factor differs from 1. For
            // example, factors 1, 1, 1 give false and 4000, 1, 1 give true. The fields start at 0,
            // so before any calculation, setting CanUseDS402Units to true is enough to make this
            // true.
            UseDS402Units = CanUseDS402Units && ((PositionUnitsFactor != 1 || VelocityUnitsFactor != 1 || AccelerationUnitsFactor != 1) ? true : false);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // When no handler is subscribed, nothing is raised.
            if (m_propertyChanged != null)
            {
                m_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
