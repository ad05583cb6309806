/*
 * Describes one signal's setup for XML storage. The target object itself is excluded from XML, and
 * only its name is kept through TargetName.
 */
using System;
using System.Xml.Serialization;
using SyreLio.Core.Base;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.Recorder.Model.Setup
{
    [Serializable]
    public class SignalSetup : SignalSetupBase
    {
        private TargetModel _target;
        [XmlIgnore]
        public TargetModel Target
        {
            get { return _target; }
            // Assigning null clears the target but keeps the previous TargetName, so the name
            // still records the last target.
            set
            {
                _target = value;
                if (_target != null)
                {
                    TargetName = _target.Name;
                }
            }
        }
        [XmlAttribute]
        public string TargetName { get; set; }
        public uint? AxisOrSocketIndex { get; set; }

        [XmlElement]
        public SignalMetaData MetaData { get; set; }

        [XmlElement]
        public VariableGallerexPIEx PIData { get; set; }
        
        [XmlElement]
        public int DeveloperID { get; set; }
    }
}
