using System;
using System.Linq;
using SyreLio.Core.Base;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// A table of path points (PVT, PT or P). NumberOfPoints sizes the table: raising it appends
    /// new rows and lowering it drops rows from the end. Each row holds one value per axis.
    /// </summary>
    public class PathTableEditingModel : TableEditingBaseModel
    {
        private bool _absolutePosition;
        private bool _absoluteTime;
        private CurveStyleEnum _curveStyle;
        private int _numberOfPoints;
        private int _numberOfAxes;

        /// <summary>
        /// Tells the editor of the settings whose change reaches the rows: AbsoluteTime,
        /// NumberOfAxes and TimeGap.
        /// </summary>
        public Action<object, string> PropetyChangedEvent;

        public PathTableEditingModel()
            : base()
        {
        }

        public PathTableEditingModel(TableTypeEnum tableType)
            : base(tableType)
        {
        }

        public bool AbsolutePosition
        {
            get { return _absolutePosition; }
            set
            {
                if (_absolutePosition != value)
                {
                    _absolutePosition = value;
                    RaisePropertyChanged("AbsolutePosition");
                }
            }
        }

        public bool AbsoluteTime
        {
            get { return _absoluteTime; }
            set
            {
                if (_absoluteTime != value)
                {
                    _absoluteTime = value;
                    RaisePropertyChanged("AbsoluteTime");
                    if (PropetyChangedEvent != null)
                        PropetyChangedEvent(this, "AbsoluteTime");
                }
            }
        }

        public CurveStyleEnum CurveStyle
        {
            get { return _curveStyle; }
            set
            {
                if (_curveStyle != value)
                {
                    _curveStyle = value;
                    RaisePropertyChanged("CurveStyle");
                }
            }
        }

        /// <summary>
        /// Rows get or lose values so that each holds one per axis.
        /// </summary>
        public int NumberOfAxes
        {
            get { return _numberOfAxes; }
            set
            {
                if (_numberOfAxes != value)
                {
                    _numberOfAxes = value;
                    foreach (PathTableRowModel row in TableRows.OfType<PathTableRowModel>())
                    {
                        SetAxesValues(row);
                    }
                    RaisePropertyChanged("NumberOfAxes");
                    if (PropetyChangedEvent != null)
                        PropetyChangedEvent(this, "NumberOfAxes");
                }
            }
        }

        public int NumberOfPoints
        {
            get { return _numberOfPoints; }
            set
            {
                if (_numberOfPoints != value)
                {
                    while (TableRows.Count < value)
                    {
                        TableRows.Add(CreateNewRow());
                    }
                    while (TableRows.Count > value && TableRows.Count > 0)
                    {
                        TableRows.RemoveAt(TableRows.Count - 1);
                    }
                    UpdateNumberOfPoints(value);
                }
            }
        }

        /// <summary>
        /// Takes the count of rows that were added or removed directly, without touching the rows.
        /// </summary>
        public void UpdateNumberOfPoints(int numberOfPoints)
        {
            if (_numberOfPoints != numberOfPoints)
            {
                _numberOfPoints = numberOfPoints;
                RaisePropertyChanged("NumberOfPoints");
            }
        }

        /// <summary>
        /// A row for the end of the table, with its Index set and an empty value per axis; it is
        /// not added here.
        /// </summary>
        public virtual PathTableRowModel CreateNewRow()
        {
            var row = new PathTableRowModel { Index = TableRows.Count + 1 };
            SetAxesValues(row);
            return row;
        }

        private void SetAxesValues(PathTableRowModel row)
        {
            foreach (object axis in row.Values.Keys.Where(k => (int)k >= NumberOfAxes).ToList())
            {
                row.Values.Remove(axis);
            }
            for (int axis = 0; axis < NumberOfAxes; axis++)
            {
                if (!row.Values.ContainsKey(axis))
                    row.Values.Add(axis, new DoubleValue());
            }
        }
    }
}
