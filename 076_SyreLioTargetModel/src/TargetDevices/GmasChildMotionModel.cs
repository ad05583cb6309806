using System.ComponentModel;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Target.Model.TargetDevices
{
    /// <summary>
    /// Holds the motion and homing settings for one axis or axis group so screens can bind to them.
    /// Each property raises PropertyChanged with its own name. Values are stored as given with no
    /// range checks, so speeds, limits and times can be zero, or negative where the type allows.
    /// </summary>
    public class GmasChildMotionModel : INotifyPropertyChanged
    {
        private bool _isGroup;
        /// <summary>
        /// This starts as true, so a new instance reports JoggingRunHeld as true even if
        /// SetDefaultParameters assigns nothing.
        /// </summary>
        private bool _joggingRunHeld = true;
        private OPM402 _motionMode;
        /// <summary>
        /// This is the backing field for Speed. The property name drops "jogging", so the
        /// notification string is "Speed".
        /// </summary>
        private float _joggingSpeed;
        private uint _dwellTime;
        private float _acceleration;
        private float _deceleration;
        private float _stopDeceleration;
        private float _jerk;
        private MC_DIRECTION_ENUM _direction;
        private MC_FILTER_BUFFERED_MODE_ENUM _bufferedMode;
        private double _homePosition;
        /// <summary>
        /// SetPosition is an int, while HomePosition is a double, so fractional values entered here
        /// are rejected by binding conversion.
        /// </summary>
        private int _setPosition;
        private MC_HOME_DIRECTION_ENUM _homingDirection;
        private MMC_HOME_MODE_ENUM _homingMode;
        /// <summary>
        /// This starts explicitly at HomingMethod1. The other enum fields start at their enum's
        /// zero value until a subclass sets them.
        /// </summary>
        private HomingMethodEnum _homingMethod = HomingMethodEnum.HomingMethod1;
        private MC_SWITCH_MODE_ENUM _switchMode;
        private int _limitDistance;
        private float _limitTorque;
        private int _limitTime;
        private int _detectionTimeLimit;
        private double _detectionVelocityLimit;
        /// <summary>
        /// VelocityHigh and VelocityLow are unsigned, unlike the float HomeVelocity. A bound text
        /// that is negative fails WPF conversion before it reaches the setter.
        /// </summary>
        private uint _velocityHigh;
        private uint _velocityLow;
        private float _homeAcceleration;
        private MC_FILTER_BUFFERED_MODE_ENUM _homeBufferedMode;
        private float _homeVelocity;
        private PROFILER_TYPE _profilerMode;

        public GmasChildMotionModel()
        {
            // This is a virtual call from the constructor. An override runs after the base and
            // derived field initializers but before the derived constructor body, so it must not
            // depend on anything that body assigns. No handler can be attached yet, so any
            // property set here raises an event that nobody receives.
            SetDefaultParameters();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [jogging positive move held].
        /// </summary>
        /// <value>
        /// <c>true</c> if [jogging positive held]; otherwise, <c>false</c>.
        /// </value>
        public bool JoggingRunHeld
        {
            get
            {
                return _joggingRunHeld;
            }
            // Unlike most setters in this class, this one raises the event on every assignment,
            // even when the value is unchanged.
            set
            {
                _joggingRunHeld = value;
                NotifyPropertyChanged("JoggingRunHeld");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is group.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is group; otherwise, <c>false</c>.
        /// </value>
        public bool IsGroup
        {

            get
            {
                return _isGroup;
            }
            // This setter raises the event on every assignment, even when IsGroup keeps the same
            // value.
            set
            {
                _isGroup = value;
                NotifyPropertyChanged("IsGroup");
            }
        }

        /// <summary>
        /// Gets or sets the motion mode.
        /// </summary>
        /// <value>
        /// The motion mode.
        /// </value>
        public OPM402 MotionMode
        {

            get
            {
                return _motionMode;
            }
            // This setter raises the event on every assignment, even when the same mode is set
            // again.
            set
            {
                _motionMode = value;
                NotifyPropertyChanged("MotionMode");
            }
        }

        /// <summary>
        /// Gets or sets the speed.
        /// </summary>
        /// <value>
        /// The speed.
        /// </value>
        public float Speed
        {

            get
            {
                return _joggingSpeed;
            }
            set
            {
                // This is a float comparison. Assigning NaN always counts as a change and raises
                // the event, because NaN never equals itself. Switching between 0.0 and -0.0
                // counts as no change and raises nothing.
                if (_joggingSpeed != value)
                {
                    _joggingSpeed = value;
                    NotifyPropertyChanged("Speed");
                }
            }
        }

        /// <summary>
        /// Gets or sets the dwell time.
        /// </summary>
        /// <value>
        /// The dwell time.
        /// </value>
        public uint DwellTime
        {

            get
            {
                return _dwellTime;
            }
            set
            {
                // The event is raised only when the value actually changes, so setting the same
                // dwell time again sends nothing.
                if (_dwellTime != value)
                {
                    _dwellTime = value;
                    NotifyPropertyChanged("DwellTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the acceleration.
        /// </summary>
        /// <value>
        /// The acceleration.
        /// </value>
        public float Acceleration
        {

            get
            {
                return _acceleration;
            }
            set
            {
                if (_acceleration != value)
                {
                    _acceleration = value;
                    NotifyPropertyChanged("Acceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the deceleration.
        /// </summary>
        /// <value>
        /// The deceleration.
        /// </value>
        public float Deceleration
        {

            get
            {
                return _deceleration;
            }
            set
            {
                if (_deceleration != value)
                {
                    _deceleration = value;
                    NotifyPropertyChanged("Deceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the stop deceleration.
        /// </summary>
        /// <value>
        /// The stop deceleration.
        /// </value>
        public float StopDeceleration
        {

            get
            {
                return _stopDeceleration;
            }
            set
            {
                if (_stopDeceleration != value)
                {
                    _stopDeceleration = value;
                    NotifyPropertyChanged("StopDeceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the jerk.
        /// </summary>
        /// <value>
        /// The jerk.
        /// </value>
        public float Jerk
        {

            get
            {
                return _jerk;
            }
            set
            {
                if (_jerk != value)
                {
                    _jerk = value;
                    NotifyPropertyChanged("Jerk");
                }
            }
        }

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>
        /// The direction.
        /// </value>
        public MC_DIRECTION_ENUM Direction
        {

            get
            {
                return _direction;
            }
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    NotifyPropertyChanged("Direction");
                }
            }
        }


        /// <summary>
        /// Gets or sets the buffered mode.
        /// </summary>
        /// <value>
        /// The buffered mode.
        /// </value>
        public MC_FILTER_BUFFERED_MODE_ENUM BufferedMode
        {

            get
            {
                return _bufferedMode;
            }
            set
            {
                if (_bufferedMode != value)
                {
                    _bufferedMode = value;
                    NotifyPropertyChanged("BufferedMode");
                }
            }
        }


        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public double HomePosition
        {
            get
            {
                return _homePosition;
            }
            set
            {
                // This double comparison behaves the same way: NaN always raises the event, and
                // 0.0 versus -0.0 does not.
                if (_homePosition != value)
                {
                    _homePosition = value;
                    NotifyPropertyChanged("HomePosition");
                }
            }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public int SetPosition
        {
            get
            {
                return _setPosition;
            }
            set
            {
                if (_setPosition != value)
                {
                    _setPosition = value;
                    NotifyPropertyChanged("SetPosition");
                }
            }
        }


        /// <summary>
        /// Gets or sets the homing direction.
        /// </summary>
        /// <value>
        /// The homing direction.
        /// </value>
        public MC_HOME_DIRECTION_ENUM HomingDirection
        {
            get
            {
                return _homingDirection;
            }
            set
            {
                if (_homingDirection != value)
                {
                    _homingDirection = value;
                    NotifyPropertyChanged("HomingDirection");
                }
            }
        }


        /// <summary>
        /// Gets or sets the homing mode.
        /// </summary>
        /// <value>
        /// The homing mode.
        /// </value>
        public MMC_HOME_MODE_ENUM HomingMode
        {
            get
            {
                return _homingMode;
            }
            set
            {
                if (_homingMode != value)
                {
                    _homingMode = value;
                    NotifyPropertyChanged("HomingMode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the switch mode.
        /// </summary>
        /// <value>
        /// The switch mode.
        /// </value>
        public MC_SWITCH_MODE_ENUM SwitchMode
        {
            get
            {
                return _switchMode;
            }
            set
            {
                if (_switchMode != value)
                {
                    _switchMode = value;
                    NotifyPropertyChanged("SwitchMode");
                }
            }
        }


        /// <summary>
        /// Gets or sets the limit distance.
        /// </summary>
        /// <value>
        /// The limit distance.
        /// </value>
        public int DistanceLimit
        {
            get
            {
                return _limitDistance;
            }
            set
            {
                if (_limitDistance != value)
                {
                    _limitDistance = value;
                    NotifyPropertyChanged("DistanceLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the limit torque.
        /// </summary>
        /// <value>
        /// The limit torque.
        /// </value>
        public float TorqueLimit
        {
            get
            {
                return _limitTorque;
            }
            set
            {
                if (_limitTorque != value)
                {
                    _limitTorque = value;
                    NotifyPropertyChanged("TorqueLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the limit time.
        /// </summary>
        /// <value>
        /// The limit time.
        /// </value>
        public int TimeLimit
        {
            get
            {
                return _limitTime;
            }
            set
            {
                if (_limitTime != value)
                {
                    _limitTime = value;
                    NotifyPropertyChanged("TimeLimit");
                }
            }
        }
        

        /// <summary>
        /// Gets or sets the detection time limit.
        /// </summary>
        /// <value>
        /// The detection time limit.
        /// </value>
        public int DetectionTimeLimit
        {
            get
            {
                return _detectionTimeLimit;
            }
            set
            {
                if (_detectionTimeLimit != value)
                {
                    _detectionTimeLimit = value;
                    NotifyPropertyChanged("DetectionTimeLimit");
                }
            }
        }


        /// <summary>
        /// Gets or sets the detection velocity limit.
        /// </summary>
        /// <value>
        /// The detection velocity limit.
        /// </value>
        public double DetectionVelocityLimit
        {
            get
            {
                return _detectionVelocityLimit;
            }
            set
            {
                if (_detectionVelocityLimit != value)
                {
                    _detectionVelocityLimit = value;
                    NotifyPropertyChanged("DetectionVelocityLimit");
                }
            }
        }
        

        /// <summary>
        /// Gets or sets the high velocity of homing.
        /// </summary>
        /// <value>
        /// The velocity high.
        /// </value>
        public uint VelocityHigh
        {
            get
            {
                return _velocityHigh;
            }
            set
            {
                if (_velocityHigh != value)
                {
                    _velocityHigh = value;
                    NotifyPropertyChanged("VelocityHigh");
                }
            }
        }


        /// <summary>
        /// Gets or sets the low velocity of homing.
        /// </summary>
        /// <value>
        /// The velocity low.
        /// </value>
        public uint VelocityLow
        {
            get
            {
                return _velocityLow;
            }
            set
            {
                if (_velocityLow != value)
                {
                    _velocityLow = value;
                    NotifyPropertyChanged("VelocityLow");
                }
            }
        }

        /// <summary>
        /// Gets or sets the homing method.
        /// </summary>
        /// <value>
        /// The homing method.
        /// </value>
        public HomingMethodEnum HomingMethod
        {
            get
            {
                return _homingMethod;
            }
            set
            {
                if (_homingMethod != value)
                {
                    _homingMethod = value;
                    NotifyPropertyChanged("HomingMethod");
                }
            }
        }

        /// <summary>
        /// Gets or sets the acceleration of home.
        /// </summary>
        /// <value>
        /// The home acceleration.
        /// </value>
        public float HomeAcceleration
        {
            get
            {
                return _homeAcceleration;
            }
            set
            {
                if (_homeAcceleration != value)
                {
                    _homeAcceleration = value;
                    NotifyPropertyChanged("HomeAcceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the buffered mode of home.
        /// </summary>
        /// <value>
        /// The buffered mode.
        /// </value>
        public MC_FILTER_BUFFERED_MODE_ENUM HomeBufferedMode
        {
            get
            {
                return _homeBufferedMode;
            }
            set
            {
                if (_homeBufferedMode != value)
                {
                    _homeBufferedMode = value;
                    NotifyPropertyChanged("HomeBufferedMode");
                }
            }
        }



        /// <summary>
        /// Gets or sets the profiler mode.
        /// </summary>
        /// <value>
        /// The profiler mode.
        /// </value>
        public PROFILER_TYPE ProfilerMode
        {
            get
            {
                return _profilerMode;
            }
            set
            {
                if (_profilerMode != value)
                {
                    _profilerMode = value;
                    NotifyPropertyChanged("ProfilerMode");
                }
            }
        }
        

        /// <summary>
        /// Gets or sets the home velocity.
        /// </summary>
        /// <value>
        /// The home velocity.
        /// </value>
        public float HomeVelocity
        {
            get
            {
                return _homeVelocity;
            }
            set
            {
                if (_homeVelocity != value)
                {
                    _homeVelocity = value;
                    NotifyPropertyChanged("HomeVelocity");
                }
            }
        }
                

        /// <summary>
        /// Subclasses override this to supply starting values. The base version leaves every
        /// setting at its field initializer or type default. It runs once from the base
        /// constructor. Because it is public it can also be called later, and then each setter
        /// raises change events for the values that actually change.
        /// </summary>
        public virtual void SetDefaultParameters()
        {
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The string must match the public property name exactly, not the backing field name (for
        /// example "DistanceLimit", not the field named limit-first), or bound screens will not
        /// refresh. Handlers run on whichever thread called the setter.
        /// </summary>
        protected void NotifyPropertyChanged(string name)
        {
            // With no subscribers nothing is sent, so values changed before a view binds are only
            // seen when the view first reads the properties.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
