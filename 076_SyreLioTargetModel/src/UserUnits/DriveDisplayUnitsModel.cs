/*
 * Stores the display unit choices and conversion factors for a drive's position and velocity, and
 * notifies bound listeners when any of them change. Acceleration has no stored value of its own:
 * it reads VelocityUnitsFactor, so the velocity setter raises change events for both names. No
 * setter here triggers a recalculation of any other value. Handlers are added and removed with a
 * lock-free compare-exchange loop.
 */
using System.ComponentModel;

namespace SyreLio.Target.Model.UserUnits
{
    public class DriveDisplayUnitsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Handler list that is changed only through the atomic add and remove accessors below.
        /// </summary>
        private PropertyChangedEventHandler m_propertyChanged;
        private PositionDisplayUnits _positionUnits;
        private VelocityDisplayUnits _velocityUnits;
        private double _positionUnitsFactor;
        private double _velocityUnitsFactor;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Retries the combine until no other thread has replaced the field between the read
            // and the CompareExchange.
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
            remove
            {
                // Mirrors add, but uses Delegate.Remove on each attempt.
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

        public PositionDisplayUnits PositionUnits
        {
            get
            {
                return _positionUnits;
            }
            set
            {
                // Reassigning the current unit sends no event.
                if (_positionUnits != value)
                {
                    _positionUnits = value;
                    OnPropertyChanged("PositionUnits");
                }
            }
        }

        public VelocityDisplayUnits VelocityUnits
        {
            get
            {
                return _velocityUnits;
            }
            set
            {
                if (_velocityUnits != value)
                {
                    _velocityUnits = value;
                    OnPropertyChanged("VelocityUnits");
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
                // A NaN factor never equals the stored value, so assigning NaN raises an event
                // every time.
                if (_positionUnitsFactor != value)
                {
                    _positionUnitsFactor = value;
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
                    OnPropertyChanged("VelocityUnitsFactor");
                    // AccelerationUnitsFactor returns this field, so its listeners are notified
                    // here, after velocity's.
                    OnPropertyChanged("AccelerationUnitsFactor");
                }
            }
        }

        public double AccelerationUnitsFactor
        {
            // Read-only and identical to VelocityUnitsFactor. For example, a velocity factor of
            // 0.5 reads back here as 0.5.
            get { return VelocityUnitsFactor; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the new value is stored without any notification.
            if (m_propertyChanged != null)
            {
                m_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
