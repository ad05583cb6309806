/*
 * Holds one set of motor, axis and feedback settings and announces changes through parameterless
 * EventHandler events, so listeners must read back the property they care about. Most setters
 * compare against the stored field, write the new value, and only then raise their event with
 * EventArgs.Empty. This means assigning an equal value raises nothing, and handlers always see the
 * new value. A few properties store their value without raising anything. The On... methods raise
 * DriveUpdated, SocketSensorChanged and GantryConnectedPortChanged without touching any field, so
 * outside code can signal changes this class does not store. Handlers run synchronously on the
 * caller's thread, inside the setter or method that raised them.
 */
using System;
using SyreLio.Target.Model;
using SyreLio.Core.Base;

namespace SyreLio.Tuner.Model.Feedback
{
   public class SensorGenericModel
   {
       /// <summary>
       /// Page this model is attached to; it is only stored and returned, and replacing it raises
       /// no event.
       /// </summary>
       private ParametersPageModel _pageModel;
       private float _cA18Factor;
       private int _ca18;
       private bool _isRotaryOnMotor;
       private float _maxMotorSpeed;
       private float motorMagneticPitch;
       private SyreLio.Target.Model.MotorTypeEnum _motorType;
       private DrivePort _complimentaryPort;
       private AxisControlEnum _axisControlConfig;
       private float _maxCurrentLimit;
       private AxisIdentityEnum _axisIdentity;
       private PlanarAxisIdentityEnum _plannarAxisIdentity;
       private VPFAxisIdentityEnum _vpfAxisIdentity;
       private FeedbackEnum _feedbackConfig;
       private bool _isCommutationEncoder;
       private int _commutationSocket;
       private bool _useDigitalHalls;
       private int _polePairsPerRevolution;
       private bool _cfm;
       private SensorID _directReferenceSensorID;

       /// <summary>
       /// Backing fields for the two ...ByInjectionPoint properties; each has its own change event,
       /// like the fields above.
       /// </summary>
       private AnalogInputSignalType _analogInput1SignalTypeByInjectionPoint;
       private PWMReferenceUnits _pwmReferenceUnitsByInjectionPoint;       


       /// <summary>
       /// Each event is raised with this model as sender and EventArgs.Empty, so a handler learns
       /// only which setting changed, not its old or new value.
       /// </summary>
       public event EventHandler CA18FactorChanged;
       public event EventHandler CA18Changed;
       public event EventHandler IsRotaryOnMotorChanged;
       public event EventHandler MaxMotorSpeedChanged;
       public event EventHandler MotorMagneticPitchChanged;
       public event EventHandler MotorTypeChanged;
       public event EventHandler ComplimentaryPortChanged;
       public event EventHandler DriveUpdated;
       /// <summary>
       /// Has no matching ...Changed pattern: it fires only when IsCommutationEncoder goes from
       /// false to true.
       /// </summary>
       public event EventHandler CommutationChangedToEncoder;
       public event EventHandler SocketSensorChanged;
       public event EventHandler CommutationSocketChanged;
       public event EventHandler GantryConnectedPortChanged;
       public event EventHandler DigitalHallsChanged;
       public event EventHandler PolePairsChanged;
       public event EventHandler AxisControlConfigChanged;
       public event EventHandler AxisIdentityChanged;
       public event EventHandler FeedbackConfigChanged;
       public event EventHandler MaxCurrentLimitChanged;
       public event EventHandler CFMChanged;
       public event EventHandler AnalogInput1SignalTypeByInjectionPointChanged;
       public event EventHandler PWMReferenceUnitsByInjectionPointChanged;
       

       /// <summary>
       /// Plain pass-through; null is accepted and nothing is notified.
       /// </summary>
       public ParametersPageModel PageModel
       {
           get { return _pageModel; }
           set { _pageModel = value; }
       }
                 
       /// <summary>
       /// Floats are compared with exact !=, so any differing value, even 1.0f after 0.99999f,
       /// raises CA18FactorChanged; assigning NaN over NaN also counts as a change because NaN !=
       /// NaN is true.
       /// </summary>
       public float CA18Factor
       {
           get { return _cA18Factor; }
           set 
           {
               if (_cA18Factor != value)
               {
                   _cA18Factor = value;
                   // The null check avoids a NullReferenceException when no handler is subscribed;
                   // every event below uses the same guard.
                   if (CA18FactorChanged != null)
                       CA18FactorChanged(this, EventArgs.Empty);
               }
           }
       }
       
       public int CA18
       {
           get { return _ca18; }
           set 
           {
               if (_ca18 != value)
               {
                   _ca18 = value;
                   if (CA18Changed != null)
                       CA18Changed(this, EventArgs.Empty);
               }
           }
       }

