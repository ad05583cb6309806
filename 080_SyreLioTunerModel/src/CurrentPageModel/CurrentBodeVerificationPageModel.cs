/*
 * Holds the sweep settings for a Bode verification experiment and acts as the progress sink that
 * reports on it. The sweep inputs are bindable properties checked by attributes: current level,
 * offset, start and end frequency, and point count. Lowering MaxValidFrequency pulls both
 * frequencies down to it. Progress calls go Begin, then SetText, StepTo or Increment, then End.
 * Begin sets IsRunning, which clears the status list and the stop and abort flags; SetText
 * classifies text by the patterns loaded in the constructor; End fills the bar, raises EndEvent
 * and drops IsRunning.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Common.Logging;
using SyreLio.Core.Resources.Properties;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Core.UI.WPF.ValidationRules;
using Application = System.Windows.Application;

namespace SyreLio.Tuner.Model.CurrentPageModel
{
    public class CurrentBodeVerificationPageModel : CurrentBasePageModel, IProgressAccessor
    {
        #region Constants

        public event EventHandler FrequencyExperimentSucceeded;
        public event EventHandler ExperimentCompleted;

        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";
        private delegate void SetTextDelegate(ProgressListItemModel StatusModel);
        private delegate void VoidDelegate();

		/// <summary>
		/// Returns a new array on each read: Plant and Design when ShowDesign is true, otherwise
		/// only Design.
		/// </summary>
		public override CurrentPlantIdentType[] RelevantPlantTypes
		{
			get
			{
				return ShowDesign ? new[] { CurrentPlantIdentType.Plant, CurrentPlantIdentType.Design } : new[] { CurrentPlantIdentType.Design };
			}
		}

		    
		#endregion

        public CurrentBodeVerificationPageModel()
        {
            // The semicolon-separated resource strings become the substring patterns that
            // SetText(string) tests each incoming message against.
            FailureMessagePatterns =
                Properties.Resources.FailureMessagePatterns_CurrentBodeVerification.Split(
                    new[] { ';' });
            SuccessMessagePatterns =
                Properties.Resources.SuccessMessagePatterns_CurrentBodeVerification.Split(
                    new[] { ';' });
        }

		/// <summary>
		/// Send an event that the current experiment succeeded
		/// </summary>
		public void OnFrequencyExperimentSucceeded()
		{
			// With no subscribers the event field is null, so raising is skipped rather than
			// throwing.
			if (FrequencyExperimentSucceeded != null)
			{
				FrequencyExperimentSucceeded(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Send event that the current experiment completed
		/// </summary>
		public void OnExperimentCompleted()
		{
			if (ExperimentCompleted != null)
			{
				ExperimentCompleted(this, EventArgs.Empty);
			}
		}
		
		#region Properties

		private bool _isFixedCurrent = true;

		public bool IsFixedCurrent
		{
			get { return _isFixedCurrent; }
			set
			{
				if (_isFixedCurrent != value)
				{
					_isFixedCurrent = value;
					OnPropertyChanged("IsFixedCurrent");
				}
			}
		}

		private int _currentLevel = 25;
		public const string CurrentLevel_Prop = "CurrentLevel";

		/// <summary>
		/// The setter stores any value without clamping; the 10 to 100 limit is reported only by
		/// whatever evaluates this attribute.
		/// </summary>
		[Range(10, 100, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
		public int CurrentLevel
		{
			get { return _currentLevel; }
			set
			{
				if (_currentLevel != value)
				{
					_currentLevel = value;
					OnPropertyChanged(CurrentLevel_Prop);
				}
			}
		}

		private float _maxValidFrequency = 4000;

		public float MaxValidFrequency
		{
			get { return _maxValidFrequency; }
			set
			{
				// Change notification for MaxValidFrequency is raised before the clamping below,
				// and each clamp goes through the normal setters, so their own notifications
				// follow.
				if (_maxValidFrequency != value)
				{
					_maxValidFrequency = value;
					OnPropertyChanged("MaxValidFrequency");

					// Only lowering clamps: with start 50 and end 1500, setting the maximum to
					// 1000 moves end to 1000 and leaves start at 50.
					if (StartFrequency > MaxValidFrequency)
					{
						StartFrequency = _maxValidFrequency;
					}

					if (EndFrequency > MaxValidFrequency)
					{
						EndFrequency = _maxValidFrequency;
					}
				}
			}
		}
		private float _startFrequency = 50;
		public const string StartFrequency_Prop = "StartFrequency";


		/// <summary>
		/// Start must be at least 10 and strictly below EndFrequency; like the other limits, these
		/// are checked by validation, not by the setter.
		/// </summary>
		[Validation.Compare(Validation.CompareOperator.graterThanOrEqual, 10)]
		[Validation.Compare(Model.Validation.CompareOperator.lessThan, "EndFrequency", typeof(Properties.Resources), "EndFrequency")]
		public float StartFrequency
		{
			get { return _startFrequency; }
			set
			{
				if (_startFrequency != value)
				{
					_startFrequency = value;
					OnPropertyChanged(StartFrequency_Prop);
				}
			}
		}


		private float _endFrequency = 1500;
		public const string EndFrequency_Prop = "EndFrequency";


		/// <summary>
		/// The upper bound follows the live MaxValidFrequency value rather than a fixed number.
		/// </summary>
		[DynamicRange(10, "MaxValidFrequency")]
		public float EndFrequency
		{
			get { return _endFrequency; }
			set
			{
				if (_endFrequency != value)
				{
					_endFrequency = value;
					OnPropertyChanged(EndFrequency_Prop);
					// Raised for StartFrequency too, because the rule on the start frequency
					// compares it with the end frequency and must be re-checked when the end
					// frequency moves.
					OnPropertyChanged(StartFrequency_Prop);
				}
			}
		}

		private int _numberOfPoints = 100;
		public const string NumberOfPoints_Prop = "NumberOfPoints";


		[Range(5, 500, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
		public int NumberOfPoints
		{
			get { return _numberOfPoints; }
			set
			{
				if (_numberOfPoints != value)
				{
					_numberOfPoints = value;
					OnPropertyChanged(NumberOfPoints_Prop);
				}
			}
		}

		private int _currentOffset = 50;
        [Range(-100, 100, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
		public int CurrentOffset
		{
			get { return _currentOffset; }
			set
			{
				if (_currentOffset != value)
				{
					_currentOffset = value;
					OnPropertyChanged("CurrentOffset");
				}
			}
		}

		private bool _phaseA;
		public bool PhaseA
		{
			get { return _phaseA; }
			set
			{
				if (_phaseA != value)
				{
					_phaseA = value;
					// Selecting a phase deselects the other two; clearing one leaves the others
					// untouched, so no phase may be selected at all. The nested setters receive
					// false, so they do not cascade further.
					if (_phaseA)
					{
						PhaseB = false;
						PhaseC = false;
					}
					OnPropertyChanged("PhaseA");
				}
			}
		}

		private bool _phaseB;
		public bool PhaseB
		{
			get { return _phaseB; }
			set
			{
				if (_phaseB != value)
				{
					_phaseB = value;
					if (_phaseB)
					{
						PhaseA = false;
						PhaseC = false;
					}
					OnPropertyChanged("PhaseB");
				}
			}
		}

		private bool _phaseC;
		public bool PhaseC
		{
			get { return _phaseC; }
			set
			{
				if (_phaseC != value)
				{
					_phaseC = value;
					if (_phaseC)
					{
						PhaseA = false;
						PhaseB = false;
					}
					OnPropertyChanged("PhaseC");
				}
			}
		}

		private bool _showDesign;
		public bool ShowDesign
		{
			get { return _showDesign; }
			set
			{
				if (_showDesign != value)
				{
					_showDesign = value;
					OnPropertyChanged("ShowDesign");
				}
			}
		}

		

		#region IProgress Properties

		/// <summary>
		/// Modified only inside dispatcher callbacks, by SetText and ClearStatusList, so the
		/// UI-bound collection changes on the UI thread.
		/// </summary>
		private ObservableCollection<ProgressListItemModel> _statusList = new ObservableCollection<ProgressListItemModel>();

		public ObservableCollection<ProgressListItemModel> StatusList
		{
			get { return _statusList; }
			set
			{
				if (_statusList != value)
				{
					_statusList = value;
					
				}
			}
		}

		private int _maxProgress = 100;

		public int MaxProgress
		{
			get { return _maxProgress; }
			set
			{
				if (_maxProgress != value)
				{
					_maxProgress = value;
					OnPropertyChanged("MaxProgress");
				}
			}
		}

		private int _currentProgress;

		public int CurrentProgress
		{
			get { return _currentProgress; }
			set
			{
				if (_currentProgress != value)
				{
					_currentProgress = value;
					OnPropertyChanged("CurrentProgress");
				}
			}
		}
		
		private bool _isRunning;

		public bool IsRunning
		{
			get { return _isRunning; }
			set
			{
				if (_isRunning != value)
				{
					_isRunning = value;
					// Only the transition into running resets the stop and abort flags and empties
					// the list and progress. Those resets finish before IsRunning's own change is
					// announced.
					if (_isRunning)
					{
						IsStopping = false;
						_isAborting = false;
						ClearStatusList();
					}
					OnPropertyChanged("IsRunning");
				}
			}
		}

		private bool _isStopping;

		public bool IsStopping
		{
			get { return _isStopping; }
			set
			{
				if (_isStopping != value)
				{
					_isStopping = value;
					OnPropertyChanged("IsStopping");
				}
			}
		}

		private bool _isInMotion;

		public bool IsInMotion
		{
			get { return _isInMotion; }
			set
			{
				if (_isInMotion != value)
				{
					_isInMotion = value;
					OnPropertyChanged("IsInMotion");
				}
			}
		}
		
		#endregion
		
		#region IProgress

		private static readonly ILog log = LogManager.GetLogger(typeof(CurrentBodeVerificationPageModel));
		public void SetText(ProgressListItemModel StatusModel)
		{
			// Invoke blocks the calling thread until the UI thread has logged and appended the
			// item. Warnings are logged at debug level; normal and succeeded items are logged at
			// info level.
			Application.Current.Dispatcher.Invoke(
			new VoidDelegate(() =>
			{
				switch (StatusModel.StatusDescriptionType)
				{
					case StatusDescriptionType.Error:
						log.Error(StatusModel.StatusDescripton);
						break;
					case StatusDescriptionType.Warning:
						log.Debug(StatusModel.StatusDescripton);
						break;
					case StatusDescriptionType.Normal:
						log.Info(StatusModel.StatusDescripton);
						break;
					case StatusDescriptionType.Succeeded:
						log.Info(StatusModel.StatusDescripton);
						break;
					default:
						break;
				}
				StatusList.Add(StatusModel);
			}));
		}

		private bool _isAborting;

		public void Abort()
		{
			_isAborting = true;
		}

		private void ClearStatusList()
		{
			Application.Current.Dispatcher.Invoke(
				new VoidDelegate(() =>
				{
					StatusList.Clear();
					CurrentProgress = 0;
				}));
		}

		public event EventHandler EndEvent;

		public void Begin(int minimum, int maximum)
		{
			IsRunning = true;
			SetRange(minimum, maximum);
		}

		public void Begin()
		{
			Begin(0, 100);
		}

		public void SetRange(int minimum, int maximum)
		{
			// The bar always starts at 0 and runs to the width of the range; Begin(20, 120) gives
			// a maximum of 100.
			MaxProgress = maximum - minimum;
			CurrentProgress = 0;
		}

		public void SetText(string text)
		{
			// Success patterns are checked first, so text matching both lists counts as a success.
			// Matching is an ordinal, case-sensitive substring search, and text matching neither
			// list gets the item's default type.
			if (SuccessMessagePatterns.Any(pattern => text.IndexOf(pattern, StringComparison.Ordinal) != -1))
			{
				SetText(new ProgressListItemModel(text, StatusDescriptionType.Succeeded));
				return;
			}
			if (FailureMessagePatterns.Any(pattern => text.IndexOf(pattern, StringComparison.Ordinal) != -1))
			{
				SetText(new ProgressListItemModel(text, StatusDescriptionType.Error));
				return;
			}

			SetText(new ProgressListItemModel(text));
		}

		public void SetError(string text)
		{
			// Prefixes the resource text and a space, and always marks the item as an error
			// without pattern matching.
			SetText(new ProgressListItemModel(string.Format("{0} {1}", Properties.Resources.ErrorInitialText, text), StatusDescriptionType.Error));
		}

		public void StepTo(int val)
		{
			CurrentProgress = val;
		}

		public void Increment(int val)
		{
			CurrentProgress += val;
		}

		/// <summary>
		/// Disable "CurrentProgress" property to update before reached to 100%
		/// When "CurrentProgress" reach to 100%  set it as 0 and start counting toward 100% again 
		/// Using it with ProgressBar that expand from left to right 
		/// </summary>
		public void EndlessLoopIncrement()
		{
			// With MaxProgress 100 the value goes 99, 100, 101, then resets to 0; the brief 101 is
			// also announced before the reset.
			CurrentProgress += 1;
			if (CurrentProgress > MaxProgress)
			{
				CurrentProgress = 0;
			}
		}

		public void End()
		{
			try
			{
				// A call made while not running does nothing, so repeated End calls are harmless.
				if (!IsRunning)
				{
					return;
				}

				Application.Current.Dispatcher.Invoke(
					new VoidDelegate(() =>
					{
						// Handlers of EndEvent still see IsRunning as true and the bar full;
						// IsRunning drops only after they return.
						CurrentProgress = MaxProgress;
						if (EndEvent != null)
						{
							EndEvent(this, System.EventArgs.Empty);
						}
						IsRunning = false;
					}));
			}
			catch (Exception ex)
			{
				// Failures from the dispatcher call or from EndEvent handlers are logged and
				// swallowed, so the caller never sees them.
				log.Error("Exception in End()", ex);
			}
		}

		public void BeforeHandleError()
		{
		}

		/// <summary>
		/// True from Abort until the next start of a run clears the flag through IsRunning.
		/// </summary>
		public bool IsAborting
		{
			get { return _isAborting; }
		}
		#endregion
		#region Validation

		/// <summary>
		/// Collections of error messages that their existent in a trace message indicates a failure (fail) of the particular fych experiment
		/// </summary>
		public string[] FailureMessagePatterns { get; set; }

		/// <summary>
		/// Collections of error message that their existent in a trace message indicates a successfull ending (pass) of the particular fych experiment
		/// </summary>
		public string[] SuccessMessagePatterns { get; set; }

		#endregion
		#endregion


    }
}
