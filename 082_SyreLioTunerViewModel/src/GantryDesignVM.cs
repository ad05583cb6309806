/*
 * Serves the gantry design tuner page by building on the velocity-position design view model. It
 * keeps a typed GantryDesignModel alongside the base model. It maps the tool parameters KP[4],
 * KI[4], KP[5] and the gantry filter parameters KV[81]–KV[90] into the model and controller
 * structures. It rebuilds the velocity filter list as the two gantry filters and rewires their
 * change handlers. Incoming parameter changes are written to the model while
 * ParamChangingByLoading is set, and they reach the base class only when a model value actually
 * changed.
 */
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tools.Action;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Gantry;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Target.Model;
using System;
using System.Collections.Generic;
using System.Linq;


namespace SyreLio.Tuner.ViewModel
{
    public class GantryDesignVM : VelocityPositionDesignVM
    {

        #region Private
        /// <summary>
        /// Hides the base field with a gantry-typed reference; the Model setter assigns both so
        /// they stay the same object.
        /// </summary>
        private new GantryDesignModel _model;
        #endregion

        public override VelocityPositionBaseModel Model
        {
            get { return _model; }
            set
            {
                // A model that is not a GantryDesignModel becomes null here, and that null is also
                // what base.Model receives.
                _model = value as GantryDesignModel;
                base.Model = _model;
                RaisePropertyChanged("Model");
            }
        }

        public GantryDesignVM()
            : base()
        {
            base.TunerPageID = TunerPageModelID.GantryDesign;

            this.Model = new GantryDesignModel();

            // The last two names are the filter category IDs that RefreshFilters and
            // UpdateControllerByParam also handle.
            PropertyNames = new List<string>()
            {
                "VelocityPhaseMargin",
                "VelocityGainMargin",
                "PositionPhaseMargin",
                "PositionGainMargin",
                "VelocityControllerGain",
                "VelocityControllerZero",
                "PositionControllerGain",
                "VelocityAchievedBandwidth",
                "PositionAchievedBandwidth",
                "VelocityAchievedPhaseMargin",
                "PositionAchievedPhaseMargin",
                "VelocityAchievedGainMargin",
                "PositionAchievedGainMargin",
                "FirstGantryFilter",
                "SecondGantryFilter"
            };
        }

