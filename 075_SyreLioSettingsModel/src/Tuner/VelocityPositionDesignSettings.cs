using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.Tuner
{
    /// <summary>
    /// Velocity Position Design Settings for Tuner.
    /// </summary>
    [Serializable]
    public class VelocityPositionDesignSettings : ICloneable, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// The maximum bandwidth with default value of 500.
        /// </summary>
        private int _maxBandwidth = 500;

        /// <summary>
        /// A value indicating whether to automatically Calculate the FF1 parameter with default value of true.
        /// </summary>
        private bool _automaticallyCalculateFF1 = true;

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Event occurs when the value of property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the maximum bandwidth.
        /// </summary>
        [XmlAttribute]
        public int MaxBandwidth
        {
            // An XML file without this attribute loads with 500, the field initializer value.
            get { return _maxBandwidth; }
            set
            {
                // Any int is stored and reported, including zero and negative values, because this
                // setter checks only for equality.
                if (_maxBandwidth != value)
                {
                    _maxBandwidth = value;
                    OnPropertyChanged("MaxBandwidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether FF1 parameter was calculate by default.
        /// </summary>
        [XmlAttribute]
        public bool AutomaticallyCalculateFF1
        {
            // An XML file without this attribute loads as true.
            get { return _automaticallyCalculateFF1; }
            set
            {
                if (_automaticallyCalculateFF1 != value)
                {
                    _automaticallyCalculateFF1 = value;
                    OnPropertyChanged("AutomaticallyCalculateFF1");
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
            // MemberwiseClone copies the PropertyChanged delegate, so changes on the clone reach
            // the original's subscribers.
            return MemberwiseClone();
        }

        #endregion

        #region IResetable

        /// <summary>
        /// Reset to default values.
        /// </summary>
        public void ResetToFactoryDefaults()
        {
            // These values must stay equal to the field initializers. Only values that differ
            // raise PropertyChanged.
            MaxBandwidth = 500;
            AutomaticallyCalculateFF1 = true;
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
