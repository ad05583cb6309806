using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.Tuner
{
    /// <summary>
    /// Commutation and sensor calibration experiment limits and defaults. Levels are in percent of
    /// the continuous current.
    /// </summary>
    [Serializable]
    public class CommutationAndSensorCalibrationSettings
    {
        [XmlAttributeAttribute]
        public double MinVelocity { get; set; }
        [XmlAttributeAttribute]
        public double MaxVelocity { get; set; }
        [XmlAttributeAttribute]
        public double MinofCL { get; set; }
        [XmlAttributeAttribute]
        public double MaxofCL { get; set; }
        [XmlAttributeAttribute]
        public double MinDisplacement { get; set; }
        [XmlAttributeAttribute]
        public double MaxDisplacement { get; set; }
        [XmlAttributeAttribute]
        public double CurrentRatio { get; set; }
        [XmlAttributeAttribute]
        public double CurrentLevel { get; set; }
        [XmlAttributeAttribute]
        public double Velocity { get; set; }
        [XmlAttributeAttribute]
        public double Displacement { get; set; }
        [XmlAttributeAttribute]
        public int ResolverClock { get; set; }
    }

    /// <summary>
    /// Closed loop current plant identification.
    /// </summary>
    [Serializable]
    public class CurrentClosedLoopIdSettings
    {
        [XmlAttributeAttribute]
        public double VoltagePM { get; set; }
        [XmlAttributeAttribute]
        public double VoltageBW { get; set; }
        [XmlAttributeAttribute]
        public double KpStart { get; set; }
        [XmlAttributeAttribute]
        public double KiStart { get; set; }
        [XmlAttributeAttribute]
        public double VoltageFirstFreq { get; set; }
        [XmlAttributeAttribute]
        public bool PlantByInitialIdent { get; set; }
        [XmlAttributeAttribute]
        public int FrequencyArrayCapacity { get; set; }
        [XmlAttributeAttribute]
        public double MinFrequency { get; set; }
        [XmlAttributeAttribute]
        public double MaxFrequency { get; set; }
        [XmlAttributeAttribute]
        public int MainExperimentCapacity { get; set; }
        [XmlAttributeAttribute]
        public int InitialExperimentCapacity { get; set; }
        [XmlAttributeAttribute]
        public double MaxGain { get; set; }
        [XmlAttributeAttribute]
        public double HighScaling { get; set; }
        [XmlAttributeAttribute]
        public double LowScaling { get; set; }
        [XmlAttributeAttribute]
        public double HighLimitStd { get; set; }
        [XmlAttributeAttribute]
        public double LowLimitStd { get; set; }
        [XmlAttributeAttribute]
        public int PAResolution { get; set; }
        [XmlAttributeAttribute]
        public double VoltageAmplitudeLimit { get; set; }
    }

    /// <summary>
    /// Current identification experiment limits.
    /// </summary>
    [Serializable]
    public class CurrentExperimentSettings
    {
        [XmlAttributeAttribute]
        public double MinCurrentLevel { get; set; }
    }
}
