// Stand-in for the maker's DraleLix.Common.EASComponents library (Recording): the model of a saved
// scope (charts, their signals, the recorded values and the file's own properties).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DraleLix.Common.EASComponents.Recording
{
    /// <summary>One saved scope: charts, recorded value columns and their names.</summary>
    public class RecordingDataModel
    {
        public FileProperties FileProperties { get; set; }
        public RecordingProperties RecordingProperties { get; set; }
        public List<RecordingChartData> ChartDataList { get; set; }
        public List<SignalsDataCollection> SignalsDataCollections { get; set; }
        /// <summary>Signal id to the name shown for it.</summary>
        public Dictionary<int, string> SignalsNameList { get; set; }
        public bool SaveIndexValuesInFile { get; set; }
    }

    public class FileProperties
    {
        public DateTime CreationTime { get; set; }
        public DateTime LastUpdate { get; set; }
    }

    public class RecordingProperties
    {
        public double Resolution { get; set; }
        public double SamplingTime { get; set; }
        public double RecordingTime { get; set; }
    }

    /// <summary>Signals recorded against one X axis signal (time or another signal).</summary>
    public class SignalsDataCollection
    {
        public SignalsDataCollection(int xAxisSignalId, Dictionary<int, SignalRecordingData> signalDataList)
        {
            XAxisSignalID = xAxisSignalId;
            SignalDataList = signalDataList;
        }

        public int XAxisSignalID { get; set; }
        /// <summary>Signal id to its values.</summary>
        public Dictionary<int, SignalRecordingData> SignalDataList { get; set; }
    }

    public class SignalRecordingData
    {
        public SignalRecordingData(int signalRecordingId, List<double> values)
        {
            SignalRecordingId = signalRecordingId;
            Values = values;
        }

        public int SignalRecordingId { get; set; }
        public List<double> Values { get; set; }
    }

    /// <summary>Settings of a chart that are saved with it; change notification on each set.</summary>
    [Serializable]
    public class RecordingChartData_Base : INotifyPropertyChanged
    {
        private int _index;
        private string _name;
        private string _xAxisName;
        private string _yAxisName;
        private string _xAxisUnitName;
        private string _yAxisUnitName;
        private ScaleTypeGallerex _xAxisScale;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int Index { get { return _index; } set { if (_index != value) { _index = value; NotifyPropertyChanged("Index"); } } }
        public string Name { get { return _name; } set { if (_name != value) { _name = value; NotifyPropertyChanged("Name"); } } }
        public string XAxisName { get { return _xAxisName; } set { if (_xAxisName != value) { _xAxisName = value; NotifyPropertyChanged("XAxisName"); } } }
        public string YAxisName { get { return _yAxisName; } set { if (_yAxisName != value) { _yAxisName = value; NotifyPropertyChanged("YAxisName"); } } }
        public string XAxisUnitName { get { return _xAxisUnitName; } set { if (_xAxisUnitName != value) { _xAxisUnitName = value; NotifyPropertyChanged("XAxisUnitName"); } } }
        public string YAxisUnitName { get { return _yAxisUnitName; } set { if (_yAxisUnitName != value) { _yAxisUnitName = value; NotifyPropertyChanged("YAxisUnitName"); } } }
        public ScaleTypeGallerex XAxisScale { get { return _xAxisScale; } set { if (_xAxisScale != value) { _xAxisScale = value; NotifyPropertyChanged("XAxisScale"); } } }
    }

    /// <summary>A chart as saved in a scope file: its settings, signals and X axis signal.</summary>
    public class RecordingChartData : RecordingChartData_Base
    {
        public RecordingChartData()
        {
            SignalDisplayDataList = new List<SignalDisplayData>();
        }

        /// <summary>Copies the saved settings of a live chart.</summary>
        public RecordingChartData(RecordingChartData_Base source) : this()
        {
            Index = source.Index;
            Name = source.Name;
            XAxisName = source.XAxisName;
            YAxisName = source.YAxisName;
            XAxisUnitName = source.XAxisUnitName;
            YAxisUnitName = source.YAxisUnitName;
            XAxisScale = source.XAxisScale;
        }

        public List<SignalDisplayData> SignalDisplayDataList { get; set; }
        /// <summary>Id of the X axis values; 0 while none is bound.</summary>
        public int XAxisSignalID { get; set; }
    }

    /// <summary>How one signal is drawn; change notification on each set.</summary>
    [Serializable]
    public class SignalDisplayData : INotifyPropertyChanged
    {
        private int _signalID;
        private string _name;
        private Color _lineColor;
        private LineStyleGallerex _lineType;
        private LineWidth _lineSize;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int SignalID { get { return _signalID; } set { if (_signalID != value) { _signalID = value; NotifyPropertyChanged("SignalID"); } } }
        public string Name { get { return _name; } set { if (_name != value) { _name = value; NotifyPropertyChanged("Name"); } } }
        public Color LineColor { get { return _lineColor; } set { if (_lineColor != value) { _lineColor = value; NotifyPropertyChanged("LineColor"); } } }
        public LineStyleGallerex LineType { get { return _lineType; } set { if (_lineType != value) { _lineType = value; NotifyPropertyChanged("LineType"); } } }
        public LineWidth LineSize { get { return _lineSize; } set { if (_lineSize != value) { _lineSize = value; NotifyPropertyChanged("LineSize"); } } }
    }
}
