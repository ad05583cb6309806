/*
 * Holds one row of four float filter parameters, each with a lower and upper bound and a command
 * string, and raises PropertyChanged so a bound view can follow every field. Assigning one of the
 * four parameters first raises PropertyChanged and then, through OnParameterChange, raises
 * ParameterChangedEvent with that parameter's command and its new value. The first and second
 * parameters skip both events when the new value equals the stored one, while the third and fourth
 * raise them on every assignment. The bounds are only stored and announced; nothing in this class
 * clamps a parameter to them. A command should be set before its parameter changes, because a
 * change made while the command is null or empty reaches the view but sends nothing.
 */
using System.ComponentModel;

using SyreLio.Tuner.CurrentPageModel.Model;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    /// <summary>
    /// Represents a row of four filter parameters in the tuner interface.
    /// </summary>
    public class FilterRow : INotifyPropertyChanged
    {
        #region ParametersFields
        /// <summary>
        /// Row position, stored and announced through RowIndex; no other member here reads it.
        /// </summary>
        private int _rowIndex;

        /// <summary>
        /// First filter parameter.
        /// </summary>
        private float _firstParam;

        /// <summary>
        /// Bounds for FirstParam, kept for the view to read; FirstParam's setter does not check
        /// them, so a value outside this pair is still stored and sent.
        /// </summary>
        private float _firstParamMinValue;
        private float _firstParamMaxValue;

        /// <summary>
        /// Second filter parameter.
        /// </summary>
        private float _secondParam;

        private float _secondParamMinValue;
        private float _secondParamMaxValue;

        private float _thirdParam;

        private float _thirdParamMinValue;
        private float _thirdParamMaxValue;

        private float _fourthParam;

        private float _fourthParamMinValue;
        private float _fourthParamMaxValue;

        /// <summary>
        /// Unlike the float parameters, this value is a double, and no parameter setter reads it.
        /// </summary>
        private double _rangeValue;

        /// <summary>
        /// Command sent for firstParam.
        /// </summary>
        private string _firstCommand;

        /// <summary>
        /// Command sent for SecondParam.
        /// </summary>
        private string secondCommand;

        /// <summary>
        /// Command sent for ThirdParam.
        /// </summary>
        private string _thirdCommand;

        /// <summary>
        /// Command sent for FourthParam.
        /// </summary>
        private string _fourthCommand;
        /// <summary>
        /// Display text for the row, set from outside; RowIndex does not update it.
        /// </summary>
        private string _indexText;
        #endregion

        #region Properties
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the index is unchanged.
        /// </summary>
        public int RowIndex
        {
            get { return _rowIndex; }
            set
            {
                _rowIndex = value;
                OnPropertyChanged("RowIndex");
            }
        }

        /// <summary>
        /// First filter parameter.
        /// </summary>
        public float FirstParam
        {
            get { return _firstParam; }
            set
            {
                // Exact float comparison: assigning 1.5 while the field already holds 1.5 does
                // nothing, so no command is re-sent. NaN never equals itself, so assigning NaN
                // raises both events each time.
                if (_firstParam != value)
                {
                    _firstParam = value;
                    OnPropertyChanged("FirstParam");
                    // Reads the property back, so the value sent is the new one, boxed as object,
                    // paired with whatever FirstCommand holds at this moment.
                    OnParameterChange(FirstCommand, FirstParam);
                }
            }
        }

        public float FirstParamMinValue
        {
            get { return _firstParamMinValue; }
            set
            {
                if (_firstParamMinValue != value)
                {
                    _firstParamMinValue = value;
                    OnPropertyChanged("FirstParamMinValue");
                }
            }
        }

        public float FirstParamMaxValue
        {
            get { return _firstParamMaxValue; }
            set
            {
                if (_firstParamMaxValue != value)
                {
                    _firstParamMaxValue = value;
                    OnPropertyChanged("FirstParamMaxValue");
                }
            }
        }

        /// <summary>
        /// Second filter parameter.
        /// </summary>
        public float SecondParam
        {
            get { return _secondParam; }
            set
            {
                if (_secondParam != value)
                {
                    _secondParam = value;
                    OnPropertyChanged("SecondParam");
                    // Sends SecondCommand only after the view has been told of the change, keeping
                    // the same order as FirstParam.
                    OnParameterChange(SecondCommand, SecondParam);
                }
            }
        }

        public float SecondParamMinValue
        {
            get { return _secondParamMinValue; }
            set
            {
                if (_secondParamMinValue != value)
                {
                    _secondParamMinValue = value;
                    OnPropertyChanged("SecondParamMinValue");
                }
            }
        }

        public float SecondParamMaxValue
        {
            get { return _secondParamMaxValue; }
            set
            {
                if (_secondParamMaxValue != value)
                {
                    _secondParamMaxValue = value;
                    OnPropertyChanged("SecondParamMaxValue");
                }
            }
        }

        public float ThirdParam
        {
            get { return _thirdParam; }
            set
            {
                // With no equality check, assigning 2.0 when the field already holds 2.0 still
                // raises PropertyChanged and sends ThirdCommand again.
                _thirdParam = value;
                OnPropertyChanged("ThirdParam");
                OnParameterChange(ThirdCommand, ThirdParam);
            }
        }

        public float ThirdParamMinValue
        {
            get { return _thirdParamMinValue; }
            set
            {
                if (_thirdParamMinValue != value)
                {
                    _thirdParamMinValue = value;
                    OnPropertyChanged("ThirdParamMinValue");
                }
            }
        }

        public float ThirdParamMaxValue
        {
            get { return _thirdParamMaxValue; }
            set
            {
                if (_thirdParamMaxValue != value)
                {
                    _thirdParamMaxValue = value;
                    OnPropertyChanged("ThirdParamMaxValue");
                }
            }
        }

        public float FourthParam
        {
            get { return _fourthParam; }
            set
            {
                // Like ThirdParam, every assignment here resends FourthCommand, even when the
                // value is unchanged.
                _fourthParam = value;
                OnPropertyChanged("FourthParam");
                OnParameterChange(FourthCommand, FourthParam);
            }
        }

        public float FourthParamMinValue
        {
            get { return _fourthParamMinValue; }
            set
            {
                if (_fourthParamMinValue != value)
                {
                    _fourthParamMinValue = value;
                    OnPropertyChanged("FourthParamMinValue");
                }
            }
        }

        public float FourthParamMaxValue
        {
            get { return _fourthParamMaxValue; }
            set
            {
                if (_fourthParamMaxValue != value)
                {
                    _fourthParamMaxValue = value;
                    OnPropertyChanged("FourthParamMaxValue");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment without comparing to the old value.
        /// </summary>
        public double RangeValue
        {
            get { return _rangeValue; }
            set
            {
                _rangeValue = value;
                OnPropertyChanged("RangeValue");
            }
        }

        public string IndexText
        {
            get
            {
                return _indexText;
            }
            set
            {
                _indexText = value;
                OnPropertyChanged("IndexText");
            }
        }

        /// <summary>
        /// Changing a command does not send the current parameter value; only the next change to
        /// FirstParam uses the new command.
        /// </summary>
        public string FirstCommand
        {
            get { return _firstCommand; }
            set
            {
                _firstCommand = value;
                OnPropertyChanged("FirstCommand");
            }
        }

        public string SecondCommand
        {
            get { return secondCommand; }
            set
            {
                secondCommand = value;
                OnPropertyChanged("SecondCommand");
            }
        }

        public string ThirdCommand
        {
            get { return _thirdCommand; }
            set
            {
                _thirdCommand = value;
                OnPropertyChanged("ThirdCommand");
            }
        }

        public string FourthCommand
        {
            get { return _fourthCommand; }
            set
            {
                _fourthCommand = value;
                OnPropertyChanged("FourthCommand");
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised by OnParameterChange with the command string as its first argument and the boxed
        /// parameter value as its second.
        /// </summary>
        public event ParameterChangedEventHandler ParameterChangedEvent;
        /// <summary>
        /// Standard change notification; the names passed to it must match the property names
        /// exactly or bound views miss the update.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Does nothing when there are no subscribers, so setting properties before any view
        /// attaches is harmless.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Both a subscriber and a non-empty command are required; for example, with FourthCommand
        /// null, setting FourthParam to 3 still updates the view through PropertyChanged but sends
        /// nothing here.
        /// </summary>
        private void OnParameterChange(string cmd, object value)
        {
            if (ParameterChangedEvent != null && !string.IsNullOrEmpty(cmd))
            {
                ParameterChangedEvent(cmd, value);
            }
        }
        #endregion
    }
}