       public bool IsRotaryOnMotor
       {
           get { return _isRotaryOnMotor; }
           set 
           { 
               if (_isRotaryOnMotor != value)
               {
                   _isRotaryOnMotor = value;
                   if (IsRotaryOnMotorChanged != null)
                       IsRotaryOnMotorChanged(this, EventArgs.Empty);
               }
           }
       }

       /// <summary>
       /// Follows the same exact-compare rule as CA18Factor, so setting 3000 twice raises
       /// MaxMotorSpeedChanged only once.
       /// </summary>
       public float MaxMotorSpeed
       {
           get { return _maxMotorSpeed; }
           set 
           {
               if (_maxMotorSpeed != value)
               {
                   _maxMotorSpeed = value;
                   if (MaxMotorSpeedChanged != null)
                       MaxMotorSpeedChanged(this, EventArgs.Empty);
               }
           }
       }
       
       /// <summary>
       /// Raises MotorMagneticPitchChanged only on a real change, with the same float comparison as
       /// the other float settings.
       /// </summary>
       public float MotorMagneticPitch
       {
           get { return motorMagneticPitch; }
           set 
           {
               if (motorMagneticPitch != value)
               {
                   motorMagneticPitch = value;
                   if (MotorMagneticPitchChanged != null)
                       MotorMagneticPitchChanged(this, EventArgs.Empty);
               }
           }
       }

       public SyreLio.Target.Model.MotorTypeEnum MotorType
       {
           get { return _motorType; }
           set 
           {
               if (_motorType != value)
               {
                   _motorType = value;
                   if (MotorTypeChanged != null)
                       MotorTypeChanged(this, EventArgs.Empty);
               }
           }
       }

       /// <summary>
       /// SensorUtils.GetComplimentaryPortBySensorID can derive such a port from a sensor ID, but
       /// this setter stores whatever is assigned without checking it.
       /// </summary>
       public DrivePort ComplimentaryPort
       {
           get { return _complimentaryPort; }
           set
           {
               if (_complimentaryPort != value)
               {
                   _complimentaryPort = value;
                   if (ComplimentaryPortChanged != null)
                       ComplimentaryPortChanged(this, EventArgs.Empty);
               }
           }
       }

       /// <summary>
       /// Raises DriveUpdated every time it is called; there is no backing state, so repeated calls
       /// each notify.
       /// </summary>
       public void OnDriveUpdated() 
       {
           if (DriveUpdated != null)
               DriveUpdated(this, EventArgs.Empty);
       }

       /// <summary>
       /// An enum value outside the declared members is stored and announced like any other value.
       /// </summary>
       public AxisControlEnum AxisControlConfig
       {
           get { return _axisControlConfig; }
           set
           {
               if (_axisControlConfig != value)
               {
                   _axisControlConfig = value;
                   if (AxisControlConfigChanged != null)
                       AxisControlConfigChanged(this, EventArgs.Empty);
               }
           }
       }

       /// <summary>
       /// The limit is not range-checked; a zero or negative value is stored and announced if it
       /// differs.
       /// </summary>
       public float MaxCurrentLimit
       {
           get { return _maxCurrentLimit; }
           set
           {
               if (_maxCurrentLimit != value)
               {
                   _maxCurrentLimit = value;
                   if (MaxCurrentLimitChanged != null)
                       MaxCurrentLimitChanged(this, EventArgs.Empty);
               }
           }
       }
       
       public AxisIdentityEnum AxisIdentity
       {
           get { return _axisIdentity; }
           set
           {
               if (_axisIdentity != value)
               {
                   _axisIdentity = value;
                   if (AxisIdentityChanged != null)
                       AxisIdentityChanged(this, EventArgs.Empty);
               }
           }
       }

       /// <summary>
       /// Stores the value without comparing it or raising any event, so listeners are not told
       /// when it changes; VPFAxisIdentity below behaves the same way.
       /// </summary>
       public PlanarAxisIdentityEnum PlannarAxisIdentity
       {
           get { return _plannarAxisIdentity; }
           set
           {
               _plannarAxisIdentity = value;
           }
       }

       public VPFAxisIdentityEnum VPFAxisIdentity
       {
           get { return _vpfAxisIdentity; }
           set
           {
               _vpfAxisIdentity = value;
           }
       }

       public FeedbackEnum FeedbackConfig
       {
           get { return _feedbackConfig; }
           set
           {
               if (_feedbackConfig != value)
               {
                   _feedbackConfig = value;
                   if (FeedbackConfigChanged != null)
                       FeedbackConfigChanged(this, EventArgs.Empty);
               }
           }
       }

