using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.Tuner
{
    /// <summary>
    /// Velocity Loop Controller Maker algorithm of a settings for Tuner.
    /// </summary>
    [Serializable]
    public class VelocityControllerMakerSettings
    {
        /// <summary>
        /// Gets or sets the SafetyFactor parameter.
        /// </summary>
        [XmlAttribute]
        public double SafetyFactor { get; set; }

        /// <summary>
        /// Gets or sets the SafetyBandwidthFactor parameter.
        /// </summary>
        [XmlAttribute]
        public double SafetyBandwidthFactor { get; set; }

        /// <summary>
        /// Gets or sets the MinBandwidthRatio parameter.
        /// </summary>
        [XmlAttribute]
        public double MinBandwidthRatio { get; set; }

        /// <summary>
        /// Gets or sets the MaxCycleDelay parameter.
        /// </summary>
        [XmlAttribute]
        public double MaxCycleDelay { get; set; }

        /// <summary>
        /// Gets or sets the DelayFactor parameter.
        /// </summary>
        [XmlAttribute]
        public double DelayFactor { get; set; }

        /// <summary>
        /// Gets or sets the VelocityControllerFrequencyArrayCapacity parameter.
        /// </summary>
        [XmlAttribute]
        public int VelocityControllerFrequencyArrayCapacity { get; set; }
    }
}
