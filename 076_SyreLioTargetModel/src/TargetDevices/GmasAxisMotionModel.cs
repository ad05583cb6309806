/*
 * Holds the editable motion settings of a single axis as bindable properties: two absolute target
 * positions and a relative distance, each with a repetitive flag, a validity flag for the relative
 * position, and three torque commands with a torque velocity and acceleration. Every setter stores
 * its value and raises NotifyPropertyChanged with the property's own name, so listeners see each
 * edit. SetDefaultParameters resets these values together with inherited motion, homing and
 * buffering settings, then hands over to the base class reset.
 */
using SyreLio.Communication.GMAS;

using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Target.Model.TargetDevices
{
    /// <summary>
    /// The properties assigned in SetDefaultParameters but not declared below, such as Speed, Jerk
    /// and the homing values, come from the base class chain.
    /// </summary>
    public class GmasAxisMotionModel : GmasChildMotionModel
    {
        private double _absolutePosition1;
        private double _absolutePosition2;
        private bool _absoluteIsRepetitive;

        private double _relativePosition;
        private bool _relativeIsRepetitive;

        private double _torqueCommand1;
        private double _torqueCommand2;
        private double _torqueCommand3;
        private double _torqueVelocity;
        private double _torqueAcceleration;
        
        public double AbsolutePosition1
        {
            get { return _absolutePosition1; }
            // Unlike the validity and torque setters further down, this setter notifies even when
            // the new value equals the old one, so assigning the same position again still reaches
            // listeners.
            set
            {
                _absolutePosition1 = value;
                NotifyPropertyChanged("AbsolutePosition1");
            }
        }

        public double AbsolutePosition2
        {
            get { return _absolutePosition2; }
            set
            {
                _absolutePosition2 = value;
                NotifyPropertyChanged("AbsolutePosition2");
            }
        }

        public bool AbsoluteIsRepetitive
        {
            get { return _absoluteIsRepetitive; }
            set
            {
                _absoluteIsRepetitive = value;
                NotifyPropertyChanged("AbsoluteIsRepetitive");
            }
        }

        public double RelativePosition
        {
            get { return _relativePosition; }
            set
            {
                _relativePosition = value;
                NotifyPropertyChanged("RelativePosition");
            }
        }

        public bool RelativeIsRepetitive
        {
            get { return _relativeIsRepetitive; }
            set
            {
                _relativeIsRepetitive = value;
                NotifyPropertyChanged("RelativeIsRepetitive");
            }
        }

        /// <summary>
        /// Starts as true, the same value SetDefaultParameters restores, so a new model reports the
        /// relative position as valid before any reset.
        /// </summary>
        private bool _PTPRelPosIsValid = true;
        public bool PTPRelPosIsValid
        {
            get { return _PTPRelPosIsValid; }
            set
            {
                // Notifies only on an actual change; for example, setting false twice in a row
                // raises one event, not two.
                if (_PTPRelPosIsValid != value)
                {
                    _PTPRelPosIsValid = value;
                    NotifyPropertyChanged("PTPRelPosIsValid");
                }
            }
        }

        public double TorqueCommand1
        {
            get { return _torqueCommand1; }
            set
            {
                // The double comparison with != means assigning 5.0 over 5.0 raises nothing, while
                // NaN never equals itself and so notifies on every assignment.
                if (_torqueCommand1 != value)
                {
                    _torqueCommand1 = value;
                    NotifyPropertyChanged("TorqueCommand1");
                }
            }
        }

        public double TorqueCommand2
        {
            get { return _torqueCommand2; }
            set
            {
                if (_torqueCommand2 != value)
                {
                    _torqueCommand2 = value;
                    NotifyPropertyChanged("TorqueCommand2");
                }
            }
        }

        public double TorqueCommand3
        {
            get { return _torqueCommand3; }
            set
            {
                if (_torqueCommand3 != value)
                {
                    _torqueCommand3 = value;
                    NotifyPropertyChanged("TorqueCommand3");
                }
            }
        }

        public double TorqueVelocity
        {
            get { return _torqueVelocity; }
            set
            {
                if (_torqueVelocity != value)
                {
                    _torqueVelocity = value;
                    NotifyPropertyChanged("TorqueVelocity");
                }
            }
        }

        public double TorqueAcceleration
        {
            get { return _torqueAcceleration; }
            set
            {
                if (_torqueAcceleration != value)
                {
                    _torqueAcceleration = value;
                    NotifyPropertyChanged("TorqueAcceleration");
                }
            }
        }

        #region Methods

        /// <summary>
        /// Set default parameter values
        /// </summary>
        public override void SetDefaultParameters()
        {
            // Each assignment goes through a public setter and can raise a change notification;
            // the unconditional setters above notify here even if the value is already 0 or false.
            AbsolutePosition1 = 0d;
            AbsolutePosition2 = 0d;
            AbsoluteIsRepetitive = false;
            RelativePosition = 0d;
            RelativeIsRepetitive = false;
            PTPRelPosIsValid = true;
            // From this line on, every value set here belongs to an inherited member.
            JoggingRunHeld = true;
            Speed = 0f;
            DwellTime = 250u;
            Acceleration = 100000f;
            Deceleration = 100000f;
            StopDeceleration = 1e+09f;
            Jerk = 2e+06f;
            Direction = MCLibHelper.MCDefaultDirection;
            BufferedMode = MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE;
            HomePosition = 0d;
            SetPosition = 0;
            HomingDirection = MC_HOME_DIRECTION_ENUM.MC_HOME_DIRECTION_POSITIVE;
            HomingMode = MMC_HOME_MODE_ENUM.MMC_ABSOLUTE_SWITCH_ENC_INDEX;
            SwitchMode = MC_SWITCH_MODE_ENUM.MC_SWITCH_CURRENT;
            DistanceLimit = 0;
            TorqueLimit = 0;
            TimeLimit = 0;
            DetectionTimeLimit = 0; 
            DetectionVelocityLimit = 0;
            VelocityHigh = 0u;
            VelocityLow = 0u;
            HomeAcceleration = 100000f;
            HomeBufferedMode = MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE;
            HomeVelocity = 0f;
            // TorqueAcceleration is the only torque value reset here; TorqueCommand1 to
            // TorqueCommand3 and TorqueVelocity keep whatever they held.
            TorqueAcceleration = 10000d;
            // The base reset runs last, so any property it also assigns ends with the base value
            // rather than the one set above.
            base.SetDefaultParameters();
        }

        #endregion Methods
    }
}
