/*
 * Holds a chart's display options as bindable properties: joint mode, axis scale size, two
 * addition limits, line style, grid density and font size. It also keeps the tool model given at
 * construction. Each setter stores and notifies only when the value differs, so assigning the same
 * value raises no PropertyChanged event. Defaults are solid lines, high grid density and small
 * font, and the other options start at their type defaults.
 */
using System.ComponentModel;

namespace SyreLio.Recorder.Model
{
    public class ChartPropertiesModel : INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// Return the tool Model
        /// </summary>
        public RecorderToolModel ToolModel { get; private set; }

        bool _isJoint;
        public bool IsJoint
        {
            get { return _isJoint; }
            set
            {
                if (_isJoint != value)
                {
                    _isJoint = value;
                    NotifyPropertyChanged("IsJoint");
                }
            }
        }

        AxisScaleSize _axisScaleSize;
        public AxisScaleSize AxisScaleSize
        {
            get { return _axisScaleSize; }
            set
            {
                if (_axisScaleSize != value)
                {
                    _axisScaleSize = value;
                    NotifyPropertyChanged("AxisScaleSize");
                }
            }
        }

        int _additionMax;
        /// <summary>
        /// Stored as given; the setter does not compare it with AdditionMin.
        /// </summary>
        public int AdditionMax
        {
            get { return _additionMax; }
            set
            {
                if (_additionMax != value)
                {
                    _additionMax = value;
                    NotifyPropertyChanged("AdditionMax");
                }
            }
        }

        int _additionMin;
        public int AdditionMin
        {
            get { return _additionMin; }
            set
            {
                if (_additionMin != value)
                {
                    _additionMin = value;
                    NotifyPropertyChanged("AdditionMin");
                }
            }
        }

        bool _isSolidLine = true;
        public bool IsSolidLine
        {
            get { return _isSolidLine; }
            set
            {
                if (_isSolidLine != value)
                {
                    _isSolidLine = value;
                    NotifyPropertyChanged("IsSolidLine");
                }
            }
        }

        GridDensityEnum _gridDensity = GridDensityEnum.High;
        public GridDensityEnum GridDensity
        {
            get { return _gridDensity; }
            set
            {
                if (_gridDensity != value)
                {
                    _gridDensity = value;
                    NotifyPropertyChanged("GridDensity");
                }
            }
        }

        bool _isSmallFont = true;
        public bool IsSmallFont
        {
            get { return _isSmallFont; }
            set
            {
                if (_isSmallFont != value)
                {
                    _isSmallFont = value;
                    NotifyPropertyChanged("IsSmallFont");
                }
            }
        }

        /// <summary>
        /// Only the tool model is set here; every option keeps its field initializer value until
        /// assigned.
        /// </summary>
        public ChartPropertiesModel(RecorderToolModel toolModel)
        {
            // Keep the Tool Model
            ToolModel = toolModel;
        }

        #endregion Public Properties

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property when any handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
    }

}
