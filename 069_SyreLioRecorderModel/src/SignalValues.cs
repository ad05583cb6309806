/*
 * Holds per-signal readings at two chart cursors, and the table model that owns them; both raise
 * PropertyChanged for bound views. Each SignalValues row pairs a time with a value at the left
 * cursor, the right cursor and their difference. SignalValuesModel keeps those rows in an
 * ObservableCollection keyed by SignalName. SetSignalName adds a NaN-filled row, and SetValue
 * overwrites the six numbers of matching rows on the calling thread. RemoveSignalByName and
 * UpdateSignalColorByName drop or recolor rows inside delegates handed to
 * DispatchService.BeginInvoke.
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
    /// One row of the values table. Left, Right and Diff receive the cursor times, and ValueLeft,
    /// ValueRight and ValueDiff receive the signal values, as the constructor parameter names show.
    /// Every setter notifies even when the value is unchanged.
    /// </summary>
    public class SignalValues : INotifyPropertyChanged
    {
        string signalName;
        double left;
        double valueLeft;

        double right;
        double valueRight;

        double diff;
        double valueDiff;

        /// <summary>
        /// Stores Color.Name, so a named color reads like "Red" and an ARGB color reads as hex
        /// digits.
        /// </summary>
        string signalColor;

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

        public double Left
        {
            get
            {
                return left;
            }
            set
            {
                left = value;
                NotifyPropertyChanged("Left");
            }
        }

        public double ValueLeft
        {
            get
            {
                return valueLeft;
            }
            set
            {
                valueLeft = value;
                NotifyPropertyChanged("ValueLeft");
            }
        }

        public double Right
        {
            get
            {
                return right;
            }
            set
            {
                right = value;
                NotifyPropertyChanged("Right");
            }
        }

        public double ValueRight
        {
            get
            {
                return valueRight;
            }
            set
            {
                valueRight = value;
                NotifyPropertyChanged("ValueRight");
            }
        }

        public double Diff
        {
            get
            {
                return diff;
            }
            set
            {
                diff = value;
                NotifyPropertyChanged("Diff");
            }
        }

        public double ValueDiff
        {
            get
            {
                return valueDiff;
            }
            set
            {
                valueDiff = value;
                NotifyPropertyChanged("ValueDiff");
            }
        }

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
        /// Leaves every number at 0 and the name and color null, whereas the two-argument
        /// constructor sets the numbers to NaN.
        /// </summary>
        public SignalValues() { }
        // Used for initializing Signals Values rows
        public SignalValues(string signalName, Color color)
            : this(signalName, color, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN)
        {

        }

        /// <summary>
        /// Goes through the property setters, but no listener can be attached yet, so none of these
        /// notifications is observed. The two-argument form passes NaN for all six numbers, leaving
        /// the row blank until SetValue fills it.
        /// </summary>
        public SignalValues(string signalName, Color color,
            double timeLeft, double valueLeft, double timeRight, double valueRight, double timeDiff, double valueDiff)
        {
            this.SignalName = signalName;
            this.SignalColor = color.Name;
            this.Left = timeLeft;
            this.ValueLeft = valueLeft;
            this.Right = timeRight;
            this.ValueRight = valueRight;
            this.Diff = timeDiff;
            this.ValueDiff = valueDiff;
        }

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
    /// Table model for the values view, with the same label properties as the statistics model.
    /// AxisName notifies on every set; the cursor, unit and IsFrequencyChart setters notify only on
    /// a change.
    /// </summary>
    public class SignalValuesModel : INotifyPropertyChanged
    {
        string axisName;

        string _cursor1Name;
        string _cursor2Name;
        string _xAxisUnitName;
        string _yAxisUnitName;
        private bool _isFrequencyChart;

        /// <summary>
        /// Replacing this collection through the public setter raises no PropertyChanged, so
        /// bindings keep the old instance.
        /// </summary>
        public ObservableCollection<SignalValues> SignalValuesTable { get; set; }

        public SignalValuesModel()
        {
            SignalValuesTable = new ObservableCollection<SignalValues>();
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
        /// Copies the three times and three values into each row named signalName, duplicates
        /// included. With no match it adds nothing, so SetSignalName's row must already exist. It
        /// runs directly on the caller's thread.
        /// </summary>
        public void SetValue(string signalName, Color color,
        double timeLeft, double valueleft, double timeRight, double valueRight, double timeDiff, double valueDiff)
        {
            foreach (SignalValues signalvalue in SignalValuesTable)
            {
                if (signalvalue.SignalName == signalName)
                {
                    signalvalue.Left = timeLeft;
                    signalvalue.ValueLeft = valueleft;

                    signalvalue.Right = timeRight;
                    signalvalue.ValueRight = valueRight;

                    signalvalue.Diff = timeDiff;
                    signalvalue.ValueDiff = valueDiff;
                }
            }
        }

        /// <summary>
        /// Adds a NaN row inside a DispatchService.BeginInvoke delegate without checking for an
        /// existing name, so repeated calls produce duplicate rows.
        /// </summary>
        public void SetSignalName(string signalName, Color color)
        {
            DispatchService.BeginInvoke(() => 
            {
                SignalValuesTable.Add(new SignalValues(signalName, color));
            });
        }

        public void RemoveSignalByName(string name)
        {
            DispatchService.BeginInvoke(() => 
            {
                // Matches are collected first because removing from the collection inside its own
                // foreach would throw InvalidOperationException. Every row with the name is
                // removed, and an unknown name removes none.
                List<SignalValues> items = new List<SignalValues>();

                foreach (SignalValues signalvalue in SignalValuesTable)
                {
                    if (signalvalue.SignalName == name)
                    {
                        items.Add(signalvalue);
                    }
                }

                foreach (SignalValues match in items)
                {
                    SignalValuesTable.Remove(match);
                }
            });
        }

        /// <summary>
        /// Sets each matching row's SignalColor to color.Name through a DispatchService.BeginInvoke
        /// delegate. Rows notify individually, and the collection raises no change.
        /// </summary>
        public void UpdateSignalColorByName(string name, Color color)
        {
            DispatchService.BeginInvoke(() =>
            {
                List<SignalValues> items = SignalValuesTable.Where(s => s.SignalName == name).ToList();
                foreach (SignalValues item in items)
                {
                    item.SignalColor = color.Name;
                }
            });
        }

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
