/*
 * Keeps the filter property lists of a velocity/position tuning page in step with its model and
 * the drive parameters. While the page is current, the class listens to four model events and
 * detaches from them when the page exits or the model is replaced. GetDriveData loads parameters
 * with ParamChangingByLoading raised, then RefreshFilters detaches and drops the old filter items
 * and has ParametersVMHelper.SetFiltersTypes build new ones wired to this class's handlers. When a
 * filter type changes, default KV or KG values are written through Model.OnModelPropertyChanged,
 * with ToolModel.ParamChangingByTool raised and reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using SyreLio.Core;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Properties;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Workspace.Model;
using System.Windows;
using Common.Logging;
using SyreLio.Core.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.Tuner.A.AB;
using FilterType = SyreLio.Tuner.A.AB.FilterType;


namespace SyreLio.Tuner.ViewModel
{
    public abstract class VelocityPositionFiltersBaseVM : VelocityPositionBaseVM
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TunerPageModel));

        private VelocityPositionBaseModel _model;

        /// <summary>
        /// The setter detaches from the old model and attaches to the new one only while the page
        /// is current, so the handlers are attached once per shown model; OnPageEnter and
        /// OnPageExit cover the case where the page itself changes.
        /// </summary>
        public override VelocityPositionBaseModel Model
        {
            get { return _model; }

            set
            {
                if (IsCurrentPage && _model != null)
                    UnRegisterModelEvents();
                _model = value;
                if (IsCurrentPage && _model != null)
                    RegisterModelEvents();
            }
        }

        /// <summary>
        /// Passed by ref to the helpers together with SchedulingIndexes, so they read and update
        /// it; this class never reads it directly.
        /// </summary>
        private VelocityDesignScheduling _schedulingIndexesMethod;
        private ObservableCollection<ComboBoxItem> _schedulingIndexes;

        /// <summary>
        /// Raising the notification lets bindings follow a replaced collection; the helpers
        /// otherwise fill the collection created in the constructor in place.
        /// </summary>
        public ObservableCollection<ComboBoxItem> SchedulingIndexes
        {
            get { return _schedulingIndexes; }
            set
            {
                _schedulingIndexes = value;
                RaisePropertyChanged("SchedulingIndexes");
            }
        }

        /// <summary>
        /// Fixed at construction from the runtime type; it gates GS2 loading options, controller
        /// updates, clearing of selected indexes and read-only index items.
        /// </summary>
        private bool isVerificationPage;
        /// <summary>
        /// True only while a scheduling-mode change refills the indexes, so an index-changed event
        /// that arrives during the refill does not also redraw the charts.
        /// </summary>
        protected bool updatingSchedulingMethod;

        public VelocityPositionFiltersBaseVM()
        {
            isVerificationPage = this is VelocityPositionVerificationVM;
            SchedulingIndexes = new ObservableCollection<ComboBoxItem>();
        }

        /// <summary>
        /// RegisterModelEvents uses _model without a null check, so Model must be set before the
        /// page is entered.
        /// </summary>
        public override void OnPageEnter()
        {
            RegisterModelEvents();

            base.OnPageEnter();
        }

        public override void OnPageExit()
        {
            UnRegisterModelEvents();

            base.OnPageExit();
        }

        protected virtual void LoadFineTuningParams()
        {
            ParametersVMHelper.LoadFineTuningParams(_model, ToolModel);
        }

        private void Model_SelectedSchedulingChangedEvent(object sender, EventArgs e)
        {
            // Set around the whole refill so that Model_SelectedSchedulingIndexChangedEvent sees
            // it and skips RefreshCharts.
            updatingSchedulingMethod = true;
            // A new scheduling mode starts again from the first GS2 index.
            FiltersHelper.GS2SelectedIndex = 0;
            FillIndexesBySelectedSchedulingMode();
            LoadFineTuningParams();
            updatingSchedulingMethod = false;
        }

        private void Model_SelectedSchedulingIndexChangedEvent(object sender, EventArgs e)
        {
            // Keeps the shared helper index, the combo box selection and the fine-tuning values in
            // line with the model's second scheduling index.
            FiltersHelper.GS2SelectedIndex = Model.SelectedScheduling2.Index;

            ParametersVMHelper.UpdateSelectedIndexByScheduling(_model, _schedulingIndexes, Model.SelectedScheduling,
                Model.SelectedScheduling2.Index);

            LoadFineTuningParams();

            // Charts are redrawn only for user-driven index changes, and never when the mode is
            // ScheduledByIndex.
            if (!updatingSchedulingMethod &&
                Model.SelectedScheduling != VelocityDesignScheduling.ScheduledByIndex)
            {
                RefreshCharts(true);
            }
        }

        private void Model_CancelFrequencyLimitChanged(object sender, EventArgs e)
        {
            if (IsCurrentPage)
            {
                RefreshFilters();
            }
        }

        /// <summary>
        /// Ignored when the page is not current; otherwise the changed value is pushed into the
        /// page's properties by full name before the charts are redrawn.
        /// </summary>
        protected virtual void Model_ParameterChanged(string ChangedParamName, object value)
        {
            if (IsCurrentPage)
            {
                SafelyUpdateParamByFullName(ChangedParamName, value);
                RefreshCharts(true);
            }
        }

        private void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;
            _model.SelectedSchedulingChangedEvent += Model_SelectedSchedulingChangedEvent;
            _model.SelectedSchedulingIndexChangedEvent += Model_SelectedSchedulingIndexChangedEvent;
            _model.CancelFrequencyLimitChanged += Model_CancelFrequencyLimitChanged;
        }

        private void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
            _model.SelectedSchedulingChangedEvent -= Model_SelectedSchedulingChangedEvent;
            _model.SelectedSchedulingIndexChangedEvent -= Model_SelectedSchedulingIndexChangedEvent;
            _model.CancelFrequencyLimitChanged -= Model_CancelFrequencyLimitChanged;
        }

        /// <summary>
        /// Runs after the base update so that the model receives the new TunerToolModel; this
        /// requires _model to be non-null.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            _model.ToolModel = TunerToolModel;
        }

        /// <summary>
        /// The order matters: scheduling and feed-forward values are loaded before fine-tuning
        /// values, and the filter lists are rebuilt only after both. The loading flag is cleared
        /// just before the base call.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            _model.ParamChangingByLoading = true;

            // Gantry pages skip GS2 scheduling and feed-forward loading.
            if (!IsGantryPage)
            {
                ParametersVMHelper.LoadGS2Param(Model, ToolModel, SchedulingIndexes, ref _schedulingIndexesMethod, isVerificationPage, true);
                ParametersVMHelper.LoadFFParams(Model, ToolModel);
            }

            LoadFineTuningParams();

            RefreshFilters();

            // Verification pages leave the velocity and position controllers as they are.
            if (!isVerificationPage)
            {
                _model.UpdateVelocityController(false);
                _model.UpdatePositionController(false);
            }

            _model.ParamChangingByLoading = false;

            base.GetDriveData(source);
        }

        /// <summary>
        /// Returns false without calling the helper when the page is hidden or not current, when
        /// the change came from the tool itself, or when the name is neither WS[28], WS[31] nor in
        /// ParamsNames.
        /// </summary>
        protected bool CheckParamUpdated(ParameterChangedEventArgs args)
        {
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool ||
                (args.FullName != "WS[28]" && args.FullName != "WS[31]" && !ParamsNames.Contains(args.FullName)))
                return false;

            var result = ParametersVMHelper.ParamUpdated(_model, ToolModel, args, SchedulingIndexes, ref _schedulingIndexesMethod);

            // A GS[2] change can alter IsControllerTuningEnabled, so bindings are told to read it
            // again.
            if (args.FullName == "GS[2]")
                RaisePropertyChanged("IsControllerTuningEnabled");

            return result;
        }

        private void FillIndexesBySelectedSchedulingMode()
        {
            ParametersVMHelper.FillIndexesBySelectedSchedulingMode(_model, ToolModel, SchedulingIndexes, ref _schedulingIndexesMethod, true, true);
        }

        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);

            // Both gantry and verification pages keep their selected indexes when the target
            // changes.
            if (!IsGantryPage && !isVerificationPage)
                FiltersHelper.ClearSelectedIndexes();
        }

        /// <summary>
        /// Rebuilds every filter item list from scratch, so validation errors stored under the old
        /// filter categories are dropped first and HasInvalidParam is then recomputed.
        /// </summary>
        protected virtual void RefreshFilters()
        {
            if (InvalidProperties.Count > 0)
            {
                InvalidProperties.Remove("FirstVelFilter");
                InvalidProperties.Remove("SecondVelFilter");
                InvalidProperties.Remove("ThirdVelFilter");
                InvalidProperties.Remove("FourthVelFilter");

                InvalidProperties.Remove("FirstFeedbackFilter");
                InvalidProperties.Remove("SecondFeedbackFilter");

                InvalidProperties.Remove("FirstPosFilter");
                InvalidProperties.Remove("SecondPosFilter");

                InvalidProperties.Remove("SecondScheduledFilter");
                InvalidProperties.Remove("PosGainScheduledFilter");
                InvalidProperties.Remove("FirstScheduledFilter");
            }

            if (InvalidParamsCount() > 0)
                HasInvalidParam = true;
            else
                HasInvalidParam = false;

            // Each list is copied with ToList because removing from an ObservableCollection while
            // enumerating it throws. All handlers this class attaches are removed, so discarded
            // items stop calling back into it.
            _model.VelocityFiltersList.ToList().ForEach(p =>
            {
                p.IsParentExpandedChanged -= FilterType_IsParentExpandedChanged;
                p.ValueChangedEvent -= Velocity_ValueChangedEvent;
                p.ValueChangedEvent -= PropItem_ValueChangedEvent;
                _model.VelocityFiltersList.Remove(p);
            });

            _model.PositionFiltersList.ToList().ForEach(p =>
            {
                p.ValueChangedEvent -= Position_ValueChangedEvent;
                p.ValueChangedEvent -= PropItem_ValueChangedEvent;
                _model.PositionFiltersList.Remove(p);
            });

            _model.SchedulingFiltersList.ToList().ForEach(p =>
            {
                p.IsParentExpandedChanged -= FilterType_IsParentExpandedChanged;
                p.ValueChangedEvent -= Scheduling_FilerTypeValueChangedEvent;
                p.ValueChangedEvent -= SchedulingMethodProp_ValueChangedEvent;
                p.ValueChangedEvent -= SchedulingPropItem_ValueChangedEvent;
                p.ValueChangedEvent -= IndexItem_ValueChangedEvent;
                _model.SchedulingFiltersList.Remove(p);
            });
             
            // The helper creates the new items and attaches the given handlers;
            // PropItem_ValueChangedEvent and the scheduling handlers are attached later, in
            // FilterTypeChanged and AddOrUpdateSchedulingProp.
            ParametersVMHelper.SetFiltersTypes(_model, ToolModel, isVerificationPage, Velocity_ValueChangedEvent, Position_ValueChangedEvent, Scheduling_FilerTypeValueChangedEvent, FilterType_IsParentExpandedChanged);
        }

        /// <summary>
        /// Stores each category's expanded state by CategoryID, so the state survives the list
        /// rebuilds.
        /// </summary>
        protected void FilterType_IsParentExpandedChanged(object sender, EventArgs e)
        {
            var filterType = sender as IPropItem;
            if (filterType != null)
                TunerToolModel.CategoriesExpandState[filterType.CategoryID] = filterType.IsParentExpanded;
        }

        protected void Velocity_ValueChangedEvent(object sender, EventArgs e)
        {
            FilterTypeChanged(sender as PropItem<FilterType>, _model.VelocityFiltersList);
        }

        protected void Position_ValueChangedEvent(object sender, EventArgs e)
        {
            FilterTypeChanged(sender as PropItem<FilterType>, _model.PositionFiltersList);
        }

        /// <summary>
        /// The filter number comes from the digits of prop.Name joined together, so a name with the
        /// digits 1 and 2 gives 12. A name without digits skips the defaults and the helper call,
        /// but UpdateFilterType still runs.
        /// </summary>
        protected void FilterTypeChanged(PropItem<FilterType> prop, ObservableCollection<IPropItem> filtersList)
        {
            if (prop == null)
                return;

            if (InvalidProperties.Count > 0)
                InvalidProperties.Remove(prop.CategoryID);

            if (InvalidParamsCount() > 0)
                HasInvalidParam = true;
            else
                HasInvalidParam = false;

            ToolModel.ParamChangingByTool = true;

            try
            {
                var digits = new string(prop.Name.Where(cs => Char.IsNumber(cs)).ToArray());
                int index;
                if (int.TryParse(digits, out index))
                {
                    // Defaults are skipped while the model reports loading or controller-driven
                    // changes, so loaded values are not overwritten.
                    if (!Model.ParamChangingByLoading && !Model.ParamChangingByController)
                        SetVelocityPositionParamsDefaultValues(prop.CategoryID, prop.Value, index);

                    ParametersVMHelper.FilterTypeChanged(prop, filtersList, index, ToolModel, PropItem_ValueChangedEvent);
                }
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }

            _model.UpdateFilterType(prop);
        }

        /// <summary>
        /// Writes the defaults for filterType to KV[index-4] and upward, one parameter per value,
        /// then removes the remaining slots below index from ChangedParams. For example, with index
        /// 12 and two defaults, KV[8] and KV[9] are written and KV[10] and KV[11] are removed; a
        /// type with no defaults removes all of KV[8] to KV[11].
        /// </summary>
        private void SetVelocityPositionParamsDefaultValues(string categoryID, FilterType filterType, int index)
        {
            ToolModel.ParamChangingByTool = true;

            try
            {
                var startIndex = index - 4;
                if (GenericModel.VelocityPositionData.DefaultParameters.ContainsKey(filterType))
                {
                    foreach (float parameter in GenericModel.VelocityPositionData.DefaultParameters[filterType])
                    {
                        var parameterValue = (float) parameter;
                        Model.OnModelPropertyChanged(categoryID, string.Format("KV[{0}]", startIndex), parameterValue);
                        startIndex++;
                    }
                }

                for (; startIndex < index; startIndex++)
                    ToolModel.ChangedParams.RemoveByFullName(string.Format("KV[{0}]", startIndex), false);
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }
        }

        /// <summary>
        /// Only float-valued items are forwarded to the model; items of other types are ignored.
        /// </summary>
        protected void PropItem_ValueChangedEvent(object sender, EventArgs e)
        {
            var prop = sender as IPropItem;

            if (prop != null && prop is PropItem<float>)
                Model.UpdateFilterValue(prop as PropItem<float>);
        }

        /// <summary>
        /// Clears this category's validation error, then either tears down or adds the scheduling
        /// items for the category, depending on whether the new type is Undefined.
        /// </summary>
        protected void Scheduling_FilerTypeValueChangedEvent(object sender, EventArgs e)
        {
            var filterProp = sender as PropItem<FilterType>;

            if (filterProp != null)
                if (InvalidProperties.Count > 0)
                    InvalidProperties.Remove(filterProp.CategoryID);

            if (InvalidParamsCount() > 0)
                HasInvalidParam = true;
            else
                HasInvalidParam = false;

            // UpdatingFilterType stays raised until the finally block, so
            // IndexItem_ValueChangedEvent does not write GS or change the selected index while the
            // items are being rebuilt.
            Model.UpdatingFilterType = true;

            try
            {
                if (!Model.ParamChangingByLoading && !Model.ParamChangingByController)
                    SetSchedulingParamsDefaultValues(filterProp);

                // For Undefined, every item in the category except the filter-type selector is
                // detached and removed, the category's GS parameter is dropped from ChangedParams,
                // and the selected index returns to 0.
                if ((filterProp.Value == FilterType.Undefined))
                {
                    var filters = Model.SchedulingFiltersList;
                    filters.Where(prop => string.Equals(prop.Category, filterProp.Category) &&
                                          !(prop is PropItem<FilterType>)).ToList().ForEach(p =>
                                          {
                                              p.ValueChangedEvent -= SchedulingMethodProp_ValueChangedEvent;
                                              p.ValueChangedEvent -= SchedulingPropItem_ValueChangedEvent;
                                              p.ValueChangedEvent -= IndexItem_ValueChangedEvent;
                                              filters.Remove(p);
                                          });
                    ToolModel.ChangedParams.RemoveByFullName("GS[" + FiltersHelper.GetGSIndex(filterProp.CategoryID) + "]", false);
                    FiltersHelper.SetSelectedIndexByCategory(filterProp.CategoryID, 0);
                }
                else
                {                                                              
                    ParametersVMHelper.AddOrUpdateSchedulingProp(_model, ToolModel, filterProp, SchedulingMethodProp_ValueChangedEvent, IndexItem_ValueChangedEvent, isVerificationPage);                 
                }

                Model.UpdateFilterType(filterProp);
            }
            finally
            {
                Model.UpdatingFilterType = false;
            }
        }

        /// <summary>
        /// Each default value fills a block of 63 consecutive KG parameters starting at the
        /// category's start index, for up to four blocks. Blocks that get no default are removed
        /// from ChangedParams. For example, with start S and two defaults, KG[S] to KG[S+62] and
        /// KG[S+63] to KG[S+125] are written, and KG[S+126] to KG[S+251] are removed.
        /// </summary>
        private void SetSchedulingParamsDefaultValues(PropItem<FilterType> filterProp)
        {
            ToolModel.ParamChangingByTool = true;

            try
            {
                var startIndex = FiltersHelper.GetStartSchedParamIndexByCategory(filterProp.CategoryID);
                var offset = 0;
                if (GenericModel.VelocityPositionData.DefaultParameters.ContainsKey(filterProp.Value))
                {
                    foreach (float parameter in GenericModel.VelocityPositionData.DefaultParameters[filterProp.Value])
                    {
                        var parameterValue = (float) parameter;
                        for (int i = 0; i < 63; i++)
                        {
                            Model.OnModelPropertyChanged(filterProp.CategoryID, string.Format("KG[{0}]", startIndex + i),
                                parameterValue);
                        }

                        offset++;
                        startIndex += 63;
                    }
                }

                // offset counts the blocks already written, so only the remaining blocks up to the
                // fourth are removed; with four or more defaults this loop does nothing.
                for (; offset < 4; offset++)
                {
                    for (int i = 0; i < 63; i++)
                    {
                        ToolModel.ChangedParams.RemoveByFullName(string.Format("KG[{0}]", startIndex + i), false);
                    }
                    startIndex += 63;
                }
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }
        }

        protected void SchedulingMethodProp_ValueChangedEvent(object sender, EventArgs e)
        {
            ParametersVMHelper.SchedulingMethodProp_ValueChangedEvent(_model, ToolModel, sender as PropItem<ListItemModel>, true, IndexItem_ValueChangedEvent, isVerificationPage);
        }

        /// <summary>
        /// Replaces the category's list-type parameter items for the newly chosen index, then
        /// attaches handlers to them again and, outside of filter-type rebuilds, records the index.
        /// </summary>
        protected void IndexItem_ValueChangedEvent(object sender, EventArgs e)
        {
            var indexProp = sender as PropItem<ListItemModel>;

            if (indexProp == null)
                return;

            // The old list items are detached and removed before FiltersHelper.OnIndexChanged adds
            // the items for the new index.
            _model.SchedulingFiltersList.ToList().ForEach(prop =>
            {
                if (prop.CategoryID == indexProp.CategoryID && prop.Type == EPropertyType.List)
                {
                    prop.ValueChangedEvent -= SchedulingPropItem_ValueChangedEvent;
                    _model.SchedulingFiltersList.Remove(prop);
                }
            });

            FiltersHelper.OnIndexChanged(indexProp, _model.SchedulingFiltersList, ToolModel, true);

            {
                // First throws if the category has no item whose DisplayName is
                // Resources.Scheduling.
                VelocityDesignScheduling schedulingType =(VelocityDesignScheduling)((PropItem<ListItemModel>)(_model.SchedulingFiltersList.ToList().Where(
                    p => p.CategoryID == indexProp.CategoryID && p.DisplayName == Resources.Scheduling)).First()).GetValue();

                _model.SchedulingFiltersList.ToList().Where(
                    p => p.CategoryID == indexProp.CategoryID && p.Type == EPropertyType.List).ToList().ForEach(
                        p =>
                        {
                            // On the verification page, index 0 makes the new items read-only.
                            if (isVerificationPage && (int)indexProp.Value.Value == 0)
                                p.IsReadOnly = true;

                            p.ValueChangedEvent += SchedulingPropItem_ValueChangedEvent;
                        });

                if (!Model.UpdatingFilterType && indexProp.Value != null)
                {
                    int index = (int)indexProp.GetValue();

                    // Only ScheduledByIndex stores the chosen index in the category's GS
                    // parameter; every mode updates the combo box selection.
                    if (schedulingType == VelocityDesignScheduling.ScheduledByIndex)
                    {
                        var gsIndex = FiltersHelper.GetGSIndex(indexProp.CategoryID);
                        string key = string.Format("GS[{0}]", gsIndex);
                        Model.OnModelPropertyChanged(indexProp.CategoryID, key, index);
                    }

                    ParametersVMHelper.UpdateSelectedIndexByScheduling(_model, _schedulingIndexes, schedulingType, index);
                }
            }
        }

        /// <summary>
        /// Writes an edited scheduling value to the drive parameters. In the
        /// DesignFilterWhileOperating mode one edit fills a run of KG parameters that ends at the
        /// item's own number; in other modes only the parameter named by the item is written.
        /// </summary>
        protected void SchedulingPropItem_ValueChangedEvent(object sender, EventArgs e)
        {
            var item = sender as IPropItem;
            if (item != null)
            {
                // First throws if the category has no item named Resources.GSIndexPropName.
                var schedulingIndex = Model.SchedulingFiltersList.First(p => p.CategoryID == item.CategoryID && p.Name == Resources.GSIndexPropName) as PropItem<ListItemModel>;

                if (schedulingIndex != null && (int)schedulingIndex.Value.Value == (int)VelocityDesignScheduling.DesignFilterWhileOperating)
                {
                        var paramName = new string(item.Name.Where(cs => Char.IsNumber(cs)).ToArray());
                        // count is the length of the run, including the item's own parameter: 63
                        // normally, or 3 when the category's GS value equals fineTunedValue.
                        int count = 63;

                        int curParamValue = FiltersHelper.GetGSValue(item.CategoryID, ToolModel);

                        //Fine Tuned value = 66
                        const int fineTunedValue = 66;
                        if (curParamValue == fineTunedValue) count = 3;

                        int startParameterIndex;
                        if (int.TryParse(paramName, out startParameterIndex))
                        {
                            try
                            {
                                ToolModel.ParamChangingByTool = true;

                                // Writes the count-1 parameters below the item's number. For
                                // example, with the digits 200 and a count of 63, KG[137] to
                                // KG[199] are written while ParamChangingByTool is raised.
                                for (int i = 1; i < count; i++)
                                {
                                    string key = string.Format("KG[{0}]", startParameterIndex - i);
                                    Model.OnModelPropertyChanged(item.CategoryID, key, item.GetValue());
                                }
                            }
                            finally
                            {
                                ToolModel.ParamChangingByTool = false;
                            }

                            // The item's own parameter is written last and after the flag is
                            // cleared, so it is the only write in the run made with
                            // ParamChangingByTool false.
                            string key2 = string.Format("KG[{0}]", startParameterIndex);
                            Model.OnModelPropertyChanged(item.CategoryID, key2, item.GetValue());
                            
                        }
                }
                else
                {
                    Model.OnModelPropertyChanged(item.CategoryID, item.Name, item.GetValue());
                }
            }
        }
    }
}
