using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.Tuner
{
    /// <summary>
    /// Velocity Loop Fast ID Settings for Tuner.
    /// </summary>
    [Serializable]
    public class VelocityLoopFastIdSettings : ICloneable, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// The minimum quality value with default value of 60.
        /// </summary>
        private double _fastVelocityMinQuality = 60.0;

        /// <summary>
        /// The excitation in drive with default value of true.
        /// </summary>
        private bool _excitationInDrive = true;

        /// <summary>
        /// Is three state value with default value of false.
        /// </summary>
        private bool _isThreeState;

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Event occurs when the value of property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        #region FastVelocity

        /// <summary>
        /// Gets or sets the FastVelocity ExcitationLength parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityExcitationLength { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocity Desimation parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityDesimation { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocity IdentificationBandwidth parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityIdentificationBandwidth { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocity FrequencyArrayCapacity parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityFrequencyArrayCapacity { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocity NumeratorOrder parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityNumOrder { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocity DenominatorOrder parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityDenOrder { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocity DelayOrder parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityDelOrder { get; set; }

        /// <summary>
        /// Gets or sets the  FastVelocity FilterOrder parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityFilterOrder { get; set; }

        /// <summary>
        /// Gets or sets the  FastVelocity IterationsNumber parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelocityIterationsNumber { get; set; }

        /// <summary>
        /// Gets or sets the minimal quality.
        /// </summary>
        [XmlAttribute]
        public double FastVelocityMinQuality
        {
            // The field initializer gives 60.0, and an XML file without this attribute loads with
            // 60.
            get { return _fastVelocityMinQuality; }
            set
            {
                // Doubles are compared exactly. Assigning NaN raises the event every time, because
                // NaN never equals itself.
                if (_fastVelocityMinQuality != value)
                {
                    _fastVelocityMinQuality = value;
                    OnPropertyChanged("FastVelocityMinQuality");
                }
            }
        }


        #endregion

        #region FastVelocityPosition

        /// <summary>
        /// Gets or sets the FastVelocityPosition NumeratorOrder parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelPosNumOrder { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocityPosition DenominatorOrder parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelPosDenOrder { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocityPosition FilterOrder parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelPosFilterOrder { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocityPosition IterationsNumber parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelPosIterationsNumber { get; set; }

        /// <summary>
        /// Gets or sets the FastVelocityPosition DelOrder parameter.
        /// </summary>
        [XmlIgnore]
        public int FastVelPosDelOrder { get; set; }        

        #endregion

        /// <summary>
        /// Gets or sets the excitation in drive.
        /// </summary>
        [XmlAttribute]
        public bool ExcitationInDrive
        {
            // An XML file without this attribute loads as true, the field initializer value.
            get { return _excitationInDrive; }
            set
            {
                if (_excitationInDrive != value)
                {
                    _excitationInDrive = value;
                    OnPropertyChanged("ExcitationInDrive");
                }
            }
        }

        /// <summary>
        /// Gets or sets the is three state (true) or two state (false).
        /// </summary>
        [XmlAttribute]
        public bool IsThreeState
        {
            // The field has no initializer, so it starts as false, meaning two state.
            get { return _isThreeState; }
            set
            {
                if (_isThreeState != value)
                {
                    _isThreeState = value;
                    OnPropertyChanged("IsThreeState");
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
            // MemberwiseClone copies the PropertyChanged delegate, so the clone notifies the same
            // subscribers as the original. The XmlIgnore order and iteration values are copied as
            // they stand.
            return MemberwiseClone();
        }

        #endregion

        #region IResetable

        /// <summary>
        /// Reset to default values.
        /// </summary>
        public void ResetToFactoryDefaults()
        {
            // Only the three serialized settings are reset. The XmlIgnore lengths, orders and
            // iteration counts keep whatever was last assigned, and they are 0 on an object loaded
            // from XML.
            FastVelocityMinQuality = 60d;
            ExcitationInDrive = true;
            // False matches the field's implicit default. A reset object and a new one agree only
            // while no initializer is added to the field.
            IsThreeState = false;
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
