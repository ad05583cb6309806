/*
 * Stores the settings of one signal analysis as XML elements: two string lists, an analysis type,
 * a result name, a scaling factor and a start and end index.
 */
using System;
using SyreLio.Core.Base.Collections;
using SyreLio.Recorder.Model.Analysis;
using System.Xml.Serialization;


namespace SyreLio.Recorder.Model
{
    [Serializable]
    public class AnalizeSignalAlgorithm
    {
        [XmlElement]
        public SerializableList<string> CollectionFirst { get; set; }

        [XmlElement]
        public SerializableList<string> CollectionTwo { get; set; }

        [XmlElement]
        public AnalysisType Regime { get; set; }

        [XmlElement]
        public string ResultName { get; set; }

        [XmlElement]
        public double Factor { get; set; }

        [XmlElement]
        public int StartIndex { get; set; }

        [XmlElement]
        public int EndIndex { get; set; }

        /// <summary>
        /// Both lists are created here, so a new instance holds empty lists rather than null.
        /// </summary>
        public AnalizeSignalAlgorithm()
        {
            CollectionFirst = new SerializableList<string>();
            CollectionTwo = new SerializableList<string>();
        }
    }
}
