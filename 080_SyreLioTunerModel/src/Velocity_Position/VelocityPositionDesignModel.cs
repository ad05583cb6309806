/*
 * Drives the design screen for the velocity and position controllers. It copies values between the
 * controller objects and the presentation properties in both directions. The Refresh*Presentation
 * methods pull gains, scheduling and filters into the view while ParamChangingByController is
 * raised. The Update* methods push the selected scheduling and gain back into the controllers.
 * RefreshAchieved*Performance clones the selected plants, filtered by RelevantPlantTypes, and
 * passes them to an external evaluation. It publishes bandwidth, phase margin and gain margin, and
 * zeroes them on any failure. CanMakeDesign is recomputed whenever the objective, the scheduling
 * or the scheduling index changes.
 */
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AA;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.A.AH;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Validation;

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Windows.Forms;
using System.ComponentModel;
using SyreLio.Core.Resources.Properties;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    /// <summary>
    /// Design model is a subscreen that is designed to design/make the desired filters for velocity and position controllers.
    /// </summary>
    public class VelocityPositionDesignModel : VelocityPositionBaseModel
    {
        #region Constants

        /// <summary>
        /// Represents the phase margin desired.
        /// </summary>
        public const string PhaseMargin_PARAM = "VelocityPhaseMargin";

        /// <summary>
        /// Represents the gain margin desired.
        /// </summary>
        public const string GainMargin_PARAM = "VelocityGainMargin";

        /// <summary>
        /// Represents the phase margin desired.
        /// </summary>
        public const string PositionPhaseMargin_PARAM = "PositionPhaseMargin";

        /// <summary>
        /// Represents the gain margin desired.
        /// </summary>
        public const string PositionGainMargin_PARAM = "PositionGainMargin";

        /// <summary>
        /// Represents the velocity controller achieved bandwidth.
        /// </summary>
        public const string VelocityAchievedBandwidth_PARAM = "VelocityAchievedBandwidth";

        /// <summary>
        /// Represents the position controller achieved bandwidth.
        /// </summary>
        public const string PositionAchievedBandwidth_PARAM = "PositionAchievedBandwidth";

        /// <summary>
        /// Represents the velocity controller achieved phase margin.
        /// </summary>
        public const string VelocityAchievedPhaseMargin_PARAM = "VelocityAchievedPhaseMargin";

        /// <summary>
        /// Represents the position controller achieved phase margin.
        /// </summary>
        public const string PositionAchievedPhaseMargin_PARAM = "PositionAchievedPhaseMargin";

        /// <summary>
        /// Represents the velocity controller achieved gain margin.
        /// </summary>
        public const string VelocityAchievedGainMargin_PARAM = "VelocityAchievedGainMargin";

        /// <summary>
        /// Represents the position controller achieved gain margin.
        /// </summary>
        public const string PositionAchievedGainMargin_PARAM = "PositionAchievedGainMargin";

        #endregion

        #region Events

        /// <summary>
        /// This event is used to notify when a make velcoity design is over
        /// </summary>
        public event EventHandler MakeVelocityDesignDoneEvent;

        /// <summary>
        /// This event is used to notify when a make position design is over
        /// </summary>
        public event EventHandler MakePositionDesignDoneEvent;

        #endregion

        #region Fields

        /// <summary>
        /// Starts true and is recomputed only by RefreshCanMakeDesign.
        /// </summary>
        private bool _canMakeDesign = true;
        private VelocityDesignObjective _selectedObjective = VelocityDesignObjective.MinimumEffort;

        private double _velocityAchievedBandwidth;
        private double _positionAchievedBandwidth;
        private double _velocityAchievedPhaseMargin;
        private double _positionAchievedPhaseMargin;
        private double _velocityAchievedGainMargin;
        private double _positionAchievedGainMargin;

        #endregion

        #region Ctor
        /// <summary>
        /// Ctor
        /// </summary>
        public VelocityPositionDesignModel()
        {
            // Each time the tuning wizard settings are saved, the handler below resets Bandwidth
            // to the configured maximum.
            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += TuningWizardToolSettings_SettingsSavedEvent;
        }

        private void TuningWizardToolSettings_SettingsSavedEvent(object sender, EventArgs e)
        {
            // Writes straight into VelPosDesignData; the setter does not enforce the Range
            // attribute on Bandwidth.
            Bandwidth = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityPositionDesignSettings.MaxBandwidth;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the scheduling properties for the velocity controller for the given scheduling.
        /// </summary>
        public void UpdateVelocityControllerSchedulingModel()
        {
            VelocityDesignScheduling tmpScheduling = SelectedScheduling;
            // Manual is stored as the enum value SelectedScheduling2.Index + 1, so index 0 gives
            // the value 1. Any other selection is stored as its own integer value.
            VelocityController.Scheduling = (int)((tmpScheduling == VelocityDesignScheduling.Manual) ? (VelocityDesignScheduling)(SelectedScheduling2.Index + 1) : tmpScheduling);
        }

        /// <summary>
        /// Refreshed the view of the model.
        /// </summary>
        public void RefreshVelocityControllerPresentation()
        {
            // Flags the writes below as coming from the controller; it is cleared only at the end
            // of the method.
            ParamChangingByController = true;
            // Restores the scheduling selection before the gain and zero are copied into the view.
            RefreshSelectedScheduling(VelocityController.Scheduling);
            VelocityControllerGain = VelocityController.Kp;
            VelocityControllerZero = VelocityController.Ki;
            if (IsGantry)
            {
                // For a gantry, every gantry category is paired by position with
                // VelocityController.Filters[i] and fills only the velocity filter list.
                for (int i = 0; i < FiltersHelper.GantryCategoryIDs.Length; i++)
                {
                    VelPosFilterUtils.SetPropItems(VelocityFiltersList, VelocityController.Filters[i],
                        FiltersHelper.GantryCategoryIDs[i]);
                }
            }
            else
            {
                string categoryID = null;
                for (int i = 0; i < FiltersHelper.VelocityControllerCategoryIDs.Length; i++)
                {
                    categoryID = FiltersHelper.VelocityControllerCategoryIDs[i];
                    // Of the non-gantry categories, the two scheduled-filter categories go to
                    // SchedulingFiltersList; all others go to VelocityFiltersList.
                    if (categoryID != FirstScheduledFilter_PARAM && categoryID != SecondScheduledFilter_PARAM)
                    {
                        VelPosFilterUtils.SetPropItems(VelocityFiltersList, VelocityController.Filters[i], categoryID);
                    }
                    else
                        VelPosFilterUtils.SetSchedulingPropItems(SchedulingFiltersList, VelocityController.Filters[i], categoryID);
                }
            }
            ParamChangingByController = false;
        }
        /// <summary>
        /// Updates the current scheduling on the position controller
        /// </summary>
        public void UpdatePositionControllerSchedulingData()
        {
            // Position in the secondary scheduling selection; it decides which KpScheduled slot is
            // written.
            int index = SelectedScheduling2.Index;
            switch (SelectedScheduling)
            {
                case VelocityDesignScheduling.Manual:
                    // In Manual mode, the index addresses the KpScheduled slot directly.
                    PositionController.KpScheduled[index] = PositionControllerGain;
                    break;
                case VelocityDesignScheduling.BySpeed:
                case VelocityDesignScheduling.ByPosition:
                case VelocityDesignScheduling.BestSettling:
                case VelocityDesignScheduling.ByPDOLowBits:
                case VelocityDesignScheduling.ByPDOHighBits:
                    // Automatic modes shift down by one slot. Index 3 writes KpScheduled[2], and
                    // index 0 wraps to KpScheduled[62].
                    if (index > 0)
                        PositionController.KpScheduled[index - 1] = PositionControllerGain;
                    else
                        PositionController.KpScheduled[62] = PositionControllerGain;
                    break;
                default:
                    // Any other scheduling value writes the unscheduled Kp instead of a table
                    // entry.
                    PositionController.Kp = PositionControllerGain;
                    break;
            }
        }
        /// <summary>
        /// Refreshed the view of the model.
        /// </summary>
        public void RefreshPositionControllerPresentation()
        {
            ParamChangingByController = true;
            // The view always reads the unscheduled Kp, even though
            // UpdatePositionControllerSchedulingData may have written a KpScheduled slot.
            PositionControllerGain = PositionController.Kp;
            if (!IsGantry)
            {
                string CategoryID = null;
                // The loop count comes from _positionCategoryIDs, but the IDs come from
                // FiltersHelper.PositionControllerCategoryIDs. The latter, and
                // PositionController.Filters, need at least that many entries.
                for (int i = 0; i < _positionCategoryIDs.Length; i++)
                {
                    CategoryID = FiltersHelper.PositionControllerCategoryIDs[i];
                    VelPosFilterUtils.SetPropItems(PositionFiltersList, PositionController.Filters[i], CategoryID);
                }
                // Filters[2] is also shown in the scheduling list, under the position gain
                // scheduled category.
                VelPosFilterUtils.SetSchedulingPropItems(SchedulingFiltersList, PositionController.Filters[2], PosGainScheduledFilter_PARAM);
            }
            ParamChangingByController = false;
        }

        private void RefreshSelectedScheduling(int scheduling)
        {
            // Recognized scheduling values are kept; any other integer falls back to Manual.
            switch (scheduling)
            {
                case (int)VelocityDesignScheduling.Manual:
                case (int)VelocityDesignScheduling.BySpeed:
                case (int)VelocityDesignScheduling.ByPosition:
                case (int)VelocityDesignScheduling.BestSettling:
                case (int)VelocityDesignScheduling.ByPDOLowBits:
                case (int)VelocityDesignScheduling.ByPDOHighBits:
                    // Reads VelocityController.Scheduling rather than the argument; the
                    // presentation refresh passes that same value.
                    SelectedScheduling = (VelocityDesignScheduling)VelocityController.Scheduling;
                    break;
                default:
                    SelectedScheduling = VelocityDesignScheduling.Manual;
                    break;
            }
        }

        /// <summary>
        /// Evaluate achieved velocity controller bandwidth, phase margin and gain margin.
        /// </summary>
        public void RefreshAchievedVelocityPerformance()
        {
            #region Local Members

            int schedulingIndex;

            #endregion

            // Filled by the evaluation call below and not read afterwards.
            schedulingIndex = -1;
            List<VelocityPlantIdentClass> velocityPlants;
            int cloneResult = ToolModel.ParamsModel.CloneSelectedVelocityPlants(out velocityPlants, RelevantPlantTypes);
            // A clone result of 0 skips evaluation, and all three achieved values are reset to
            // zero.
            if (cloneResult == 0)
            {
                VelocityAchievedBandwidth = 0.0;
                VelocityAchievedPhaseMargin = 0.0;
                VelocityAchievedGainMargin = 0.0;
                return;
            }
            int retCode = 0;
            double bw = 0.0;
            double pm = 0.0;
            double gm = 0.0;
            VelocityControllerClass controller = VelocityController;
            try
            {
                // Gets the controller, the cloned plants and the current scheduling index, and
                // returns bandwidth, phase margin, gain margin and a return code by reference.
                AA3.AA3_M1(controller, velocityPlants, GetSchedulingIndex(), ref bw, ref pm, ref gm, ref schedulingIndex, ref retCode);
            }
            catch
            {
                // An exception is handled the same way as a nonzero return code.
                retCode = -1;
            }
            // On any failure all three values are zeroed, so a stale result from an earlier run is
            // not shown.
            if (retCode != 0)
            {
                VelocityAchievedBandwidth = 0.0;
                VelocityAchievedPhaseMargin = 0.0;
                VelocityAchievedGainMargin = 0.0;
            }
            else
            {
                VelocityAchievedBandwidth = bw;
                VelocityAchievedPhaseMargin = pm;
                VelocityAchievedGainMargin = gm;
            }
        }

        /// <summary>
        /// Evaluate achieved position controller bandwidth, phase margin and gain margin.
        /// </summary>
        public void RefreshAchievedPositionPerformance()
        {
            #region Local Members
            int schedulingIndex;
            #endregion

            schedulingIndex = -1;
            List<VelocityPlantIdentClass> velocityPlants;
            int cloneResult = ToolModel.ParamsModel.CloneSelectedVelocityPlants(out velocityPlants, RelevantPlantTypes);
            if (cloneResult == 0)
            {
                PositionAchievedBandwidth = 0.0;
                PositionAchievedPhaseMargin = 0.0;
                PositionAchievedGainMargin = 0.0;
                return;
            }
            int retCode = 0;
            double bw = 0.0;
            double pm = 0.0;
            double gm = 0.0;
            PositionControllerClass controller = PositionController;
            try
            {
                // Each cloned velocity plant is wrapped in a PositionPlantIdentClass, so the
                // position evaluation uses the same plant selection as the velocity one.
                AA2.AA2_M1(controller, velocityPlants.Select(x => new PositionPlantIdentClass(x)).ToList(), GetSchedulingIndex(), ref bw, ref pm, ref gm, ref schedulingIndex, ref retCode);
            }
            catch
            {
                retCode = -1;
            }
            if (retCode != 0)
            {
                PositionAchievedBandwidth = 0.0;
                PositionAchievedPhaseMargin = 0.0;
                PositionAchievedGainMargin = 0.0;
            }
            else
            {
                PositionAchievedBandwidth = bw;
                PositionAchievedPhaseMargin = pm;
                PositionAchievedGainMargin = gm;
            }
        }

        public void OnVelocityMakeDesignDone()
        {
            // Does nothing when there are no subscribers.
            if (MakeVelocityDesignDoneEvent != null)
                MakeVelocityDesignDoneEvent(this, EventArgs.Empty);
        }

        public void OnPositionMakeDesignDone()
        {
            if (MakePositionDesignDoneEvent != null)
                MakePositionDesignDoneEvent(this, EventArgs.Empty);
        }

        protected override void VelPosDesignData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.VelPosDesignData_PropertyChanged(sender, e);
            // Runs the base handling first; only a SelectedObjective change triggers the
            // design-availability check.
            if (e.PropertyName == "SelectedObjective")
                RefreshCanMakeDesign();
        }

        protected override void OnSelectedSchedulingChanged()
        {
            // Base handling comes first so the check sees the updated selection.
            base.OnSelectedSchedulingChanged();
            RefreshCanMakeDesign();
        }
        protected override void OnSelectedSchedulingIndexChanged()
        {
            base.OnSelectedSchedulingIndexChanged();
            RefreshCanMakeDesign();
        }

        private void RefreshCanMakeDesign()
        {
            // Design is blocked only for BySpeed scheduling with a non-null secondary selection of
            // index above 0 and the MinimumEffort objective. BySpeed at index 0 is allowed, but
            // BySpeed at index 2 with MinimumEffort is not.
            if (SelectedScheduling == VelocityDesignScheduling.BySpeed && SelectedScheduling2 != null &&
                SelectedScheduling2.Index > 0 && SelectedObjective == VelocityDesignObjective.MinimumEffort)
            {
                CanMakeDesign = false;
                return;
            }
            CanMakeDesign = true;
        }

        #endregion

        #region Properties

        public bool CanMakeDesign
        {
            get
            {
                return _canMakeDesign;
            }
            set
            {
                // Notifies only on a real change, so repeated rechecks with the same outcome stay
                // silent.
                if (_canMakeDesign != value)
                {
                    _canMakeDesign = value;
                    OnPropertyChanged("CanMakeDesign");
                }
            }
        }

        /// <summary>
        /// Range 10 to 500 is declarative only. The value lives in VelPosDesignData and this
        /// property raises no notification of its own.
        /// </summary>
        [Range(10, 500, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public int Bandwidth
        {
            get { return VelPosDesignData.Bandwidth; }
            set { VelPosDesignData.Bandwidth = value; }
        }

        /// <summary>
        /// Gets/Sets The the velocity controller achieved bandwidth.
        /// </summary>
        public double VelocityAchievedBandwidth
        {
            get { return _velocityAchievedBandwidth; }
            set
            {
                if (_velocityAchievedBandwidth != value)
                {
                    // NaN or infinity is stored as 0. NaN never equals the stored value, so
                    // setting NaN when 0 is stored still passes the check, stores 0 and raises the
                    // notification again.
                    if (double.IsInfinity(value) || double.IsNaN(value))
                        _velocityAchievedBandwidth = 0;
                    else
                        _velocityAchievedBandwidth = value;
                    OnPropertyChanged(VelocityAchievedBandwidth_PARAM);
                }
            }
        }

        /// <summary>
        /// Gets/Sets The the position controller achieved bandwidth.
        /// </summary>
        public double PositionAchievedBandwidth
        {
            get { return _positionAchievedBandwidth; }
            set
            {
                if (_positionAchievedBandwidth != value)
                {
                    // Same sanitizing as the velocity bandwidth: non-finite results become 0.
                    if (double.IsInfinity(value) || double.IsNaN(value))
                        _positionAchievedBandwidth = 0;
                    else
                        _positionAchievedBandwidth = value;
                    OnPropertyChanged(PositionAchievedBandwidth_PARAM);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the velocity controller achieved phase margin.
        /// </summary>
        public double VelocityAchievedPhaseMargin
        {
            get { return _velocityAchievedPhaseMargin; }
            set
            {
                if (_velocityAchievedPhaseMargin != value)
                {
                    // Non-finite phase margins, such as infinity when a margin is undefined in the
                    // evaluation result, are shown as 0.
                    if (double.IsInfinity(value) || double.IsNaN(value))
                        _velocityAchievedPhaseMargin = 0;
                    else
                        _velocityAchievedPhaseMargin = value;
                    OnPropertyChanged(VelocityAchievedPhaseMargin_PARAM);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the position controller achieved phase margin.
        /// </summary>
        public double PositionAchievedPhaseMargin
        {
            get { return _positionAchievedPhaseMargin; }
            set
            {
                if (_positionAchievedPhaseMargin != value)
                {
                    if (double.IsInfinity(value) || double.IsNaN(value))
                        _positionAchievedPhaseMargin = 0;
                    else
                        _positionAchievedPhaseMargin = value;
                    OnPropertyChanged(PositionAchievedPhaseMargin_PARAM);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the velocity controller achieved gain margin.
        /// </summary>
        public double VelocityAchievedGainMargin
        {
            get { return _velocityAchievedGainMargin; }
            set
            {
                if (_velocityAchievedGainMargin != value)
                {
                    // Non-finite gain margins are likewise replaced by 0 before notification.
                    if (double.IsInfinity(value) || double.IsNaN(value))
                        _velocityAchievedGainMargin = 0;
                    else
                        _velocityAchievedGainMargin = value;
                    OnPropertyChanged(VelocityAchievedGainMargin_PARAM);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the position controller achieved gain margin.
        /// </summary>
        public double PositionAchievedGainMargin
        {
            get { return _positionAchievedGainMargin; }
            set
            {
                if (_positionAchievedGainMargin != value)
                {
                    if (double.IsInfinity(value) || double.IsNaN(value))
                        _positionAchievedGainMargin = 0;
                    else
                        _positionAchievedGainMargin = value;
                    OnPropertyChanged(PositionAchievedGainMargin_PARAM);
                }
            }
        }

        /// <summary>
        /// Delegates to VelPosDesignData. When that object reports a "SelectedObjective" change,
        /// the handler above runs RefreshCanMakeDesign.
        /// </summary>
        public VelocityDesignObjective SelectedObjective
        {
            get
            {
                return VelPosDesignData.SelectedObjective;
            }
            set { VelPosDesignData.SelectedObjective = value; }
        }

        #endregion
    }
}
