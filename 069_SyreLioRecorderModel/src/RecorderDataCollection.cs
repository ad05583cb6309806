/*
 * Keeps one recorded signal's x and y values in one of two chart collections, picked by whether
 * the x values never decrease. SetData pads the two lists to the same length, sets the ascending
 * flag, sizes and clears the stores, and then appends, so every read method answers from whichever
 * store the flag selects. An optional point list can pair each y value with an x taken from
 * another signal's y values, and GetDisplayData prefers that list when it exists. Listeners learn
 * through DataTypeChanged when a new data set switches the store in use.
 */
using SyreLio.Core.UI.WPF.TreeGrid;
using NationalInstruments.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SyreLio.Recorder.Model
{
    public class RecorderDataCollection
    {
        #region Members
        /// <summary>
        /// Used while IsAscendingData is true, with each sample's Index as x and Value as y.
        /// </summary>
        ChartCollection<double, double> ascendingData = new ChartCollection<double, double>();
        /// <summary>
        /// Used only while IsAscendingData is false, holding plain (X, Y) points.
        /// </summary>
        ChartCollection<Point> nonAscendingData = new ChartCollection<Point>();

        /// <summary>
        /// Built by SetXAxis and rebuilt by RefreshXAxis; its X values come from another signal,
        /// not from either store above.
        /// </summary>
        RangeObservableCollection<Point> _dataWithXAxis;

        /// <summary>
        /// Starts true and is only reassigned by SetAscendingDataFlag, so every read before the
        /// first SetData uses the ascending store.
        /// </summary>
        bool IsAscendingData = true;
        #endregion

        #region Properties
        public int Count
        {
            get
            {
                if (IsAscendingData)
                {
                    return ascendingData.Count;
                }
                else
                {
                    return nonAscendingData.Count;
                }
            }
        }
        /// <summary>
        /// The underlying AppendCount is cast to int here.
        /// </summary>
        public int AppendCount
        {
            get
            {
                if (IsAscendingData)
                {
                    return (int)ascendingData.AppendCount;
                }
                else
                {
                    return (int)nonAscendingData.AppendCount;
                }
            }
        }
        public RangeObservableCollection<Point> DataWithXAxis
        {
            get
            {
                return _dataWithXAxis;
            }
            set
            {
                if (_dataWithXAxis != value)
                {
                    _dataWithXAxis = value;
                }
            }
        }
        #endregion

        #region Events
        public event EventHandler DataTypeChanged;
        #endregion

        #region Methods

        /// <summary>
        /// A zero capacity, for example from an empty SetData, becomes 100000. Only the active
        /// store is resized, so the flag must already be correct when this runs.
        /// </summary>
        public void SetCapacity(int capacity)
        {
            if (capacity == 0)
            {
                capacity = 100000;
            }
            if (this.IsAscendingData)
            {
                this.ascendingData.Capacity = capacity;
            }
            else
            {
                this.nonAscendingData.Capacity = capacity;
            }
        }

        public List<double> GetXList()
        {
            if (IsAscendingData)
            {
                return ascendingData.Select(d => d.Index).ToList();
            }
            else
            {
                return nonAscendingData.Select(d => d.X).ToList();
            }
        }

        public List<double> GetYList()
        {
            if (IsAscendingData)
            {
                return ascendingData.Select(d => d.Value).ToList();
            }
            else
            {
                return nonAscendingData.Select(d => d.Y).ToList();
            }
        }

        /// <summary>
        /// Pads the shorter list with zeros by adding to the caller's own lists. For example x =
        /// [1, 2] and y = [5, 6, 7, 8] makes x = [1, 2, 0, 0], which then counts as non-ascending
        /// because 0 &lt; 2.
        /// </summary>
        public void SetData(List<double> xValues, List<double> yValues)
        {
            bool wasAscendingData = IsAscendingData;

            int numberOfValues = yValues == null ? 0 : yValues.Count;
            //Make the list size equal to the data
            if (xValues == null || xValues.Count < numberOfValues)
            {
                //fill the xValues with vaues per the yValues count
                int startCount = 0;
                if (xValues == null)
                {
                    xValues = new List<double>();
                }
                else
                {
                    startCount = xValues.Count;
                }
                for (int i = startCount; i < numberOfValues; i++)
                {
                    xValues.Add(0);
                }

            }
            else if (yValues == null || yValues.Count < xValues.Count)
            {
                //fill the yvalues with vaues per the xValues count
                int startCount = 0;
                if (yValues == null)
                {
                    yValues = new List<double>();
                }
                else
                {
                    startCount = yValues.Count;
                }
                for (int i = startCount; i < xValues.Count; i++)
                {
                    yValues.Add(0);
                }
            }


            // The flag is set before sizing and appending so that both calls target the store that
            // will hold this data.
            SetAscendingDataFlag(xValues);

            SetCapacity(xValues.Count);

            // Both stores are cleared, so nothing from an earlier data set stays in the store that
            // is now inactive.
            Clear();

            AppendData(xValues, yValues);

            // An existing x-axis list keeps its X values and takes the new y values, and it
            // shrinks to the shorter of the two lengths.
            if (DataWithXAxis != null)
            {
                RefreshXAxis();
            }

            // The event fires only when the new data switches stores, not on every call.
            if (wasAscendingData != IsAscendingData)
            {
                RaiseDataTypeChange();
            }
        }

        /// <summary>
        /// Here count acts as an end index, not a length. With index 2 and count 5 the result holds
        /// the x values at positions 2, 3 and 4.
        /// </summary>
        public List<double> GetXRange(int index, int count)
        {
            List<double> xValues = new List<double>();
            for (int i = index; i < count; i++)
            {
                xValues.Add(this.GetX(i));
            }
            return xValues;
        }

        /// <summary>
        /// Same end-index rule as GetXRange, read through GetY.
        /// </summary>
        public List<double> GetYRange(int index, int count)
        {
            List<double> yValues = new List<double>();
            for (int i = index; i < count; i++)
            {
                yValues.Add(this.GetY(i));
            }
            return yValues;
        }

        /// <summary>
        /// The y values of the given signal become the x values here. With 10 local samples and 8
        /// in the axis signal, 8 points are built. A null signal removes the list, so display falls
        /// back to GetData.
        /// </summary>
        public void SetXAxis(SignalData xAxisSignal)
        {
            if (xAxisSignal != null)
            {
                List<Point> newPoints = new List<Point>();
                int newCount = Math.Min(this.Count, xAxisSignal.DataCollection.Count);
                for (int i = 0; i < newCount; i++)
                {
                    double newX = xAxisSignal.DataCollection.GetY(i);
                    double newY = this.GetY(i);

                    newPoints.Add(new Point(newX, newY));
                }
                // A new collection is assigned instead of filling the old one in place.
                DataWithXAxis = new RangeObservableCollection<Point>();
                DataWithXAxis.AddRange(0, newPoints);
            }
            else
            {
                DataWithXAxis = null;
            }
        }

        /// <summary>
        /// Returns the x-axis points when they exist, otherwise the active store.
        /// </summary>
        public IEnumerable GetDisplayData()
        {
            if (DataWithXAxis != null)
            {
                return DataWithXAxis;
            }
            else
            {
                return this.GetData();
            }
        }

        public IEnumerable GetData()
        {
            if (IsAscendingData)
            {
                return ascendingData;
            }
            else
            {
                return nonAscendingData;
            }
        }

        public double GetX(int index)
        {
            if (IsAscendingData)
            {
                return (ascendingData[index]).Index;
            }
            else
            {
                return nonAscendingData[index].X;
            }
        }

        public double GetY(int index)
        {
            if (IsAscendingData)
            {
                return ascendingData[index].Value;
            }
            else
            {
                return nonAscendingData[index].Y;
            }
        }

        /// <summary>
        /// Does not recheck ascending order, so appended data keeps the store that the last SetData
        /// chose. The ascending branch passes both lists to the chart collection unchanged.
        /// </summary>
        public void AppendData(List<double> xValues, List<double> yValues)
        {
            if (IsAscendingData)
            {
                this.ascendingData.Append(xValues, yValues);
            }
            else
            {
                List<Point> newData = new List<Point>();
                int startIndex = 0;
                int maxCount = 0;
                // The longer list sets the point count, and missing entries become 0. For example
                // x = [1, 2, 3] with y = [4] gives (1,4), (2,0), (3,0).
                if (xValues.Count < yValues.Count)
                {
                    maxCount = yValues.Count;
                }
                else
                {
                    maxCount = xValues.Count;
                }
                for (int i = startIndex; i < maxCount; i++)
                {
                    double xVal = xValues.Count > i ? xValues[i] : 0;
                    double yVal = yValues.Count > i ? yValues[i] : 0;
                    Point p = new Point(xVal, yVal);
                    newData.Add(p);
                }

                this.nonAscendingData.Append(newData);
            }
        }

        public void Clear()
        {
            this.ascendingData.Clear();
            this.nonAscendingData.Clear();
        }

        /// <summary>
        /// LINQ's Last throws InvalidOperationException when the active store is empty.
        /// </summary>
        public double GetLastX()
        {
            if (IsAscendingData)
            {
                return this.ascendingData.Last().Index;
            }
            else
            {
                return this.nonAscendingData.Last().X;
            }
        }

        /// <summary>
        /// Each Min and Max below scans the whole active store, and LINQ throws
        /// InvalidOperationException on an empty one.
        /// </summary>
        public double GetXMin()
        {
            if (IsAscendingData)
            {
                return this.ascendingData.Min(d => d.Index);
            }
            else
            {
                return this.nonAscendingData.Min(d => d.X);
            }
        }
        public double GetXMax()
        {
            if (IsAscendingData)
            {
                return this.ascendingData.Max(d => d.Index);
            }
            else
            {
                return this.nonAscendingData.Max(d => d.X);
            }
        }
        public double GetYMin()
        {
            if (IsAscendingData)
            {
                return this.ascendingData.Min(d => d.Value);
            }
            else
            {
                return this.nonAscendingData.Min(d => d.Y);
            }
        }
        public double GetYMax()
        {
            if (IsAscendingData)
            {
                return this.ascendingData.Max(d => d.Value);
            }
            else
            {
                return this.nonAscendingData.Max(d => d.Y);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only X is kept from the old points, and each Y is re-read from the store. If the store
        /// now holds fewer samples, the extra points are dropped.
        /// </summary>
        private void RefreshXAxis()
        {
            List<System.Windows.Point> newPoints = new List<Point>();
            int newCount = Math.Min(this.Count, DataWithXAxis.Count);
            for (int i = 0; i < newCount; i++)
            {
                double newX = DataWithXAxis[i].X;
                double newY = this.GetY(i);

                newPoints.Add(new Point(newX, newY));
            }

            // Clearing before AddRange replaces the points in the same collection object, unlike
            // SetXAxis, which assigns a new one.
            DataWithXAxis.Clear();
            DataWithXAxis.AddRange(0, newPoints);
        }

        /// <summary>
        /// Equal neighbours still count as ascending: [1, 1, 2] stays true, while [1, 3, 2] sets
        /// false at the second pair. Empty and one-element lists stay true.
        /// </summary>
        private void SetAscendingDataFlag(List<double> xValues)
        {
            IsAscendingData = true;
            for (int i = 1; i < xValues.Count; i++)
            {
                if (xValues[i] < xValues[i - 1])
                {
                    IsAscendingData = false;
                    break;
                }
            }
        }

        private void RaiseDataTypeChange()
        {
            // The null check skips raising when nothing is subscribed. The handler receives null
            // as its EventArgs.
            if (DataTypeChanged != null)
            {
                DataTypeChanged(this, null);
            }
        }

        #endregion
    }
}
