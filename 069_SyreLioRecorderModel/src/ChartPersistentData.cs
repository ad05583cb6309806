/*
 * Holds a recording chart's persisted view settings: its x-axis signal, chart type, visible x and
 * y ranges, an x-axis base label and a frequency-chart flag. Each setter stores a new value only
 * when it differs from the current one, then calls NotifyPropertyChanged with the property's name.
 * SetXRange and SetYRange merge optional bounds into the current range through the static
 * SetRange. They assign the result on the dispatcher only when a bound actually changes.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using SyreLio.Core.Base.Threading;
using SyreLio.Recorder.Model.Properties;
using DraleLix.Common.EASComponents.Recording;
using NationalInstruments.Controls;



namespace SyreLio.Recorder.Model
{
    [Serializable]
    public class ChartPersistentData : RecordingChartData_Base
    {
        /// <summary>
        /// ChartType is set through its setter, so a notification is raised only if Recording
        /// differs from the field's default value.
        /// </summary>
        public ChartPersistentData()
        {
            ChartType = ChartType.Recording;
            XAxisName = Resources.XAXIS_NAME_TIME;
        }

        #region Members

        private SignalData _xAxisSignal;
        private ChartType _chartType;
        private bool _isFrequencyChart;
        /// <summary>
        /// These are the visible windows until a range is set or loaded: 0 to 10 on x and -40 to 40
        /// on y.
        /// </summary>
        private Range<double> _xRange = new Range<double>(0.0, 10.0);
        private Range<double> _yRange = new Range<double>(-40.0, 40.0);
        private string _xBaseName = Resources.XBaseName_Time;

        #endregion


        #region Properties

        public SignalData XAxisSignal
        {
            get
            {
                return _xAxisSignal;
            }
            set
            {
                if (_xAxisSignal != value)
                {
                    _xAxisSignal = value;
                    NotifyPropertyChanged("XAxisSignal");
                }
            }
        }

        public ChartType ChartType
        {
            get
            {
                return _chartType;
            }
            set
            {
                if (_chartType != value)
                {
                    _chartType = value;
                    NotifyPropertyChanged("ChartType");
                }
            }
        }

        public Range<double> XRange
        {
            get { return _xRange; }
            set
            {
                if (_xRange != value)
                {
                    _xRange = value;
                    NotifyPropertyChanged("XRange");
                }
            }
        }

        public Range<double> YRange
        {
            get { return _yRange; }
            set
            {
                if (_yRange != value)
                {
                    _yRange = value;
                    NotifyPropertyChanged("YRange");
                }
            }
        }

        /// <summary>
        /// A missing or NaN bound keeps the current one, and null means nothing would change, so
        /// callers can skip the update. Example: for 0..10, min null and max 20 gives 0..20, while
        /// min NaN and max 10 gives null.
        /// </summary>
        public static Range<double>? SetRange(Range<double> range, double? min, double? max)
        {
            double newMin = min.HasValue && !double.IsNaN(min.Value) ? min.Value : range.Minimum;
            double newMax = max.HasValue && !double.IsNaN(max.Value) ? max.Value : range.Maximum;
            if (range.Minimum == newMin && range.Maximum == newMax)
            {
                return null;
            }

            return Range.Create(newMin, newMax);
        }

        public void SetXRange(double? min, double? max)
        {
            // The new range is computed from XRange at call time, before the assignment is queued.
            var range = SetRange(XRange, min, max);
            if (range.HasValue)
            {
                // The setter and its change notification run through DispatchService at Render
                // priority instead of directly on the calling thread.
                DispatchService.Invoke(() => XRange = range.Value, System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        public void SetYRange(double? min, double? max)
        {
            var range = SetRange(YRange, min, max);
            if (range.HasValue)
            {
                DispatchService.Invoke(() => YRange = range.Value, System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// This is excluded from XML, so a deserialized chart keeps the field initializer's value.
        /// </summary>
        [XmlIgnore]
        public string XBaseName
        {
            get { return _xBaseName; }
            set
            {
                if (_xBaseName != value)
                {
                    _xBaseName = value;
                    NotifyPropertyChanged("XBaseName");
                }
            }
        }

        /// <summary>
        /// This is excluded from XML as well, so it is false after loading until set again.
        /// </summary>
        [XmlIgnore]
        public bool IsFrequencyChart
        {
            get
            {
                return _isFrequencyChart;
            }
            set
            {
                if (_isFrequencyChart != value)
                {
                    _isFrequencyChart = value;
                    NotifyPropertyChanged("IsFrequencyChart");
                }
            }
        }

        #endregion

    }
}
