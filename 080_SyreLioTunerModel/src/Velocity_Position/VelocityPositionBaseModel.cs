/*
 * A view model for tuning the velocity and position loops. It exposes controller gains,
 * feedforward terms, the gain-scheduling choice, stability margins and three filter property
 * lists, and turns edits into ParameterChanged notifications that carry a drive parameter name and
 * a value. Most design values live in VelPosDesignData, whose PropertyChanged is relayed through
 * VelPosDesignData_PropertyChanged, so that object must be assigned before the wrapper properties
 * are written. ParamChangingByLoading, kept on the design data, silences parameter and scheduling
 * notifications during loading. RefreshSchedulingFilterType pushes a scheduled filter to the drive
 * through FiltersHelper and then brings the matching property items into line.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tools.Model.Plots;
using SyreLio.Tuner.Model.Gantry;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Prop = SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    /// <summary>
    /// IsGantry is fixed once in the constructor from the runtime type, and it picks which
    /// controller set the Update methods refresh.
    /// </summary>
    public class VelocityPositionBaseModel : BaseWithRecorderPageModel, IParameters
    {
        #region fields

        public event EventHandler PlotChangedEvent;
        public event EventHandler SelectedSchedulingChangedEvent;
        public event EventHandler SelectedSchedulingIndexChangedEvent;
        public event EventHandler MarginChanged;
        /// <summary>
        /// Raised only through OnModelPropertyChanged, with the drive parameter name and the new
        /// value.
        /// </summary>
        public event Tuner.CurrentPageModel.Model.ParameterChangedEventHandler ParameterChanged;
        /// <summary>
        /// True only while UpdateFilterType raises its notification, so UpdateFilterValue calls
        /// made during that window are skipped.
        /// </summary>
        public bool UpdatingFilterType { get; set; }
        protected bool IsGantry { get; set; }
        /// <summary>
        /// Virtual so that derived models can offer a different set of plant types.
        /// </summary>
        public virtual VelocityPlantIdentType[] RelevantPlantTypes
        {
            // The list holds the enum's default value (Initial) together with Design.
            get { return new VelocityPlantIdentType[] { default(VelocityPlantIdentType), VelocityPlantIdentType.Design }; }
        }

        /// <summary>
        /// These names serve both as PropertyChanged names and as category IDs that GetFilterList
        /// uses to choose a list.
        /// </summary>
        public const string VelocityControllerGain_PARAM = "VelocityControllerGain";
        public const string VelocityControllerZero_PARAM = "VelocityControllerZero";
        public const string PositionControllerGain_PARAM = "PositionControllerGain";
        public const string FirstVelFilter_PARAM = "FirstVelFilter";
        public const string SecondVelFilter_PARAM = "SecondVelFilter";
        public const string ThirdVelFilter_PARAM = "ThirdVelFilter";
        public const string FourthVelFilter_PARAM = "FourthVelFilter";
        public const string FirstFeedbackFilter_PARAM = "FirstFeedbackFilter";
        public const string SecondFeedbackFilter_PARAM = "SecondFeedbackFilter";
        public const string FirstPosFilter_PARAM = "FirstPosFilter";
        public const string SecondPosFilter_PARAM = "SecondPosFilter";
        public const string FirstScheduledFilter_PARAM = "FirstScheduledFilter";
        public const string SecondScheduledFilter_PARAM = "SecondScheduledFilter";
        public const string PosGainScheduledFilter_PARAM = "PosGainScheduledFilter";
        public const string FF1_PARAM = "FF1";
        public const string FF2_PARAM = "FF2";
        /// <summary>
        /// The resource key that every Range attribute below uses for its error message.
        /// </summary>
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";


        private VelPosDesignDataModel _velPosDesignDataModel;
        public VelPosDesignDataModel VelPosDesignData
        {
            get { return _velPosDesignDataModel; }
            set
            {
                // The value must be non-null, because the next line subscribes to it straight
                // away.
                _velPosDesignDataModel = value;
                _velPosDesignDataModel.PropertyChanged += VelPosDesignData_PropertyChanged;
            }
        }

        /// <summary>
        /// Every design-data change is first re-raised as PropertyChanged on this model. Only
        /// scheduling and feedforward changes are then mapped to drive parameters.
        /// </summary>
        protected virtual void VelPosDesignData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);

            if (e.PropertyName == nameof(VelPosDesignData.SelectedScheduling))
            {
                // GS[2] receives the value FiltersHelper derives from both scheduling selections.
                // The parameter notification goes out before SelectedSchedulingChangedEvent.
                OnModelPropertyChanged(nameof(VelPosDesignData.SelectedScheduling), "GS[2]", GetGSBySelectedScheduling());
                OnSelectedSchedulingChanged();
            }
            else if (e.PropertyName == nameof(VelPosDesignData.SelectedScheduling2))
            {
                OnSelectedSchedulingIndexChanged();

                // Only in Manual mode is the selected entry's Index written to GS[2] directly. In
                // other modes, changing the second selection sends no parameter.
                if (SelectedScheduling == Model.AdvancedFilters.VelocityDesignScheduling.Manual
                    && SelectedScheduling2 != null)
                    OnModelPropertyChanged(nameof(VelPosDesignData.SelectedScheduling2), "GS[2]", SelectedScheduling2.Index);
            }
            else if (e.PropertyName == FF1_PARAM)
                OnModelPropertyChanged(FF1_PARAM, "FF[1]", FF1);
            else if (e.PropertyName == FF2_PARAM)
                OnModelPropertyChanged(FF2_PARAM, "FF[2]", FF2);
        }

        private TunerGenericModel _genericModel;
        public TunerGenericModel GenericModel
        {
            get { return _genericModel; }
            set { _genericModel = value; }
        }


        /// <summary>
        /// Stored on the design data, so reading it throws while VelPosDesignData is null.
        /// OnModelPropertyChanged reads it first, so any notifying setter needs the design data in
        /// place.
        /// </summary>
        public bool ParamChangingByLoading
        {
            get { return VelPosDesignData.ParamChangingByLoading; }
            set
            { VelPosDesignData.ParamChangingByLoading = value; }
        }
        /// <summary>
        /// Set around controller-driven item updates in RefreshSchedulingFilterType and cleared in
        /// a finally block.
        /// </summary>
        public bool ParamChangingByController { get; set; }

        /// <summary>
        /// GetFilterList checks these arrays in order: velocity, then position, then scheduling.
        /// </summary>
        protected string[] _velocityCategoryIDs = new string[] {FirstVelFilter_PARAM, SecondVelFilter_PARAM,
                                                                ThirdVelFilter_PARAM, FourthVelFilter_PARAM,
                                                                FirstFeedbackFilter_PARAM, SecondFeedbackFilter_PARAM};
        public string[] _positionCategoryIDs = new string[] {FirstPosFilter_PARAM, SecondPosFilter_PARAM };
        protected string[] _schedulingCategoryIDs = new string[] { FirstScheduledFilter_PARAM, SecondScheduledFilter_PARAM,
                                                                    PosGainScheduledFilter_PARAM};


        ObservableCollection<IPropItem> _velocityFiltersList = new ObservableCollection<IPropItem>();
        public ObservableCollection<IPropItem> VelocityFiltersList
        {
            get { return _velocityFiltersList; }
            set
            {
                _velocityFiltersList = value;
                OnPropertyChanged(nameof(VelocityFiltersList));
            }
        }

        ObservableCollection<IPropItem> _positionFiltersList = new ObservableCollection<IPropItem>();
        public ObservableCollection<IPropItem> PositionFiltersList
        {
            get { return _positionFiltersList; }
            set
            {
                _positionFiltersList = value;
                OnPropertyChanged(nameof(PositionFiltersList));
            }
        }

        ObservableCollection<IPropItem> _schedulingFiltersList = new ObservableCollection<IPropItem>();
        public ObservableCollection<IPropItem> SchedulingFiltersList
        {
            get { return _schedulingFiltersList; }
            set { _schedulingFiltersList = value; OnPropertyChanged(nameof(SchedulingFiltersList)); }
        }

        /// <summary>
        /// Read from ToolModel.GenericModel, whereas UpdateVelocityController uses this class's own
        /// GenericModel property.
        /// </summary>
        public virtual Prop.AG.VelocityControllerClass VelocityController
        {
            get { return ToolModel.GenericModel.VelocityController; }
        }

        public virtual Prop.AF.PositionControllerClass PositionController
        {
            get { return ToolModel.GenericModel.PositionController; }
        }

        #endregion

        #region Controllers

        private double _velocityControllerGain;
        /// <summary>
        /// The Param attribute ties the property to its drive name, and Range limits input to 0
        /// through 100.
        /// </summary>
        [Validation.Param("KP[2]")]
        [Range(0, 100, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
                        ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public virtual double VelocityControllerGain
        {
            get { return _velocityControllerGain; }
            set {
                _velocityControllerGain = value;
                OnPropertyChanged(VelocityControllerGain_PARAM);
                // With scheduling on and Index 3, the parameter name becomes KG[64 - 1 + 3] =
                // KG[66]. With Index 0 it stays KP[2].
                OnModelPropertyChanged(VelocityControllerGain_PARAM, GetParamNameByScheduling("KP[2]", 64), VelocityControllerGain);
            }
        }

        private double _VelocityControllerZero;
        [Validation.Param("KI[2]"), Range(0, 5000,
                   ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
                   ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public virtual double VelocityControllerZero
        {
            get { return _VelocityControllerZero; }
            set
            {
                _VelocityControllerZero = value;
                OnPropertyChanged(VelocityControllerZero_PARAM);
                // The first gain-scheduling slot here is 1, so Index 2 maps to KG[2].
                OnModelPropertyChanged(VelocityControllerZero_PARAM, GetParamNameByScheduling("KI[2]", 1), VelocityControllerZero);
            }
        }

        private double _positionControllerGain;
        [Validation.Param("KP[3]")]
        [Range(0, 1000, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
                        ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public virtual double PositionControllerGain
        {
            get { return _positionControllerGain; }
            set {
                _positionControllerGain = value;
                OnPropertyChanged(PositionControllerGain_PARAM);
                // Index 1 maps to KG[127], the first slot used for the position gain.
                OnModelPropertyChanged(PositionControllerGain_PARAM, GetParamNameByScheduling("KP[3]", 127), _positionControllerGain);
            }
        }

        [Validation.Param("FF[1]"), Range(0, 2000,
                    ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
                    ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public float FF1
        {
            // Returns 0 without design data. The setter writes through, and the design data's
            // change event is turned into FF[1] by the relay handler.
            get { return VelPosDesignData != null ? VelPosDesignData.FF1 : 0; }
            set { VelPosDesignData.FF1 = value; }
        }

        [Validation.Param("FF[2]"), Range(0d, 1d,
        ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
        ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public float FF2
        {
            // Defaults to 1 without design data, which is the top of its 0 to 1 range.
            get { return VelPosDesignData != null ? VelPosDesignData.FF2 : 1; }
            set { VelPosDesignData.FF2 = value; }
        }

        public Model.AdvancedFilters.VelocityDesignScheduling SelectedScheduling
        {
            // Reports Off when no design data is set, so GetParamNameByScheduling then returns
            // default names.
            get { return VelPosDesignData != null ? VelPosDesignData.SelectedScheduling : Model.AdvancedFilters.VelocityDesignScheduling.Off; }
            set { VelPosDesignData.SelectedScheduling = value; }
        }

        public ComboBoxItem SelectedScheduling2
        {
            // Has no null guard, unlike the other wrappers.
            get { return VelPosDesignData.SelectedScheduling2; }
            set { VelPosDesignData.SelectedScheduling2 = value; }
        }
        #endregion
        #region Plots
        bool _bodeChart = true;
        public bool BodeChart
        {
            get { return _bodeChart; }
            set
            {
                // Notifies only on a real change, which prevents redundant redraws.
                if (_bodeChart != value)
                {
                    _bodeChart = value;
                    OnPropertyChanged(nameof(BodeChart));
                }
            }
        }

        VelocityPositionPlotType _plotType;
        public VelocityPositionPlotType PlotType
        {
            get { return _plotType; }
            set
            {
                if (_plotType != value)
                {
                    _plotType = value;
                    OnPropertyChanged(nameof(PlotType));
                }
            }
        }
        #endregion
        #region Margins
        /// <summary>
        /// The margin setters raise MarginChanged only when the stored value actually differs. They
        /// raise no drive parameter.
        /// </summary>
        [Range(30, 59, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
                ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int VelocityPhaseMargin
        {
            // Falls back to 50 degrees phase and 10 gain when no design data is set.
            get { return VelPosDesignData != null ? VelPosDesignData.VelocityPhaseMargin : 50; }
            set
            {
                if (VelPosDesignData.VelocityPhaseMargin != value)
                {
                    VelPosDesignData.VelocityPhaseMargin = value;

                    OnMarginChanged();
                }
            }
        }

        [Range(3, 16, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
                ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int VelocityGainMargin
        {
            get { return VelPosDesignData != null ? VelPosDesignData.VelocityGainMargin : 10; }
            set
            {
                if (VelPosDesignData.VelocityGainMargin != value)
                {
                    VelPosDesignData.VelocityGainMargin = value;

                    OnMarginChanged();
                }
            }
        }

        [Range(30, 59, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
                ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int PositionPhaseMargin
        {
            get { return VelPosDesignData != null ? VelPosDesignData.PositionPhaseMargin : 50; }
            set
            {
                if (VelPosDesignData.PositionPhaseMargin != value)
                {
                    VelPosDesignData.PositionPhaseMargin = value;

                    OnMarginChanged();
                }
            }
        }

        [Range(3, 16, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources),
               ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int PositionGainMargin
        {
            get { return VelPosDesignData != null ? VelPosDesignData.PositionGainMargin : 10; }
            set
            {
                if (VelPosDesignData.PositionGainMargin != value)
                {
                    VelPosDesignData.PositionGainMargin = value;

                    OnMarginChanged();
                }
            }
        }
        #endregion
        #region methods

        public VelocityPositionBaseModel()
        {
            // The type checks see the most-derived type even inside the base constructor, so
            // gantry subclasses set the flag correctly.
            IsGantry = this is GantryIdentificationModel || this is GantryDesignModel;
        }


        /// <summary>
        /// Nothing is raised while loading, without subscribers, or when the parameter name is null
        /// or empty.
        /// </summary>
        public void OnModelPropertyChanged(string propName, string ParameterName, object value)
        {
            if (!ParamChangingByLoading && ParameterChanged != null
                && !string.IsNullOrEmpty(ParameterName))
                ParameterChanged(ParameterName, value);
        }

        protected virtual void OnSelectedSchedulingChanged()
        {
            // Raised with null EventArgs, and suppressed during loading like the other scheduling
            // event.
            if (!ParamChangingByLoading && SelectedSchedulingChangedEvent != null)
                SelectedSchedulingChangedEvent(this, null);
        }

        protected virtual void OnSelectedSchedulingIndexChanged()
        {
            if (!ParamChangingByLoading && SelectedSchedulingIndexChangedEvent != null)
                SelectedSchedulingIndexChangedEvent(this, null);
        }

        /// <summary>
        /// Unlike the scheduling events, this one is not gated by loading.
        /// </summary>
        public void OnPlotChanged() { if (PlotChangedEvent != null) PlotChangedEvent(this, EventArgs.Empty); }

        private void OnMarginChanged() { if (MarginChanged != null) MarginChanged(this, EventArgs.Empty); }

        /// <summary>
        /// Returns null for an unknown category, so callers must handle a missing list.
        /// </summary>
        public ObservableCollection<IPropItem> GetFilterList(string categoryID)
        {
            if (_velocityCategoryIDs.Contains(categoryID))
                return VelocityFiltersList;

            if (_positionCategoryIDs.Contains(categoryID))
                return PositionFiltersList;

            if (_schedulingCategoryIDs.Contains(categoryID))
                return SchedulingFiltersList;

            return null;
        }

        private int GetGSBySelectedScheduling()
        {
            return FiltersHelper.GetGSBySelectedScheduling(SelectedScheduling, SelectedScheduling2);
        }

        /// <summary>
        /// Short-circuit evaluation means SelectedScheduling2 is read only when scheduling is not
        /// Off, so it may be null only in that case. For example, Index 2 with firstKGIndex 64
        /// gives KG[65].
        /// </summary>
        private string GetParamNameByScheduling(string defaultParamName, int firstKGIndex)
        {
            if (SelectedScheduling == Model.AdvancedFilters.VelocityDesignScheduling.Off ||
                SelectedScheduling2.Index == 0)
                return defaultParamName;
            else
            {
                return "KG[" + (firstKGIndex - 1 + SelectedScheduling2.Index) + "]";
            }
        }

        /// <summary>
        /// The filter type enum is sent as an int under the item's Name. The flag blocks value
        /// notifications raised while subscribers handle this one.
        /// </summary>
        public void UpdateFilterType(PropItem<Prop.AB.FilterType> filterItem)
        {
            UpdatingFilterType = true;
            OnModelPropertyChanged(filterItem.CategoryID, filterItem.Name, (int)filterItem.Value);
            UpdatingFilterType = false;
        }

        /// <summary>
        /// Sends the float under the item's Name unless a filter-type update is in progress.
        /// </summary>
        public void UpdateFilterValue(PropItem<float> filterItem)
        {
            if (!UpdatingFilterType)
                OnModelPropertyChanged(filterItem.CategoryID, filterItem.Name, filterItem.Value);
        }

        /// <summary>
        /// Writes the filter type and the GS slot for the category, copies the filter structs to
        /// the drive, and then syncs the items in SchedulingFiltersList to match.
        /// </summary>
        public void RefreshSchedulingFilterType(string categoryID, Prop.AB.FilterType filterType, Prop.AB.FilterStruct[] filterStruct, Model.AdvancedFilters.VelocityDesignScheduling scheduling)
        {
            // This requires the current page to be a TunerPageModel. Otherwise curModel is null
            // and the next call throws.
            var curModel = (ToolModel.CurrentPage as TunerPageModel);
            curModel.SafelyUpdateParamByFullName(FiltersHelper.ParamNameByCategoryID(categoryID, ToolModel),
                (int)filterType);
            curModel.SafelyUpdateParamByFullName(string.Format("GS[{0}]", FiltersHelper.GetGSIndex(categoryID)),
                (int)scheduling);
            FiltersHelper.CopyFilterStructArrayToDrive(filterStruct, categoryID, filterType, ToolModel);

            if (SchedulingFiltersList.Count > 0)
            {
                // First throws if the category has no filter-type item, so the list must already
                // hold this category's items.
                var filterType1 = SchedulingFiltersList.First(p => p.CategoryID == categoryID && p is PropItem<Prop.AB.FilterType>) as PropItem<Prop.AB.FilterType>;

                if (filterType1.Value != filterType)
                {
                    // The flag marks the change as coming from the controller while item change
                    // handlers run.
                    this.ParamChangingByController = true;
                    try
                    {
                        filterType1.Value = filterType;
                    }
                    finally
                    {
                        this.ParamChangingByController = false;
                    }
                }

                // When the filter is Off, the scheduling selectors and values are left as they
                // are.
                if (filterType != Prop.AB.FilterType.Off)
                {
                    var schedulingModel = SchedulingFiltersList.First(p => p.CategoryID == categoryID && p.DisplayName == Properties.Resources.Scheduling) as PropItem<ListItemModel>;

                    // Selects the list entry whose value equals the requested scheduling. First
                    // throws if no entry matches.
                    if ((Model.AdvancedFilters.VelocityDesignScheduling)schedulingModel.Value.Value != scheduling)
                        schedulingModel.Value = schedulingModel.ValuesList.First(item => (Model.AdvancedFilters.VelocityDesignScheduling)item.Value == scheduling);
                    else
                    {
                        var schedulingParamModel = SchedulingFiltersList.First(
                            p => p.CategoryID == categoryID && p.Name == Properties.Resources.GSIndexPropName) as PropItem<ListItemModel>;

                        // When the scheduling already matches, resetting the index item to its
                        // first entry triggers the refresh. Only when it is already first are the
                        // values written directly.
                        if (schedulingParamModel.Value != schedulingParamModel.ValuesList[0])
                            schedulingParamModel.Value = schedulingParamModel.ValuesList[0];
                        else // to refresh all the parametrers values (if not it get the values from the first time)
                        {
                            // Gets the category's Single-typed items in list order.
                            var propsByID = SchedulingFiltersList.ToList().Where(prop => prop.CategoryID == categoryID &&
                            prop.Type == EPropertyType.Single); ;

                            int i = 0;
                            // The i-th float item takes filterStruct[0].Params[i]. Params must
                            // have at least as many entries as there are items, and every Single
                            // item is cast to PropItem<float>.
                            foreach (PropItem<float> param in propsByID)
                            {
                                param.Value = Convert.ToSingle(filterStruct[0].Params[i]);
                                i++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Virtual, and by default delegates to the design data.
        /// </summary>
        public virtual int GetSchedulingIndex()
        {
            return VelPosDesignData.GetSchedulingIndex();
        }

        /// <summary>
        /// Gantry models refresh the gantry controller and others the standard one. Passing true
        /// refreshes both, using this class's GenericModel property.
        /// </summary>
        public void UpdateVelocityController(bool updateAllContrllers = false)
        {
            if (IsGantry || updateAllContrllers)
                FiltersHelper.UpdateGantryVelocityController(GenericModel.GantryVelocityController, ToolModel);
            if (!IsGantry || updateAllContrllers)
                FiltersHelper.UpdateVelocityController(GenericModel.VelocityController, ToolModel);
        }

        /// <summary>
        /// Follows the same gantry and standard selection as UpdateVelocityController, for the
        /// position controllers.
        /// </summary>
        public void UpdatePositionController(bool updateAllContrllers = false)
        {
            if (IsGantry || updateAllContrllers)
                FiltersHelper.UpdateGantryPositionController(GenericModel.GantryPositionController, ToolModel);
            if (!IsGantry || updateAllContrllers)
                FiltersHelper.UpdatePositionController(GenericModel.PositionController, ToolModel);
        }

        #endregion
    }
}
