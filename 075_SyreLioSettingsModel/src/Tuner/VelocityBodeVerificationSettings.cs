using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.Tuner
{
    /// <summary>
    /// Velocity Loop Bode Verification settings for Tuner.
    /// </summary>
    [Serializable]
    public class VelocityBodeVerificationSettings : ICloneable, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Velocity slope time with default value of 2.
        /// </summary>
        private int _velocitySlopeTime = 2;  
              
        /// <summary>
        /// Minimum amplitude reduction factor with default value of 0.5.
        /// </summary>
        private double _minimumAmplitudeReductionFactor = 0.5;

        /// <summary>
        /// Axes Limit: min amplitude value,dB, default -10dB.
        /// </summary>
        private int _axisLimitMinDB = -10;

        /// <summary>
        /// Axes Limit: max amplitude value ,dB, default 10dB.
        /// </summary>
        private int _axisLimitMaxDB = 10;

        /// <summary>
        /// Axes Limit: min phase ,degrees , default -90degrees.
        /// </summary>
        private int _axisLimitMinPhase = -90;

        /// <summary>
        /// Axes Limit: max phase value,degrees , default 30degrees.
        /// </summary>
        private int _axisLimitMaxPhase = 30;        

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Event occurs when the value of property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the velocity slope time.
        /// </summary>
        [XmlAttribute]
        public int VelocitySlopeTime
        {
            // The field initializer gives 2; an XML file without this attribute loads with 2,
            // because XmlSerializer builds the object first and only overwrites attributes that
            // are present.
            get { return _velocitySlopeTime; }
            set
            {
                // Assigning the current value raises no PropertyChanged, so a bound control
                // writing back the value it just showed does not trigger another round of updates.
                if (_velocitySlopeTime != value)
                {
                    _velocitySlopeTime = value;
                    // The string must match the property name exactly, or a control bound to
                    // VelocitySlopeTime will not refresh.
                    OnPropertyChanged("VelocitySlopeTime");
                }
            }
        }

        /// <summary>
        /// Gets  or sets the minimum amplitude reduction factor.
        /// </summary>
        [XmlAttribute]
        public double MinimumAmplitudeReductionFactor
        {
            get { return _minimumAmplitudeReductionFactor; }
            set
            {
                // Doubles are compared exactly, so 0.5 and 0.5000001 count as a change. NaN never
                // equals itself, so assigning NaN raises the event on every assignment.
                if (_minimumAmplitudeReductionFactor != value)
                {
                    _minimumAmplitudeReductionFactor = value;
                    OnPropertyChanged("MinimumAmplitudeReductionFactor");
                }
            }            
        }

        /// <summary>
        /// Axes Limit: min amplitude value in dB.
        /// </summary>
        [XmlAttribute]
        public int AxisLimitMinDB
        {
            get { return _axisLimitMinDB; }
            set
            {
                if (_axisLimitMinDB != value)
                {
                    _axisLimitMinDB = value;
                    OnPropertyChanged("AxisLimitMinDB");
                }
            }
        }

        /// <summary>
        /// Axes Limit: max amplitude value in dB.
        /// </summary>
        [XmlAttribute]
        public int AxisLimitMaxDB
        {
            get { return _axisLimitMaxDB; }
            set
            {
                if (_axisLimitMaxDB != value)
                {
                    _axisLimitMaxDB = value;
                    OnPropertyChanged("AxisLimitMaxDB");
                }
            }
        }

        /// <summary>
        /// Axes Limit: min phase in degrees.
        /// </summary>
        [XmlAttribute]
        public int AxisLimitMinPhase
        {
            get { return _axisLimitMinPhase; }
            set
            {
                if (_axisLimitMinPhase != value)
                {
                    _axisLimitMinPhase = value;
                    OnPropertyChanged("AxisLimitMinPhase");
                }
            }
        }

        /// <summary>
        /// Axes Limit: max phase in degrees.
        /// </summary>
        [XmlAttribute]
        public int AxisLimitMaxPhase
        {
            get { return _axisLimitMaxPhase; }
            set
            {
                if (_axisLimitMaxPhase != value)
                {
                    _axisLimitMaxPhase = value;
                    OnPropertyChanged("AxisLimitMaxPhase");
                }
            }
        }

        /// <summary>
        /// Setting for autosave the velocity iteration in WorkSpace-Iterations.
        /// </summary>
        [XmlIgnore]
        public bool AutoSave { get; set; }    

        #endregion

        #region IClonable

        /// <summary>
        /// Clone the instance.
        /// </summary>
        /// <returns>Clone of an instance.</returns>
        public object Clone()
        {
            // MemberwiseClone also copies the PropertyChanged delegate. The clone starts with the
            // original's subscribers, and a change on the clone notifies them too. Every other
            // field is an int, double or bool, so no data is shared.
            return MemberwiseClone();
        }

        #endregion

        #region IResetable

        /// <summary>
        /// Reset to default values.
        /// </summary>
        public void ResetToFactoryDefaults()
        {
            // These values repeat the field initializers and must be changed together with them,
            // or a reset object differs from a new one. Each assignment goes through its setter,
            // so only settings that actually differ raise PropertyChanged.
            VelocitySlopeTime = 2;
            MinimumAmplitudeReductionFactor = 0.5;
            AxisLimitMinDB = -10;
            AxisLimitMaxDB = 10;
            AxisLimitMinPhase = -90;
            AxisLimitMaxPhase = 30;
            // ViewBodeVerification is reset with the serialized settings. AutoSave is not assigned
            // here and keeps its current value.
            ViewBodeVerification = false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// When property is changed overrides the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Change visibility of the bode verification element.
        /// </summary>
        private bool _viewBodeVerification = false;

        /// <summary>
        /// Gets or sets change visibility.
        /// </summary>
        [XmlAttribute]
        public bool ViewBodeVerification
        {
            get { return _viewBodeVerification; }
            set
            {
                if (_viewBodeVerification != value)
                {
                    _viewBodeVerification = value;
                    OnPropertyChanged("ViewBodeVerification");
                }
            }
        }

        #endregion
    }
}
