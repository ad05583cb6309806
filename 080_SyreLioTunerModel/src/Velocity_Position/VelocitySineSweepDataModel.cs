namespace SyreLio.Tuner.Model.Velocity_Position
{
    using SyreLio.Core.UI.NotifyDirty;
    using SyreLio.Tuner.A;
    using SyreLio.Tuner.A.AG;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The Data model for the Velocity SineSweep experiment wizard
    /// </summary>
    public class VelocitySineSweepDataModel : INotifyPropertyChanged, INotifyDirtyChanged
    {
        #region Fields

        private VelocityIdentificationTrackingLimitsModel _trackingLimits;
        private VelocityExperimentFrequenciesModel _experimentFrequencies;
        /// <summary>
        /// Default current level, used until the wizard or a loaded setting changes it.
        /// </summary>
        private int _currentLevel = 80;
        private bool _isAdaptiveCurrent;
        /// <summary>
        /// Starts as FromTable. After construction, ExperimentFrequencies_PropertyChanged keeps it
        /// in step with ByFrequencyTable, but only when ByFrequencyTable changes.
        /// </summary>
        private CurrentSettings _currentSettings = CurrentSettings.FromTable;
        private ControllerMode _selectedControllerMode;
        private double _velocityControllerGain;
        private double _sineSweepVelocityZero;
        private double _sineSweepPositionGain;
        private double _lpfFrequency;
        private bool _useDriveController;
        private int _velocity;
        private int _displacement;
        private int _carrierLevel;
        private int _carrierFrequency = 1;
        private float _offsetLevel;
        /// <summary>
        /// Assigned to the field directly, so construction raises no FrequencyListChangedEvent and
        /// attaches no DirtyChanged handler to this first list.
        /// </summary>
        private NotifyDirtyCollection<FrequencyItem> _frequencyList = new NotifyDirtyCollection<FrequencyItem>();
        private VelocityPlantIdentWrapper _selectedPlantItem;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VelocitySineSweepDataModel" /> class.
        /// </summary>
        public VelocitySineSweepDataModel()
        {
            // Set through the properties so the child DirtyChanged handlers get attached.
            // PropertyChanged has no subscribers yet, so the notifications raised here reach no
            // one.
            this.TrackingLimits = new VelocityIdentificationTrackingLimitsModel();
            // This also hooks ExperimentFrequencies_PropertyChanged, which ties CurrentSettings to
            // ByFrequencyTable.
            this.ExperimentFrequencies = new VelocityExperimentFrequenciesModel();
        }

        #endregion

        #region Events

        /// <summary>
        /// The event fire when frequency list is changed
        /// </summary>
        public event EventHandler<FrequencyListChangedEventArgs> FrequencyListChangedEvent;

        /// <summary>
        /// The event fire when frequency experiment is done
        /// </summary>
        public event EventHandler<SineSweepFrequencyExperimentDoneEventArgs> FrequencyExperimentDone;

        /// <summary>
        /// The event fire when a property value is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event fire when the model becomes dirty
        /// </summary>
        public event Action DirtyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the trackingLimits model
        /// </summary>
        public VelocityIdentificationTrackingLimitsModel TrackingLimits
        {
            get
            {
                return this._trackingLimits;
            }
            set
            {
                // This is a reference comparison, so assigning the same instance does nothing. The
                // old child is unsubscribed first so it no longer marks this model dirty and is
                // not held by the handler.
                if (this._trackingLimits != value)
                {
                    if (this._trackingLimits != null)
                    {
                        this._trackingLimits.DirtyChanged -= this.OnDirtyChanged;
                    }

                    this._trackingLimits = value;

                    if (this._trackingLimits != null)
                    {
                        this._trackingLimits.DirtyChanged += this.OnDirtyChanged;
                    }

                    // Replacing the child raises PropertyChanged but not DirtyChanged. Later edits
                    // inside the child raise DirtyChanged through the forwarded handler.
                    OnPropertyChanged("TrackingLimits");
                }
            }
        }

        /// <summary>
        /// Gets the experiment frequencies model
        /// </summary>
        public VelocityExperimentFrequenciesModel ExperimentFrequencies
        {
            get
            {
                return this._experimentFrequencies;
            }

            // Private, so the instance created in the constructor stays for the life of the model.
            private set
            {
                if (this._experimentFrequencies != value)
                {
                    if (this._experimentFrequencies != null)
                    {
                        this._experimentFrequencies.DirtyChanged -= this.OnDirtyChanged;
                        // Both handlers are removed together, mirroring the pair attached below.
                        this._experimentFrequencies.PropertyChanged -= this.ExperimentFrequencies_PropertyChanged;
                    }

                    this._experimentFrequencies = value;

                    if (this._experimentFrequencies != null)
                    {
                        this._experimentFrequencies.DirtyChanged += this.OnDirtyChanged;
                        this._experimentFrequencies.PropertyChanged += this.ExperimentFrequencies_PropertyChanged;
                    }

                    OnPropertyChanged("ExperimentFrequencies");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Current Level
        /// </summary>
        public int CurrentLevel
        {
            get
            {
                return this._currentLevel;
            }
            set
            {
                // An unchanged value raises neither PropertyChanged nor DirtyChanged. The same
                // pattern holds in every setter below.
                if (this._currentLevel != value)
                {
                    this._currentLevel = value;
                    OnPropertyChanged("CurrentLevel");
                    // PropertyChanged always fires before DirtyChanged, so dirty listeners see the
                    // new value already published.
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is adaptive current
        /// </summary>
        public bool IsAdaptiveCurrent
        {
            get
            {
                return this._isAdaptiveCurrent;
            }
            set
            {
                if (this._isAdaptiveCurrent != value)
                {
                    this._isAdaptiveCurrent = value;
                    OnPropertyChanged("IsAdaptiveCurrent");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current settings
        /// </summary>
        public CurrentSettings CurrentSettings
        {
            get
            {
                return this._currentSettings;
            }
            set
            {
                if (this._currentSettings != value)
                {
                    this._currentSettings = value;
                    OnPropertyChanged("CurrentSettings");
                    OnDirtyChanged();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the selected controller mode
        /// </summary>
        public ControllerMode SelectedControllerMode
        {
            get
            {
                return this._selectedControllerMode;
            }
            set
            {
                if (this._selectedControllerMode != value)
                {
                    this._selectedControllerMode = value;
                    OnPropertyChanged("SelectedControllerMode");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Velocity Controller Gain
        /// </summary>
        public double VelocityControllerGain
		{
            get
            {
                return this._velocityControllerGain;
            }
            set
            {
                if (this._velocityControllerGain != value)
                {
                    this._velocityControllerGain = value;
                    OnPropertyChanged("VelocityControllerGain");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Velocity Controller Zero
        /// </summary>
        public double VelocityControllerZero
        {
            get
            {
                return this._sineSweepVelocityZero;
            }
            set
            {
                // The backing field name differs from the property. Bindings and notifications use
                // "VelocityControllerZero".
                if (this._sineSweepVelocityZero != value)
                {
                    this._sineSweepVelocityZero = value;
                    OnPropertyChanged("VelocityControllerZero");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        ///  Gets or sets the Position Controller Gain
        /// </summary>
        public double PositionControllerGain
        {
            get
            {
                return this._sineSweepPositionGain;
            }
            set
            {
                if (this._sineSweepPositionGain != value)
                {
                    this._sineSweepPositionGain = value;
                    OnPropertyChanged("PositionControllerGain");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        ///  Gets or sets the Lpf Frequency
        /// </summary>
        public double LpfFrequency
        {
            get
            {
                return this._lpfFrequency;
            }
            set
            {
                if (this._lpfFrequency != value)
                {
                    this._lpfFrequency = value;
                    OnPropertyChanged("LpfFrequency");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets Use Drive Controller
        /// </summary>
        public bool UseDriveController
		{
            get
            {
                return this._useDriveController;
            }

            set
            {
                if (this._useDriveController != value)
                {
                    this._useDriveController = value;
                    OnPropertyChanged("UseDriveController");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        ///  Gets or sets the velocity
        /// </summary>
        public int Velocity
        {
            get
            {
                return this._velocity;
            }

            set
            {
                if (this._velocity != value)
                {
                    this._velocity = value;
                    OnPropertyChanged("Velocity");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Displacement
        /// </summary>
        public int Displacement
        {
            get
            {
                return this._displacement;
            }
            set
            {
                if (this._displacement != value)
                {
                    this._displacement = value;
                    OnPropertyChanged("Displacement");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the carrier level
        /// </summary>
        public int CarrierLevel
        {
            get
            {
                return this._carrierLevel;
            }
            set
            {
                if (this._carrierLevel != value)
                {
                    this._carrierLevel = value;
                    OnPropertyChanged("CarrierLevel");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the carrier frequency
        /// </summary>
        public int CarrierFrequency
        {
            get
            {
                return this._carrierFrequency;
            }
            set
            {
                if (this._carrierFrequency != value)
                {
                    this._carrierFrequency = value;
                    OnPropertyChanged("CarrierFrequency");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        ///  Gets or sets the offset level
        /// </summary>
        public float OffsetLevel
        {
            get
            {
                return this._offsetLevel;
            }
            set
            {
                // Exact float comparison: any bit change counts as a change and marks the model
                // dirty.
                if (this._offsetLevel != value)
                {
                    this._offsetLevel = value;
                    OnPropertyChanged("OffsetLevel");
                    OnDirtyChanged();
                }
            }
        }

        /// <summary>
        ///  Gets or sets the Single Frequency Identification Mode 
        /// </summary>
        public SineSweepIdentificationMode SineSweepIdentificationMode { get; set; }

        /// <summary>
        /// Gets the frequency list
        /// </summary>
        public NotifyDirtyCollection<FrequencyItem> SelectedFrequencyList
        {
            get
            {
                return this._frequencyList;
            }

            // Only SetSelectedPlant replaces the list.
            private set
            {
                if (this._frequencyList != value)
                {
                    if (this._frequencyList != null)
                    {
                        this._frequencyList.DirtyChanged -= this.OnDirtyChanged;
                    }

                    // Captured before the field is overwritten so FrequencyListChangedEvent
                    // handlers receive the list being replaced.
                    var oldList = this._frequencyList;

                    this._frequencyList = value;
                    // PropertyChanged is raised before the new list is subscribed and before
                    // FrequencyListChangedEvent. This setter never raises DirtyChanged itself.
                    OnPropertyChanged("SelectedFrequencyList");

                    if (this._frequencyList != null)
                    {
                        this._frequencyList.DirtyChanged += this.OnDirtyChanged;
                    }

                    if (FrequencyListChangedEvent != null)
                    {
                        FrequencyListChangedEvent(this, new FrequencyListChangedEventArgs(oldList));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the selected plant item
        /// </summary>
        public VelocityPlantIdentWrapper SelectedPlantItem
        {
            get
            {
                return this._selectedPlantItem;
            }

            // Only SetSelectedPlant sets this. Unlike SelectedFrequencyList, a change here raises
            // DirtyChanged.
            private set
            {
                if (this._selectedPlantItem != value)
                {
                    this._selectedPlantItem = value;
                    OnPropertyChanged("SelectedPlantItem");
                    OnDirtyChanged();
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Handles the SetSelectedPlant
        /// </summary>
        /// <param name="plantDetails">
        /// The plant details object initiating the action.
        /// </param>
        public void SetSelectedPlant(VelocityPlantWithFrequencyList plantDetails)
        {
            // plantDetails must not be null. The plant is set first, so its PropertyChanged and
            // DirtyChanged fire while SelectedFrequencyList still holds the previous list.
            this.SelectedPlantItem = plantDetails.Plant;
            this.SelectedFrequencyList = plantDetails.FrequencyList;
        }

        /// <summary>
        /// Handles the event of Frequency experiment done.
        /// </summary>
        /// <param name="plant">
        /// The plant.
        /// </param>
        /// <param name="updatePlant">
        /// The update plant.
        /// </param>
        public void OnFrequencyExperimentDone(VelocityPlantIdentWrapper plant, bool updatePlant)
        {
            if (FrequencyExperimentDone != null)
            {
                // The model only forwards plant and updatePlant to subscribers. Nothing is stored
                // here.
                FrequencyExperimentDone(this, new SineSweepFrequencyExperimentDoneEventArgs { Plant = plant, UpdatePlant = updatePlant });
            }
        }

        /// <summary>
        /// Raises the property changed event
        /// </summary>
        /// <param name="name">
        /// The name of the changed property
        /// </param>
        /// <param name="validate">
        /// Whether the property should be validated
        /// </param>
        public void OnPropertyChanged(string name, bool validate = true)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region On Property Changed Events
        
        /// <summary>
        /// Called when Experiment Frequencies property changed
        /// </summary>
        /// <param name="sender">
        /// The object instance in which the property was changed
        /// </param>
        /// <param name="e">
        /// Event arguments
        /// </param>
        private void ExperimentFrequencies_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ByFrequencyTable is handled; other property names are ignored. The
            // CurrentSettings setter raises PropertyChanged and DirtyChanged only if the value
            // actually changes.
            switch (e.PropertyName)
            {
                case "ByFrequencyTable":
                    if (this.ExperimentFrequencies.ByFrequencyTable)
                    {
                        this.CurrentSettings = CurrentSettings.FromTable;
                    }
                    else
                    {
                        this.CurrentSettings = CurrentSettings.FixedCurrent;
                    }

                    break;
            }
        }

        /// <summary>
        /// Raises the dirty changed event
        /// </summary>
        private void OnDirtyChanged()
        {
            // DirtyChanged carries no arguments, so subscribers cannot tell whether this model or
            // one of its children changed.
            if (DirtyChanged != null)
            {
                DirtyChanged();
            }
        }
        #endregion
    }
}
