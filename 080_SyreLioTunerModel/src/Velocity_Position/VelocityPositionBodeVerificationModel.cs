/*
 * Provides the bindable settings and progress reporting for a velocity or position
 * frequency-response check. Its properties forward to a VelocityPositionBodeVerificationDataModel
 * and raise change notifications only when a value actually changes; validation attributes limit
 * amplitude, current limit, frequency range and point count. Every change reported by the data
 * model is re-raised here under the same name. Progress text is sorted by success and failure
 * patterns into status kinds, logged, and added to StatusList on the UI dispatcher. Starting a run
 * clears the status list and progress and resets the abort flag, while End fills the bar, raises
 * EndEvent and stops the run.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using Common.Logging;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Resources.Properties;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Core.UI.WPF.ValidationRules;
using SyreLio.Tuner.A;
using PlantType = SyreLio.Tuner.A.AG.VelocityPlantIdentType;
using SyreLio.Tuner.Model.Validation;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityPositionBodeVerificationModel : VelocityPositionBaseModel, IProgressAccessor
    {
        #region Static Fields
        private static readonly ILog log = LogManager.GetLogger(typeof(VelocityPositionBodeVerificationModel));

        #endregion

        #region Constants

        public const string RangeValidationErrorFrom_ResourceName = "RangeValidationErrorFrom_DA";
        public const string Amplitude_Prop = "Amplitude";
        public const string CurrentLimit_Prop = "CurrentLimit";
        public const string StartFrequency_Prop = "StartFrequency";
        public const string EndFrequency_Prop = "EndFrequency";
        public const string NumberOfPoints_Prop = "NumberOfPoints";
        public const string VelocityOffset_Prop = "VelocityOffset";

        #endregion Constants

        #region Properties

        private VelocityPositionBodeVerificationDataModel _dataModel;

        public VelocityPositionBodeVerificationDataModel DataModel
        {
            get { return _dataModel; }
        }

        /// <summary>
        /// Always includes the scan-tuning type for the loop mode: the velocity type in velocity
        /// mode, ScanTuningDSP otherwise.
        /// </summary>
        public override PlantType[] RelevantPlantTypes
        {
            get
            {
                PlantType selectedPlantType = PlantType.ScanTuningDSP;
                if (LoopMode.Equals(Loop.Velocity))
                    selectedPlantType = PlantType.ScanTuningDSPVelocity;

                // With ShowDesign on, the array holds three entries: the enum default, the
                // position feed-forward design type and the scan type.
                return ShowDesign ? new[] {default(PlantType), PlantType.ScanDesignPositionFF, selectedPlantType} : new[] {selectedPlantType};
            }
        }

        public Loop LoopMode
        {
            get { return DataModel.LoopMode; }
            set
            {
                if (DataModel.LoopMode != value)
                {
                    DataModel.LoopMode = value;
                    OnPropertyChanged("LoopMode");
                }
            }
        }

        /// <summary>
        /// The amplitude must be at least 1; its upper bound is only int.MaxValue.
        /// </summary>
        [Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = RangeValidationErrorFrom_ResourceName)]
    
        public int Amplitude
        {
            get { return DataModel.Amplitude;}
            set
            {
                if (DataModel.Amplitude !=value)
                {
                    DataModel.Amplitude = value;
                    OnPropertyChanged(Amplitude_Prop);
                }
            }
        }

        public Boolean IsFixedAmplitude
        {
            get { return DataModel.IsFixedAmplitude; }
            set
            {
                if (DataModel.IsFixedAmplitude != value)
                {
                    DataModel.IsFixedAmplitude = value;
                    OnPropertyChanged("IsFixedAmplitude");
                }
            }
        }

        /// <summary>
        /// A percentage from 10 to 100; the loop model multiplies it with cl1 and divides by 100 to
        /// get PL1.
        /// </summary>
        [Range(10, 100, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public int CurrentLimit
        {
            get { return DataModel.CurrentLimit;}
            set
            {
                if (DataModel.CurrentLimit != value)
                {
                    DataModel.CurrentLimit = value;
                    OnPropertyChanged(CurrentLimit_Prop);
                }
            }
        }

        /// <summary>
        /// Valid when MinValidFrequency &lt;= StartFrequency &lt; EndFrequency, so the two checks
        /// are tied to the other properties.
        /// </summary>
        [Validation.Compare(CompareOperator.graterThanOrEqual, "MinValidFrequency")]
        [Validation.Compare(CompareOperator.lessThan, "EndFrequency", typeof(Properties.Resources), "EndFrequency")]
        public double StartFrequency
        {
            get { return DataModel.ExperimentFrequencies.StartFrequency; }
            set
            {
                if (this.StartFrequency != value)
                {
                    DataModel.ExperimentFrequencies.StartFrequency = value;
                    this.OnPropertyChanged(StartFrequency_Prop);
                }
            }
        }

        [DynamicRange("MinValidFrequency", "MaxValidFrequency")]
        public double EndFrequency
        {
            get { return DataModel.ExperimentFrequencies.EndFrequency; }
            set
            {
                if (this.EndFrequency != value)
                {
                    DataModel.ExperimentFrequencies.EndFrequency = value;
                    this.OnPropertyChanged(EndFrequency_Prop);
                    // Raises StartFrequency as well, because StartFrequency's validity depends on
                    // EndFrequency.
                    this.OnPropertyChanged(StartFrequency_Prop);
                }
            }
        }

        public double MinValidFrequency
        {
            get { return DataModel.ExperimentFrequencies.MinValidFrequency; }
            set
            {
                if (this.MinValidFrequency != value)
                {
                    DataModel.ExperimentFrequencies.MinValidFrequency = value;
                    // Re-raises both frequencies because their validation bounds moved.
                    OnPropertyChanged("MinValidFrequency");
                    this.OnPropertyChanged(StartFrequency_Prop);
                    OnPropertyChanged(EndFrequency_Prop);
                }
            }
        }

        public double MaxValidFrequency
        {
            get { return DataModel.ExperimentFrequencies.MaxValidFrequency; }
            set
            {
                if (this.MaxValidFrequency != value)
                {
                    DataModel.ExperimentFrequencies.MaxValidFrequency = value;
                    OnPropertyChanged("MaxValidFrequency");
                    OnPropertyChanged(StartFrequency_Prop);
                    OnPropertyChanged(EndFrequency_Prop);
                }
            }
        }

        /// <summary>
        /// Number of sweep points, limited to 5 through 500.
        /// </summary>
        [Range(5, 500, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public int NumberOfPoints
        {
            get { return DataModel.ExperimentFrequencies.NumberOfPoints; }
            set
            {
                if (this.NumberOfPoints != value)
                {
                    DataModel.ExperimentFrequencies.NumberOfPoints = value;
                    this.OnPropertyChanged(NumberOfPoints_Prop);
            }
        }
        }

        public int VelocityOffset
        {
            get { return DataModel.VelocityOffset; }
            set
            {
                if (this.VelocityOffset != value)
                {
                    DataModel.VelocityOffset = value;
                    this.OnPropertyChanged(VelocityOffset_Prop);
                }
            }
        }

        private Boolean _showDesign;

        public Boolean ShowDesign
        {
            get
            {
                return _showDesign;
            }
            set
            {
                if (this.ShowDesign != value)
                {
                    _showDesign = value;
                    this.OnPropertyChanged("ShowDesign");
                }
            }
        }

        #endregion Properties

        #region Construction and destruction

        public VelocityPositionBodeVerificationModel()
        {
            // Each resource string is split on ';' into substrings for SetText to match; an empty
            // piece would be an empty pattern.
            FailureMessagePatterns = Properties.Resources.FailureMessagePatterns_VelocityBodeVerification.Split(';');
            SuccessMessagePatterns = Properties.Resources.SuccessMessagePatterns_VelocityBodeVerification.Split(';');
            _dataModel = new VelocityPositionBodeVerificationDataModel();
            // Forwards the data model's change notifications through DataModel_PropertyChanged.
            _dataModel.PropertyChanged +=DataModel_PropertyChanged;
        }

        #endregion Constructors        

        #region Properties

        /// <summary>
        /// Collection of Status which will be presented to user.
        /// </summary>
        private ObservableCollection<ProgressListItemModel> _statusList = new ObservableCollection<ProgressListItemModel>();
        public ObservableCollection<ProgressListItemModel> StatusList
        {
            get { return _statusList; }
            set
            {
                if (this._statusList != value)
                {
                    _statusList = value;
                }
            }
        }

        /// <summary>
        /// Maximum process value.
        /// </summary>
        private int _maxProgress = 100;
        public int MaxProgress
        {
            get
            {
                return _maxProgress;
            }

            set
            {
                if (_maxProgress != value)
                {
                    _maxProgress = value;
                    OnPropertyChanged("MaxProgress");
                }
            }
        }

        private int _currentProgress = 0;
        /// <summary>
        /// Current process value.
        /// </summary>
        public int CurrentProgress
        {
            get
            {
                return _currentProgress;
            }
            set
            {
                if (_currentProgress != value)
                {
                    _currentProgress = value;
                    OnPropertyChanged("CurrentProgress");
                }
            }
        }

        #endregion Properties

        #region Private Methods

        private delegate void SetTextDelegate(ProgressListItemModel StatusModel);

        private delegate void VoidDelegate();


        #endregion Private Methods
        #region ProgressAccessor
        /// <summary>
        /// Setting this to true resets the abort flag and clears status and progress before
        /// listeners see the change.
        /// </summary>
        public bool IsRunning
        {
            get { return DataModel.IsRunning; }
            set
            {
                if (DataModel.IsRunning != value)
                {
                    DataModel.IsRunning = value;
                    OnIsRunningChanged();
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so the caller waits until the item is logged and
        /// added. Error goes to the error log, Debug to debug, and Info and Result to info. Any
        /// other status type is added to the list without being logged.
        /// </summary>
        public void SetText(ProgressListItemModel StatusModel)
        {
            Application.Current.Dispatcher.Invoke(() =>
                                                        {

                                                            switch (StatusModel.StatusDescriptionType)
                                                            {
                                                                case StatusDescriptionType.Error:
                                                                    {
                                                                                  
                                                                        log.Error(StatusModel.StatusDescripton);
                                                                    }
                                                                    break;
                                                                case StatusDescriptionType.Debug:
                                                                    {
                                                                        log.Debug(StatusModel.StatusDescripton);
                                                                    }
                                                                    break;
                                                                case StatusDescriptionType.Info:
                                                                case StatusDescriptionType.Result:
                                                                    {
                                                                        log.Info(StatusModel.StatusDescripton);
                                                                    }
                                                                    break;
                                                                

                                                            }
                                                            StatusList.Add(StatusModel);
                                                        });
        }

        /// <summary>
        /// Cancels current Dialog prompt (forcefully, in contrast to Close method)
        /// </summary>
        public void Abort()
        {
        	// Only sets a flag; the running work has to poll IsAborting to stop. The flag is
        	// cleared again when IsRunning becomes true.
        	_isAborting = true;
        }

        public bool IsAborting { get { return _isAborting; } }

        /// <summary>
        /// The event to be raised when the End method is called.
        /// </summary>
        public event EventHandler EndEvent;

        /// <summary>
        /// Sets the range
        /// </summary>
        /// <param name="minimum">minimum value</param>
        /// <param name="maximum">maximum value</param>
        public void Begin(int minimum, int maximum)
        {
            // Begin sets the range only and does not change IsRunning.
            SetRange(minimum, maximum);
        }


        /// <summary>
        /// Begins the progress
        /// </summary>
        public void Begin()
        {
            Begin(0, 100);
        }

        /// <summary>
        /// Sets the range value
        /// </summary>
        /// <param name="minimum">minimum value</param>
        /// <param name="maximum">maximum value</param>
        public void SetRange(int minimum, int maximum)
        {
            // The range is stored relative to zero: Begin(20, 70) gives MaxProgress 50 and
            // CurrentProgress 0.
            MaxProgress = maximum - minimum;
            CurrentProgress = 0;
        }

        /// <summary>
        /// Sets a text description in the container control or a corresponding
        /// container field.
        /// </summary>
        /// <param name="text">
        /// Text description for the current progressive position.
        /// </param>
        public void SetText(string text)
        {
            // Matching is an ordinal, case-sensitive substring search. Success patterns are
            // checked first, so text containing both a success and a failure pattern becomes
            // Result. Text matching neither uses the item's default status type.
            if (SuccessMessagePatterns.Any((pattern) => (text.IndexOf(pattern, StringComparison.Ordinal) != -1)))
            {
                SetText(new ProgressListItemModel(text, StatusDescriptionType.Result));
                return;
            }

            if (FailureMessagePatterns.Any((pattern) => (text.IndexOf(pattern, StringComparison.Ordinal) != -1)))
            {
                SetText(new ProgressListItemModel(text, StatusDescriptionType.Error));
                return;
            }

            SetText(new ProgressListItemModel(text));
        }

        public void SetError(string text)
        {
            // Prefixes the resource text and a space, and always uses the Error type, so the
            // message is logged as an error.
            SetText(new ProgressListItemModel(string.Format("{0} {1}", Properties.Resources.ErrorInitialText, text), StatusDescriptionType.Error));
        }

        /// <summary>
        /// Sets the progressive position to the supplied value
        /// </summary>
        /// <param name="val">new position of the progress</param>
        public void StepTo(int val)
        {
            CurrentProgress = val;
        }

        /// <summary>
        /// Sets the progressive position incrementally with the supplied value
        /// </summary>
        /// <param name="val">increment of  the progress</param>
        public void Increment(int val)
        {
            // No upper clamp is applied, so the value can go past MaxProgress.
            CurrentProgress += val;
        }

        /// <summary>
        /// Used when you wait for a long endless job. Increment each time by 1.
        /// </summary>
        public void EndlessLoopIncrement()
        {
            // The value wraps after passing the maximum: with MaxProgress 100, a step to 101 is
            // raised and then at once replaced by 0.
            CurrentProgress += 1;

            if (CurrentProgress > MaxProgress)
                CurrentProgress = 0;
        }

        /// <summary>
        /// Ends the progress
        /// </summary>
        public void End()
        {
            try
            {
                // A second End call, or a call when no run was started, does nothing.
                if (this.IsRunning == false) return;

                 Application.Current.Dispatcher.Invoke(() =>
                 {
                     // when met appears fill to full
                     CurrentProgress = MaxProgress;
                     if (EndEvent != null)
                         EndEvent(this, EventArgs.Empty);
                     // Cleared last, after the bar is full and EndEvent handlers have run.
                     IsRunning = false;
                 });
            }
            catch (Exception e)
            {
                // Exceptions from the dispatcher or from EndEvent handlers are logged and not
                // rethrown.
                log.Error("Exception in End()", e);
            }
        }

        /// <summary>
        /// Re-raises every data model property name. For IsRunning it also runs the start logic, so
        /// a run started directly on the data model still clears the status list.
        /// </summary>
        void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
            switch (e.PropertyName)
            {
                case "IsRunning":
                    OnIsRunningChanged();
                    break;
            }
        }
        /// <summary>
        /// Acts only when a run starts; stopping a run leaves the status list and progress as they
        /// were.
        /// </summary>
        private void OnIsRunningChanged()
        {
            if (DataModel.IsRunning)
            {
                _isAborting = false;

                ClearStatusList();
            }
        }

        private void ClearStatusList()
        {
            // Runs on the UI thread because StatusList is bound to the view.
            Application.Current.Dispatcher.Invoke(() =>
                                                        {
                                                            StatusList.Clear();
                                                            CurrentProgress = 0;
                                                        });
        }


        /// <summary>
        /// Set by Abort and cleared when a run starts.
        /// </summary>
        private bool _isAborting;

        #endregion

        public void BeforeHandleError() { }
        public string[] FailureMessagePatterns { get; set; }
        public string[] SuccessMessagePatterns { get; set; }
    }
}
