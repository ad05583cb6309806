/*
 * Presents the identification settings of a velocity/position loop as one bindable model, and
 * stores each value in one of three objects: the sine-sweep data, the fast-identification data or
 * the tracking limits. Most setters change the value only when it differs, then call
 * OnPropertyChanged with true so that every parameter gets serialized. Changes raised by the
 * sine-sweep data are relayed as notifications, and the four ZF-indexed controller values are also
 * reported through OnModelPropertyChanged. ER2 and MaxPositionErrorER3 are validated in user units
 * with factors taken from the display-units and DS402-units models, and changes to those models
 * notify the two limits again. ExcitationInDrive is recomputed from a global setting and the
 * target's firmware when the settings are saved or the selected target changes. SineSweepData is
 * created in the constructor, but FastIdData and TrackingLimits must be assigned before the
 * properties that read them are used.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SyreLio.Core.UI.WPF.ValidationRules;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.Properties;
using SyreLio.Tuner.Model.UserUnits;
using SyreLio.Tuner.Model.Validation;
using Resources = SyreLio.Core.Resources.Properties.Resources;
using SyreLio.Core.Model;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityPositionIdentificationModel : VelocityPositionBaseModel
    {
        #region params
        #region Parameters Names
        /// <summary>
        /// The _PARAM constants are the names passed to OnPropertyChanged by the setters below, and
        /// each equals the name of the property it notifies.
        /// </summary>
        public const string FastCurrentLevel_PARAM = "FastCurrentLevel";
        public const string ER2_PARAM = "ER2";
        public const string MaxPositionErrorER3_PARAM = "MaxPositionErrorER3";
        public const string CurrentLevel_PARAM = "CurrentLevel";
        public const string Velocity_PARAM = "Velocity";
        public const string Displacement_PARAM = "Displacement";
        public const string CarrierLevel_PARAM = "CarrierLevel";
        public const string CarrierFrequency_PARAM = "CarrierFrequency";
        public const string OffsetLevel_PARAM = "OffsetLevel";
        public const string StartFrequency_PARAM = "StartFrequency";
        public const string EndFrequency_PARAM = "EndFrequency";
        public const string NumberOfPoints_PARAM = "NumberOfPoints";
        public const string LpfFrequency_PARAM = "LpfFrequency";
        public const string NEW_PLANT_NAME = "New";
        #endregion

        #region Plant Identification Model Parameters

        /// <summary>
        /// Raised by SetSelectedPlant with the frequency list that was current before the new plant
        /// was applied.
        /// </summary>
        public event EventHandler<FrequencyListChangedEventArgs> FrequencyListChangedEvent;

        /// <summary>
        /// Raised only by OnSerializeParamsChanged, which only the ER2 and MaxPositionErrorER3
        /// setters call, in addition to their normal property notification.
        /// </summary>
        public event EventHandler SerializeParamsChangedEvent;

        private ObservableCollection<FrequencyItem> _frequencyList = new ObservableCollection<FrequencyItem>();

        private VelocityFastIdDataModel _fastIdData;
        /// <summary>
        /// A plain property with no notification. The TrackingLimits setter passes the limits to
        /// this object only if it is already set, so a FastIdData assigned after TrackingLimits
        /// does not get those limits from this class.
        /// </summary>
        public VelocityFastIdDataModel FastIdData
        {
            get { return _fastIdData; }
            set { _fastIdData = value; }
        }

        private VelocitySineSweepDataModel _sineSweepData;
        public VelocitySineSweepDataModel SineSweepData
        {
            get { return _sineSweepData; }
            set
            {
                _sineSweepData = value;
                // Every assignment hooks the new instance, so its own property changes reach
                // SineSweepData_PropertyChanged and are relayed to this model's listeners.
                _sineSweepData.PropertyChanged += new PropertyChangedEventHandler(SineSweepData_PropertyChanged);
            }
        }

        private VelocityIdentificationTrackingLimitsModel _trackingLimits;
        public VelocityIdentificationTrackingLimitsModel TrackingLimits
        {
            get { return _trackingLimits; }
            set
            {
                // Shares one limits instance with whichever data models exist at the time of
                // assignment, so the sine-sweep and fast-id runs read the same ER2, ER3 and
                // ResetPosition values.
                _trackingLimits = value;
                if (SineSweepData != null)
                {
                    SineSweepData.TrackingLimits = _trackingLimits;
                }
                if (FastIdData != null)
                {
                    FastIdData.TrackingLimits = _trackingLimits;
                }
            }
        }
        #endregion

        #region user units
        //tool level
        private DriveDisplayUnitsModel _displayUnitsModel;
        public DriveDisplayUnitsModel DisplayUnitsModel
        {
            get { return _displayUnitsModel; }
            set
            {
                // Assigning the same reference again does nothing. Otherwise the handler moves
                // from the old model to the new one, so only the current display units can notify
                // ER2 and ER3 again.
                if (_displayUnitsModel != value)
                {
                    if (_displayUnitsModel != null)
                        _displayUnitsModel.PropertyChanged -= DisplayUnitsModel_PropertyChanged;

                    _displayUnitsModel = value;

                    if (_displayUnitsModel != null)
                        _displayUnitsModel.PropertyChanged += DisplayUnitsModel_PropertyChanged;

                    OnPropertyChanged("DisplayUnitsModel", true);
                }
            }
        }

        //tool level
        private DriveDS402UnitsModel _ds402UnitsModel;
        public DriveDS402UnitsModel DS402UnitsModel
        {
            get { return _ds402UnitsModel; }
            // Set only from ToolModel_SelectedTargetChanged, using the DS402 units of the selected
            // drive, or null when no drive is selected.
            private set
            {
                if (_ds402UnitsModel != value)
                {
                    if (_ds402UnitsModel != null)
                        _ds402UnitsModel.PropertyChanged -= DS402UnitsModel_PropertyChanged;

                    _ds402UnitsModel = value;

                    if (_ds402UnitsModel != null)
                        _ds402UnitsModel.PropertyChanged += DS402UnitsModel_PropertyChanged;

                    OnPropertyChanged("DS402UnitsModel", true);
                }
            }
        }

        public double PositionActualFactor
        {
            // Named in the UserUnitsRange attribute on MaxPositionErrorER3, together with
            // PositionDS402Factor. A shared helper computes it from both unit models.
            get { return BaseWithUserUnitsPageModel.GetPositionActualFactor(DS402UnitsModel, DisplayUnitsModel); }
        }

        public double PositionDS402Factor
        {
            get
            {
                // Returns 1 unless a DS402 units model is present and its UseDS402Units is true.
                // With DS402 units turned off, only PositionActualFactor applies to ER3.
                if (DS402UnitsModel != null && DS402UnitsModel.UseDS402Units == true)
                    return DS402UnitsModel.PositionUnitsFactor;
                else
                    return 1;
            }
        }

        public double VelocityActualFactor
        {
            // The velocity counterpart of PositionActualFactor, named in the UserUnitsRange
            // attribute on ER2.
            get { return BaseWithUserUnitsPageModel.GetVelocityActualFactor(DS402UnitsModel, DisplayUnitsModel); }
        }

        public double VelocityDS402Factor
        {
            get
            {
                // Returns 1 unless DS402 units are present and turned on, in the same way as
                // PositionDS402Factor.
                if (DS402UnitsModel != null && DS402UnitsModel.UseDS402Units == true)
                    return DS402UnitsModel.VelocityUnitsFactor;
                else
                    return 1;
            }
        }

        #endregion
        #endregion

        #region Constractors
        // Constructor
        public VelocityPositionIdentificationModel()
        {
            // Subscribes to the global tuning-wizard settings, so ExcitationInDrive is recomputed
            // each time those settings are saved.
            SyreLio.Core.Model.EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += TuningWizardToolSettings_SettingsSavedEvent;

            // Goes through the property setter, so the new sine-sweep data is hooked to
            // SineSweepData_PropertyChanged from the start.
            this.SineSweepData = new VelocitySineSweepDataModel();

            if (!IsGantry)
            {
                // The sine-sweep model is created here only when IsGantry is false. The ToolModel
                // setter and ToolModel_SelectedTargetChanged later set its TargetModel.
                this.VelocitySineSweepModel = new VelocitySineSweepModel();
            }   
        }
        #endregion
        #region Properties
        //Tool level2
        public override SyreLio.Recorder.Model.RecorderToolModel RecorderModel
        {
            // Read from the fast-id data, so FastIdData has to be set before the recorder is used.
            get { return FastIdData.RecorderModel; }
        }

        //tool leve2
        private VelocitySineSweepModel _velocitySineSweepModel;
        public virtual VelocitySineSweepModel VelocitySineSweepModel
        {
            get { return _velocitySineSweepModel; }
            set
            {

                _velocitySineSweepModel = value;
            }
        }

        //tool level
        public override TunerToolModel ToolModel
        {
            // The cast gives null when the stored tool is not a TunerToolModel.
            get { return _toolModel as TunerToolModel; }
            set
            {
                // The old tool is unhooked before the base setter replaces _toolModel, so the old
                // tool's target changes stop reaching this model.
                if (_toolModel != null)
                    _toolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;

                base.ToolModel = value;

                if (_toolModel != null)
                {
                    // Applies the current target at once, because SelectedTargetChanged fires only
                    // on later changes. A target that is not single-axis gives a null TargetModel.
                    this.VelocitySineSweepModel.TargetModel = _toolModel.SelectedTarget as SingleAxisTargetModel;
                    _toolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                }
            }
        }
        public bool? IsLowFrequncy
        {
            // The three band flags are nullable and stored in the fast-id data. Each setter
            // notifies only when the value actually changes.
            get { return FastIdData.IsLowFrequncy; }

            set
            {
                if (FastIdData.IsLowFrequncy != value)
                {
                    FastIdData.IsLowFrequncy = value;
                    OnPropertyChanged("IsLowFrequncy", true); //all parameter should also be serialized when this parameter is set
                }

            }
        }

        public bool? IsNormalBand
        {
            get { return FastIdData.IsNormalBand; }

            set
            {
                if (FastIdData.IsNormalBand != value)
                {
                    FastIdData.IsNormalBand = value;
                    OnPropertyChanged("IsNormalBand", true); //all parameter should also be serialized when this parameter is set
                }
            }
        }

        public bool? IsFullBand
        {
            get { return FastIdData.IsFullBand; }

            set
            {
                if (FastIdData.IsFullBand != value)
                {
                    FastIdData.IsFullBand = value;
                    OnPropertyChanged("IsFullBand", true); //all parameter should also be serialized when this parameter is set
                }
            }
        }

        public bool ExcitationInDrive
        {
            // Usually written by UpdateExcitationInDrive rather than by the user. Because of the
            // equality check, a notification is raised only when the result changes.
            get { return FastIdData.ExcitationInDrive; }

            set
            {
                if (FastIdData.ExcitationInDrive != value)
                {
                    FastIdData.ExcitationInDrive = value;
                    OnPropertyChanged("ExcitationInDrive", true);
                }
            }
        }

        [Range(10, 100, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public Int32 CurrentLevel
        {
            // When no sine-sweep data is present, the getter returns 80. The Range attribute
            // limits user input to 10 through 100.
            get { return this.SineSweepData != null ? this.SineSweepData.CurrentLevel : 80; }
            set
            {
                if (this.SineSweepData.CurrentLevel != value)
                {
                    this.SineSweepData.CurrentLevel = value;
                    OnPropertyChanged(CurrentLevel_PARAM, true); //all parameter should also be serialized when this parameter is set
                }
            }
        }

        [Range(10, 175, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public Int32 FastCurrentLevel
        {
            // When FastIdData is null, the getter returns 100. Valid input runs from 10 to 175.
            get { return this.FastIdData != null ? this.FastIdData.FastCurrentLevel : 100; }
            set
            {
                if (this.FastIdData.FastCurrentLevel != value)
                {
                    this.FastIdData.FastCurrentLevel = value;
                    OnPropertyChanged(FastCurrentLevel_PARAM, true); //all parameter should also be serialized when this parameter is set
                }
            }
        }

       
        /// <summary>
        /// Validated between 0 and 1000000000 after scaling by the two named position factors. When
        /// there are no tracking limits, the getter returns 100000.
        /// </summary>
        [UserUnitsRange(0, 1000000000, "PositionActualFactor", "PositionDS402Factor")]
        public Int32 MaxPositionErrorER3
        {
            get { return this.TrackingLimits != null ? this.TrackingLimits.MaxPositionErrorER3 : 100000; }
            set
            {
                if (this.TrackingLimits.MaxPositionErrorER3 != value)
                {
                    this.TrackingLimits.MaxPositionErrorER3 = value;
                    OnPropertyChanged(MaxPositionErrorER3_PARAM, true); //all parameter should also be serialized when this parameter is set
                    // Besides the normal notification, this raises SerializeParamsChangedEvent for
                    // listeners that track the limits.
                    OnSerializeParamsChanged();
                }
            }
        }

        /// <summary>
        /// Validated between 0 and 2000000000 after scaling by the two named velocity factors. When
        /// there are no tracking limits, the getter returns 100000000.
        /// </summary>
        [UserUnitsRange(0, 2000000000, "VelocityActualFactor", "VelocityDS402Factor")]
        public Int32 ER2
        {
            get { return this.TrackingLimits != null ? this.TrackingLimits.ER2 : 100000000; }
            set
            {
                if (this.TrackingLimits.ER2 != value)
                {
                    this.TrackingLimits.ER2 = value;
                    OnPropertyChanged(ER2_PARAM, true); //all parameter should also be serialized when this parameter is set
                    OnSerializeParamsChanged();
                }
            }
        }
        #endregion

        #region parametes in sine sweep data model

        public bool IsAdaptiveCurrent
        {
            // The properties in this region store their values in SineSweepData. When the data
            // model also raises PropertyChanged for the same name, SineSweepData_PropertyChanged
            // relays it once more.
            get { return this.SineSweepData.IsAdaptiveCurrent; }
            set
            {
                if (this.SineSweepData.IsAdaptiveCurrent != value)
                {
                    this.SineSweepData.IsAdaptiveCurrent = value;
                    OnPropertyChanged("IsAdaptiveCurrent", true);
                }
            }
        }

        public CurrentSettings CurrentSettings
        {
            get { return this.SineSweepData.CurrentSettings; }
            set
            {
                if (this.SineSweepData.CurrentSettings != value)
                {
                    this.SineSweepData.CurrentSettings = value;
                    OnPropertyChanged("CurrentSettings", true);
                }
            }
        }

        /// <summary>
        /// The Param attribute ties this value to ZF[10], the same index that
        /// SineSweepData_PropertyChanged passes to OnModelPropertyChanged. Valid values run from 0
        /// to 100.
        /// </summary>
        [Range(0d, 100d, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("ZF[10]")]
        public override double VelocityControllerGain
        {
            get { return this.SineSweepData.VelocityControllerGain; }
            set
            {
                if (this.SineSweepData.VelocityControllerGain != value)
                {
                    this.SineSweepData.VelocityControllerGain = value;
                    OnPropertyChanged(VelocityControllerGain_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Tied to ZF[11], with valid values from 0 to 1000.
        /// </summary>
        [Param("ZF[11]"), Range(0, 1000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public override double VelocityControllerZero
        {
            get { return this.SineSweepData.VelocityControllerZero; }
            set
            {
                if (this.SineSweepData.VelocityControllerZero != value)
                {
                    this.SineSweepData.VelocityControllerZero = value;
                    OnPropertyChanged(VelocityControllerZero_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Tied to ZF[12], with valid values from 0 to 1000.
        /// </summary>
        [Range(0, 1000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("ZF[12]")]
        public override double PositionControllerGain
        {
            get { return this.SineSweepData.PositionControllerGain; }
            set
            {
                if (this.SineSweepData.PositionControllerGain != value)
                {
                    this.SineSweepData.PositionControllerGain = value;
                    OnPropertyChanged(PositionControllerGain_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Tied to ZF[16], with valid values from 0 to 4000. The property is virtual, so derived
        /// models can change where it is stored.
        /// </summary>
        [Range(0, 4000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("ZF[16]")]
        public virtual double  LpfFrequency
        {
            get { return this.SineSweepData.LpfFrequency; }
            set
            {
                if (this.SineSweepData.LpfFrequency != value)
                {
                    this.SineSweepData.LpfFrequency = value;
                    OnPropertyChanged(LpfFrequency_PARAM, true);
                }
            }
        }

        public ControllerMode SelectedControllerMode
        {
            get { return this.SineSweepData.SelectedControllerMode; }
            set
            {
                if (this.SineSweepData.SelectedControllerMode != value)
                {
                    this.SineSweepData.SelectedControllerMode = value;
                    OnPropertyChanged("SelectedControllerMode", true);
                }
            }
        }

        public Int32 Velocity
        {
            get { return this.SineSweepData.Velocity; }
            set
            {
                if (this.SineSweepData.Velocity != value)
                {
                    this.SineSweepData.Velocity = value;
                    OnPropertyChanged(Velocity_PARAM, true);
                }
            }
        }

        public Int32 Displacement
        {
            get { return this.SineSweepData.Displacement; }
            set
            {
                if (this.SineSweepData.Displacement != value)
                {
                    this.SineSweepData.Displacement = value;
                    OnPropertyChanged(Displacement_PARAM, true);
                }
            }
        }

        /// <summary>
        /// The carrier level, carrier frequency and offset each carry a fixed Range check. For
        /// example, a CarrierFrequency of 0 fails the 1 to 2000 range.
        /// </summary>
        [Range(0, 100, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public Int32 CarrierLevel
        {
            get { return this.SineSweepData.CarrierLevel; }
            set
            {
                if (this.SineSweepData.CarrierLevel != value)
                {
                    this.SineSweepData.CarrierLevel = value;
                    OnPropertyChanged(CarrierLevel_PARAM, true);
                }
            }
        }

        [Range(1, 2000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public Int32 CarrierFrequency
        {
            get { return this.SineSweepData.CarrierFrequency; }
            set
            {
                if (this.SineSweepData.CarrierFrequency != value)
                {
                    this.SineSweepData.CarrierFrequency = value;
                    OnPropertyChanged(CarrierFrequency_PARAM, true);
                }
            }
        }

        [Range(-100, 100, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public float OffsetLevel
        {
            get { return this.SineSweepData.OffsetLevel; }
            set
            {
                // The comparison is exact on float, so any change in value, however small, raises
                // a notification.
                if (this.SineSweepData.OffsetLevel != value)
                {
                    this.SineSweepData.OffsetLevel = value;
                    OnPropertyChanged(OffsetLevel_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Validated against two other properties: at least MinValidFrequency and less than
        /// EndFrequency. For example, with Start 10 and End 100, setting End to 5 makes Start fail
        /// because 10 is not below 5, so the EndFrequency setter notifies StartFrequency again to
        /// show that error.
        /// </summary>
        [Validation.Compare(CompareOperator.graterThanOrEqual, "MinValidFrequency")]
        [Validation.Compare(CompareOperator.lessThan, "EndFrequency", typeof(SyreLio.Tuner.Model.Properties.Resources),"EndFrequency")]
        public Double StartFrequency
        {
            get { return SineSweepData.ExperimentFrequencies.StartFrequency; }
            set
            {
                if (this.StartFrequency != value)
                {
                    SineSweepData.ExperimentFrequencies.StartFrequency = value;
                    OnPropertyChanged(StartFrequency_PARAM, true);
                }
            }
        }

        /// <summary>
        /// The range comes from MinValidFrequency and MaxValidFrequency at validation time, not
        /// from fixed numbers.
        /// </summary>
        [DynamicRange("MinValidFrequency", "MaxValidFrequency")]
        public Double EndFrequency
        {
            get { return SineSweepData.ExperimentFrequencies.EndFrequency; }
            set
            {
                if (this.EndFrequency != value)
                {
                    SineSweepData.ExperimentFrequencies.EndFrequency = value;
                    OnPropertyChanged(EndFrequency_PARAM, true);
                    OnPropertyChanged(StartFrequency_PARAM, true);
                }
            }
        }

        public double MinValidFrequency
        {
            get { return SineSweepData.ExperimentFrequencies.MinValidFrequency; }
            set
            {
                // Unlike most setters, this one has no equality check, so it always notifies
                // itself, StartFrequency and EndFrequency, which are validated against it.
                SineSweepData.ExperimentFrequencies.MinValidFrequency = value;
                OnPropertyChanged("MinValidFrequency", true);
                OnPropertyChanged(StartFrequency_PARAM, true);
                OnPropertyChanged(EndFrequency_PARAM, true);
            }
        }

        public double MaxValidFrequency
        {
            get { return SineSweepData.ExperimentFrequencies.MaxValidFrequency; }
            set
            {
                // Also notifies with no equality check, and raises StartFrequency and EndFrequency
                // again so their validation reruns against the new limit.
                SineSweepData.ExperimentFrequencies.MaxValidFrequency = value;
                OnPropertyChanged("MaxValidFrequency", true);
                OnPropertyChanged(StartFrequency_PARAM, true);
                OnPropertyChanged(EndFrequency_PARAM, true);
            }
        }

        /// <summary>
        /// The number of frequency points in the sweep, limited to 5 through 500.
        /// </summary>
        [Range(5, 500, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public Int32 NumberOfPoints
        {
            get { return SineSweepData.ExperimentFrequencies.NumberOfPoints; }
            set
            {
                if (this.SineSweepData.ExperimentFrequencies.NumberOfPoints != value)
                {
                    this.SineSweepData.ExperimentFrequencies.NumberOfPoints = value;
                    OnPropertyChanged(NumberOfPoints_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Read-only here. SetSelectedPlant is the way to replace the list.
        /// </summary>
        public ObservableCollection<FrequencyItem> SelectedFrequencyList
        {
            get { return this.SineSweepData.SelectedFrequencyList; }
        }

        public VelocityPlantIdentWrapper SelectedPlantItem
        {
            get { return this.SineSweepData.SelectedPlantItem; }
        }

        public bool ResetPosition
        {
            // Stored in the shared tracking limits, so both data models see the same value.
            get { return this.TrackingLimits.ResetPosition; }
            set
            {
                if (this.TrackingLimits.ResetPosition != value)
                {
                    this.TrackingLimits.ResetPosition = value;
                    OnPropertyChanged("ResetPosition", true);
                }
            }
        }
        public void SetSelectedPlant(VelocityPlantWithFrequencyList plantDetails)
        {
            // The current list is captured before the data model applies the new plant, so the
            // event can hand the list that was current before the call to its handlers.
            ObservableCollection<FrequencyItem> oldList = this.SineSweepData.SelectedFrequencyList;
            this.SineSweepData.SetSelectedPlant(plantDetails);
            OnPropertyChanged("SelectedFrequencyList", true);
            OnPropertyChanged("SelectedPlantItem", true);
            
            // The event is raised only when a handler is attached, and only after both property
            // notifications.
            if (this.FrequencyListChangedEvent != null)
                this.FrequencyListChangedEvent(this, new FrequencyListChangedEventArgs(oldList));
        }
        #endregion

        /// <summary>
        /// A protected raiser, so derived models can signal that the serialized parameters changed.
        /// </summary>
        protected void OnSerializeParamsChanged()
        {
            if (this.SerializeParamsChangedEvent != null)
                this.SerializeParamsChangedEvent(this, EventArgs.Empty);
        }

        protected virtual void SineSweepData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null argument or an empty property name is ignored, so nothing is relayed for it.
            if (e != null && !string.IsNullOrEmpty(e.PropertyName))
            {
                OnPropertyChanged(e.PropertyName, true);

                // Only the four ZF-indexed controller values are reported to
                // OnModelPropertyChanged, each with its index and its current value read back
                // through this model's getter.
                switch (e.PropertyName)
                {
                    case VelocityControllerGain_PARAM:
                        OnModelPropertyChanged(VelocityControllerGain_PARAM, "ZF[10]", VelocityControllerGain);
                        break;
                    case VelocityControllerZero_PARAM:
                        OnModelPropertyChanged(VelocityControllerZero_PARAM, "ZF[11]", VelocityControllerZero);
                        break;
                    case PositionControllerGain_PARAM:
                        OnModelPropertyChanged(PositionControllerGain_PARAM, "ZF[12]", PositionControllerGain);
                        break;
                    case LpfFrequency_PARAM:
                        OnModelPropertyChanged(LpfFrequency_PARAM, "ZF[16]", LpfFrequency);
                        break;

                }
            }
        }

        /// <summary>
        /// Runs after the global settings are saved, because the excitation flag depends on one of
        /// those settings.
        /// </summary>
        private void TuningWizardToolSettings_SettingsSavedEvent(object sender, EventArgs e)
        {
            this.UpdateExcitationInDrive();
        }

        private void ToolModel_SelectedTargetChanged(object sender, Target.Model.TargetSelectionEventArgs eventArgs)
        {
            // Uses SelectedDrive, while the ToolModel setter uses SelectedTarget cast to a
            // single-axis model.
            this.VelocitySineSweepModel.TargetModel = _toolModel.SelectedDrive;
            // Switching drives switches the DS402 units model. Its setter moves the handler and
            // notifies, and the factors for ER2 and ER3 follow.
            this.DS402UnitsModel = this.ToolModel.SelectedDrive != null ? this.ToolModel.SelectedDrive.DS402UnitsModel : null;
            // Recomputed because the new target's connection and firmware decide the flag.
            this.UpdateExcitationInDrive();
        }

        protected virtual void DisplayUnitsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Position unit changes notify ER3 again, and velocity unit changes notify ER2 again,
            // so their user-unit ranges are checked with the new factors.
            switch (e.PropertyName)
            {
                case "PositionUnits":
                case "PositionUnitsFactor":
                    OnPropertyChanged("MaxPositionErrorER3", true);
                    break;
                case "VelocityUnits":
                case "VelocityUnitsFactor":
                    OnPropertyChanged("ER2", true);
                    break;

            }
        }

        protected virtual void DS402UnitsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // UseDS402Units affects both DS402 factors, so both limits are notified. A factor
            // change notifies only the limit that uses it.
            switch (e.PropertyName)
            {
                case "UseDS402Units":
                    OnPropertyChanged("MaxPositionErrorER3", true);
                    OnPropertyChanged("ER2", true);
                    break;
                case "PositionUnitsFactor":
                    OnPropertyChanged("MaxPositionErrorER3", true);
                    break;
                case "VelocityUnitsFactor":
                    OnPropertyChanged("ER2", true);
                    break;

            }
        }

        /// <summary>
        /// When the global setting is off, the result is false. It is also false when a connected
        /// single-axis target has a main firmware version below ChirpInDriveFirmwareVersion. In
        /// every other case it is true, including no tool, no target or a disconnected target. For
        /// example, with the setting on and the target disconnected, the result is true.
        /// </summary>
        public void UpdateExcitationInDrive()
        {
            if (!EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopFastIdSettings.ExcitationInDrive)
            {
                this.ExcitationInDrive = false;
                return;
            }
            
            // When there is no tool or target, or the target is not connected, the firmware check
            // is skipped and the flag ends up true.
            if (this._toolModel != null && this._toolModel.SelectedTarget != null && this._toolModel.SelectedTarget.Connected)
            {
                // The firmware version is compared only for a single-axis target. A connected
                // target of another type skips the comparison.
                SingleAxisTargetModel singleAxisTarget = this._toolModel.SelectedTarget as SingleAxisTargetModel;
                if (singleAxisTarget != null && singleAxisTarget.FirmwareMainVersion < NotationConventions.ChirpInDriveFirmwareVersion)
                {
                    this.ExcitationInDrive = false;
                    return;
                }
            }

            // Reached only when the global setting is on and no connected single-axis target
            // reports older firmware.
            this.ExcitationInDrive = true;
        }
    }
}
