using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// Chart settings of a group recorder tab: the axes drawn in it and the axes of its position
    /// chart. SelectAll is true when every axis of the table is selected and null for a partial
    /// selection.
    /// </summary>
    public class GroupSettingsModel : ObservableObject
    {
        private BetterObservableCollection<AxisElement> _selectedAxes = new BetterObservableCollection<AxisElement>();
        private AxisElement _selectedAxisItem;
        private bool? _selectAll = true;
        private DimensionsEnum _chartDimension;
        private AxisElement _xAxis;
        private AxisElement _yAxis;
        private AxisElement _zAxis;

        /// <summary>
        /// Replacing the collection is raised with the old one, so listeners can leave it.
        /// </summary>
        public BetterObservableCollection<AxisElement> SelectedAxes
        {
            get
            {
                return _selectedAxes;
            }
            set
            {
                if (_selectedAxes != value)
                {
                    var oldValue = _selectedAxes;
                    _selectedAxes = value;
                    RaiseExPropertyChanged("SelectedAxes", oldValue);
                }
            }
        }

        /// <summary>
        /// The axis picked to be added to the selection.
        /// </summary>
        public AxisElement SelectedAxisItem
        {
            get
            {
                return _selectedAxisItem;
            }
            set
            {
                if (_selectedAxisItem != value)
                {
                    _selectedAxisItem = value;
                    RaisePropertyChanged("SelectedAxisItem");
                }
            }
        }

        public bool? SelectAll
        {
            get
            {
                return _selectAll;
            }
            set
            {
                if (_selectAll != value)
                {
                    _selectAll = value;
                    RaisePropertyChanged("SelectAll");
                }
            }
        }

        public DimensionsEnum ChartDimension
        {
            get
            {
                return _chartDimension;
            }
            set
            {
                if (_chartDimension != value)
                {
                    _chartDimension = value;
                    RaisePropertyChanged("ChartDimension");
                }
            }
        }

        public AxisElement XAxis
        {
            get
            {
                return _xAxis;
            }
            set
            {
                if (_xAxis != value)
                {
                    _xAxis = value;
                    RaisePropertyChanged("XAxis");
                }
            }
        }

        public AxisElement YAxis
        {
            get
            {
                return _yAxis;
            }
            set
            {
                if (_yAxis != value)
                {
                    _yAxis = value;
                    RaisePropertyChanged("YAxis");
                }
            }
        }

        public AxisElement ZAxis
        {
            get
            {
                return _zAxis;
            }
            set
            {
                if (_zAxis != value)
                {
                    _zAxis = value;
                    RaisePropertyChanged("ZAxis");
                }
            }
        }

        /// <summary>
        /// The selected single axes, in selection order; groups are never drawn in the position
        /// chart.
        /// </summary>
        public IList<AxisElement> AvailableAxesForPositionChart
        {
            get
            {
                return SelectedAxes.Where(a => !a.IsGroup).ToList();
            }
        }

        /// <summary>
        /// The key the selected axes are kept sorted by.
        /// </summary>
        public Func<AxisElement, string> GetStringToSortAxes
        {
            get; set;
        }
    }
}