       /// <summary>
       /// Auto-property flag with no event; this class only stores it.
       /// </summary>
       public bool OnInit
       {
           get;
           set;
       }

       /// <summary>
       /// Setting true after false raises CommutationChangedToEncoder; setting false after true
       /// updates the field silently, and an equal value does nothing.
       /// </summary>
       public bool IsCommutationEncoder
       {
           get { return _isCommutationEncoder; }
           set
           {
               if (_isCommutationEncoder != value)
               {
                   _isCommutationEncoder = value;
                   if (_isCommutationEncoder == true)
                   {
                       if (CommutationChangedToEncoder != null)
                           CommutationChangedToEncoder(this, EventArgs.Empty);
                   }
               }
           }
       }

       /// <summary>
       /// Lets callers announce a socket sensor change; no field is stored, so each call raises the
       /// event.
       /// </summary>
       public void OnSocketSensorChanged()
       {
           if (SocketSensorChanged != null)
           {
               SocketSensorChanged(this, EventArgs.Empty);
           }
       }

       /// <summary>
       /// Raises CommutationSocketChanged only when the integer differs: 1 to 2 notifies, 2 to 2
       /// does not.
       /// </summary>
       public int CommutationSocket
       {
           get { return _commutationSocket; }
           set
           {
               if (_commutationSocket != value)
               {
                   _commutationSocket = value;
                   if (CommutationSocketChanged != null)
                   {
                       CommutationSocketChanged(this, EventArgs.Empty);
                   }
               }
           }
       }
      
       public bool UseDigitalHalls
       {
           get { return _useDigitalHalls; }
           set
           {
               if (_useDigitalHalls != value)
               {
                   _useDigitalHalls = value;
                   if (DigitalHallsChanged != null)
                   {
                       DigitalHallsChanged(this, EventArgs.Empty);
                   }
               }
           }
       }

       /// <summary>
       /// Values are stored as given; zero or negative pole pairs are not rejected and still raise
       /// PolePairsChanged if they differ.
       /// </summary>
       public int PolePairsPerRevolution
       {
           get { return _polePairsPerRevolution; }
           set
           {
               if (_polePairsPerRevolution != value)
               {
                   _polePairsPerRevolution = value;
                   if (PolePairsChanged != null)
                   {
                       PolePairsChanged(this, EventArgs.Empty);
                   }
               }
           }
       }


        /// <summary>
        /// Event-only helper like OnDriveUpdated; no gantry port value is kept here.
        /// </summary>
        public void OnGantryConnectedPortChanged()
       {
           if (GantryConnectedPortChanged != null)
           {
               GantryConnectedPortChanged(this, EventArgs.Empty);
           }
       }


        public bool CFM
        {
            get { return _cfm; }
            set
            {
                if (_cfm != value)
                {
                    _cfm = value;
                    if (CFMChanged != null)
                        CFMChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Compares before writing but raises no event, so it behaves the same as a plain
        /// assignment.
        /// </summary>
        public SensorID DirectReferenceSensorID
       {
           get { return _directReferenceSensorID; }
           set
           {
               if (_directReferenceSensorID != value)
               {
                   _directReferenceSensorID = value;                       
               }
           }
       }

        /// <summary>
        /// Stores a differing value first and then raises
        /// AnalogInput1SignalTypeByInjectionPointChanged, so handlers read the new type.
        /// </summary>
        public AnalogInputSignalType AnalogInput1SignalTypeByInjectionPoint
        {
            get
            {
                return _analogInput1SignalTypeByInjectionPoint;
            }
            set
            {
                if (_analogInput1SignalTypeByInjectionPoint != value)
                {
                    _analogInput1SignalTypeByInjectionPoint = value;                    

                    if (AnalogInput1SignalTypeByInjectionPointChanged != null)
                        AnalogInput1SignalTypeByInjectionPointChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Uses the same store-then-notify pattern for the PWM reference units, and only on a
        /// change.
        /// </summary>
        public PWMReferenceUnits PWMReferenceUnitsByInjectionPoint
        {
            get
            {
                return _pwmReferenceUnitsByInjectionPoint;
            }
            set
            {
                if (_pwmReferenceUnitsByInjectionPoint != value)
                {
                    _pwmReferenceUnitsByInjectionPoint = value;

                    if (PWMReferenceUnitsByInjectionPointChanged != null)
                        PWMReferenceUnitsByInjectionPointChanged(this, EventArgs.Empty);
                }
            }
        }

    }
}
