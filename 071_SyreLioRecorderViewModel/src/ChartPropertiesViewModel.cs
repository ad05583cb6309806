/*
 * Edits a copy of the chart settings held in a ChartPropertiesModel. The constructor copies each
 * model value into a field behind a change-notifying property. The two addition limits are edited
 * as text, parsed and checked in their string setters, and any message is kept in the Error
 * string. Save copies the fields back into the model, runs the chart-update action found in the
 * actions repository and sets IsCloseDialog. Cancel only sets IsCloseDialog, so edits made before
 * it never reach the model.
 */
using System.ComponentModel;
using System.Windows.Input;
using SyreLio.Core.Model;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.ViewModel.Exceptions;
using SyreLio.Recorder.ViewModel.Properties;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Recorder.ViewModel
{
    public class ChartPropertiesViewModel : INotifyPropertyChanged,
        IDataErrorInfo,
        IHelpService
    {
        private ChartPropertiesModel _model;
        /// <summary>
        /// Stays null until Save or Cancel sets it to true.
        /// </summary>
        private bool? _isCloseDialog;

        // General tab 
        private bool _isJoint;

        // Chart appearance tab
        private AxisScaleSize _axisScaleSize;
        /// <summary>
        /// The two int limits are written by int.TryParse inside the string setters, not through
        /// the AdditionMin and AdditionMax setters, so those writes raise no AdditionMin or
        /// AdditionMax notification.
        /// </summary>
        private int _additionMax;
        private int _additionMin;
        private string _additionMinString;
        private string _additionMaxString;
        private bool _isSolidLine;
        private GridDensityEnum _gridDensity;
        private bool _isSmallFont;


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the latest validation message. SaveSignalsCanExecute enables Save only while it is
        /// empty.
        /// </summary>
        private string _error = "";

        public ChartPropertiesViewModel(ChartPropertiesModel model)
        {
            _model = model;

            // The Save command's enabled state comes from Error, which the two string setters
            // update.
            SaveSignalsCommand = new RelayCommand(SaveSignalsExecute, SaveSignalsCanExecute);
            CancelCommand = new RelayCommand(CancelExecute);

            IsJoint = _model.IsJoint;

            AxisScaleSize = _model.AxisScaleSize;
            // Max is set before Min. While Max is validated the Min text is still null, so Error
            // briefly gets the not-absolute message. Setting Min then clears it if both values are
            // zero or more. A negative stored value throws out of this constructor through
            // ValidateAdditionMinMax.
            AdditionMaxString = _model.AdditionMax.ToString();
            AdditionMinString = _model.AdditionMin.ToString();
            IsSolidLine = _model.IsSolidLine;
            GridDensity = _model.GridDensity;
            IsSmallFont = _model.IsSmallFont;
        }

        /// <summary>
        /// The view model wrpas around chart settings model
        /// </summary>
        public ChartPropertiesModel Model
        {
            get { return _model; }
            // Assigning a new model does not reload the edit fields, which still hold the values
            // read from the first model.
            set { _model = value; }
        }

        public bool? IsCloseDialog
        {
            get { return _isCloseDialog; }
            // Unlike the other setters, this one raises the notification on every assignment, even
            // when the value is unchanged.
            set
            {
                _isCloseDialog = value;
                NotifyPropertyChanged("IsCloseDialog");
            }
        }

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

        public string AdditionMinString
        {
            get { return _additionMinString; }
            set
            {
                if (_additionMinString != value)
                {
                    _additionMinString = value;
                    // The string is stored before parsing. If parsing fails, TryParse sets
                    // _additionMin to 0, Error takes the not-numeric message and the exception
                    // leaves the setter without raising AdditionMinString. For example, "abc"
                    // leaves the text "abc", the number 0 and Save disabled.
                    if (!int.TryParse(_additionMinString, out _additionMin))
                    {
                        var exception = new NotNumericException("AdditionMin");
                        _error = exception.Message;
                        throw exception;
                    }

                    // Runs only after a successful parse, so a negative value such as "-3" reaches
                    // ValidateAdditionMinMax and is rejected there.
                    ValidateAdditionMinMax();
                    NotifyPropertyChanged("AdditionMinString");

                }
            }
        }

        public string AdditionMaxString
        {
            get { return _additionMaxString; }
            set
            {
                if (_additionMaxString != value)
                {
                    _additionMaxString = value;
                    // Same steps as the Min setter: on failure _additionMax becomes 0 and the
                    // setter throws.
                    if (!int.TryParse(_additionMaxString, out _additionMax))
                    {
                        var exception = new NotNumericException("AdditionMax");
                        _error = exception.Message;
                        throw exception;
                    }

                    ValidateAdditionMinMax();
                    NotifyPropertyChanged("AdditionMaxString");
                }
            }
        }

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
        /// Parses both stored strings again, not only the one just set. Error is cleared only when
        /// both parse and neither is negative. For example, min "2" with max "-1" throws with the
        /// not-absolute message, and min "2" with max still null sets that message without
        /// throwing.
        /// </summary>
        private void ValidateAdditionMinMax()
        {
            int min;
            int max;

            if (int.TryParse(_additionMinString, out min) &&
                int.TryParse(_additionMaxString, out max))
            {
                // Zero is allowed. Only values below zero are rejected, and the message stays in
                // Error after the throw.
                if (min < 0 || max < 0)
                {
                    _error = Resources.AdditionNotAbsNumberError;
                    throw new System.Exception(_error);
                }

                _error = string.Empty;
            }
            else
            {
                _error = Resources.AdditionNotAbsNumberError;
            }
        }


        public ICommand SaveSignalsCommand { get; set; }

        public ICommand CancelCommand { get; set; }


        /// <summary>
        /// Save and close
        /// </summary>
        private void SaveSignalsExecute()
        {
            // The model is written only here, so values edited and then cancelled are lost.
            _model.IsJoint = IsJoint;
            _model.AxisScaleSize = AxisScaleSize;
            _model.AdditionMax = AdditionMax;
            _model.AdditionMin = AdditionMin;
            _model.IsSolidLine = IsSolidLine;
            _model.GridDensity = GridDensity;
            _model.IsSmallFont = IsSmallFont;

            // The repository lookup is cast to IActionBaseExt<ChartPropertiesModel>. If it returns
            // null or another type, the update is skipped, but the model has already been changed
            // and the dialog still closes.
            var action =
                SyreLio.Controller.Action.ActionsRepository.Instance.
                    GetIAction(typeof(UpdateSignalInChartsFromChartPropertiesAction)) as
                SyreLio.Controller.Action.IActionBaseExt<ChartPropertiesModel>;
            if (action != null)
                action.Execute(Model);

            IsCloseDialog = true;
        }

        private bool SaveSignalsCanExecute()
        {
            // Error is cleared only by ValidateAdditionMinMax, so a not-numeric error stays until
            // one of the string setters runs validation successfully.
            return string.IsNullOrEmpty(Error);
        }

        /// <summary>
        /// Close without saving
        /// </summary>
        private void CancelExecute()
        {
            IsCloseDialog = true;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // Raising the event is skipped when nothing has subscribed to PropertyChanged.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Error
        {
            get
            {
                return _error;
            }
        }

        /// <summary>
        /// Per-property validation for IDataErrorInfo. Only the names AdditionMin and AdditionMax
        /// are checked, against the parsed ints; any other name returns an empty string, which
        /// means no error.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string errMsg = string.Empty;
                switch (name)
                {
                    case "AdditionMin":
                        if (_additionMin < 0)
                        {
                            errMsg = string.Format(Resources.AdditionMinMaxErrorMsg, "AdditionMin");
                        }
                        break;

                    case "AdditionMax":
                        if (_additionMax < 0)
                        {
                            errMsg = string.Format(Resources.AdditionMinMaxErrorMsg, "AdditionMax");
                        }
                        break;
                }
                return errMsg;
            }
        }


        public string HelpKey
        {
            get
            {
                // A fixed key returned to the help service for this dialog.
                return "ChartPropertiesView";
            }
        }
    }
}
