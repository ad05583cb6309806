/*
 * Holds an axis's controller tuning values: velocity and position gains, gantry gains,
 * feedforward, gain scheduling and four filter lists. Each setter first raises a UI property
 * change and then calls OnModelPropertyChanged, which fires ParameterChanged with a parameter name
 * such as "KP[2]" and the new value. Feedforward and scheduling values live in
 * VelPosDesignDataModel. Its PropertyChanged is relayed by VelPosDesignData_PropertyChanged, which
 * turns known property names into parameter sends. While ParamChangingByLoading is true, no
 * ParameterChanged or scheduling event is raised, so values can be filled in without echoing them
 * back out.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;
using System.ComponentModel;

using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.WPF;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents;
using SyreLio.Core.Model;
using SyreLio.Core.Base.Strings;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Model.CurrentLoop;
using SyreLio.Tuner.Model.PositionLoop;
using SyreLio.Core.Base.Enums;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.A.Design;
using SyreLio.Tuner.A.AB.Velocity;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.AdvancedFilters;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// Holds all the parameters related to PID Controller design of an axis .
    /// Model part of MVVM design pattern.
    /// </summary>
    public class ControlParametersModel : ValidationViewModelBase, IGantryParameters
    {
        /// <summary>
        /// The setter replaces the whole collection and reports that. Items added to or removed
        /// from the collection are only reported through the collection's own change events.
        /// </summary>
        ObservableCollection<IPropItem> _velocityFiltersList = new ObservableCollection<IPropItem>();
        public ObservableCollection<IPropItem> VelocityFiltersList
        {
            get { return _velocityFiltersList; }
            set { _velocityFiltersList = value; OnPropertyChanged("VelocityFiltersList", true); }
        }

        ObservableCollection<IPropItem> _positionFiltersList = new ObservableCollection<IPropItem>();
        public ObservableCollection<IPropItem> PositionFiltersList
        {
            get { return _positionFiltersList; }
            set { _positionFiltersList = value; OnPropertyChanged("PositionFiltersList", true); }
        }

        ObservableCollection<IPropItem> _schedulingFiltersList = new ObservableCollection<IPropItem>();
        public ObservableCollection<IPropItem> SchedulingFiltersList
        {
            get { return _schedulingFiltersList; }
            set { _schedulingFiltersList = value; OnPropertyChanged("SchedulingFiltersList", true); }
        }

        ObservableCollection<IPropItem> _gantryFiltersList = new ObservableCollection<IPropItem>();
        public ObservableCollection<IPropItem> GantryFiltersList
        {
            get { return _gantryFiltersList; }
            set { _gantryFiltersList = value; OnPropertyChanged("GantryFiltersList", true); }
        }

        /// <summary>
        /// Invoked as (parameter name, value) from OnModelPropertyChanged. It is never raised
        /// during loading or for an empty parameter name.
        /// </summary>
        public event ParameterChangedEventHandler ParameterChanged;
        /// <summary>
        /// Raised with null event args when the scheduling mode changes, but not while loading.
        /// </summary>
        public event EventHandler SelectedSchedulingChangedEvent;
        /// <summary>
        /// Raised with null event args when the scheduling set selection changes, but not while
        /// loading.
        /// </summary>
        public event EventHandler SelectedSchedulingIndexChangedEvent;

        /// <summary>
        /// Set only around the send in UpdateFilterType. While it is true, UpdateFilterValue drops
        /// its send.
        /// </summary>
        public bool UpdatingFilterType { get; set; }
        protected bool IsGantry { get; set; }
        /// <summary>
        /// Nesting depth of loads. It is a counter rather than a flag so that overlapping loads
        /// must each end before sends resume.
        /// </summary>
        int _paramChangingByLoading = 0;
        /// <summary>
        /// Setting true adds one and setting false subtracts one, never going below zero. Example:
        /// true, true, false leaves the count at 1, so the property still reads true; a second
        /// false brings it to 0. A false at 0 stays 0.
        /// </summary>
        public bool ParamChangingByLoading
        {
            get { return _paramChangingByLoading > 0; }
            set
            {
                if (value)
                    _paramChangingByLoading++;
                else if (_paramChangingByLoading > 0)
                    _paramChangingByLoading--;
            }
        }

        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";

        /// <summary>
        /// Assigning through the property setter is what attaches VelPosDesignData_PropertyChanged.
        /// Without it, FF and scheduling changes would never reach ParameterChanged.
        /// </summary>
        public ControlParametersModel()
        {
            VelPosDesignData = new VelPosDesignDataModel();
        }

        VelPosDesignDataModel _velPosDesignDataModel;
        public VelPosDesignDataModel VelPosDesignData
        {
            get { return _velPosDesignDataModel; }
            // The value must not be null, because the handler is attached to it right away.
            protected set
            {
                _velPosDesignDataModel = value;
                _velPosDesignDataModel.PropertyChanged += VelPosDesignData_PropertyChanged;
            }
        }

        /// <summary>
        /// Every property name from the design data is re-raised on this model, so bindings to FF1,
        /// FF2 and the scheduling properties here refresh. Only the four names tested below also
        /// cause a parameter send; every other name is only re-raised.
        /// </summary>
        protected virtual void VelPosDesignData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName, true);

            if (e.PropertyName == "SelectedScheduling")
            {
                // The value sent to GS[2] is computed from both the mode and the selected set. The
                // mode event is raised after the send.
                OnModelPropertyChanged("SelectedScheduling", "GS[2]",
                    FiltersHelper.GetGSBySelectedScheduling(SelectedScheduling, SelectedScheduling2));
                OnSelectedSchedulingChanged();
                return;
            }

            if (e.PropertyName == "SelectedScheduling2")
            {
                // The index event is always raised here. The index itself is sent to GS[2] only in
                // Manual mode and only when a set is selected.
                OnSelectedSchedulingIndexChanged();
                if (SelectedScheduling == VelocityDesignScheduling.Manual && SelectedScheduling2 != null)
                {
                    OnModelPropertyChanged("SelectedScheduling2", "GS[2]", SelectedScheduling2.Index);
                }
                return;
            }

            if (e.PropertyName == "FF1")
            {
                OnModelPropertyChanged("FF1", "FF[1]", FF1);
                return;
            }

            if (e.PropertyName == "FF2")
            {
                OnModelPropertyChanged("FF2", "FF[2]", FF2);
                return;
            }
        }

        #region Private members


        private double _velocityControllerGain;
        /// <summary>
        /// Valid Range: 0, 100
        /// NOTE: Velocity loop Kp. Not relevant for Gantry mode.		
        /// </summary>
        [Range(0, 100, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public virtual double VelocityControllerGain
        {
            get { return _velocityControllerGain; }
            // There is no equality check, so assigning the same value again still raises both
            // notifications and sends.
            set
            {
                _velocityControllerGain = value;
                this.OnPropertyChanged("VelocityControllerGain", true);
                // With scheduling Off, or set index 0, the parameter is KP[2]. Otherwise it is
                // KG[63 + index]. Example: index 2 gives KG[65].
                OnModelPropertyChanged("VelocityControllerGain", GetParamNameByScheduling("KP[2]", 64), VelocityControllerGain);
            }
        }

        double _VelocityControllerZero;
        /// <summary>
        /// Valid Range: 0, 5000
        /// NOTE: Velocity loop Ki. Not relevant for Gantry mode.		
        /// </summary>
        [Range(0, 5000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public virtual double VelocityControllerZero
        {
            get { return _VelocityControllerZero; }
            set
            {
                _VelocityControllerZero = value;
                OnPropertyChanged("VelocityControllerZero", true);
                // Parameter is KI[2] when not scheduled, else KG[index]. Example: index 2 gives 1
                // - 1 + 2 = KG[2].
                OnModelPropertyChanged("VelocityControllerZero", GetParamNameByScheduling("KI[2]", 1), VelocityControllerZero);
            }
        }

        double _positionControllerGain;
        /// <summary>
        /// Valid Range: 0, 1000
        /// NOTE: Position loop Kp. Not relevant for Gantry mode.		
        /// </summary>
        [Range(0, 1000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public virtual double PositionControllerGain
        {
            get { return _positionControllerGain; }
            set
            {
                _positionControllerGain = value;
                OnPropertyChanged("PositionControllerGain", true);
                // Parameter is KP[3] when not scheduled, else KG[126 + index]. Example: index 1
                // gives KG[127].
                OnModelPropertyChanged("PositionControllerGain", GetParamNameByScheduling("KP[3]", 127), _positionControllerGain);
            }
        }

        /// <summary>
        /// Stored only in VelPosDesignData. The FF[1] send happens in
        /// VelPosDesignData_PropertyChanged when the design data reports the change, not in this
        /// setter.
        /// </summary>
        [Range(0, 2000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public float FF1
        {
            get { return VelPosDesignData.FF1; }
            set { VelPosDesignData.FF1 = value; }
        }

        /// <summary>
        /// Limited to 0 to 1. As with FF1, the FF[2] send comes from the design-data change
        /// handler.
        /// </summary>
        [Range(0d, 1d, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public float FF2
        {
            get { return VelPosDesignData.FF2; }
            set { VelPosDesignData.FF2 = value; }
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// The getter falls back to Off when there is no design data. The setter has no such
        /// fallback.
        /// </summary>
        public VelocityDesignScheduling SelectedScheduling
        {
            get
            {
                if(VelPosDesignData != null)
                    return VelPosDesignData.SelectedScheduling;
                return VelocityDesignScheduling.Off;
            }
            set
            {
                VelPosDesignData.SelectedScheduling = value;
            }
        }

        /// <summary>
        /// May be null; the Manual-mode send in the change handler checks for this.
        /// </summary>
        public ComboBoxItem SelectedScheduling2
        {
            get { return VelPosDesignData.SelectedScheduling2; }
            set { VelPosDesignData.SelectedScheduling2 = value; }
        }

        #endregion

        private double _gantryVelocityControllerGain;
        /// <summary>
        /// Valid Range: 0, 100
        /// NOTE: Velocity loop Kp of master. Relevant only for Gantry mode.		
        /// </summary>
        [Range(0, 100, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public double GantryVelocityControllerGain
        {
            get { return _gantryVelocityControllerGain; }
            set 
            {
                // Unlike the non-gantry gains, these setters compare values first, so assigning
                // the same value raises nothing. The parameter name is fixed and does not depend
                // on scheduling.
                if (_gantryVelocityControllerGain != value)
                {
                    _gantryVelocityControllerGain = value;
                    this.OnPropertyChanged("GantryVelocityControllerGain", true);
                    OnModelPropertyChanged("GantryVelocityControllerGain", "KP[4]", 
                        GantryVelocityControllerGain);
                }
            }
        }

        double _gantryVelocityControllerZero;
        /// <summary>
        /// Valid Range: 0, 1000	
        /// NOTE: Velocity loop Ki of master. Relevant only for Gantry mode.	
        /// </summary>
        [Range(0, 1000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public double GantryVelocityControllerZero
        {
            get { return _gantryVelocityControllerZero; }
            set 
            {
                if (_gantryVelocityControllerZero != value)
                {
                    _gantryVelocityControllerZero = value;
                    this.OnPropertyChanged("GantryVelocityControllerZero", true);
                    // Always sent to KI[4], whatever the scheduling selection.
                    OnModelPropertyChanged("GantryVelocityControllerZero", "KI[4]", 
                        GantryVelocityControllerZero);
                }
            }
        }

        double _gantryPositionControllerGain;
        /// <summary>
        /// Valid Range: 0, 1000
        /// NOTE: Position loop Kp of master. Relevant only for Gantry mode.			
        /// </summary>
        [Range(0, 1000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public double GantryPositionControllerGain
        {
            get { return _gantryPositionControllerGain; }
            set
            {
                if (_gantryPositionControllerGain != value)
                {
                    _gantryPositionControllerGain = value;
                    this.OnPropertyChanged("GantryPositionControllerGain", true);
                    // Always sent to KP[5], whatever the scheduling selection.
                    OnModelPropertyChanged("GantryPositionControllerGain", "KP[5]", 
                        GantryPositionControllerGain);
                }
            }
        }

        /// <summary>
        /// Updates a specific filter type change. For advanced filters only!
        /// </summary>
        /// <param name="filterItem"></param>
        public void UpdateFilterValue(PropItem<float> filterItem)
        {
            // CategoryID goes into the unused propName argument, and the item's Name is the
            // parameter name that is sent.
            if (!UpdatingFilterType)
                OnModelPropertyChanged(filterItem.CategoryID, filterItem.Name, filterItem.Value);
        }

        /// <summary>
        /// Gets a param name from a given set of parameter depending on selected scheduling.
        /// if SelectedScheduling is Off, or index is 0, the default parameter name is returned.
        /// </summary>
        /// <param name="defaultParamName">Default param name.</param>
        /// <param name="firstKGIndex">First index of scheduling set.</param>
        /// <returns></returns>
        private string GetParamNameByScheduling(string defaultParamName, int firstKGIndex)
        {
            // When the mode is not Off, SelectedScheduling2 is dereferenced, so a set must be
            // selected. The formula maps index 1 to firstKGIndex itself, index 2 to the next
            // number, and so on.
            if (SelectedScheduling == VelocityDesignScheduling.Off ||
                SelectedScheduling2.Index == 0)
            {
                return defaultParamName;
            }

            return string.Format("KG[{0}]", firstKGIndex - 1 + SelectedScheduling2.Index);
        }

        /// <summary>
        /// propName plays no part in the send. Only ParameterName and value reach subscribers, and
        /// only when not loading, a subscriber exists and the name is non-empty.
        /// </summary>
        public void OnModelPropertyChanged(string propName, string ParameterName, object value)
        {
            if (!ParamChangingByLoading && ParameterChanged != null && !string.IsNullOrEmpty(ParameterName))
                ParameterChanged(ParameterName, value);
        }

        protected virtual void OnSelectedSchedulingChanged()
        {
            if (!ParamChangingByLoading && SelectedSchedulingChangedEvent != null)
                SelectedSchedulingChangedEvent(this, null);
        }

        protected virtual void OnSelectedSchedulingIndexChanged()
        {
            if (!ParamChangingByLoading && SelectedSchedulingIndexChangedEvent != null)
                SelectedSchedulingIndexChangedEvent(this, null);
        }

        /// <summary>
        /// The enum is sent as its integer value. Because the flag is raised around the send, any
        /// UpdateFilterValue call made during it, for example from a ParameterChanged handler, is
        /// dropped.
        /// </summary>
        public void UpdateFilterType(PropItem<FilterType> filterItem)
        {
            UpdatingFilterType = true;
            OnModelPropertyChanged(filterItem.CategoryID, filterItem.Name, (int)filterItem.Value);
            UpdatingFilterType = false;
        }
    }
}
