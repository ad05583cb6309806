/*
 * Holds per-signal statistics rows for a chart's two markers, and the table model that owns them;
 * both raise PropertyChanged so bound views refresh. SignalStatisticsModel keeps an
 * ObservableCollection of SignalStatistics rows keyed by SignalName. SetSignalName adds a
 * placeholder row whose numbers are all NaN, and SetValue later overwrites the numbers of every
 * row with that name. RemoveSignalByName and UpdateSignalColorByName drop or recolor those rows.
 * Adding, removing and recoloring run inside delegates passed to DispatchService.BeginInvoke,
 * while SetValue edits rows directly on the calling thread, so a row must already be in the table
 * for SetValue to reach it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.Base.Threading;

namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// One row of the statistics table. Most setters notify on every assignment, but
    /// MarkersTimeDifference, RMS_AC and RMS_DC notify only when the value differs. Because NaN
    /// never equals itself, assigning NaN to those three still notifies each time.
    /// </summary>
    public class SignalStatistics : INotifyPropertyChanged
    {
        string signalName;
        public string SignalName
        {
            get
            {
                return signalName;
            }
            set
            {
                signalName = value;
                NotifyPropertyChanged("SignalName");
            }
        }

        double minimum;
        public double Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                minimum = value;
                NotifyPropertyChanged("Minimum");
            }
        }

        double _marker1Time;
        public double Marker1Time
        {
            get
            {
                return _marker1Time;
            }
            set
            {
                _marker1Time = value;
                NotifyPropertyChanged("Marker1Time");
            }
        }

        double maximum;
        public double Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
                NotifyPropertyChanged("Maximum");
            }
        }

        double _marker2Time;
        public double Marker2Time
        {
            get
            {
                return _marker2Time;
            }
            set
            {
                _marker2Time = value;
                NotifyPropertyChanged("Marker2Time");
            }
        }

        double _markersTimeDifference;
        public double MarkersTimeDifference
        {
            get
            {
                return _markersTimeDifference;
            }
            set
            {
                if (_markersTimeDifference != value)
                {
                    _markersTimeDifference = value;
                    NotifyPropertyChanged("MarkersTimeDifference");
                }
            }
        }

        double average;
        public double Average
        {
            get
            {
                return average;
            }
            set
            {
                average = value;
                NotifyPropertyChanged("Average");
            }
        }

        double _tolerance;
        public double Tolerance
        {
            get
            {
                return _tolerance;
            }
            set
            {
                _tolerance = value;
                NotifyPropertyChanged("Tolerance");
            }
        }

        double _rms_AC;
        public double RMS_AC
        {
            get
            {
                return _rms_AC;
            }
            set
            {
                if (_rms_AC != value)
                {
                    _rms_AC = value;
                    NotifyPropertyChanged("RMS_AC");
                }
            }
        }

        double _rms_DC;
        public double RMS_DC
        {
            get
            {
                return _rms_DC;
            }
            set
            {
                if (_rms_DC != value)
                {
                    _rms_DC = value;
                    NotifyPropertyChanged("RMS_DC");
                }
            }
        }

        /// <summary>
        /// Holds Color.Name rather than a Color: Color.Red gives "Red", while a color built from
        /// ARGB numbers gives its hex digits, such as "ff112233".
        /// </summary>
        string signalColor;
        public string SignalColor
        {
            get
            {
                return signalColor;
            }
            set
            {
                signalColor = value;
                NotifyPropertyChanged("SignalColor");
            }
        }
        /// <summary>
        /// Leaves every number at 0 and the name and color null, unlike the two-argument
        /// constructor, which fills the numbers with NaN.
        /// </summary>
        public SignalStatistics() { }
        // Used for initializing Signals Statistics rows
        public SignalStatistics(string signalName, Color color)
          : this(signalName, color, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN)
        {

        }

        /// <summary>
        /// Assigns through the property setters, so the same notify rules apply, but no handler can
        /// be attached while the constructor runs, so no listener sees these events. The
        /// two-argument form passes NaN for all nine numbers, so a new row shows no value until
        /// SetValue fills it.
        /// </summary>
        public SignalStatistics(string signalName, Color color,
                double timeM1, double timeM2, double timeDiff,
                double minimum, double maximum, double average,
                    double rms_AC, double rms_DC, double tolerance)
        {
            this.SignalName = signalName;
            this.SignalColor = color.Name;
            this.Marker1Time = timeM1;
            this.Marker2Time = timeM2;
            this.MarkersTimeDifference = timeDiff;
            this.Minimum = minimum;
            this.Maximum = maximum;
            this.Average = average;
            this.RMS_AC = rms_AC;
            this.RMS_DC = rms_DC;
            this.Tolerance = tolerance;
        }

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when there is no subscriber.
        /// The strings passed in must match the property names exactly for bindings to refresh.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Table model for the statistics view that carries the axis, cursor and unit labels plus the
    /// row collection. AxisName notifies on every set. The cursor, unit and IsFrequencyChart
    /// setters notify only on a real change, and they compare strings by value.
    /// </summary>
    public class SignalStatisticsModel : INotifyPropertyChanged
    {
        string axisName;

        string _cursor1Name;
        string _cursor2Name;
        string _xAxisUnitName;
        string _yAxisUnitName;
        private bool _isFrequencyChart;

        /// <summary>
        /// Created once in the constructor. Assigning a new collection through the public setter
        /// raises no PropertyChanged, so a bound view keeps showing the old one.
        /// </summary>
        public ObservableCollection<SignalStatistics> SignalStatisticsTable { get; set; }

        public SignalStatisticsModel()
        {
            SignalStatisticsTable = new ObservableCollection<SignalStatistics>();
        }
        public string AxisName
        {
            get
            {
                return axisName;
            }
            set
            {
                axisName = value;
                NotifyPropertyChanged("AxisName");
            }
        }

        public string Cursor1Name
        {
            get
            {
                return _cursor1Name;
            }
            set
            {
                if (_cursor1Name != value)
                {
                    _cursor1Name = value;
                    NotifyPropertyChanged("Cursor1Name");
                }
            }
        }

        public string Cursor2Name
        {
            get
            {
                return _cursor2Name;
            }
            set
            {
                if (_cursor2Name != value)
                {
                    _cursor2Name = value;
                    NotifyPropertyChanged("Cursor2Name");
                }
            }
        }

        public string XAxisUnitName
        {
            get
            {
                return _xAxisUnitName;
            }
            set
            {
                if (_xAxisUnitName != value)
                {
                    _xAxisUnitName = value;
                    NotifyPropertyChanged("XAxisUnitName");
                }
            }
        }

        public string YAxisUnitName
        {
            get
            {
                return _yAxisUnitName;
            }
            set
            {
                if (_yAxisUnitName != value)
                {
                    _yAxisUnitName = value;
                    NotifyPropertyChanged("YAxisUnitName");
                }
            }
        }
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

        /// <summary>
        /// Overwrites the nine numbers of each row whose SignalName equals signalName, duplicates
        /// included, and leaves the name untouched. If no row matches, nothing changes and no row
        /// is added, so SetSignalName's row must exist first. It runs on the caller's thread rather
        /// than through DispatchService.
        /// </summary>
        public void SetValue(string signalName, Color color,
            double timeM1, double timeM2, double timeDiff,
                double minimum, double maximum, double average,
                    double rms_AC, double rms_DC, double tolerance)
        {
            foreach (SignalStatistics signalStatistics in SignalStatisticsTable)
            {
                if (signalStatistics.SignalName == signalName)
                {
                    signalStatistics.Marker1Time = timeM1;
                    signalStatistics.Marker2Time = timeM2;
                    signalStatistics.MarkersTimeDifference = timeDiff;
                    signalStatistics.Minimum = minimum;
                    signalStatistics.Maximum = maximum;
                    signalStatistics.Average = average;
                    signalStatistics.RMS_AC = rms_AC;
                    signalStatistics.RMS_DC = rms_DC;
                    signalStatistics.Tolerance = tolerance;
                }
            }
        }

        /// <summary>
        /// Adds a new NaN-filled row without checking for an existing row of that name. Calling it
        /// twice yields two rows, which SetValue and the remove and color methods then treat alike.
        /// The add happens inside the delegate given to DispatchService.BeginInvoke.
        /// </summary>
        public void SetSignalName(string signalName, Color color)
        {
            DispatchService.BeginInvoke(() => 
            {
                SignalStatisticsTable.Add(new SignalStatistics(signalName, color));
            });
        }

        /// <summary>
        /// Removes every row named name inside a DispatchService.BeginInvoke delegate. An unknown
        /// name removes nothing.
        /// </summary>
        public void RemoveSignalByName(string name)
        {
            DispatchService.BeginInvoke(() =>
            {
                // Matches are gathered first because removing from the ObservableCollection during
                // its own foreach would throw InvalidOperationException.
                List<SignalStatistics> items = new List<SignalStatistics>();

                foreach (SignalStatistics signalStatsObj in SignalStatisticsTable)
                {
                    if (signalStatsObj.SignalName == name)
                    {
                        items.Add(signalStatsObj);
                    }
                }

                foreach (SignalStatistics match in items)
                {
                    SignalStatisticsTable.Remove(match);
                }
            });
        }

        /// <summary>
        /// Sets SignalColor to color.Name on every row with that name inside a
        /// DispatchService.BeginInvoke delegate. Each changed row raises its own PropertyChanged,
        /// while the collection itself reports no change.
        /// </summary>
        public void UpdateSignalColorByName(string name, Color color)
        {
            DispatchService.BeginInvoke(() =>
            {
                List<SignalStatistics> items = SignalStatisticsTable.Where(s => s.SignalName == name).ToList();
                foreach (SignalStatistics item in items)
                {
                    item.SignalColor = color.Name;
                }
            });
        }

        /// <summary>
        /// Raises PropertyChanged for the model-level properties only; each SignalStatistics
        /// instance reports its own changes.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
