using System;
using System.ComponentModel;
using System.Linq;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.Model.Experiment
{
    /// <summary>
    /// Model for all the important data of the experiment
    /// </summary>
    public class ExperimentDataModel : INotifyPropertyChanged
    {
        /// <summary>Raises when property changed</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>Raises when the state changed</summary>
        public event EventHandler StateChanged;
        /// <summary>Raises when the Is reset Experiment Process changes</summary>
        public event EventHandler IsResetExperimentProcessChanged;

        private bool _isResetExperimentProcess;

        private double _allTime;
        private double _pastTime;
        private TimeSpan _elapsedTime;
        private TimeSpan _remainingTime;
        private ExperimentStates _experimentState;
        private ExperimentStates _verificationState;
        private int _numberOfRuns = 1;
        private double _samplesNumber;
        private double _dwellTime;
        private ExperimentTableParameters _errorCorrectionTableParametersFirst;
        private ExperimentAxisMotionParams _axisMotionParams;
        private double _allowedError;
        private bool _onTableGridPoints = true;
        /// <summary>
        /// Initializes a new instance of the ExperimentDataModel class.
        /// default Samples number is 1 to avoid division by zero
        /// </summary>
        public ExperimentDataModel()
        {
            // Assigned through the property because the backing field starts at 0, so the change
            // check passes. No handler can be attached yet, so nothing is notified.
            SamplesNumber = 1;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this process favours reset or experiment
        /// </summary>
        public bool IsResetExperimentProcess
        {
            get { return _isResetExperimentProcess; }
            set
            {
                // Only a real change raises the dedicated event. It fires before PropertyChanged.
                if (_isResetExperimentProcess != value)
                {
                    _isResetExperimentProcess = value;
                    if (IsResetExperimentProcessChanged != null)
                    {
                        IsResetExperimentProcessChanged(this, EventArgs.Empty);
                    }
                    OnPropertyChanged("IsResetExperimentProcess");
                }
            }
        }

        /// <summary>
        /// Gets or sets number of runs
        /// </summary>
        public int NumberOfRuns
        {
            get { return _numberOfRuns; }
            set
            {
                if (_numberOfRuns != value)
                {
                    _numberOfRuns = value;
                    OnPropertyChanged("NumberOfRuns");
                }
            }
        }

        /// <summary>
        /// Gets or sets Total time of the experiment in milliseconds
        /// </summary>
        public double AllTime
        {
            get { return _allTime; }
            set
            {
                // There is no equality check, so every assignment recomputes RemainingTime and
                // notifies. An infinite total is stored, but RemainingTime keeps its last value
                // because TimeSpan.FromMilliseconds rejects infinity. Example: AllTime 60000 with
                // PastTime 15000 gives 45 s remaining.
                _allTime = value;
                if (!Double.IsInfinity(value))
                {
                    RemainingTime = TimeSpan.FromMilliseconds(value - PastTime);
                }
                OnPropertyChanged("AllTime");
            }
        }

        /// <summary>
        /// Gets or sets past time from beginning of the experiment, in milliseconds
        /// </summary>
        public double PastTime
        {
            get { return _pastTime; }
            set
            {
                // PastTime itself is not checked for infinity, so it must be finite for
                // ElapsedTime to be computed. A past time beyond AllTime gives a negative
                // RemainingTime.
                _pastTime = value;
                if (!Double.IsInfinity(AllTime))
                {
                    RemainingTime = TimeSpan.FromMilliseconds(AllTime - value);
                }
                ElapsedTime = TimeSpan.FromMilliseconds(value);
                OnPropertyChanged("PastTime");
            }
        }

        /// <summary>
        /// Gets time from beginning of the experiment
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get { return _elapsedTime; }
            private set
            {
                _elapsedTime = value;
                OnPropertyChanged("ElapsedTime");
            }
        }

        /// <summary>
        /// Gets the estimated time to end of experiment
        /// </summary>
        public TimeSpan RemainingTime
        {
            get { return _remainingTime; }
            private set
            {
                _remainingTime = value;
                OnPropertyChanged("RemainingTime");
            }
        }

        /// <summary>
        /// Gets or sets the state of an ongoing experiment
        /// </summary>
        public ExperimentStates ExperimentState
        {
            get { return _experimentState; }
            set
            {
                // StateChanged fires on every assignment, even of the same state, and before
                // PropertyChanged. VerificationState raises the same event, so handlers must read
                // both states to know which one moved.
                _experimentState = value;
                OnStateChanged();
                OnPropertyChanged("ExperimentState");
            }
        }

        /// <summary>
        /// Gets or sets the state of an ongoing verification
        /// </summary>
        public ExperimentStates VerificationState
        {
            get { return _verificationState; }
            set
            {
                _verificationState = value;
                OnStateChanged();
                OnPropertyChanged("VerificationState");
            }
        }

        /// <summary>
        /// Gets or sets the samples number for each measurment
        /// </summary>
        public double SamplesNumber
        {
            get { return _samplesNumber; }
            set
            {
                if (_samplesNumber != value)
                {
                    _samplesNumber = value;
                    OnPropertyChanged("SamplesNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets the dwell time in milliseconds for each measurment
        /// </summary>
        public double DwellTime
        {
            get { return _dwellTime; }
            set
            {
                if (_dwellTime != value)
                {
                    _dwellTime = value;
                    OnPropertyChanged("DwellTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the parameters of the error correction table
        /// </summary>
        public ExperimentTableParameters ErrorCorrectionTableParametersFirst
        {
            get { return _errorCorrectionTableParametersFirst; }
            set
            {
                if (_errorCorrectionTableParametersFirst != value)
                {
                    _errorCorrectionTableParametersFirst = value;
                    OnPropertyChanged("ErrorCorrectionTableParametersFirst");
                }
            }
        }

        /// <summary>
        /// Gets or sets the parameters of the axis being measured during the experiment
        /// </summary>
        public ExperimentAxisMotionParams AxisMotionParams
        {
            get { return _axisMotionParams; }
            set
            {
                if (_axisMotionParams != value)
                {
                    _axisMotionParams = value;
                    OnPropertyChanged("AxisMotionParams");
                }
            }
        }

        /// <summary>
        /// Gets or sets the allowed error of the measurements
        /// </summary>
        public double AllowedError
        {
            get { return _allowedError; }
            set
            {
                // Always recomputes the cell flags. ErrorCorrectionTableParametersFirst must
                // therefore be set before this; a null value throws NullReferenceException inside
                // UpdateCellsIsError.
                _allowedError = value;
                UpdateCellsIsError();
                OnPropertyChanged("AllowedError");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to measure the exact points in the table
        /// or to take other points in equal distance
        /// </summary>
        public bool OnTableGridPoints
        {
            get { return _onTableGridPoints; }
            // Notifies on every assignment, whether or not the value changed.
            set { _onTableGridPoints = value; OnPropertyChanged("OnTableGridPoints"); }
        }

        /// <summary>
        /// Calls OnPropertyChanged when property is changed
        /// </summary>
        /// <param name="propertyName">Name of changed property</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises the State Changed event
        /// </summary>
        private void OnStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Updates all the table cells for their IsError property
        /// </summary>
        private void UpdateCellsIsError()
        {
            // Only the drive and GMAS model types are handled. Any other model, or a null one,
            // leaves the flags untouched.
            var gmasParams = ErrorCorrectionTableParametersFirst.VerificationEditingModelParameters as GMASErrorTableModel;
            var driveParams = ErrorCorrectionTableParametersFirst.VerificationEditingModelParameters as DriveErrorMappingEditingModel;

            // The sign of AllowedError is ignored. Example: AllowedError -0.5 flags a cell of 0.6
            // or -0.6, while a cell of exactly 0.5 stays unflagged because the comparison is
            // strict.
            var absAllowedError = Math.Abs(AllowedError);

            // A drive model takes precedence, and the GMAS branch runs only when the model is not
            // one. A null cell list skips the update entirely.
            if (driveParams != null)
            {
                if (driveParams.ListDimension != null)
                {
                    for (int i = 0; i < driveParams.ListDimension.Count; i++)
                    {
                        driveParams.ListDimension[i].IsError = Math.Abs(driveParams.ListDimension[i].Value) > absAllowedError;
                    }
                }
            }
            else if (gmasParams != null && gmasParams.Table3Dimension != null)
            {
                // Walks every cell of the three-level table and overwrites each flag, which also
                // clears flags on cells now within the limit.
                foreach (var dim2 in gmasParams.Table3Dimension)
                {
                    foreach (var dim1 in dim2)
                    {
                        foreach (var cell in dim1)
                        {
                            cell.IsError = Math.Abs(cell.Value) > absAllowedError;
                        }
                    }
                }
            }
        }
    }
}
