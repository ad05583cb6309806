using SyreLio.Core.UI.WPF.ValidationRules;
using SyreLio.Recorder.Model;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using System;
using System.ComponentModel.DataAnnotations;

namespace SyreLio.ApplicationTools.Model.CoggingCompensation
{
    /// <summary>
    /// Page model for cogging compensation; its setters pass movement, time and acceleration on to
    /// the shared CoggingModel.
    /// </summary>
    public class CoggingPageModel : BaseWithRecorderPageModel
    {
        #region Consts
        public const string Movement_PROP = "Movement";
        public const string MinMovement_PROP = "MinMovement";
        public const string MaxMovement_PROP = "MaxMovement";
        public const string MoveTime_PROP = "MoveTime";
        public const string MinTime_PROP = "MinTime";
        public const string MaxTime_PROP = "MaxTime";
        public const string AccDec_PROP = "AccDec";
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";
        #endregion

        #region Fields
        private Int32 _movement = 10000;
	  	/// <summary>
	  	///   Gets/sets Movement property, consider using property with events in some cases (like DelayedOnPropertyChanged)
	  	/// </summary>
        [DynamicRangeAttribute("MinMovement", "MaxMovement")]
        public Int32 Movement 
	  	{
	  		get { return _movement; }
	  	    set
	  	    {
                if (_movement != value)
                {                   
	  		        _movement = value;
                    // Throws if AppToolModel is not set yet, since CoggingModel reads through it.
                    this.CoggingModel.Movement = _movement;
                    UpdateMinAccDec();
                    OnPropertyChanged("Movement", true);
                } 
	  	    }
	  	}
        
        /// <summary>
        /// Changing a limit also raises Movement changed, so the range check on Movement runs
        /// again.
        /// </summary>
        private Double _minMovement = -100000;
	  	/// <summary>
	  	///   Gets/sets MinMovement property, consider using property with events in some cases (like DelayedOnPropertyChanged)
	  	/// </summary>
        public Double MinMovement
	  	{
	  		get { return _minMovement; }
	  	    set
            {
                if (_minMovement != value)
                {
                    _minMovement = value;
                    OnPropertyChanged("MinMovement", true);
                    OnPropertyChanged("Movement", true);
                }
	  	    }
	  	}
        
        private Double _maxMovement = 100000;
	  	/// <summary>
	  	///   Gets/sets MaxMovement property, consider using property with events in some cases (like DelayedOnPropertyChanged)
	  	/// </summary>
        public Double MaxMovement
	  	{
	  		get { return _maxMovement; }
	  	    set
            {
                if (_maxMovement != value)
                {
                    _maxMovement = value;
                    OnPropertyChanged("MaxMovement", true);
                    OnPropertyChanged("Movement", true);
                }
	  	    }
	  	}

