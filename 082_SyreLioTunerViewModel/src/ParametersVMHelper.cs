/*
 * Keeps a tuning view model (IParameters, and IGantryParameters for gantry data) in step with
 * drive parameters read through ParametersToolModelBase. It loads controller gains, feed-forward
 * values and gain-scheduling settings, builds the list of scheduling indexes, attaches
 * caller-supplied handlers to property-grid filter items, and routes parameter-change
 * notifications to the matching model property or filter item. While writing model properties,
 * most methods set model.ParamChangingByLoading to true and then reset it. The selected scheduling
 * index (SelectedScheduling2) decides whether gains come from KP/KI slots or from KG slots.
 * FiltersHelper.GS2SelectedIndex carries the remembered index between refreshes when a call comes
 * from the tuner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Core.Base.Strings;
using ModelResources = SyreLio.Tuner.Model.Properties.Resources;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// Holds no state of its own. Everything it changes lives in the model and tool model it is
    /// passed, and in the static index values kept by FiltersHelper.
    /// </summary>
    public static class ParametersVMHelper
    {
        /// <summary>
        /// Rebuilds schedulingIndexes only when the model's scheduling method differs from the
        /// cached method that the caller passes by ref. It then always chooses SelectedScheduling2
        /// from the list, whether or not the list was rebuilt.
        /// </summary>
        public static void FillIndexesBySelectedSchedulingMode(IParameters _model, ParametersToolModelBase toolModel,
                                                               ObservableCollection<ComboBoxItem> schedulingIndexes,
                                                               ref VelocityDesignScheduling schedulingIndexesMethod,
                                                               bool isVerification, bool isFromTuner)
        {
            // The earlier flag value is saved and restored rather than reset to false, so a caller
            // such as LoadGS2Param that already holds the flag set still has it set when this
            // returns.
            bool wasLoading = _model.ParamChangingByLoading;
            // When the method is unchanged, the existing list is kept and only the selection step
            // below runs.
            if (_model.SelectedScheduling != schedulingIndexesMethod)
            {
                _model.ParamChangingByLoading = true;
                try
                {
                    // The cache is updated before the list is refilled, so the next call with the
                    // same method skips the rebuild.
                    schedulingIndexesMethod = _model.SelectedScheduling;
                    schedulingIndexes.Clear();
                    // A method that matches no case, such as Off, leaves the list empty, and
                    // SelectedScheduling2 then becomes null below.
                    switch (_model.SelectedScheduling)
                    {
                        // The four automatic methods produce 64 entries: the automatic entry with
                        // Index 0, then Index 1 to 63.
                        case VelocityDesignScheduling.BySpeed:
                        case VelocityDesignScheduling.ByPosition:
                        case VelocityDesignScheduling.ByPDOLowBits:
                        case VelocityDesignScheduling.ByPDOHighBits:
                            AddAutoIndex(schedulingIndexes, _model.SelectedScheduling, isVerification);
                            for (int i = 1; i <= 63; i++)
                            {
                                // Resources.GSIndex is used as a format string, and i fills its
                                // placeholder, so key and display text are the same.
                                string key = string.Format(Resources.GSIndex, i);
                                schedulingIndexes.Add(new ComboBoxItem { Key = key, DisplayName = key, Index = i });
                            }
                            break;
                        // Manual has no automatic entry, so its list holds only Index 1 to 63, 63
                        // entries in all.
                        case VelocityDesignScheduling.Manual:
                            for (int i = 1; i <= 63; i++)
                            {
                                string key = string.Format(Resources.GSIndex, i);
                                schedulingIndexes.Add(new ComboBoxItem { Key = key, DisplayName = key, Index = i });
                            }
                            break;
                        // Best settling produces four entries: the automatic entry at 0, then
                        // three named entries on the top indexes 61, 62 and 63.
                        case VelocityDesignScheduling.BestSettling:
                            AddAutoIndex(schedulingIndexes, _model.SelectedScheduling, isVerification);
                            schedulingIndexes.Add(new ComboBoxItem { Key = Resources.StandStill, DisplayName = Resources.StandStill, Index = 61 });
                            schedulingIndexes.Add(new ComboBoxItem { Key = Resources.Settling, DisplayName = Resources.Settling, Index = 62 });
                            schedulingIndexes.Add(new ComboBoxItem { Key = Resources.InMotion, DisplayName = Resources.InMotion, Index = 63 });
                            break;
                    }
                }
                finally
                {
                    // Runs even if filling the list throws, so the flag never stays stuck at true.
                    _model.ParamChangingByLoading = wasLoading;
                }
            }

            // Outside the tuner the target is Index 0. That is the automatic entry when one
            // exists; otherwise the first entry is chosen below.
            int selectedIndex = 0;
            if (isFromTuner)
            {
                // If the remembered index is not in the rebuilt list, it is reset to 0. For
                // example, a remembered 5 after switching to best settling (indexes 0, 61, 62, 63)
                // becomes 0.
                if (schedulingIndexes.Count(i => i.Index == FiltersHelper.GS2SelectedIndex) == 0)
                {
                    FiltersHelper.GS2SelectedIndex = 0;
                }

                selectedIndex = FiltersHelper.GS2SelectedIndex;
            }

            // Falls back to the first entry when no entry has the target index. For Manual with a
            // target of 0, this selects the entry with Index 1.
            if (schedulingIndexes.Count > 0)
            {
                if (schedulingIndexes.Count(i => i.Index == selectedIndex) > 0)
                {
                    _model.SelectedScheduling2 = schedulingIndexes.First(i => i.Index == selectedIndex);
                }
                else
                {
                    _model.SelectedScheduling2 = schedulingIndexes[0];
                }
            }
            else
            {
                _model.SelectedScheduling2 = null;
            }
        }

        /// <summary>
        /// Adds the Index 0 entry only for non-manual methods. Verification screens show the
        /// Automatic label and other screens show the AutoFill label.
        /// </summary>
        private static void AddAutoIndex(ObservableCollection<ComboBoxItem> schedulingIndexes,
                                         VelocityDesignScheduling selectedScheduling, bool isVerification)
        {
            if (selectedScheduling != VelocityDesignScheduling.Manual)
            {
                if (isVerification)
                {
                    schedulingIndexes.Add(new ComboBoxItem { Key = Resources.Automatic, DisplayName = Resources.Automatic, Index = 0 });
                }
                else
                {
                    schedulingIndexes.Add(new ComboBoxItem { Key = Resources.AutoFill, DisplayName = Resources.AutoFill, Index = 0 });
                }
            }
        }

        /// <summary>
        /// True only when MO reads 1 and the target's firmware main version is below the given
        /// constant. Because &amp;&amp; short-circuits, the target is read only when MO is 1.
        /// </summary>
        public static bool GetFiltersDisabled(ParametersToolModelBase toolModel)
        {
            return toolModel.GetBestParamValueAsInteger("MO") == 1 && (toolModel.SelectedTarget as SingleAxisTargetModel).FirmwareMainVersion < NotationConventions.KVXPChangeMotorOnFirmwareVersion;
        }

        /// <summary>
        /// Expects SelectedScheduling2 to be set. Index 0 reads KP[2], KI[2] and KP[3]. Any other
        /// index reads three KG slots at offsets 0, 63 and 126. For example, index 5 takes the gain
        /// from KG[68], the zero from KG[5] and the position gain from KG[131]. Indexes 1 to 63
        /// therefore use KG[1..63], KG[64..126] and KG[127..189], the range ParamUpdated treats as
        /// gain slots.
        /// </summary>
        public static void LoadFineTuningParams(IParameters model, ParametersToolModelBase toolModel)
        {
            // The flag is set to false at the end whatever its earlier value was, so any loading
            // state set by an outer caller is cleared on return.
            model.ParamChangingByLoading = true;
            if (model.SelectedScheduling2.Index == 0)
            {
                model.VelocityControllerGain = toolModel.GetBestParamValueAsFloat("KP[2]");
                model.VelocityControllerZero = toolModel.GetBestParamValueAsFloat("KI[2]");
                model.PositionControllerGain = toolModel.GetBestParamValueAsFloat("KP[3]");
            }
            else
            {
                model.VelocityControllerGain = toolModel.GetBestParamValueAsFloat("KG[" + (model.SelectedScheduling2.Index + 63) + "]");
                model.VelocityControllerZero = toolModel.GetBestParamValueAsFloat("KG[" + model.SelectedScheduling2.Index + "]");
                model.PositionControllerGain = toolModel.GetBestParamValueAsFloat("KG[" + (model.SelectedScheduling2.Index + 126) + "]");
            }
            model.ParamChangingByLoading = false;
        }

        /// <summary>
        /// Does nothing for Manual. If the model's combo is on the same method but a different
        /// index, it moves the combo to the entry with that index, or to null if none exists. It
        /// then pushes the index into each of the three scheduled filter groups.
        /// </summary>
        public static void UpdateSelectedIndexByScheduling(IParameters model, ObservableCollection<ComboBoxItem> schedulingIndexes,
                                                           VelocityDesignScheduling scheduling, int index)
        {
            if (scheduling == VelocityDesignScheduling.Manual)
                return;

            if (model.SelectedScheduling == scheduling && model.SelectedScheduling2.Index != index)
            {
                model.SelectedScheduling2 = schedulingIndexes.FirstOrDefault(i => i.Index == index);
            }

            // Each filter group is picked out by its category ID string, and each group is updated
            // on its own.
            IEnumerable<IPropItem> filterProperties =
                model.SchedulingFiltersList.Where(p => p.CategoryID == "FirstScheduledFilter");
            UpdateSelectedIndexByScheduling(scheduling, index, filterProperties);

            filterProperties =
                model.SchedulingFiltersList.Where(p => p.CategoryID == "SecondScheduledFilter");
            UpdateSelectedIndexByScheduling(scheduling, index, filterProperties);

            filterProperties =
                model.SchedulingFiltersList.Where(p => p.CategoryID == "PosGainScheduledFilter");
            UpdateSelectedIndexByScheduling(scheduling, index, filterProperties);
        }

        /// <summary>
        /// Skips a group that has no FilterType item or whose filter type is NoFiltering. Otherwise
        /// it acts only when the group's Scheduling item, found by display name, holds the same
        /// method.
        /// </summary>
        private static void UpdateSelectedIndexByScheduling(VelocityDesignScheduling scheduling, int index,
                                                            IEnumerable<IPropItem> filterProperties)
        {
            var filterType =
                filterProperties.FirstOrDefault(p => p is PropItem<FilterType>) as PropItem<FilterType>;
            if (filterType == null || filterType.Value == FilterType.NoFiltering)
                return;

            if (scheduling ==
                (VelocityDesignScheduling)
                filterProperties.First(p => p.DisplayName == ModelResources.Scheduling).GetValue())
            {
                IPropItem schedulingProp =
                    filterProperties.First(
                        p => p.Name == ModelResources.GSIndexPropName);
                if (index != (int)schedulingProp.GetValue())
                {
                    // First throws InvalidOperationException when no value in the index item's
                    // list equals index. When the value already matches, nothing is set, so no
                    // change event follows.
                    schedulingProp.SetValue(schedulingProp.ValuesList.First(v => (int)v.Value == index));
                }
            }
        }

        /// <summary>
        /// Reads FF[1] and FF[2] into FF1 and FF2. This method does not touch
        /// ParamChangingByLoading.
        /// </summary>
        public static void LoadFFParams(IParameters model, ParametersToolModelBase toolModel)
        {
            model.FF1 = toolModel.GetBestParamValueAsFloat("FF[1]");
            model.FF2 = toolModel.GetBestParamValueAsFloat("FF[2]");
        }

        /// <summary>
        /// Reads GS[2], maps it to a scheduling method, and applies that method to the model. It
        /// refills the index list using verification labels. For Manual, it selects the index entry
        /// equal to the raw GS[2] value.
        /// </summary>
        public static void LoadGS2Param(IParameters model, ParametersToolModelBase toolModel,
                                        ObservableCollection<ComboBoxItem> schedulingIndexes,
                                        ref VelocityDesignScheduling schedulingIndexesMethod,
                                        bool isVerification, bool isFromTuner)
        {
            int gsVal = toolModel.GetBestParamValueAsInteger("GS[2]");
            VelocityDesignScheduling scheduling = FiltersHelper.GetSchedulingMethod(gsVal);

            model.ParamChangingByLoading = true;
            try
            {
                if (model.SelectedScheduling != scheduling)
                {
                    model.SelectedScheduling = scheduling;
                    // A change of method makes the remembered tuner index meaningless, so it is
                    // reset to 0 before the list is refilled and selected.
                    FiltersHelper.GS2SelectedIndex = 0;
                }

                // Fill saves and restores the flag it finds set here, so the flag stays true until
                // the finally block below.
                FillIndexesBySelectedSchedulingMode(model, toolModel, schedulingIndexes, ref schedulingIndexesMethod,
                                                    true, isFromTuner);

                // For Manual the GS[2] value is itself the index. For example, a value of 12
                // selects the entry with Index 12, and a value outside 1 to 63 leaves
                // SelectedScheduling2 null.
                if (model.SelectedScheduling == VelocityDesignScheduling.Manual)
                {
                    model.SelectedScheduling2 = schedulingIndexes.FirstOrDefault(i => i.Index == gsVal);
                }
            }
            finally
            {
                model.ParamChangingByLoading = false;
            }
        }

        /// <summary>
        /// Handles a change of a filter group's scheduling method. It has FiltersHelper rebuild the
        /// group's index item, attaches eventHa to it, and chooses and sets an index. Unless the
        /// model is updating filter types, it then reports non-manual methods to the model.
        /// </summary>
        public static void SchedulingMethodProp_ValueChangedEvent(IParameters model, ParametersToolModelBase toolModel,
                                                                  PropItem<ListItemModel> prop, bool isFromTuner,
                                                                  EventHandler eventHa, bool isVerificationPage = true)
        {
            if (prop != null && prop.Value != null)
            {
                // A user change restarts the tuner's remembered index for this category at 0.
                // While UpdatingFilterType is true, the stored index is kept.
                if (isFromTuner && !model.UpdatingFilterType)
                    FiltersHelper.SetSelectedIndexByCategory(prop.CategoryID, 0);
                VelocityDesignScheduling selectedScheduling = (VelocityDesignScheduling)prop.Value.Value;
                int gsVal = FiltersHelper.GetGSValue(prop.CategoryID, toolModel);
                IPropItem indexProp =
                    FiltersHelper.SetIndexesList(prop.Category, prop.CategoryID, prop.Name, selectedScheduling,
                                                 model.SchedulingFiltersList, isVerificationPage, gsVal);

                if (indexProp != null)
                {
                    // eventHa receives later changes of the selected index in this group.
                    indexProp.ValueChangedEvent += eventHa;
                    if (indexProp.ValuesList != null && indexProp.ValuesList.Count > 0)
                    {
                        int selectedIndex = 0;
                        if (isFromTuner)
                            selectedIndex = FiltersHelper.GetSelectedIndexByCategory(prop.CategoryID);
                        // For Manual the group's GS value is the index, and it overrides whatever
                        // index was remembered.
                        if (selectedScheduling == VelocityDesignScheduling.Manual && selectedIndex != gsVal)
                            selectedIndex = gsVal;
                        // If the chosen index is not among the item's values, the first value is
                        // used. For example, a remembered 40 missing from the list falls back to
                        // ValuesList[0].
                        if (indexProp.ValuesList.Count(p => (int) p.Value == selectedIndex) == 0)
                        {
                            selectedIndex = (int) (indexProp.ValuesList[0].Value);
                        }
                        // The final choice is stored back so the next refresh of this category
                        // starts from it.
                        if (isFromTuner)
                            FiltersHelper.SetSelectedIndexByCategory(prop.CategoryID, selectedIndex);
                        indexProp.SetValue(indexProp.ValuesList.First(p => (int)p.Value == selectedIndex));
                    }
                }

                // Reports the enum's integer value under the scheduling item's name. Manual is not
                // reported here, and nothing is reported while filter types are being updated.
                if (!model.UpdatingFilterType)
                {
                    if (selectedScheduling != VelocityDesignScheduling.Manual)
                        model.OnModelPropertyChanged(prop.CategoryID, prop.Name, (int)selectedScheduling);
                }
            }
        }

        /// <summary>
        /// Handles a value change in a scheduling filter group. When the group's GS index item is
        /// 0, the value is sent to a run of KG slots ending at the slot number in the item's name.
        /// Otherwise it is sent only under the item's own name.
        /// </summary>
        public static void SchedulingPropItem_ValueChangedEvent(IParameters model, ParametersToolModelBase toolModel,
                                                                IPropItem item)
        {
            if (item != null)
            {
                // First throws when the category has no GS index item. A non-ListItemModel item
                // becomes null through the as cast, and then the single-name branch runs.
                PropItem<ListItemModel> schedulingProp =
                    model.SchedulingFiltersList.ToList().First(
                        pp => pp.CategoryID == item.CategoryID && pp.Name == ModelResources.GSIndexPropName) as
                    PropItem<ListItemModel>;
                if (schedulingProp != null && (int)schedulingProp.Value.Value == 0)
                {
                    // Every digit character of the name is joined. For example, "KG[252]" gives
                    // "252", so the run covers KG[190] to KG[252], or KG[250] to KG[252] under
                    // best settling.
                    string digits = new string(item.Name.Where(cs => Char.IsNumber(cs)).ToArray());
                    // By default all 63 scheduled slots are filled: highestSlot-62 up to highestSlot-1 in the
                    // loop, and then highestSlot itself.
                    int gsCategoryVal = 63;
                    int selectedGs = FiltersHelper.GetGSValue(item.CategoryID, toolModel);
                    // Best settling has only three indexes (standstill, settling and in motion),
                    // so only the two slots below highestSlot are filled, not 62.
                    if (selectedGs == (int) VelocityDesignScheduling.BestSettling)
                        gsCategoryVal = 3;
                    int highestSlot;
                    // A name with no digits fails to parse, and then no notification is sent at
                    // all.
                    if (Int32.TryParse(digits, out highestSlot))
                    {
                        for (int i = 1; i < gsCategoryVal; i++)
                        {
                            string name = string.Format("KG[{0}]", highestSlot - i);
                            model.OnModelPropertyChanged(item.CategoryID, name, item.GetValue());
                        }
                        string highestSlotName = string.Format("KG[{0}]", highestSlot);
                        model.OnModelPropertyChanged(item.CategoryID, highestSlotName, item.GetValue());
                    }
                }
                else
                    model.OnModelPropertyChanged(item.CategoryID, item.Name, item.GetValue());
            }
        }

        /// <summary>
        /// Routes one parameter-change notification by name and index to the model property or
        /// filter item that shows it. Returns true when something matched. The loading flag is held
        /// set for the whole switch, so the resulting property writes count as loads.
        /// </summary>
        public static bool ParamUpdated(IParameters model, ParametersToolModelBase toolModel, ParameterChangedEventArgs args,
                                        ObservableCollection<ComboBoxItem> schedulingIndexes,
                                        ref VelocityDesignScheduling schedulingIndexesMethod)
        {
            bool res = false;
            model.ParamChangingByLoading = true;

            switch (args.Name)
            {
                // Only indexes 1 and 2 are handled. The float cast is an unboxing cast, so
                // NewValue must hold a boxed float.
                case "FF":
                    if (args.Index == 1)
                    {
                        model.FF1 = (float)args.NewValue;
                        res = true;
                    }
                    else if (args.Index == 2)
                    {
                        model.FF2 = (float)args.NewValue;
                        res = true;
                    }
                    break;
                // KP[2] and KP[3] are shown only while the automatic index 0 is selected; with
                // another index the shown gains come from KG slots. KP[4] and KP[5] go to gantry
                // models.
                case "KP":
                    if (args.Index == 2 || args.Index == 3)
                    {
                        if (model.SelectedScheduling2.Index == 0)
                        {
                            res = true;
                            if (args.Index == 2)
                                model.VelocityControllerGain = Convert.ToDouble(args.NewValue);
                            else
                                model.PositionControllerGain = Convert.ToDouble(args.NewValue);
                        }
                    }
                    else if (model is IGantryParameters)
                    {
                        if (args.Index == 4)
                        {
                            ((IGantryParameters)model).GantryVelocityControllerGain = Convert.ToDouble(args.NewValue);
                            res = true;
                        }
                        else if (args.Index == 5)
                        {
                            ((IGantryParameters)model).GantryPositionControllerGain = Convert.ToDouble(args.NewValue);
                            res = true;
                        }
                    }
                    break;
                // KI[2] follows the same rule as KP[2]. KI[4] updates the gantry velocity zero.
                case "KI":
                    if (args.Index == 2)
                    {
                        if (model.SelectedScheduling2.Index == 0)
                        {
                            model.VelocityControllerZero = Convert.ToDouble(args.NewValue);
                            res = true;
                        }
                    }
                    else if (args.Index == 4)
                    {
                        if (model is IGantryParameters)
                        {
                            ((IGantryParameters)model).GantryVelocityControllerZero = Convert.ToDouble(args.NewValue);
                            res = true;
                        }
                    }
                    break;
                // For GS[2], the scheduling mode is reloaded first and the gains second.
                // LoadFineTuningParams reads the slots chosen by the index that LoadGS2Param has
                // just selected.
                case "GS":
                    if (args.Index == 2)
                    {
                        res = true;

                        LoadGS2Param(model, toolModel, schedulingIndexes, ref schedulingIndexesMethod, true, true);
                        LoadFineTuningParams(model, toolModel);
                    }
                    else 
                        if (args.Index == 16 || args.Index == 17 || args.Index == 18)
                    {
                        // Indexes 16 to 18 are matched to a filter group's scheduling item by full
                        // parameter name. No match leaves res false.
                        PropItem<ListItemModel> schedulingProp =
                            model.SchedulingFiltersList.FirstOrDefault(
                                p => p.Name == args.FullName) as
                            PropItem<ListItemModel>;
                        if (schedulingProp != null)
                        {
                            res = true;
                            // The unboxing cast needs NewValue to hold a boxed int.
                            int gsVal = (int)args.NewValue;
                            VelocityDesignScheduling scheduling =
                                (VelocityDesignScheduling)
                                (schedulingProp.Value != null ? schedulingProp.Value.Value : 0);
                            VelocityDesignScheduling newSchedMethod = FiltersHelper.GetSchedulingMethod(gsVal);

                            // A method change is applied by replacing the item's value. When the
                            // method is unchanged and not manual, nothing more is done.
                            if (scheduling != newSchedMethod)
                            {
                                schedulingProp.Value =
                                    schedulingProp.ValuesList.First(i => (VelocityDesignScheduling)i.Value == newSchedMethod);
                            }
                            else if (newSchedMethod == VelocityDesignScheduling.Manual)
                            {
                                // The lambda reads schedulingProp before the assignment completes,
                                // so it still compares against the scheduling item's category
                                // while looking for that group's GS index item.
                                schedulingProp =
                                    model.SchedulingFiltersList.FirstOrDefault(p => (p is PropItem<ListItemModel>) &&
                                                                                    String.Equals(p.Name, ModelResources.GSIndexPropName) &&
                                                                                    p.CategoryID == schedulingProp.CategoryID)
                                    as PropItem<ListItemModel>;
                                if (schedulingProp != null)
                                    schedulingProp.Value = schedulingProp.ValuesList.First(i => (int)i.Value == gsVal);
                            }
                        }
                    }
                    break;
                case "KV":
                    // KV indexes that are not multiples of 5 are matched to float coefficient
                    // items. Multiples of 5 are matched to filter-type items. For example, KV[12]
                    // goes to a coefficient and KV[10] goes to a filter type.
                    if ((args.Index % 5) > 0)
                    {
                        // The lists are searched in order (velocity, then position, then gantry),
                        // and the first matching name wins. Scheduling-list float items are
                        // matched under KG instead.
                        IPropItem prop =
                            model.VelocityFiltersList.FirstOrDefault(p => p.Name == args.FullName && (p is PropItem<float>));
                        if (prop != null)
                        {
                            prop.SetValue(args.NewValue);
                            res = true;
                        }
                        else
                        {
                            prop =
                                model.PositionFiltersList.FirstOrDefault(p => p.Name == args.FullName && (p is PropItem<float>));
                            if (prop != null)
                            {
                                prop.SetValue(args.NewValue);
                                res = true;
                            }
                            else if (model is IGantryParameters)
                            {
                                prop =
                                    ((IGantryParameters)model).GantryFiltersList.FirstOrDefault(
                                        p => p.Name == args.FullName && (p is PropItem<float>));
                                if (prop != null)
                                {
                                    prop.SetValue(args.NewValue);
                                    res = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        IPropItem prop =
                            model.VelocityFiltersList.FirstOrDefault(p => (p.Name == args.FullName && (p is PropItem<FilterType>)));
                        if (prop != null)
                        {
                            // NewValue is unboxed as a float and then converted to the enum. For
                            // example, 3.0f becomes (FilterType)3.
                            prop.SetValue((FilterType)(float)args.NewValue);
                            res = true;
                        }
                        else
                        {
                            prop =
                                model.PositionFiltersList.FirstOrDefault(p => (p.Name == args.FullName && (p is PropItem<FilterType>)));
                            if (prop != null)
                            {
                                prop.SetValue((FilterType)(float)args.NewValue);
                                res = true;
                            }
                            else
                            {
                                // Filter types are also looked up in the scheduling list, after
                                // velocity and position and before gantry.
                                prop =
                                    model.SchedulingFiltersList.FirstOrDefault(
                                        p => (p.Name == args.FullName && (p is PropItem<FilterType>)));
                                if (prop != null)
                                {
                                    prop.SetValue((FilterType)(float)args.NewValue);
                                    res = true;
                                }
                                else if (model is IGantryParameters)
                                {
                                    prop =
                                        ((IGantryParameters)model).GantryFiltersList.FirstOrDefault(
                                            p => (p.Name == args.FullName && (p is PropItem<FilterType>)));
                                    if (prop != null)
                                    {
                                        prop.SetValue((FilterType)(float)args.NewValue);
                                        res = true;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "KG":
                    // KG indexes below 190 are the gain slots 1 to 189 read by
                    // LoadFineTuningParams. They are reloaded only when the automatic index is not
                    // selected.
                    if (args.Index < 190)
                    {
                        if (model.SelectedScheduling2.Index > 0)
                        {
                            // A slot belongs to the selected index when its remainder mod 63
                            // equals that index. For example, index 5 matches KG[5], KG[68] and
                            // KG[131]. Index 63 matches remainder 0, so KG[63], KG[126] and
                            // KG[189] all match.
                            if ((args.Index % 63) == model.SelectedScheduling2.Index ||
                                ((args.Index % 63) == 0 && model.SelectedScheduling2.Index == 63))
                            {
                                LoadFineTuningParams(model, toolModel);
                                res = true;
                            }
                        }
                    }
                    else
                    {
                        // Slots from 190 upward are matched by full name to float items in the
                        // scheduling filter list.
                        IPropItem prop =
                            model.SchedulingFiltersList.FirstOrDefault(p => p.Name == args.FullName && (p is PropItem<float>));
                        if (prop != null)
                        {
                            prop.SetValue(args.NewValue);
                            res = true;
                        }
                    }
                    break;
                case "WS":
                    // Index 28 refreshes the parameter ranges of the velocity, position and
                    // scheduling filter lists. Index 31 refreshes only the gantry list. The result
                    // stays false in both cases.
                    if (args.Index == 28)
                    {
                        FiltersHelper.UpdateFilterParametersRange(model.VelocityFiltersList, toolModel);
                        FiltersHelper.UpdateFilterParametersRange(model.PositionFiltersList, toolModel);
                        FiltersHelper.UpdateFilterParametersRange(model.SchedulingFiltersList, toolModel);
                    }
                    else if (args.Index == 31)
                    {
                        if (model is IGantryParameters)
                            FiltersHelper.UpdateFilterParametersRange(((IGantryParameters)model).GantryFiltersList, toolModel);
                    }
                    break;
            }
            model.ParamChangingByLoading = false;

            return res;
        }

        /// <summary>
        /// Fills the velocity, position and scheduling filter lists through FiltersHelper and
        /// attaches the matching handlers to every item. It then loads the filter types last, after
        /// the handlers are in place.
        /// </summary>
        public static void SetFiltersTypes(IParameters model, ParametersToolModelBase toolModel, bool isVerificationPage,
                                           EventHandler Velocity_ValueChangedEvent, 
                                           EventHandler Position_ValueChangedEvent, 
                                           EventHandler Scheduling_FilerTypeValueChangedEvent, 
                                           EventHandler FilterType_ParentExpandedChanged)
        {
            FiltersHelper.SetVelocityFilters(model.VelocityFiltersList, toolModel);
            // ToList supplies List<T>.ForEach. Removing each handler before adding it keeps one
            // subscription per item when this runs again on the same items.
            model.VelocityFiltersList.ToList().ForEach(prop =>
            {
                prop.IsParentExpandedChanged -= FilterType_ParentExpandedChanged;
                prop.IsParentExpandedChanged += FilterType_ParentExpandedChanged;

                prop.ValueChangedEvent -= Velocity_ValueChangedEvent;
                prop.ValueChangedEvent += Velocity_ValueChangedEvent;
            });
            FiltersHelper.SetPositionFilters(model.PositionFiltersList, toolModel);
            model.PositionFiltersList.ToList().ForEach(prop =>
            {
                prop.IsParentExpandedChanged -= FilterType_ParentExpandedChanged;
                prop.IsParentExpandedChanged += FilterType_ParentExpandedChanged;

                prop.ValueChangedEvent -= Position_ValueChangedEvent;
                prop.ValueChangedEvent += Position_ValueChangedEvent;
            });

            FiltersHelper.SetSchedulingFilters(model.SchedulingFiltersList, toolModel);
            model.SchedulingFiltersList.ToList().ForEach(prop =>
            {
                prop.IsParentExpandedChanged -= FilterType_ParentExpandedChanged;
                prop.IsParentExpandedChanged += FilterType_ParentExpandedChanged;

                prop.ValueChangedEvent -= Scheduling_FilerTypeValueChangedEvent;
                prop.ValueChangedEvent += Scheduling_FilerTypeValueChangedEvent;
            });

            // Filter types are loaded only after every item has its handlers, so any value change
            // this causes reaches them.
            FiltersHelper.LoadFilterTypes(model.VelocityFiltersList, toolModel);
            FiltersHelper.LoadFilterTypes(model.PositionFiltersList, toolModel);
            FiltersHelper.LoadFilterTypes(model.SchedulingFiltersList, toolModel);
        }

        /// <summary>
        /// Ensures the filter group of filterProp has a Scheduling item. A missing item is created
        /// as GS[n] with the method choices, and its value is set from the drive. If the item
        /// already exists, the group's GS index handler is run again with the index item as sender.
        /// </summary>
        public static void AddOrUpdateSchedulingProp(IParameters model, ParametersToolModelBase toolModel,
                                                     PropItem<FilterType> filterProp,
                                                     EventHandler SchedulingMethodProp_ValueChangedEvent,
                                                     EventHandler IndexItem_ValueChangedEvent,
                                                     bool isVerificationPage = true)
        {
            IPropItem schedulingProp =
                model.SchedulingFiltersList.Where(
                    pp => pp.CategoryID == filterProp.CategoryID && pp.DisplayName == ModelResources.Scheduling).FirstOrDefault();
            if (schedulingProp == null)
            {
                schedulingProp =
                    new PropItem<ListItemModel>
                        {
                            Category = filterProp.Category,
                            CategoryID = filterProp.CategoryID,
                            DisplayName = ModelResources.Scheduling,
                            Name = "GS[" + FiltersHelper.GetGSIndex(filterProp.CategoryID) + "]",
                            Type = EPropertyType.ListItem,
                            ValuesList = new BetterObservableCollection<ListItemModel>
                            {
                                new ListItemModel
                                    {
                                        // The four base methods are always offered. The two PDO
                                        // methods are added below only for new enough firmware.
                                        Value = VelocityDesignScheduling.BySpeed,
                                        DisplayName = Resources.VelocityDesignScheduling_BySpeed
                                    },
                                new ListItemModel
                                    {
                                        Value = VelocityDesignScheduling.ByPosition,
                                        DisplayName = Resources.VelocityDesignScheduling_ByPosition
                                    },
                                new ListItemModel
                                    {
                                        Value = VelocityDesignScheduling.BestSettling,
                                        DisplayName = Resources.VelocityDesignScheduling_BestSettling
                                    },
                                new ListItemModel
                                    {
                                        Value = VelocityDesignScheduling.Manual,
                                        DisplayName = Resources.VelocityDesignScheduling_Manual
                                    },
                            }
                        };
                var p = schedulingProp as PropItem<ListItemModel>;
                var t = toolModel.SelectedTarget as SingleAxisTargetModel;
                // If the target is not a SingleAxisTargetModel, t is null and no PDO methods are
                // offered.
                if (t != null && t.FirmwareMainVersion >= NotationConventions.PDOSchedulingMethodFirmwareVersion)
                {
                    p.ValuesList.Add(new ListItemModel
                    {
                        Value = VelocityDesignScheduling.ByPDOLowBits,
                        DisplayName = Resources.VelocityDesignScheduling_ByPDOLowBits
                    });
                    p.ValuesList.Add(new ListItemModel
                    {
                        Value = VelocityDesignScheduling.ByPDOHighBits,
                        DisplayName = Resources.VelocityDesignScheduling_ByPDOHighBits
                    });
                }
                // The handler is attached, and the item added to the list, before its value is
                // first assigned below.
                p.ValueChangedEvent += SchedulingMethodProp_ValueChangedEvent;
                model.SchedulingFiltersList.Add(p);

                int gsVal = FiltersHelper.GetGSValue(filterProp.CategoryID, toolModel);
                VelocityDesignScheduling selectedMethod = FiltersHelper.GetSchedulingMethod(gsVal);
                // The list has no Off choice, so Off is shown as Manual; without this, First would
                // find no entry and throw.
                if (selectedMethod == VelocityDesignScheduling.Off)
                    selectedMethod = VelocityDesignScheduling.Manual;
                p.Value = p.ValuesList.First(x => (VelocityDesignScheduling)x.Value == selectedMethod);
            }
            else
            {
                List<IPropItem> schedulingProps = model.SchedulingFiltersList.ToList();
                IPropItem p =
                    schedulingProps.FirstOrDefault(
                        pp => pp.CategoryID == filterProp.CategoryID && pp.Name == ModelResources.GSIndexPropName);
                // The handler is called directly with EventArgs.Empty, so the group's current
                // index is applied again without any value change. If no GS index item exists, the
                // sender is null.
                IndexItem_ValueChangedEvent(p, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Replaces the items of prop's category for a new filter type. It removes every other item
        /// of that category and detaches the handler from each. It then has FiltersHelper add the
        /// items for prop.Value, and attaches the handler to scheduling items.
        /// </summary>
        public static void FilterTypeChanged(PropItem<FilterType> prop, ObservableCollection<IPropItem> filtersList, int index,
                                             ParametersToolModelBase toolModel, EventHandler PropItem_ValueChangedEvent)
        {
            // The ForEach walks a copy, so removing from filtersList inside the loop does not
            // break the enumeration. prop itself is kept.
            filtersList.ToList().ForEach(p =>
            {
                if (p.CategoryID == prop.CategoryID && p != prop)
                {
                    p.ValueChangedEvent -= PropItem_ValueChangedEvent;
                    filtersList.Remove(p);
                }
            });

            FiltersHelper.SetVelocityPositionParameters(index, prop.Value, prop.CategoryID, prop.Category, filtersList,
                                                        toolModel);
            // Covers every SchedulingItem entry in the list, not only those of this category.
            // Removing before adding keeps the handler from being attached twice.
            filtersList.ToList().Where(pp => pp.Type == EPropertyType.SchedulingItem).ToList().ForEach(
                    p =>
                        {
                            p.ValueChangedEvent -= PropItem_ValueChangedEvent;
                            p.ValueChangedEvent += PropItem_ValueChangedEvent;
                        });
        }

        /// <summary>
        /// Loads the gantry gains from KP[4], KI[4] and KP[5], the same indexes ParamUpdated routes
        /// to gantry properties. It then rebuilds the gantry filter items, with the loading flag
        /// set throughout.
        /// </summary>
        public static void LoadGantryDesignData(IGantryParameters model, ParametersToolModelBase toolModel,
                                                EventHandler FilterTypeChanged, EventHandler PropItem_ValueChangedEvent,
                                                EventHandler FilterType_ParentExpandedChanged)
        {
            model.ParamChangingByLoading = true;
            model.GantryVelocityControllerGain = toolModel.GetBestParamValueAsFloat("KP[4]");
            model.GantryVelocityControllerZero = toolModel.GetBestParamValueAsFloat("KI[4]");
            model.GantryPositionControllerGain = toolModel.GetBestParamValueAsFloat("KP[5]");

            RefreshGantryFilters(model, toolModel, FilterTypeChanged, PropItem_ValueChangedEvent,
                                 FilterType_ParentExpandedChanged);
            model.ParamChangingByLoading = false;
        }

        /// <summary>
        /// Empties the gantry filter list after detaching all three handlers from each item, then
        /// has FiltersHelper refill it. On the new items it re-attaches only the parent-expanded
        /// handler and FilterTypeChanged, then loads the filter types.
        /// </summary>
        private static void RefreshGantryFilters(IGantryParameters model,
                                                 ParametersToolModelBase toolModel, EventHandler FilterTypeChanged, 
                                                 EventHandler PropItem_ValueChangedEvent,
                                                 EventHandler FilterType_ParentExpandedChanged)
        {
            // Iterating a copy lets each item be removed from the live list inside the loop.
            model.GantryFiltersList.ToList().ForEach(p =>
            {
                p.IsParentExpandedChanged -= FilterType_ParentExpandedChanged;
                p.ValueChangedEvent -= FilterTypeChanged;
                p.ValueChangedEvent -= PropItem_ValueChangedEvent;
                model.GantryFiltersList.Remove(p);
            });
            FiltersHelper.SetGantryFilters(model.GantryFiltersList, toolModel);
            model.GantryFiltersList.ToList().ForEach(prop =>
            {
                // Removing before adding keeps one subscription even if the helper returns items
                // that are already subscribed.
                prop.IsParentExpandedChanged -= FilterType_ParentExpandedChanged;
                prop.IsParentExpandedChanged += FilterType_ParentExpandedChanged;

                prop.ValueChangedEvent -= FilterTypeChanged;
                prop.ValueChangedEvent += FilterTypeChanged;
            });
            FiltersHelper.LoadFilterTypes(model.GantryFiltersList, toolModel);
        }
    }
}
