using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.Tuner
{
    /// <summary>
    /// Velocity Loop SineSweep Settings for Tuner.
    /// </summary>
    [Serializable]
    public class VelocityLoopSineSweepSettings : ICloneable, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Setting for autosave the velocity iteration in WorkSpace-Iterations.
        /// </summary>
        private bool _autoSave = false;

        /// <summary>
        /// The sinesweep minimum current with default value of 10.
        /// </summary>
        private double _sineSweepMinCurrent = 10d;

        /// <summary>
        /// The open loop minimum quality function with default value of 85.
        /// </summary>
        private double _openLoopMinQualityFunction = 85.0;

        /// <summary>
        /// The closed loop minimum quality function with default value of 80.
        /// </summary>
        private double _closedLoopinQualityFunction = 80.0;

        /// <summary>
        /// The closed velocity filter with default value of 200.
        /// </summary>
        private double _closedVelocityFilter = 200.0;

        /// <summary>
        /// The closed position bandwidth with default value of 1.
        /// </summary>
        private double _closedPositionBandwidth = 1.0;

        /// <summary>
        /// The closed velocity bandwidth with default value of 2.
        /// </summary>
        private double _closedVelocityBandwidth = 2.0;

        /// <summary>
        /// The initial frequency with default value of 10.
        /// </summary>
        private double _initializedFrequency = 10.0;

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Event occurs when the value of property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        #region SineSweep

        /// <summary>
        /// Gets or sets the SineSweep open loop quality factor parameter.
        /// </summary>
        [XmlIgnore]
        public int OpenLoopQualityFactor { get; set; }

        /// <summary>
        /// Gets or sets the SineSweep close loop quality factor parameter.
        /// </summary>
        [XmlIgnore]
        public int CloseLoopQualityFactor { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep open loop default frequency parameter.
        /// </summary>
        [XmlIgnore]
        public int OpenLoopDefaultFrequency { get; set; }

        /// <summary>
        /// Gets or sets the SineSweep minimum current parameter.
        /// </summary>
        [XmlAttribute]
        public double SineSweepMinCurrent
        {
            // The initializer gives 10. This double is the serialized value; the int
            // SineSweepMinimalCurrent is a separate XmlIgnore property, and this setter never
            // changes it.
            get { return _sineSweepMinCurrent; }
            set
            {
                // Doubles are compared exactly. Assigning NaN raises the event every time, because
                // NaN never equals itself.
                if (_sineSweepMinCurrent != value)
                {
                    _sineSweepMinCurrent = value;
                    OnPropertyChanged("SineSweepMinCurrent");
                }
            }
        }

        /// <summary>
        ///Gets or sets the SineSweep minimal current parameter.
        /// </summary>
        [XmlIgnore]
        public int SineSweepMinimalCurrent { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep close velocity bandwidth parameter.
        /// </summary>
        [XmlIgnore]
        public double CloseLoopVelocityBandwidth { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep close loop position bandwidth parameter.
        /// </summary>
        [XmlIgnore]
        public double CloseLoopPositionBandwidth { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep minimum length of variance parameter.
        /// </summary>
        [XmlIgnore]
        public int MinLenVar { get; set; }

         /// <summary>
        ///Gets or sets the SineSweep maximum length of variance parameter.
        /// </summary>
       [XmlIgnore]
        public int MaxLenVar { get; set; }


        /// <summary>
        ///Gets or sets the SineSweepCyclesNumber.
        /// </summary>
        [XmlIgnore]
        public int CyclesNumber { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep trigger level frequency.
        /// </summary>
        [XmlIgnore]
        public int TriggerLevelFrequency { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep maximum gap.
        /// </summary>
        [XmlIgnore]
        public int MaxGap { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep high frequency test sine.
        /// </summary>
        [XmlIgnore]
        public double SineTestHighFrequency { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep high  amplitude of test sine.
        /// </summary>
        [XmlIgnore]
        public double SineTestHighAmplitude { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep offset slope of test sine.
        /// </summary>
        [XmlIgnore]
        public double SineTestOffsetSlope { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep the index external current reference.
        /// </summary>
        [XmlIgnore]
        public int ExternalCurrentReferenceIndex { get; set; }

        /// <summary>
        ///Gets or sets the SineSweep 
        ///requered Error beetwin PLL between Iq/Id.
        /// </summary>
        [XmlIgnore]
        public int ER5 { get; set; }

        /// <summary>
        /// Gets or sets the open loop minimum quality function.
        /// </summary>
        [XmlAttribute]
        public double OpenLoopMinQualityFunction
        {
            get { return _openLoopMinQualityFunction; }
            set
            {
                if (_openLoopMinQualityFunction != value)
                {
                    _openLoopMinQualityFunction = value;
                    OnPropertyChanged("OpenLoopMinQualityFunction");
                }
            }
        }

        /// <summary>
        /// Gets or sets the closed loop minimum quality function.
        /// </summary>
        [XmlAttribute]
        public double ClosedLoopMinQualityFunction
        {
            // The backing field has a different name. PropertyChanged carries the property name
            // ClosedLoopMinQualityFunction, which is the name a binding listens for.
            get { return _closedLoopinQualityFunction; }
            set
            {
                if (_closedLoopinQualityFunction != value)
                {
                    _closedLoopinQualityFunction = value;
                    OnPropertyChanged("ClosedLoopMinQualityFunction");
                }
            }
        }

        /// <summary>
        /// Gets or sets the closed velocity filter.
        /// </summary>
        [XmlAttribute]
        public double ClosedVelocityFilter
        {
            get { return _closedVelocityFilter; }
            set
            {
                if (_closedVelocityFilter != value)
                {
                    _closedVelocityFilter = value;
                    OnPropertyChanged("ClosedVelocityFilter");
                }
            }
        }

        /// <summary>
        /// Gets or sets the closed position bandwidth.
        /// </summary>
        [XmlAttribute]
        public double ClosedPositionBandwidth
        {
            // ClosedPositionBandwidth, default 1.0, is serialized. CloseLoopPositionBandwidth is a
            // separate XmlIgnore value, and neither one updates the other.
            get { return _closedPositionBandwidth; }
            set
            {
                if (_closedPositionBandwidth != value)
                {
                    _closedPositionBandwidth = value;
                    OnPropertyChanged("ClosedPositionBandwidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets the closed velocity bandwidth.
        /// </summary>
        [XmlAttribute]
        public double ClosedVelocityBandwidth
        {
            // ClosedVelocityBandwidth, default 2.0, is serialized and reset.
            // CloseLoopVelocityBandwidth is independent, is not saved, and loads as 0.
            get { return _closedVelocityBandwidth; }
            set
            {
                if (_closedVelocityBandwidth != value)
                {
                    _closedVelocityBandwidth = value;
                    OnPropertyChanged("ClosedVelocityBandwidth");
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the initialized frequency.
        /// </summary>
        [XmlAttribute]
        public double InitializedFrequency
        {
            // An XML file without this attribute loads with 10, the field initializer value.
            get { return _initializedFrequency; }
            set
            {
                if (_initializedFrequency != value)
                {
                    _initializedFrequency = value;
                    OnPropertyChanged("InitializedFrequency");
                }
            }
        }

        /// <summary>
        /// Gets or sets setting for autosave the velocity iteration in WorkSpace-Iterations.
        /// </summary>
        [XmlAttribute]
        public bool AutoSave
        {
            get { return _autoSave; }
            set
            {
                // Unlike the AutoSave in VelocityBodeVerificationSettings, this one is saved to
                // XML, reset, and reported to bindings.
                if(_autoSave != value)
                {
                    _autoSave = value;
                    OnPropertyChanged("AutoSave");
                }
            }
        }

        #endregion

        #region IClonable

        /// <summary>
        /// Clone the instance.
        /// </summary>
        /// <returns>Clone of an instance.</returns>
        public object Clone()
        {
            // MemberwiseClone copies the PropertyChanged delegate, so the clone notifies the
            // original's subscribers. All fields are value types, so edits to the clone's values
            // do not reach the original.
            return MemberwiseClone();
        }

        #endregion

        #region IResetable

        /// <summary>
        /// Reset to default values.
        /// </summary>
        public void ResetToFactoryDefaults()
        {
            // The values repeat the field initializers, and both must change together. The setters
            // are independent, so the order only sets the order of the events. The XmlIgnore
            // properties are left as they are.
            AutoSave = false;
            SineSweepMinCurrent = 10.0;
            OpenLoopMinQualityFunction = 85.0;
            ClosedLoopMinQualityFunction = 80.0;
            ClosedVelocityFilter = 200.0;
            ClosedPositionBandwidth = 1.0;
            ClosedVelocityBandwidth = 2.0;
            InitializedFrequency = 10.0;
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
        #endregion
    }
}