        private Double _moveTime = 5;
        /// <summary>
        ///   Gets/sets MoveTime property, consider using property with events in some cases (like DelayedOnPropertyChanged)
        /// </summary>
        [Range(1, 30, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
          ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public Double MoveTime
        {
            get { return _moveTime; }
            set
            {
                if (_moveTime != value)
                {
                    _moveTime = value;
                    this.CoggingModel.MoveTime = _moveTime;
                    UpdateMinAccDec();
                    OnPropertyChanged("MoveTime", true);
                }
            }
        }

        private Double _minTime = 1;
        /// <summary>
        ///   Gets/sets MinTime property, consider using property with events in some cases (like DelayedOnPropertyChanged)
        /// </summary>
        public Double MinTime
        {
            get { return _minTime; }
            set
            {
                if (_minTime != value)
                {
                    _minTime = value;
                    OnPropertyChanged("MinTime", true);
                    OnPropertyChanged("MoveTime", true);
                }
            }
        }

        private Double _maxTime = 30;
        /// <summary>
        ///   Gets/sets MaxTime property, consider using property with events in some cases (like DelayedOnPropertyChanged)
        /// </summary>
        public Double MaxTime
        {
            get { return _maxTime; }
            set
            {
                if (_maxTime != value)
                {
                    _maxTime = value;
                    OnPropertyChanged("MaxTime", true);
                    OnPropertyChanged("MoveTime", true);
                }
            }
        }

        private bool _isCoggingEnabled;
        /// <summary>
        /// Defines whether cogging compensation can be applied
        /// </summary>
        public bool IsCoggingEnabled
        {
            get 
            { return _isCoggingEnabled; }
            set
            {
                if (_isCoggingEnabled != value)
                {
                    _isCoggingEnabled = value;
                    OnPropertyChanged("IsCoggingEnabled", true);
                }
            }
        }

        /// <summary>
        /// The page default of 10^9 differs from the model default of 10^7; the model gets the page
        /// value only when AccDec is changed here.
        /// </summary>
        private Int32 _accDec = 1000000000; // default values
        /// <summary>
        ///   Gets/sets AccDec property, consider using property with events in some cases (like DelayedOnPropertyChanged)
        /// </summary>
        [DynamicRangeAttribute("MinAccDec","MaxAccDec")]
        public Int32 AccDec
        {
            get { return _accDec; }
            set
            {
                if (_accDec != value)
                {
                    _accDec = value;
                    this.CoggingModel.AccDec = _accDec;
                    OnPropertyChanged("AccDec", true);
                }
            }
        }

        private Double _minAccDec = 1000000000;
        /// <summary>
        ///   Gets/sets MinAccDec property, consider using property with events in some cases (like DelayedOnPropertyChanged)
        /// </summary>
        public Double MinAccDec
        {
            get { return _minAccDec; }
            set
            {
                if (_minAccDec != value)
                {
                    _minAccDec = value;
                    OnPropertyChanged("MinAccDec", true);
                    OnPropertyChanged("AccDec", true);
                }
            }
        }

        private Double _maxAccDec = 2000000000; //2G
        /// <summary>
        ///   Gets/sets MaxAccDec property, consider using property with events in some cases (like DelayedOnPropertyChanged)
        /// </summary>
        public Double MaxAccDec
        {
            get { return _maxAccDec; }
            set
            {
                if (_maxAccDec != value)
                {
                    _maxAccDec = value;
                    OnPropertyChanged("MaxAccDec", true);
                }
            }
        }

        /// <summary>
        /// To indicate that the cogging compensation duration is over and data will be received ahead
        /// </summary>
        public event EventHandler CoggingCompleted;

        /// <summary>
        /// To indicate that some values were calculated ahead
        /// </summary>
        public event EventHandler RecordedData;
        #endregion

        #region Properties
        /// <summary>
        /// Application tools tool model
        /// </summary>
        public ApplicationToolsToolModel AppToolModel
        {
            get
            {
                return _toolModel as ApplicationToolsToolModel;
            }
            set
            {
                _toolModel = value;
                if (_toolModel == null)
                {
                    RecorderModel.SelectedTarget = null;
                }
                else
                {
                    RecorderModel.SelectedTarget = _toolModel.SelectedTarget;
                }
            }
        }

        /// <summary>
        /// Cogging model
        /// </summary>
        public CoggingModel CoggingModel
        {
            get 
            {
                return AppToolModel.CoggingModel; 
            }
            set
            {
                AppToolModel.CoggingModel=value;
            }
        }
        #endregion

        #region Methods
        private void UpdateMinAccDec()
        {
            // Lowest acceleration allowed for the move: 16x/(3t^2) is above the 4x/t^2 that
            // UpdateVelocity needs. Example: x=10000, t=5 gives about 2134.
            MinAccDec = (Int32)Math.Ceiling(16 * Math.Abs((Double)Movement) / (3 * MoveTime * MoveTime));
        }

        /// <summary>
        /// Fire this event externally when the raw data is ready for copmensation
        /// </summary>
        public void OnCoggingCompleted()
        {
            IsCoggingEnabled = true;
            if (CoggingCompleted != null)
            {
                CoggingCompleted(this, EventArgs.Empty);
            }
        }

        public void OnRecordedData()
        {
            if (RecordedData != null)
            {
                RecordedData(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
