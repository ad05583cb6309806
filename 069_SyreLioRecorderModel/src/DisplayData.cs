/*
 * Groups the data written to and read from XML for one recording display: charts keyed by an
 * integer, a list of signal display entries, display metadata, recording data and properties, and
 * file properties. A new instance has an empty chart dictionary, an empty signal list and fresh
 * metadata. RecordingData, RecordingProperties and RecordingFileProperties start null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SyreLio.Core.Base.Collections;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Model
{
    [Serializable]
    public class DisplayData
    {
        [XmlElement("ChartDataList")]
        public SerializableDictionary<int, ChartData> ChartDataList { get; set; }
        
        [XmlElement("UnShownSignalsList")]
        public List<SignalDisplayDataEx> UnShownSignalsList { get; set; }

        [XmlElement("DisplayMetaData")]
        public DisplayMetaData DisplayMData { get; set; }
        [XmlElement("RecordingData")]
        public RecordingData RecordingData { get; set; }

        [XmlElement("RecordingProperties")]
        public RecordingProperties RecordingProperties { get; set; }
        /// <summary>
        /// With no XmlElement attribute, XmlSerializer writes this under its property name.
        /// </summary>
        public FileProperties RecordingFileProperties { get; set; }

        public DisplayData()
        {
            ChartDataList = new SerializableDictionary<int, ChartData>();
            DisplayMData = new DisplayMetaData();
            UnShownSignalsList = new List<SignalDisplayDataEx>();
         }


    }
}