        /// <summary>
        /// Pushes a changed tool parameter into the model's controller structures. KV names are
        /// resolved to a filter category through their index, and only the two gantry categories
        /// write a filter slot. Gain and zero names are parsed from the value's text.
        /// </summary>
        protected override void UpdateControllerByParam(string ChangedParamName, object value, bool fillKGParams = false)
        {
            if (ChangedParamName.StartsWith("KV["))
            {
                int index = VelPosFilterUtils.ParamNameToParamIndex(ChangedParamName);
                string categoryID = FiltersHelper.CategoryIDByIndex(index);
                // An index with no category leaves the controller untouched.
                if (string.IsNullOrEmpty(categoryID)) 
                {
                    return;
                }

                var filterParams = Model.VelocityFiltersList.Where(p => p.CategoryID == categoryID);
                if (filterParams == null)
                {
                    return;
                }
       
                switch (categoryID)
                {
                    case "FirstGantryFilter":
                        // Passing the array element by ref lets SetFilterStruct write directly
                        // into filter slot 0 of the velocity controller; the second gantry filter
                        // uses slot 1.
                        VelPosFilterUtils.SetFilterStruct(ref this.Model.VelocityController.Filters[0], filterParams, categoryID);
                        break;

                    case "SecondGantryFilter":
                        VelPosFilterUtils.SetFilterStruct(ref this.Model.VelocityController.Filters[1], filterParams, categoryID);
                        break;

                    default:
                        break;
                }
            }
            else if (ChangedParamName == "KP[4]" || ChangedParamName == "KI[4]" || ChangedParamName == "KP[5]")
            {
                double doubleValue = 0.0;
                // If the text does not parse as a double, the controller keeps its previous value.
                if (Double.TryParse(value.ToString(), out doubleValue))
                {
                    switch (ChangedParamName)
                    {
                        case "KI[4]":
                            this.Model.VelocityController.Ki = doubleValue;
                            break;

                        case "KP[4]":
                            this.Model.VelocityController.Kp = doubleValue;
                            break;

                        case "KP[5]":
                            this.Model.PositionController.Kp = doubleValue;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Seeds the model's gain and zero fields from the tool's best values for the same three
        /// parameters UpdateControllerByParam writes.
        /// </summary>
        protected override void LoadFineTuningParams()
        {
            this.Model.VelocityControllerGain = this.ToolModel.GetBestParamValueAsDouble("KP[4]");
            this.Model.VelocityControllerZero = this.ToolModel.GetBestParamValueAsDouble("KI[4]");
            this.Model.PositionControllerGain = this.ToolModel.GetBestParamValueAsDouble("KP[5]");
        }

        /// <summary>
        /// Clears validation entries for the two gantry filters, recomputes HasInvalidParam, and
        /// then rebuilds the velocity filter list from the tool.
        /// </summary>
        protected override void RefreshFilters()
        {
            if (this.InvalidProperties.Count > 0)
            {
                this.InvalidProperties.Remove("FirstGantryFilter");
                this.InvalidProperties.Remove("SecondGantryFilter");
            }
            // Counted after the removals above, so stale gantry filter errors no longer set the
            // flag.
            if (this.InvalidParamsCount() > 0)
            {
                this.HasInvalidParam = true;
            }
            else
            {
                this.HasInvalidParam = false;
            }

			//Gantry controller is a special controller. it contains only 2 filters: FirstGantryFilter, SecondGantryFilter
            _model.VelocityFiltersList.ToList().ForEach(p =>
            {
                p.IsParentExpandedChanged -= FilterType_IsParentExpandedChanged;
                p.ValueChangedEvent -= FilterTypeChanged;
                p.ValueChangedEvent -= PropItem_ValueChangedEvent;

                Model.VelocityFiltersList.Remove(p);
            });

            FiltersHelper.SetGantryFilters(Model.VelocityFiltersList, this.ToolModel);

            Model.VelocityFiltersList.ToList().ForEach(prop =>
            {
                prop.IsParentExpandedChanged -= FilterType_IsParentExpandedChanged;
                // Removing before adding keeps exactly one subscription per item, even if an item
                // already had the handler.
                prop.IsParentExpandedChanged += FilterType_IsParentExpandedChanged;
                prop.ValueChangedEvent -= FilterTypeChanged;
                prop.ValueChangedEvent += FilterTypeChanged;
            });

            FiltersHelper.LoadFilterTypes(Model.VelocityFiltersList, this.ToolModel);
        }

        /// <summary>
        /// Updates the model from a tool parameter change. The change is ignored unless this page
        /// is current, the tool is visible, the tool itself is not making the change, and the name
        /// is WS[31] or one of ParamsNames.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!this.IsCurrentPage || !this.ToolModel.Visible || this.ToolModel.ParamChangingByTool || ( args.FullName != "WS[31]" && !this.ParamsNames.Contains(args.FullName)))
            {
                return;
            }
            bool changed = false;

            // The finally block clears the flag even if a conversion below throws.
            Model.ParamChangingByLoading = true;
            try
            {
                switch (args.Name)
                {
                    case "KP":
                        if (args.Index == 4)
                        {
                            Model.VelocityControllerGain = Convert.ToDouble(args.NewValue);
                            changed = true;
                        }
                        else if (args.Index == 5)
                        {
                            Model.PositionControllerGain = Convert.ToDouble(args.NewValue);
                            changed = true;
                        }
                        break;
                    case "KI":
                        if (args.Index == 4)
                        {
                            Model.VelocityControllerZero = Convert.ToDouble(args.NewValue);
                            changed = true;
                        }
                        break;
                    case "KV":
                        // Indices that are multiples of five hold the filter type and the rest
                        // hold float values. For example, KV[83] gives 83 % 5 = 3, which selects a
                        // float item, while KV[85] gives 0, which selects a FilterType item.
                        if (args.Index >= 81 && args.Index <= 90)
                        {
                            if( args.Index % 5 > 0)
                            {
                                var param = Model.VelocityFiltersList.FirstOrDefault(p => p.Name == args.FullName && p is PropItem<float>);
                                if (param != null)
                                {
                                    param.SetValue(args.NewValue);
                                    changed = true;
                                }
                            }
                            else
                            {
                                var param = Model.VelocityFiltersList.FirstOrDefault(p => p.Name == args.FullName && p is PropItem<FilterType>);
                                if (param != null)
                                {
                                    // NewValue is unboxed as float before the enum cast, so it
                                    // must arrive as a boxed float.
                                    param.SetValue((FilterType)(float)args.NewValue);
                                    changed = true;
                                }

                            }
                        }
                        break;
                    case "WS":
                        if (args.Index == 31)
                        {
                            // This only refreshes the allowed ranges of the filter parameters;
                            // changed stays false, so the base is not notified.
                            FiltersHelper.UpdateFilterParametersRange(Model.VelocityFiltersList, this.ToolModel);
                        }
                        break;
                }
            }
            finally
            {
                Model.ParamChangingByLoading = false;
            }

            if (changed)
            {
                base.ParamUpdated(args);
            }
        }

        /// <summary>
        /// Adapts the event signature: senders that are not FilterType items are ignored, and the
        /// rest go to the overload together with the velocity filter list.
        /// </summary>
        private void FilterTypeChanged(object sender, EventArgs e)
        {
            if (sender == null || !(sender is PropItem<FilterType>))
            {
                return;
            }
            FilterTypeChanged(sender as PropItem<FilterType>, Model.VelocityFiltersList);
        }
    }
}
