/*
 * Plain tuner settings classes, each holding numeric parameters that XmlSerializer writes as
 * attributes of the class's element rather than as child elements. The classes have no logic,
 * validation or defaults of their own, so every property stays zero until it is set in code or
 * read from XML. TunerSettings itself only passes a fixed name to its CategoryItem base.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.Tuner
{
    [Serializable]
    public class CurrentControllerMakerSettings
    {
        /// <summary>
        /// Storing values as attributes keeps each element on one line; an attribute missing from
        /// the XML leaves its property at 0.
        /// </summary>
        [XmlAttributeAttribute]
        public double SafetyFactor { get; set; }
        [XmlAttributeAttribute]
        public double MaxOvershoot { get; set; }
        [XmlAttributeAttribute]
        public int Kddt { get; set; }
        [XmlAttributeAttribute]
        public double FrequencyDecreaseFactor { get; set; }
    }

    [Serializable]
    public class CurrentOpenLoopIdSettings
    {
        /// <summary>
        /// The two capacities are integers, so an XML value with a fraction fails to deserialize,
        /// while the frequency bounds accept any double and nothing here checks that MinFrequency
        /// is below MaxFrequency.
        /// </summary>
        [XmlAttributeAttribute]
        public int FrequencyArrayCapacity { get; set; }
        [XmlAttributeAttribute]
        public double MinFrequency { get; set; }
        [XmlAttributeAttribute]
        public double MaxFrequency { get; set; }
        [XmlAttributeAttribute]
        public int MainExperimentCapacity { get; set; }
        [XmlAttributeAttribute]
        public double BootStrapTime { get; set; }
    }

    [Serializable]
    public class LoopShapingCurrentControllerMakerSettings
    {
        /// <summary>
        /// The low and high gain margins are separate attributes with no ordering check between
        /// them.
        /// </summary>
        [XmlAttributeAttribute]
        public double GainMarginLow { get; set; }
        [XmlAttributeAttribute]
        public double GainMarginHigh { get; set; }
        [XmlAttributeAttribute]
        public double ControllerDelay { get; set; }
        [XmlAttributeAttribute]
        public double CrossoverBandwidthFactor { get; set; }
        [XmlAttributeAttribute]
        public int NumberOfUnstablePoles { get; set; }
        [XmlAttributeAttribute]
        public int NumberOfIntegrators { get; set; }
        [XmlAttributeAttribute]
        public int ComplementarySensitivity { get; set; }
        [XmlAttributeAttribute]
        public double SafetyBandwidthFactor { get; set; }
    }

    [Serializable]
    public class LoopShapingPositionControllerMakerSettings
    {
        /// <summary>
        /// The position and velocity makers reuse five attribute names from the current
        /// loop-shaping maker but are distinct types, so a value set on one class does not reach
        /// the others.
        /// </summary>
        [XmlAttributeAttribute]
        public int NumberOfUnstablePoles { get; set; }
        [XmlAttributeAttribute]
        public int NumberOfIntegrators { get; set; }
        [XmlAttributeAttribute]
        public int ComplementarySensitivity { get; set; }
        [XmlAttributeAttribute]
        public double ControllerDelay { get; set; }
        [XmlAttributeAttribute]
        public double CrossoverBandwidthFactor { get; set; }
    }

    [Serializable]
    public class LoopShapingVelocityControllerMakerSettings
    {
        [XmlAttributeAttribute]
        public int NumberOfUnstablePoles { get; set; }
        [XmlAttributeAttribute]
        public int NumberOfIntegrators { get; set; }
        [XmlAttributeAttribute]
        public int ComplementarySensitivity { get; set; }
        [XmlAttributeAttribute]
        public double ControllerDelay { get; set; }
        [XmlAttributeAttribute]
        public double CrossoverBandwidthFactor { get; set; }
        /// <summary>
        /// Among the loop-shaping classes, only the velocity maker carries a frequency range.
        /// </summary>
        [XmlAttributeAttribute]
        public double HighFrequency { get; set; }
        [XmlAttributeAttribute]
        public double LowFrequency { get; set; }
    }

    [Serializable]
    public class PolePlacementCurrentControllerMakerSettings
    {
        [XmlAttributeAttribute]
        public double IncreaseFactor { get; set; }
        [XmlAttributeAttribute]
        public double MaxDampingFactor { get; set; }
        [XmlAttributeAttribute]
        public double SafetyBandwidthFactor { get; set; }
    }

    /// <summary>
    /// Holds a single attribute, so its element carries only MinBandwidthRatio.
    /// </summary>
    [Serializable]
    public class PositionControllerMakerSettings
    {
        [XmlAttributeAttribute]
        public double MinBandwidthRatio { get; set; }
    }

    [Serializable]
    public class StepResponseTestSettings
    {
        /// <summary>
        /// Two integer and three double attributes; the three current levels are independent
        /// values, and none is derived from another here.
        /// </summary>
        [XmlAttributeAttribute]
        public int PAResolution { get; set; }
        [XmlAttributeAttribute]
        public int ExperimentCapacity { get; set; }
        [XmlAttributeAttribute]
        public double CurrentExperimentLevel { get; set; }
        [XmlAttributeAttribute]
        public double CurrentStabilizationLevel { get; set; }
        [XmlAttributeAttribute]
        public double CurrentOffsetLevel { get; set; }
    }

    [Serializable]
    public class TunerSettings : CategoryItem
    {
        /// <summary>
        /// Every instance passes the same name, TunerSettings, to the CategoryItem base, and the
        /// constructor takes no arguments.
        /// </summary>
        public TunerSettings() : base("TunerSettings") { }
    }
}
