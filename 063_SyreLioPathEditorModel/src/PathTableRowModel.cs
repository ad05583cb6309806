using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// One point of a PVT, PT or P table: its time and one value per axis, keyed by the axis
    /// number.
    /// </summary>
    public class PathTableRowModel : TableRowModel
    {
        private double _time;
        private bool _timePosConsistentError;

        public PathTableRowModel()
        {
            Values = new ObservableDictionary<object, DoubleValue>();
        }

        public ObservableDictionary<object, DoubleValue> Values
        {
            get; private set;
        }

        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                if (_time != value)
                {
                    _time = value;
                    RaisePropertyChanged("Time");
                }
            }
        }

        /// <summary>
        /// Set when an absolute time does not come after the time of the row before.
        /// </summary>
        public bool TimePosConsistentError
        {
            get
            {
                return _timePosConsistentError;
            }
            set
            {
                if (_timePosConsistentError != value)
                {
                    _timePosConsistentError = value;
                    RaisePropertyChanged("TimePosConsistentError");
                }
            }
        }
    }
}
