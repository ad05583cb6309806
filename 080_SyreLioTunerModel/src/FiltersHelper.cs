/*
 * Builds property-grid items for drive filter parameters, and moves filter settings between drive
 * parameter arrays and controller model objects. Each filter category ID maps to a type index in
 * the KV array, and the filter's up to four coefficients sit in the four KV entries just below it.
 * Gain-scheduled filters keep 63 coefficient slots in KG starting at 190, and GS[16], GS[17] and
 * GS[18] select their scheduling method. The fill methods add one filter-type item per category,
 * LoadFilterTypes sets those items from the drive, and SetVelocityPositionParameters or
 * SetSchedulingParameters then append float items whose ranges come from GetParamMinValue,
 * GetParamMaxValue and the loop cycle time. Static fields hold the last chosen scheduled slot per
 * category and lazily filled shared choice lists, so they persist across all callers until
 * ClearSelectedIndexes resets the slots.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.A.AH;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Model.Properties;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// The methods keep no state of their own except the static selection indexes and cached choice
    /// lists below, which every caller in the process shares.
    /// </summary>
    public static class FiltersHelper
    {
        /// <summary>
        /// Category IDs identify a filter everywhere in this helper: IndxByCategoryID turns them
        /// into KV type indexes and CategoryByCategoryID into display captions, and the
        /// gain-scheduled ones also select a KG block and a GS entry.
        /// </summary>
        public const string FirstGantryFilterCategoryID = "FirstGantryFilter";

        public const string SecondGantryFilterCategoryID = "SecondGantryFilter";

        public const string FirstStepperFilterCategoryID = "FirstStepperFilter";

        public const string SecondStepperFilterCategoryID = "SecondStepperFilter";

        public const string FirstVelocityFilterCategoryID = "FirstVelFilter";

        public const string SecondVelocityFilterCategoryID = "SecondVelFilter";

        public const string ThirdVelocityFilterCategoryID = "ThirdVelFilter";

        public const string FourthVelocityFilterCategoryID = "FourthVelFilter";

        public const string FirstPositionFilterCategoryID = "FirstPosFilter";

        public const string SecondPositionFilterCategoryID = "SecondPosFilter";

        public const string FirstGainScheduledFilterCategoryID = "FirstScheduledFilter";

        public const string SecondGainScheduledFilterCategoryID = "SecondScheduledFilter";

        public const string PositionGainScheduledFilterCategoryID = "PosGainScheduledFilter";

        public const string FirstFeedbackFilterCategoryID = "FirstFeedbackFilter";

        public const string SecondFeedbackFilterCategoryID = "SecondFeedbackFilter";

        /// <summary>
        /// The position of each ID in this array is the index into VelocityControllerClass.Filters
        /// used by UpdateVelControllerFilters, so reordering it changes which controller slot each
        /// category loads into.
        /// </summary>
        public static string[] VelocityControllerCategoryIDs = new string[]
        {
            FirstVelocityFilterCategoryID,
            SecondVelocityFilterCategoryID,
            ThirdVelocityFilterCategoryID,
            FourthVelocityFilterCategoryID,
            FirstGainScheduledFilterCategoryID,
            SecondGainScheduledFilterCategoryID,
            FirstFeedbackFilterCategoryID,
            SecondFeedbackFilterCategoryID
        };

        /// <summary>
        /// Plays the same role for PositionControllerClass.Filters in UpdatePosControllerFilters;
        /// the gain-scheduled position filter takes the third slot.
        /// </summary>
        public static string[] PositionControllerCategoryIDs = new string[]
        {
            FirstPositionFilterCategoryID,
            SecondPositionFilterCategoryID,
            PositionGainScheduledFilterCategoryID
        };

        /// <summary>
        /// Gantry velocity controller filter slots, which are always loaded as plain, non-scheduled
        /// filters.
        /// </summary>
        public static string[] GantryCategoryIDs = new string[]
        {
            FirstGantryFilterCategoryID,
            SecondGantryFilterCategoryID
        };

        /// <summary>
        /// Holds a selection for GS[2]; it is public, and this class only resets it in
        /// ClearSelectedIndexes.
        /// </summary>
        public static int GS2SelectedIndex = 0;

        /// <summary>
        /// Remembered slot for the first scheduled velocity filter, whose GS entry is GS[16] per
        /// GetGSIndex. OnIndexChanged writes it when called from the tuner, and
        /// LoadScheduledFilterStruct reads it when indexByPresentation is set.
        /// </summary>
        private static int GS16SelectedIndex = 0; 
        
        /// <summary>
        /// Remembered slot for the second scheduled velocity filter (GS[17]).
        /// </summary>
        private static int GS17SelectedIndex = 0; 
        
        /// <summary>
        /// Remembered slot for the position scheduled filter (GS[18]).
        /// </summary>
        private static int GS18SelectedIndex = 0;

        /// <summary>
        /// Number of gain-scheduled slots. Each scheduled filter occupies 4 * 63 = 252 consecutive
        /// KG entries, grouped by coefficient: coefficient j (0-based) of slot s (1-based) sits at
        /// start + 63 * j + (s - 1).
        /// </summary>
        public const int SCHEDULED_FILTERS_NUMBER = 63;

        #region Fill filters lists

        /// <summary>
        /// Appends one float item for a single coefficient. The value is read from the drive
        /// parameter named cmd, and the range depends on the filter type and the coefficient
        /// position index (1 to 4). The index given here must therefore match the position used by
        /// GetParamMinValue and GetParamMaxValue. fractionalDigits, upDownFactor and sliderFactor
        /// only affect the editor.
        /// </summary>
        private static void CreatePropItem(string categoryID, string category, string cmd, string displayName,ObservableCollection<IPropItem> filterslist, FilterType filterType, int index, float cycleTime,
            float maxFrequency, int fractionalDigits, double upDownFactor, double sliderFactor, ParametersToolModelBase toolModel)
        {
            // cmd is a full indexed name such as "KV[1]" or "KG[252]", and it also becomes the
            // item's Name, so later writes can find the parameter.
            var paramValue = toolModel.GetBestParamValueAsFloat(cmd);
            // The minimum depends on the drive's connection and firmware, so the same LowPass
            // frequency item can get 0.2 or 1 as its lower bound.
            var prop = new PropItem<float>
            {
                CategoryID = categoryID,
                Category = category,
                DisplayName = displayName,
                Type = EPropertyType.Float,
                MinValue = GetParamMinValue(filterType,index, toolModel.SelectedDrive),
                MaxValue = GetParamMaxValue(filterType, index, cycleTime, maxFrequency),
                SliderFactor = sliderFactor,
                UpDownFactor = upDownFactor,
                FractionalDigits = fractionalDigits,
                AllowSetErrorText = false,
                FixRangeErrorToRangeLimits = true,
                Name = cmd,
                Value = paramValue
            };
            filterslist.Add(prop);
        }

        /// <summary>
        /// Adds type items, in this order, for the four velocity filters and both feedback filters;
        /// SetSchedulingFilters adds the gain-scheduled velocity filters. No coefficient items are
        /// created here, and each type item stays at NoFilter until LoadFilterTypes runs.
        /// </summary>
        public static void SetVelocityFilters(ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel)
        {
            AddFilterType(list, FirstVelocityFilterCategoryID, toolModel);
            AddFilterType(list, SecondVelocityFilterCategoryID, toolModel);
            AddFilterType(list, ThirdVelocityFilterCategoryID, toolModel);
            AddFilterType(list, FourthVelocityFilterCategoryID, toolModel);
            AddFilterType(list, FirstFeedbackFilterCategoryID, toolModel);
            AddFilterType(list, SecondFeedbackFilterCategoryID, toolModel);
        }

        /// <summary>
        /// Type items for the two position filters, whose types IndxByCategoryID places at KV[35]
        /// and KV[40].
        /// </summary>
        public static void SetPositionFilters(ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel)
        {
            AddFilterType(list, FirstPositionFilterCategoryID, toolModel);
            AddFilterType(list, SecondPositionFilterCategoryID, toolModel);
        }

        /// <summary>
        /// Type items for the three gain-scheduled filters; their coefficients are added per slot
        /// through SetSchedulingParameters.
        /// </summary>
        public static void SetSchedulingFilters(ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel)
        {
            AddFilterType(list, FirstGainScheduledFilterCategoryID, toolModel);
            AddFilterType(list, SecondGainScheduledFilterCategoryID, toolModel);
            AddFilterType(list, PositionGainScheduledFilterCategoryID, toolModel);
        }

        /// <summary>
        /// Type items for the gantry filters at KV[85] and KV[90].
        /// </summary>
        public static void SetGantryFilters(ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel)
        {
            AddFilterType(list, FirstGantryFilterCategoryID, toolModel);
            AddFilterType(list, SecondGantryFilterCategoryID, toolModel);
        }

        /// <summary>
        /// Stepper filters share KV[85] and KV[90] with the gantry filters through
        /// IndxByCategoryID, so both sets edit the same drive entries.
        /// </summary>
        public static void SetStepperFilters(ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel)
        {
            AddFilterType(list, FirstStepperFilterCategoryID, toolModel);
            AddFilterType(list, SecondStepperFilterCategoryID, toolModel);
        }

        #endregion

        #region Load anf unload filters list values

        /// <summary>
        /// Extension method that adds the enumeration item choosing a filter's type. Its Name is
        /// the KV parameter holding the type, for example "KV[5]" for the first velocity filter;
        /// LoadFilterTypes reads that parameter through the Name. The value starts at NoFilter.
        /// toolModel must implement IControllerFilters, or the cast throws, and its expand state is
        /// looked up by category ID.
        /// </summary>
        private static void AddFilterType(this ObservableCollection<IPropItem> list, string categotyId, ParametersToolModelBase toolModel)
        {
            list.Add(new PropItem<FilterType>
            {
                CategoryID = categotyId,
                Category = CategoryByCategoryID(categotyId),
                Value = FilterType.NoFilter,
                DisplayName = Resources.FilterType,
                Name = ParamNameByCategoryID(categotyId, toolModel),
                Type = EPropertyType.Enumeration,
                IsParentExpanded = ((IControllerFilters)toolModel).CategoriesExpandState[categotyId]
            });
        }

        /// <summary>
        /// Finds the type items by display name and sets each one from the drive value of the
        /// parameter in its Name. A value outside the integer range from NoFilter to BiquadFilter
        /// is ignored, and the item keeps its current value (NoFilter when AddFilterType has just
        /// created it).
        /// </summary>
        public static void LoadFilterTypes(ObservableCollection<IPropItem> filtersList, ParametersToolModelBase toolModel)
        {
            var filterTypes = filtersList.Where(p => p.DisplayName == Resources.FilterType).ToList();
            foreach (var filterType in filterTypes)
            {
                // get a param index 
                int index = toolModel.GetBestParamValueAsInteger(filterType.Name);
                // This range check keeps any drive value that is not a known enumeration member
                // out of the item.
                if (index >= (int)FilterType.NoFilter && index <= (int)FilterType.BiquadFilter)
                {
                    filterType.SetValue(index);
                }
            }
        }

        /// <summary>
        /// n is the KV index of the filter's type entry, and the coefficients are the four entries
        /// below it. Example: n = 10 (the second velocity filter) gives KV[6], KV[7], KV[8] and
        /// KV[9]. New items are appended to the list; existing ones are not replaced.
        /// </summary>
        public static void SetVelocityPositionParameters(int n, FilterType type, string categoryID, string category, ObservableCollection<IPropItem> filtersList, ParametersToolModelBase toolModel)
        {
            SetFilterParameters("KV", n - 4, n - 3, n - 2, n - 1, type, categoryID, category, filtersList, toolModel);
        }

        /// <summary>
        /// n is the 1-based slot (1 to 63) inside the category's KG block.
        /// </summary>
        public static void SetSchedulingParameters(int n, FilterType type, string categoryID, string category, ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel)
        {
            // Example: first scheduled filter with n = 63 gives 190 + 62 = 252, so the
            // coefficients are KG[252], KG[315], KG[378] and KG[441], the last slot of the
            // 190..441 block.
            int startIndex = GetStartSchedParamIndexByCategory(categoryID) + n - 1;

            SetFilterParameters("KG", startIndex, startIndex + SCHEDULED_FILTERS_NUMBER, startIndex + 2 * SCHEDULED_FILTERS_NUMBER, startIndex + 3 * SCHEDULED_FILTERS_NUMBER, type, categoryID, category, list, toolModel);
        }

        /// <summary>
        /// Appends one float item per coefficient the type uses: two for LowPass, HighPass and
        /// Filter2ndOrder, three for Notch and Band_Pass, four for BiquadFilter, and none for
        /// NoFilter. Unused indexes are ignored. Each item gets the same position number (1 to 4)
        /// as the index argument it uses, and that number drives the range lookup.
        /// </summary>
        private static void SetFilterParameters(string paramName, int index1, int index2, int index3, int index4, FilterType type, string categoryID, string category, ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel)
        {
            string paramPattern = paramName + "[{0}]";

            // Only the gantry categories use the gantry loop's sample time; stepper and all other
            // categories use the velocity loop, which changes the frequency maxima.
            var loop = Loop.Velocity;
            if (categoryID == FirstGantryFilterCategoryID || categoryID == SecondGantryFilterCategoryID)
            {
                loop = Loop.Gantry;
            }
            float maxFrequency;
            // cycleTime sets the LowPass and HighPass frequency maxima, and maxFrequency sets the
            // frequency maxima of the other types.
            float cycleTime = GetCycleTimeForParamRange(toolModel, out maxFrequency, loop);

            switch (type)
            {
                case FilterType.LowPass:

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index1), Resources.CenterFrequency,
                           list, type, 1, cycleTime, maxFrequency, 1, 1.0, 10.0, toolModel);

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index2), Resources.AdditionalPhase,
                   list, type, 2, cycleTime, maxFrequency, 0, 1.0, 10.0, toolModel);
                    break;

                case FilterType.HighPass:

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index1), Resources.CenterFrequency,
                               list, type, 1, cycleTime, maxFrequency, 1, 1.0, 10.0, toolModel);

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index2), Resources.AdditionalPhase,
                                   list, type, 2, cycleTime, maxFrequency, 0, 1.0, 10.0, toolModel);
                    break;

                // Notch and Band_Pass share the same three coefficients, captions and ranges.
                case FilterType.Notch:
                case FilterType.Band_Pass:

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index1), Resources.CenterFrequency,
                               list, type, 1, cycleTime, maxFrequency, 1, 1.0, 10.0, toolModel);

                    // Quality and damping coefficients use two decimals, an up/down step of 0.01
                    // and a slider factor of 0.1, while frequencies use one decimal and steps of 1
                    // and 10.
                    CreatePropItem(categoryID, category, string.Format(paramPattern, index2), Resources.QualityFactor,
                                   list, type, 2, cycleTime, maxFrequency, 2, 0.01, 0.1, toolModel);

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index3), Resources.MaximalAttenuation,
                                  list, type, 3, cycleTime, maxFrequency, 0, 1.0, 10.0, toolModel);
                    break;

                case FilterType.Filter2ndOrder:

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index1), Resources.NaturalFrequency,
                              list, type, 1, cycleTime, maxFrequency, 1, 1.0, 10.0, toolModel);

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index2), Resources.DampingFactor,
                                   list, type, 2, cycleTime, maxFrequency, 2, 0.01, 0.1, toolModel);
                    break;
                case FilterType.BiquadFilter:

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index1), Resources.NumeratorFrequency, list,
                            type, 1, cycleTime, maxFrequency, 1, 1.0, 10.0, toolModel);

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index2), Resources.NumeratorDampingFactor,
                            list, type, 2, cycleTime, maxFrequency, 2, 0.01, 0.1, toolModel);

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index3), Resources.DenominatorFrequency,
                            list, type, 3, cycleTime, maxFrequency, 1, 1.0, 10.0, toolModel);

                    CreatePropItem(categoryID, category, string.Format(paramPattern, index4), Resources.DenominatorDampingFactor,
                            list, type, 4, cycleTime, maxFrequency, 2, 0.01, 0.1, toolModel);
                    break;
                default:
                    break;
            }
        }

        #region Parameters sceintific range methods

        /// <summary>
        /// Gives the lower bound of a coefficient by filter type and 1-based position. Position 1,
        /// a frequency, gets 1 for every type, NoFilter included, except LowPass, which gets 0.2
        /// when there is no drive, the drive is disconnected, or its firmware main version is at
        /// least FiltersLowFrequenciesVersion. Position 4 gets 0.005 for every type. A null type
        /// gives 0.
        /// </summary>
        public static float GetParamMinValue(FilterType? filterType, int index, SingleAxisTargetModel drive)
        {
            if (filterType.HasValue)
            {
                if (index == 1)
                {
                    if (filterType.Value == FilterType.LowPass && (drive == null || !drive.Connected || drive.FirmwareMainVersion >= NotationConventions.FiltersLowFrequenciesVersion))
                    {
                        // Low-pass filter Fc min value scientific range is 1 or 0.2, depend on FW version
                        return 0.2f;
                    }
                    return 1;
                }
                else
                {
                    if (index == 4)
                    {
                        return 0.005f;
                    }
                    // Reached only for positions 2 and 3: Filter2ndOrder 0.3, LowPass -60,
                    // HighPass -90, Notch and Band_Pass 0.1 at position 2 and 0 at position 3,
                    // BiquadFilter 0.005 at position 2 and 1 at position 3. NoFilter and unknown
                    // types give 0.
                    switch (filterType)
                    {
                        case FilterType.NoFilter:
                            break;
                        case FilterType.Filter2ndOrder:
                            return 0.3f;
                        case FilterType.LowPass:
                            return -60;
                        case FilterType.HighPass:
                            return -90;
                        case FilterType.Notch:
                        case FilterType.Band_Pass:
                            return index == 2 ? 0.1f : 0;
                        case FilterType.BiquadFilter:
                            if (index == 2)
                            {
                                return 0.005f;
                            }
                            return 1;
                        default:
                            break;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Gives the upper bound of a coefficient. With no type, the bounds are 5000, 100 or 1000
        /// by position. Frequencies at position 1, and at position 3 for BiquadFilter, use
        /// maxFrequency, except LowPass and HighPass, which derive their bound from the cycle time.
        /// Other positions get 0.95, 60, 90, 10 or 40, or 5, by type. NoFilter and unknown types
        /// give 0.
        /// </summary>
        public static float GetParamMaxValue(FilterType? filterType, int index, float cycleTime, float maxFrequency)
        {
            if (!filterType.HasValue)
            {
                if (index == 1)
                {
                    return 5000;
                }
                else if (index == 2)
                {
                    return 100;
                }
                return 1000;
            }

            switch (filterType)
            {
                case FilterType.NoFilter:
                    break;
                case FilterType.Filter2ndOrder:
                    {
                        if (index == 1)
                        {
                            return maxFrequency;
                        }
                        return 0.95f;
                    }

                case FilterType.LowPass:
                    if (index == 1)
                    {
                            // Not capped by the 3000 limit in GetCycleTimeForParamRange: a 50 µs
                            // cycle gives 0.2 / 0.0001 = 2000, and a 25 µs cycle gives 0.2 /
                            // 0.00005 = 4000.
                            return 0.2f / (2 * cycleTime);
                    }
                    return 60;

                case FilterType.HighPass:
                    if (index == 1)
                    {
                        // HighPass allows a wider band: a 50 µs cycle gives 0.3 / 0.0001 = 3000.
                        return 0.3f / (2 * cycleTime);
                    }
                    return 90;

                case FilterType.Notch:
                case FilterType.Band_Pass:
                    if (index == 1)
                    {
                        return maxFrequency;
                    }
                    return index == 2 ? 10 : 40;

                case FilterType.BiquadFilter:
                    if (index == 1 || index == 3)
                    {
                        return maxFrequency;
                    }
                    return 5;

                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Recomputes only the upper bounds of frequency items from the current cycle time and
        /// frequency limit. For each type item that is not NoFilter, it finds the float item of the
        /// same category whose caption is that type's first frequency caption; for BiquadFilter it
        /// also finds the denominator frequency item. Lower bounds and values are left alone, and a
        /// null list does nothing.
        /// </summary>
        public static void UpdateFilterParametersRange(ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel)
        {
            if (list == null)
            {
                return;
            }

            IEnumerable<IPropItem> filtersTypes = list.Where(p => p is PropItem<FilterType>);
            foreach (var filtersType in filtersTypes)
            {
                var filterType = ((PropItem<FilterType>)filtersType).Value;
                if (filterType == FilterType.NoFilter)
                {
                    continue;
                }

                // Uses the same loop choice as SetFilterParameters, so the recomputed bounds match
                // those given when the items were created.
                Loop loop = Loop.Velocity;
                if (filtersType.CategoryID == FirstGantryFilterCategoryID || filtersType.CategoryID == SecondGantryFilterCategoryID)
                {
                    loop = Loop.Gantry;
                }
                float maxFrequency;
                float cycleTime = GetCycleTimeForParamRange(toolModel, out maxFrequency, loop);

                string displayName = string.Empty;
                switch (filterType)
                {
                    case FilterType.LowPass:
                    case FilterType.HighPass:
                    case FilterType.Notch:
                    case FilterType.Band_Pass:
                        displayName = Resources.CenterFrequency;
                        break;
                    case FilterType.Filter2ndOrder:
                        displayName = Resources.NaturalFrequency;
                        break;
                    case FilterType.BiquadFilter:
                        displayName = Resources.NumeratorFrequency;
                        break;
                    default:
                        break;
                }

                // The match depends on category ID, float type and the captions given in
                // SetFilterParameters. If the coefficient items were never created, nothing is
                // updated for that filter.
                var freqProp = list.FirstOrDefault(p => p.CategoryID == filtersType.CategoryID && p.Type == EPropertyType.Float && p.DisplayName == displayName) as PropItem<float>;

                if (freqProp != null)
                {
                    freqProp.MaxValue = GetParamMaxValue(filterType, 1, cycleTime, maxFrequency);
                }

                if (filterType == FilterType.BiquadFilter)
                {
                    var denFreqProp = list.FirstOrDefault(p => p.CategoryID == filtersType.CategoryID && p.Type == EPropertyType.Float && p.DisplayName == Resources.DenominatorFrequency) as PropItem<float>;
                    if (denFreqProp != null)
                    {
                        denFreqProp.MaxValue = GetParamMaxValue(filterType, 3, cycleTime, maxFrequency);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the loop's cycle time in seconds and outputs the highest allowed filter
        /// frequency: 0.8 of half the sample rate, capped at 3000 unless the tuning wizard setting
        /// CancelFrequencyLimitation is on. Example: 50 µs gives 0.00005 s and 0.8 / 0.0001 = 8000,
        /// which is capped to 3000, while 200 µs gives 0.8 / 0.0004 = 2000, which is kept. The
        /// target is passed as a single-axis model, or as null if it is another kind.
        /// </summary>
        public static float GetCycleTimeForParamRange(ParametersToolModelBase toolModel, out float maxFrequency, Loop loop = Loop.Velocity)
        {
            // GetSampleTime gives whole microseconds, converted here to seconds.
            var sampleTime = TunerParamsModel.GetSampleTime(loop, toolModel.SelectedTarget as SingleAxisTargetModel);
            var cycleTime = sampleTime * 1E-06f;
            maxFrequency = 0.8f / (2 * cycleTime);

            var canceloperation = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CancelFrequencyLimitation;
            // The cap applies to every caller, including UpdateFilterParametersRange, so changing
            // the setting only affects items once their bounds are recomputed.
            if (maxFrequency > 3000 && !canceloperation)
            {
                maxFrequency = 3000;
            }
            return cycleTime;
        }

        #endregion

        #endregion

        #region Scheduled filters

        /// <summary>
        /// First KG index of each scheduled filter's 252-entry block: 190, 442 and 694. Unknown IDs
        /// fall back to 190, the first block.
        /// </summary>
        public static int GetStartSchedParamIndexByCategory(string categoryId)
        {
            switch (categoryId)
            {
                case FirstGainScheduledFilterCategoryID:
                    return 190;
                case SecondGainScheduledFilterCategoryID:
                    return 190 + SCHEDULED_FILTERS_NUMBER * 4;
                case PositionGainScheduledFilterCategoryID:
                    return 190 + 2 * SCHEDULED_FILTERS_NUMBER * 4;
                default:
                    break;
            }

            return 190;
        }

        /// <summary>
        /// Maps a changed drive parameter to the KV index of the filter type it belongs to, or to 0
        /// when it belongs to none. For KV, a coefficient index rounds up to the next multiple of
        /// 5, so 7 gives 10; an index that is already a multiple of 5 is a type entry and gives 0.
        /// For GS, only 16, 17 and 18 map, through their category.
        /// </summary>
        public static int GetKvIndexToUpdateByChangedParam(string paramName, int index, ParametersToolModelBase toolModel)
        {
            if (paramName == "KV")
            {
                if (index % 5 > 0)
                {
                    return index - index % 5 + 5;
                }
            }
            else if (paramName == "KG")
            {
                // KG entries below 190 belong to no scheduled filter and give 0.
                if (index < 190)
                {
                    return 0;
                }
                else if (index < (190 + 252))
                {
                    return IndxByCategoryID(FirstGainScheduledFilterCategoryID, toolModel.SelectedDrive);
                }
                else if (index < (190 + 2 * 252))
                {
                    return IndxByCategoryID(SecondGainScheduledFilterCategoryID, toolModel.SelectedDrive);
                }
                else
                {
                    // Every KG index from 694 upward, even past the end of that block, maps to the
                    // position scheduled filter.
                    return IndxByCategoryID(PositionGainScheduledFilterCategoryID, toolModel.SelectedDrive);
                }
            }
            else if (paramName == "GS")
            {
                string catedoryId = CategoryIDByGSIndex(index);
                if (!string.IsNullOrEmpty(catedoryId))
                {
                    return IndxByCategoryID(catedoryId, toolModel.SelectedDrive);
                }
            }

            return 0;
        }

        #region Scheduling index list

        /// <summary>
        /// Four fixed choices. Value 0 is the automatic entry, whose caption differs on the
        /// verification page; 61 and 62 are fixed slot numbers. InMotion uses 63, the last slot,
        /// which is also where OnIndexChanged sends the value 0.
        /// </summary>
        private static void Fill3ValList(BetterObservableCollection<ListItemModel> list, bool isVerificationPage)
        {
            list.Add(new ListItemModel { Value = 0, DisplayName = isVerificationPage ? Resources.Automatic : Resources.AutoFill });
            list.Add(new ListItemModel { Value = 61, DisplayName = Resources.StandStill });
            list.Add(new ListItemModel { Value = 62, DisplayName = Resources.Settling });
            list.Add(new ListItemModel { Value = SCHEDULED_FILTERS_NUMBER, DisplayName = Resources.InMotion });
        }

        /// <summary>
        /// Slot choices 1 through 63, each value equal to its slot number.
        /// </summary>
        private static void Fill63ValList(BetterObservableCollection<ListItemModel> list)
        {
            for (int i = 1; i <= SCHEDULED_FILTERS_NUMBER; i++)
            {
                // Gain Scheduled Index X
                list.Add(new ListItemModel { Value = i, DisplayName = string.Format("{0} {1}", Resources.GSIndex, i) });
            }
        }

        /// <summary>
        /// These lists are filled once on first use and then shared: every item given one of them
        /// holds the same collection instance, so a change to a list shows in all of those items.
        /// </summary>
        private static readonly BetterObservableCollection<ListItemModel> sched3ValList = new BetterObservableCollection<ListItemModel>();
        private static readonly BetterObservableCollection<ListItemModel> sched3ForVerificaionValList = new BetterObservableCollection<ListItemModel>();

        /// <summary>
        /// Picks the verification or editing variant; the Count == 0 check fills each variant only
        /// on its first use.
        /// </summary>
        private static BetterObservableCollection<ListItemModel> GetSched3ValList(bool isVerificationPage)
        {
            if (isVerificationPage)
            {
                if (sched3ForVerificaionValList.Count == 0)
                { //Automatic;StandStill;Settling;InMotion
                    Fill3ValList(sched3ForVerificaionValList, isVerificationPage);
                }
                return sched3ForVerificaionValList;
            }
            else
            {
                if (sched3ValList.Count == 0)
                {  //AutoFill;StandStill;Settling;InMotion
                    Fill3ValList(sched3ValList, isVerificationPage);
                }
                return sched3ValList;
            }
        }

        private static readonly BetterObservableCollection<ListItemModel> sched63ValList = new BetterObservableCollection<ListItemModel>();
        /// <summary>
        /// The manual choice list holds only slots 1 to 63, with no automatic entry.
        /// </summary>
        private static BetterObservableCollection<ListItemModel> GetSched63ValList()
        {
            if (sched63ValList.Count == 0)
            {   //1,2,3,4 .....
                Fill63ValList(sched63ValList);
            }
            return sched63ValList;
        }

        private static readonly BetterObservableCollection<ListItemModel> sched64ValList = new BetterObservableCollection<ListItemModel>();
        private static readonly BetterObservableCollection<ListItemModel> sched64ForVerificaionValList = new BetterObservableCollection<ListItemModel>();
        /// <summary>
        /// 64 entries: the automatic entry with value 0, followed by slots 1 to 63.
        /// </summary>
        private static BetterObservableCollection<ListItemModel> GetSched64ValList(bool isVerificationPage)
        {
            if (isVerificationPage)
            {
                if (sched64ForVerificaionValList.Count == 0)
                {// Automatic;1,2,3,4 .....
                    sched64ForVerificaionValList.Add(new ListItemModel { Value = 0, DisplayName = Resources.Automatic });
                    Fill63ValList(sched64ForVerificaionValList);
                }
                return sched64ForVerificaionValList;
            }
            else
            {
                if (sched64ValList.Count == 0)
                {  //AutoFill;1,2,3,4 .....
                    sched64ValList.Add(new ListItemModel { Value = 0, DisplayName = Resources.AutoFill });
                    Fill63ValList(sched64ValList);
                }
                return sched64ValList;
            }
        }

        #endregion

        /// <summary>
        /// Gives the category's slot-index item the choice list that matches the scheduling method,
        /// and creates the item if it is missing. BestSettling gets the four fixed choices, Manual
        /// gets slots 1 to 63, and the speed, position and PDO methods get the automatic entry plus
        /// 1 to 63. Off and other methods get an empty list. The new item is returned only when one
        /// was created; updating an existing item returns null.
        /// </summary>
        public static IPropItem SetIndexesList(string category, string cathegoryID, string name, VelocityDesignScheduling scheduling, ObservableCollection<IPropItem> schedulingFiltersList, bool isVerificationPage, int gsVal)
        {
            PropItem<ListItemModel> indexProp = null;
            // Stays a new empty list for Off and unknown methods, so the item ends up with no
            // choices.
            BetterObservableCollection<ListItemModel> _independentIndexesList = new BetterObservableCollection<ListItemModel>();

            switch (scheduling)
            {
                case VelocityDesignScheduling.BestSettling:
                    _independentIndexesList = GetSched3ValList(isVerificationPage);
                    break;
                case VelocityDesignScheduling.Manual:
                    _independentIndexesList = GetSched63ValList();
                    break;
                case VelocityDesignScheduling.BySpeed:
                case VelocityDesignScheduling.ByPosition:
                case VelocityDesignScheduling.ByPDOLowBits:
                case VelocityDesignScheduling.ByPDOHighBits:
                    _independentIndexesList = GetSched64ValList(isVerificationPage);
                    break;
                default:
                    break;
            }

            // The existing item is found by the fixed property name and the display category, not
            // by category ID.
            var prop = schedulingFiltersList.Where(pp =>
                    string.Equals(pp.Name, Resources.GSIndexPropName) &&
                    string.Equals(pp.Category, category) &&
                    pp is PropItem<ListItemModel>).FirstOrDefault() as PropItem<ListItemModel>;

            if (prop != null)
            {
                prop.ValuesList = _independentIndexesList;

                if (prop.ValuesList != null && prop.ValuesList.Count > 0)
                {
                    // When the current value is the first entry, the category's coefficient items
                    // become read-only on the verification page and editable elsewhere.
                    if (prop.Value == prop.ValuesList[0])
                    {
                        schedulingFiltersList.ToList().Where(p => p.CategoryID == prop.CategoryID && p.Type == EPropertyType.Float).ToList().ForEach(p => { p.IsReadOnly = isVerificationPage; });
                    }
                    else if (scheduling == VelocityDesignScheduling.Manual && gsVal > 1 && gsVal < 64)
                    {
                        prop.SetValue(prop.ValuesList.First(p => (int)p.Value == gsVal));
                    }
                    else
                    {
                        // Any other case resets the value to the first entry, which is the
                        // automatic entry or slot 1.
                        prop.Value = prop.ValuesList[0];
                    }
                }
            }
            else
            {
                // A newly created item has no value yet; it is added to the list and returned so
                // the caller can set it.
                indexProp = new PropItem<ListItemModel>
                {
                    Category = category,
                    CategoryID = cathegoryID,
                    DisplayName = Resources.GSIndex,
                    Name = Resources.GSIndexPropName,
                    Type = EPropertyType.ListItem,
                    ValuesList = _independentIndexesList
                };
                schedulingFiltersList.Add(indexProp);
            }

            return indexProp;
        }

        /// <summary>
        /// Handles a new slot choice: finds the type item in the same display category, records the
        /// slot for LoadScheduledFilterStruct when isFromTuner is set, then appends coefficient
        /// items for that slot. Nothing happens when there is no type item or no selection.
        /// </summary>
        public static void OnIndexChanged(PropItem<ListItemModel> indexProp, ObservableCollection<IPropItem> list, ParametersToolModelBase toolModel, bool isFromTuner)
        {
            var filterProp = list.Where(prop => string.Equals(prop.Category, indexProp.Category) && prop is PropItem<FilterType>)
               .FirstOrDefault() as PropItem<FilterType>;

            if (filterProp == null)
            {
                return;
            }

            if (indexProp.Value == null)
            {
                return;
            }

            int selectedIndex;
            // The choice is converted through its text; a value that does not parse leaves 0 and
            // is treated like the automatic entry.
            int.TryParse(indexProp.Value.Value.ToString(), out selectedIndex);
            if (isFromTuner)
            {
                // The recorded value keeps 0 for automatic; only the local copy is changed to 63
                // below.
                SetSelectedIndexByCategory(indexProp.CategoryID, selectedIndex);
            }

            // Automatic and unparsable choices both read the last slot, 63.
            if (selectedIndex == 0)
            {
                selectedIndex = SCHEDULED_FILTERS_NUMBER;
            }

            SetSchedulingParameters(selectedIndex, filterProp.Value, indexProp.CategoryID, indexProp.Category, list, toolModel);
        }

        /// <summary>
        /// Number of coefficients a filter type uses. It bounds the KG copy loops and matches the
        /// number of items SetFilterParameters creates.
        /// </summary>
        public static int GetParamsCount(FilterType filterType)
        {
            switch (filterType)
            {
                case FilterType.NoFilter:
                    return 0;
                case FilterType.Filter2ndOrder:
                case FilterType.LowPass:
                case FilterType.HighPass:
                    return 2;
                case FilterType.Notch:
                case FilterType.Band_Pass:
                    return 3;
                case FilterType.BiquadFilter:
                    return 4;
                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Decodes a GS value: 64 to 68 are the by-speed, by-position, best-settling and two PDO
        /// methods, and 1 to 63 mean manual with that slot. Any other value, such as 0, a negative
        /// number or one above 68, means Off.
        /// </summary>
        public static VelocityDesignScheduling GetSchedulingMethod(int gsVal)
        {
            switch (gsVal)
            {
                case 64:
                    return VelocityDesignScheduling.BySpeed;
                case 65:
                    return VelocityDesignScheduling.ByPosition;
                case 66:
                    return VelocityDesignScheduling.BestSettling;
                case 67:
                    return VelocityDesignScheduling.ByPDOLowBits;
                case 68:
                    return VelocityDesignScheduling.ByPDOHighBits;

                default:
                    if (gsVal > 0 && gsVal < 64)
                    {
                        return VelocityDesignScheduling.Manual;
                    }
                    break;
            }
            return VelocityDesignScheduling.Off;
        }

        /// <summary>
        /// Inverse of GetSchedulingMethod. Manual encodes the slot taken from the second
        /// selection's Index, and uses 1 when that index is 0 or negative; Off and unknown methods
        /// give 0.
        /// </summary>
        public static int GetGSBySelectedScheduling(VelocityDesignScheduling selectedScheduling, ComboBoxItem SelectedScheduling2)
        {
            switch (selectedScheduling)
            {
                case VelocityDesignScheduling.BySpeed:
                    return 64;
                case VelocityDesignScheduling.ByPosition:
                    return 65;
                case VelocityDesignScheduling.BestSettling:
                    return 66; 
                case VelocityDesignScheduling.ByPDOLowBits:
                    return 67; 
                case VelocityDesignScheduling.ByPDOHighBits:
                    return 68;
                case VelocityDesignScheduling.Manual:
                    return SelectedScheduling2.Index > 0 ? SelectedScheduling2.Index : 1;
                case VelocityDesignScheduling.Off:
                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Reads GS[16], GS[17] or GS[18] for the scheduled categories. Other categories return 0
        /// without reading anything, which GetSchedulingMethod decodes as Off.
        /// </summary>
        public static int GetGSValue(string categoryID, IDriveParametersModel parametersModel)
        {
            int val = 0;

            int index = GetGSIndex(categoryID);
            if (index != -1)
            {
                val = parametersModel.GetBestParamValueAsInteger(string.Format("GS[{0}]", index));
            }

            return val;
        }

        /// <summary>
        /// GS entry of each scheduled filter; -1 marks a category that has none.
        /// </summary>
        public static int GetGSIndex(string categoryID)
        {
            switch (categoryID)
            {
                case FirstGainScheduledFilterCategoryID:
                    return 16;
                case SecondGainScheduledFilterCategoryID:
                    return 17;
                case PositionGainScheduledFilterCategoryID:
                    return 18;
                default:
                    break;
            }

            return -1;
        }

        /// <summary>
        /// Inverse of GetGSIndex, returning null for any other GS index.
        /// </summary>
        public static string CategoryIDByGSIndex(int index)
        {
            switch (index)
            {
                case 16:
                    return FirstGainScheduledFilterCategoryID;
                case 17:
                    return SecondGainScheduledFilterCategoryID;
                case 18:
                    return PositionGainScheduledFilterCategoryID;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Reads the filter type from the category's KV type entry, for example KV[25] for the
        /// first scheduled velocity filter, and copies all 63 slots. An unmapped category, whose
        /// index is 0, leaves the array untouched.
        /// </summary>
        public static void CopyFiltersToFilterStructArray(FilterStruct[] filterStruct,string categoryID, IDriveParametersModel toolModel)
        {
            int index = IndxByCategoryID(categoryID, toolModel.SelectedDrive);
            if (index > 0)
            {
                FilterType filterType = (FilterType)toolModel.GetBestParamValueAsInteger("KV[" + index + "]");
                CopyFiltersToFilterStructArray(filterStruct, categoryID, filterType, toolModel);
            }
        }

        /// <summary>
        /// Sets the given type on the first 63 elements and fills each slot's coefficients from KG.
        /// Entries past the type's coefficient count are set to 0. Example: first scheduled Notch
        /// at i = 0 reads KG[190], KG[253] and KG[316], then sets the fourth entry to 0. A missing
        /// Params array gets four entries, and a longer existing array is also filled. The array
        /// needs at least 63 elements.
        /// </summary>
        public static void CopyFiltersToFilterStructArray(FilterStruct[] filterStruct, string categoryId, FilterType filterType, IDriveParametersModel toolModel)
        {
            int startIndex = GetStartSchedParamIndexByCategory(categoryId);
            int paramsNumber = GetParamsCount(filterType);

            for (int i = 0; i < SCHEDULED_FILTERS_NUMBER; i++)
            {
                filterStruct[i].Type = (int)filterType;

                if (filterStruct[i].Params == null)
                {
                    filterStruct[i].Params = new double[4];
                }

                for (int j = 0; j < filterStruct[i].Params.Length; j++)
                {
                    if (paramsNumber > j)
                    {
                        // Coefficient j of element i sits at start + 63 * j + i, the same layout
                        // that SetSchedulingParameters and the write-back methods use.
                        string param = string.Format("KG[{0}]", (startIndex + SCHEDULED_FILTERS_NUMBER * j + i));
                        var paramValue = toolModel.GetBestParamValueAsDouble(param);
                        filterStruct[i].Params[j] = paramValue;
                    }
                    else
                    {
                        filterStruct[i].Params[j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the coefficients back to KG in the same layout, converted to float, covering only
        /// the type's coefficient count for each slot. The type itself is not written here.
        /// </summary>
        public static void CopyFilterStructArrayToDrive(FilterStruct[] filterClass, string categoryId, FilterType filterType, ParametersToolModelBase toolModel)
        {
            int startIndex = GetStartSchedParamIndexByCategory(categoryId);
            int paramsNumber = GetParamsCount(filterType);
            for (int k = 0; k < SCHEDULED_FILTERS_NUMBER; k++)
            {
                for (int j = 0; j < paramsNumber; j++)
                {
                    float coefficient;
                    if (paramsNumber > j)
                    {
                        coefficient = Convert.ToSingle(filterClass[k].Params[j]);
                    }
                    else
                    {
                        coefficient = 0;
                    }

                    // With a TunerToolModel the update goes through its current tuner page; any
                    // other tool model is updated directly.
                    string param = string.Format("KG[{0}]", (startIndex + SCHEDULED_FILTERS_NUMBER * j + k));
                    if (toolModel is TunerToolModel)
                    {
                        (toolModel as TunerToolModel).CurrentTunerPage.SafelyUpdateParamByFullName(param, coefficient);
                    }
                    else
                    {
                        toolModel.SafelyUpdateParamByFullName(param, coefficient);
                    }
                }
            }
        }

        /// <summary>
        /// Same as the FilterStruct overload, but for FilterClass elements; it delegates to
        /// CopyFiltersToFilterClassArray.
        /// </summary>
        public static void CopyFiltersToFilterStructArray(FilterClass[] filterClass, string categoryID, ParametersToolModelBase toolModel)
        {
            int index = IndxByCategoryID(categoryID, toolModel.SelectedDrive);
            if (index > 0)
            {
                var filterType = (FilterType)toolModel.GetBestParamValueAsInteger("KV[" + index + "]");
                CopyFiltersToFilterClassArray(filterClass, categoryID, filterType, toolModel);
            }
        }

        /// <summary>
        /// Works like the FilterStruct version, but it also creates missing elements. An element
        /// that has NoFilter and no Params keeps Params null. An element that has NoFilter and an
        /// existing Params array gets all entries set to 0, because its coefficient count is 0.
        /// </summary>
        public static void CopyFiltersToFilterClassArray(FilterClass[] filterClass, string categoryId, FilterType filterType, ParametersToolModelBase toolModel)
        {
            int startIndex = GetStartSchedParamIndexByCategory(categoryId);
            int paramsNumber = GetParamsCount(filterType);

            for (int i = 0; i < SCHEDULED_FILTERS_NUMBER; i++)
            {
                if (filterClass[i] == null)
                {
                    filterClass[i] = new FilterClass();
                }

                filterClass[i].Type = filterType;

                if (filterType != FilterType.NoFilter && filterClass[i].Params == null)
                {
                    filterClass[i].Params = new double[4];
                }

                if (filterClass[i].Params != null)
                {
                    for (int j = 0; j < filterClass[i].Params.Length; j++)
                    {
                        if (paramsNumber > j)
                        {
                            string param = string.Format("KG[{0}]", (startIndex + SCHEDULED_FILTERS_NUMBER * j + i));
                            var paramValue = toolModel.GetBestParamValueAsDouble(param);
                            filterClass[i].Params[j] = paramValue;
                        }
                        else
                        {
                            filterClass[i].Params[j] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same write-back as CopyFilterStructArrayToDrive, for FilterClass elements. When the type
        /// uses coefficients, each of the 63 elements needs a Params array holding at least that
        /// many entries.
        /// </summary>
        public static void CopyFilterClassArrayToDrive(FilterClass[] filterClass, string categoryId, FilterType filterType, ParametersToolModelBase toolModel)
        {
            int startIndex = GetStartSchedParamIndexByCategory(categoryId);
            int paramsNumber = GetParamsCount(filterType);      
            for (int k = 0; k < SCHEDULED_FILTERS_NUMBER; k++)
            {              
                for (int j = 0; j < paramsNumber; j++)
                {
                    float coefficient;
                    if (paramsNumber > j)
                    {
                        coefficient = Convert.ToSingle(filterClass[k].Params[j]);
                    }
                    else
                    {
                        coefficient = 0;
                    }

                    string param = string.Format("KG[{0}]", (startIndex + SCHEDULED_FILTERS_NUMBER * j + k));
                    if (toolModel is TunerToolModel)
                    {
                        (toolModel as TunerToolModel).CurrentTunerPage.SafelyUpdateParamByFullName(param, coefficient);
                    }
                    else
                    {
                        toolModel.SafelyUpdateParamByFullName(param, coefficient);
                    }
                }
            }
        }

        #endregion

        #region Filters indexes

        /// <summary>
        /// KV index of each category's type entry; the coefficients sit in the four entries below
        /// it. The values are multiples of 5 from 5 to 60, plus 85 and 90, which the gantry and
        /// stepper pairs share. Unknown IDs give 0, which callers read as no filter.
        /// </summary>
        public static int IndxByCategoryID(string categoryID, SingleAxisTargetModel selectedTarget)
        {
            switch (categoryID)
            {
                case FirstVelocityFilterCategoryID:
                    return 5;
                case SecondVelocityFilterCategoryID:
                    return 10;
                case ThirdVelocityFilterCategoryID:
                    return 15;
                case FourthVelocityFilterCategoryID:
                    return 20;
                case FirstGainScheduledFilterCategoryID:
                    return 25;
                case SecondGainScheduledFilterCategoryID:
                    return 30;
                case FirstPositionFilterCategoryID:
                    return 35;
                case SecondPositionFilterCategoryID:
                    return 40;
                case PositionGainScheduledFilterCategoryID:
                    // The position scheduled filter's type sits at KV[50] when the drive's
                    // firmware main version is known and at most GantrySineSweepEnabled.
                    // Otherwise, including when there is no drive or the version is unknown, it
                    // sits at KV[45].
                    if (selectedTarget != null && selectedTarget.FirmwareMainVersion != null && selectedTarget.FirmwareMainVersion <= NotationConventions.GantrySineSweepEnabled)
                    {
                        return 50;
                    }
                    return 45;
                case FirstFeedbackFilterCategoryID:
                    return 55;
                case SecondFeedbackFilterCategoryID:
                    return 60;
                case FirstGantryFilterCategoryID:
                case FirstStepperFilterCategoryID:
                    return 85;
                case SecondGantryFilterCategoryID:
                case SecondStepperFilterCategoryID:
                    return 90;
                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Inverse lookup: any KV index rounds up to its group's type index, so 42 gives 45 while
        /// 40 stays 40, and coefficient indexes resolve too. Both 45 and 50 give the position
        /// scheduled filter, and 85 and 90 give the gantry IDs, never the stepper IDs. Index 0 and
        /// unmapped groups give null.
        /// </summary>
        public static string CategoryIDByIndex(int index)
        {
            int selectedIndex = (index % 5) == 0 ? index : (index - index % 5 + 5);

            switch (selectedIndex)
            {
                case 5:
                    return FirstVelocityFilterCategoryID;
                case 10:
                    return SecondVelocityFilterCategoryID;
                case 15:
                    return ThirdVelocityFilterCategoryID;
                case 20:
                    return FourthVelocityFilterCategoryID;
                case 25:
                    return FirstGainScheduledFilterCategoryID;
                case 30:
                    return SecondGainScheduledFilterCategoryID;
                case 35:
                    return FirstPositionFilterCategoryID;
                case 40:
                    return SecondPositionFilterCategoryID;
                case 45:
                case 50:
                    return PositionGainScheduledFilterCategoryID;
                case 55:
                    return FirstFeedbackFilterCategoryID;
                case 60:
                    return SecondFeedbackFilterCategoryID;
                case 85:
                    return FirstGantryFilterCategoryID;
                case 90:
                    return SecondGantryFilterCategoryID;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Builds the type parameter name, for example "KV[35]" for the first position filter; an
        /// unknown category gives "KV[0]".
        /// </summary>
        public static string ParamNameByCategoryID(string categoryID, IDriveParametersModel toolModel)
        {

            return "KV[" + IndxByCategoryID(categoryID, toolModel.SelectedDrive) + "]";

        }

        /// <summary>
        /// Display caption for each category. Gantry and stepper filters share the first and second
        /// captions with the velocity and position filters, so captions are not unique to one
        /// category. Unknown IDs give an empty string.
        /// </summary>
        public static string CategoryByCategoryID(string categoryID)
        {
            switch (categoryID)
            {
                case FirstVelocityFilterCategoryID:
                case FirstPositionFilterCategoryID:
                case FirstGantryFilterCategoryID:
                case FirstStepperFilterCategoryID:
                    return Resources.FilterCathegoryFirst;
                case SecondVelocityFilterCategoryID:
                case SecondPositionFilterCategoryID:
                case SecondGantryFilterCategoryID:
                case SecondStepperFilterCategoryID:
                    return Resources.FilterCathegorySecond;
                case ThirdVelocityFilterCategoryID:
                    return Resources.FilterCathegoryThird;
                case FourthVelocityFilterCategoryID:
                    return Resources.FilterCathegoryFourth;
                case FirstGainScheduledFilterCategoryID:
                    return Resources.FilterCathegoryFirstScheduled;
                case SecondGainScheduledFilterCategoryID:
                    return Resources.FilterCathegorySecondScheduled;
                case PositionGainScheduledFilterCategoryID:
                    return Resources.FilterCathegoryPositionGain;
                case FirstFeedbackFilterCategoryID:
                    return Resources.FilterCathegoryFirstFeedback;
                case SecondFeedbackFilterCategoryID:
                    return Resources.FilterCathegorySecondFeedback;
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the slot recorded by SetSelectedIndexByCategory, or 0 (automatic) for other
        /// categories and before any selection has been made.
        /// </summary>
        public static int GetSelectedIndexByCategory(string categoryID)
        {
            switch (categoryID)
            {
                case FirstGainScheduledFilterCategoryID:
                    return GS16SelectedIndex;
                case SecondGainScheduledFilterCategoryID:
                    return GS17SelectedIndex;
                case PositionGainScheduledFilterCategoryID:
                    return GS18SelectedIndex;
                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Categories without a scheduled filter are ignored.
        /// </summary>
        public static void SetSelectedIndexByCategory(string categoryID, int selectedIndex)
        {
            switch (categoryID)
            {
                case FirstGainScheduledFilterCategoryID:
                    GS16SelectedIndex = selectedIndex;
                    break;
                case SecondGainScheduledFilterCategoryID:
                    GS17SelectedIndex = selectedIndex;
                    break;
                case PositionGainScheduledFilterCategoryID:
                    GS18SelectedIndex = selectedIndex;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets every remembered selection, GS2SelectedIndex included, back to automatic.
        /// </summary>
        public static void ClearSelectedIndexes()
        {
            GS2SelectedIndex = 0;
            GS16SelectedIndex = 0;
            GS17SelectedIndex = 0;
            GS18SelectedIndex = 0;
        }

        #endregion

        #region Filters struct array

        /// <summary>
        /// Loads a plain filter from KV. The type comes from the category's entry, and for a
        /// non-zero type all four entries below it are read, whatever number the type uses.
        /// Example: the first velocity filter reads its type from KV[5] and its coefficients from
        /// KV[1] to KV[4]. For type 0 or an unknown category, the existing Params are left
        /// unchanged.
        /// </summary>
        public static void LoadAdvancedFilterStruct(FilterClass filter, string categoryID, IDriveParametersModel parametersModel)
        {
            int index = IndxByCategoryID(categoryID, parametersModel.SelectedDrive);
            if (index > 0)
            {
                int filterTypeKV = parametersModel.GetBestParamValueAsInteger("KV[" + index + "]");
                filter.Type = (FilterType)filterTypeKV;

                if (filterTypeKV != 0)
                {
                    if (filter.Params == null)
                    {
                        filter.Params = new double[4];
                    }

                    filter.Params[0] = parametersModel.GetBestParamValueAsDouble("KV[" + (index - 4) + "]");
                    filter.Params[1] = parametersModel.GetBestParamValueAsDouble("KV[" + (index - 3) + "]");
                    filter.Params[2] = parametersModel.GetBestParamValueAsDouble("KV[" + (index - 2) + "]");
                    filter.Params[3] = parametersModel.GetBestParamValueAsDouble("KV[" + (index - 1) + "]");
                }
            }
        }

        /// <summary>
        /// Loads one slot of a scheduled filter from KG. Params is allocated before any check, so
        /// even with type 0 the filter ends up with a four-entry array.
        /// </summary>
        public static void LoadScheduledFilterStruct(FilterClass filter, string categoryID, IDriveParametersModel parametersModel, bool indexByPresentation = false)
        {
            if (filter.Params == null)
            {
                filter.Params = new double[4];
            }

            int index = IndxByCategoryID(categoryID, parametersModel.SelectedDrive);
            if (index > 0)
            {
                int filterTypeKV = parametersModel.GetBestParamValueAsInteger("KV[" + index + "]");
                filter.Type = (FilterType)filterTypeKV;

                if (filterTypeKV != 0)
                {
                    int startIndex = GetStartSchedParamIndexByCategory(categoryID);
                    int gsVal = GetGSValue(categoryID, parametersModel);
                    VelocityDesignScheduling schMethod = GetSchedulingMethod(gsVal);
                    // The slot is the GS value under manual scheduling, otherwise the remembered
                    // selection when indexByPresentation is set, otherwise 63. Example: first
                    // scheduled filter with GS[16] = 5 reads KG[194], KG[257], KG[320] and
                    // KG[383].
                    int selectedIndex = SCHEDULED_FILTERS_NUMBER;
                    if (schMethod == VelocityDesignScheduling.Manual)
                    {
                        selectedIndex = gsVal;
                    }
                    else if (indexByPresentation)
                    {
                        selectedIndex = GetSelectedIndexByCategory(categoryID);
                    }

                    // A remembered 0 (automatic) reads the last slot, matching OnIndexChanged.
                    if (selectedIndex == 0)
                    {
                        selectedIndex = SCHEDULED_FILTERS_NUMBER;
                    }

                    filter.Params[0] = parametersModel.GetBestParamValueAsDouble("KG[" + (startIndex + selectedIndex - 1) + "]");
                    filter.Params[1] = parametersModel.GetBestParamValueAsDouble("KG[" + (startIndex + (selectedIndex - 1) + SCHEDULED_FILTERS_NUMBER) + "]");
                    filter.Params[2] = parametersModel.GetBestParamValueAsDouble("KG[" + (startIndex + (selectedIndex - 1) + 2 * SCHEDULED_FILTERS_NUMBER) + "]");
                    filter.Params[3] = parametersModel.GetBestParamValueAsDouble("KG[" + (startIndex + (selectedIndex - 1) + 3 * SCHEDULED_FILTERS_NUMBER) + "]");
                }
            }
        }

        /// <summary>
        /// Writes a plain filter back to KV. For a non-zero type, the four coefficient entries are
        /// written first and the type entry last; for type 0, only the type entry is written. A
        /// non-zero type needs Params to hold four values.
        /// </summary>
        public static void SaveFilterStruct(FilterClass filter, string categoryID, ParametersToolModelBase toolModel)
        {
            int index = IndxByCategoryID(categoryID, toolModel.SelectedDrive);
            if (index > 0)
            {
                if ((int)filter.Type > 0)
                {
                    toolModel.SafelyUpdateParamByFullName("KV[" + (index - 4) + "]", filter.Params[0]);
                    toolModel.SafelyUpdateParamByFullName("KV[" + (index - 3) + "]", filter.Params[1]);
                    toolModel.SafelyUpdateParamByFullName("KV[" + (index - 2) + "]", filter.Params[2]);
                    toolModel.SafelyUpdateParamByFullName("KV[" + (index - 1) + "]", filter.Params[3]);
                }

                toolModel.SafelyUpdateParamByFullName("KV[" + index + "]", (int)filter.Type);
            }
        }

        #endregion

        #region Controllers update

        /// <summary>
        /// Loads each velocity controller filter slot in VelocityControllerCategoryIDs order. The
        /// two scheduled velocity filters read their slot from KG (the last slot unless scheduling
        /// is manual), and the rest read from KV. Filters must hold at least eight elements.
        /// </summary>
        private static void UpdateVelControllerFilters(VelocityControllerClass controller, IDriveParametersModel parametersModel)
        {
            string category = null;
            for (int i = 0; i < VelocityControllerCategoryIDs.Length; i++)
            {
                category = VelocityControllerCategoryIDs[i];
                if (category == FirstGainScheduledFilterCategoryID || category == SecondGainScheduledFilterCategoryID)
                {
                    LoadScheduledFilterStruct(controller.Filters[i], category, parametersModel);
                }
                else
                {
                    LoadAdvancedFilterStruct(controller.Filters[i], category, parametersModel);
                }
            }
        }

        /// <summary>
        /// Loads in PositionControllerCategoryIDs order; Filters must hold at least three elements,
        /// and the third comes from KG.
        /// </summary>
        private static void UpdatePosControllerFilters(PositionControllerClass controller, IDriveParametersModel parametersModel)
        {
            string category = null;
            for (int i = 0; i < PositionControllerCategoryIDs.Length; i++)
            {
                category = PositionControllerCategoryIDs[i];
                if (category == PositionGainScheduledFilterCategoryID)
                {
                    LoadScheduledFilterStruct(controller.Filters[i], category, parametersModel);
                }
                else
                {
                    LoadAdvancedFilterStruct(controller.Filters[i], category, parametersModel);
                }
            }
        }

        /// <summary>
        /// Only the two gantry categories are loaded, so Filters needs at least two elements.
        /// </summary>
        private static void UpdateGantryControllerFilters(VelocityControllerClass controller, IDriveParametersModel parametersModel)
        {
            string category = null;
            for (int i = 0; i < GantryCategoryIDs.Length; i++)
            {
                category = GantryCategoryIDs[i];
                LoadAdvancedFilterStruct(controller.Filters[i], category, parametersModel);
            }
        }

        /// <summary>
        /// Fills the velocity controller from the drive: gains from KP[2] and KI[2], the filters,
        /// scheduled Ki from KG[1..63], scheduled Kp from KG[64..126], and the scheduling value
        /// from GS[2].
        /// </summary>
        public static void UpdateVelocityController(VelocityControllerClass velController, IDriveParametersModel parametersModel)
        {
            velController.SampleTime = TunerParamsModel.GetSampleTime(Loop.Velocity, parametersModel.SelectedDrive);
            velController.Kp = parametersModel.GetBestParamValueAsDouble("KP[2]");
            velController.Ki = parametersModel.GetBestParamValueAsDouble("KI[2]");
            UpdateVelControllerFilters(velController, parametersModel);
            for (int i = 0; i < SCHEDULED_FILTERS_NUMBER; i++)
            {
                // Slot i + 1 maps to KG[i + 1] for Ki and to 63 entries further for Kp. With the
                // position gains at KG[127..189], these blocks end just below the scheduled filter
                // coefficients at 190.
                velController.KiScheduled[i] = parametersModel.GetBestParamValueAsDouble("KG[" + (i + 1).ToString() + "]"); // KG[X]
                velController.KpScheduled[i] = parametersModel.GetBestParamValueAsDouble("KG[" + (i + 1 + SCHEDULED_FILTERS_NUMBER).ToString() + "]"); // KG[X]
            }

            velController.Scheduling = parametersModel.GetBestParamValueAsInteger("GS[2]");
        }

        /// <summary>
        /// Position controller: Kp from KP[3], the filters, scheduled Kp from KG[127..189], and the
        /// same GS[2] scheduling value the velocity controller uses.
        /// </summary>
        public static void UpdatePositionController(PositionControllerClass posController, IDriveParametersModel parametersModel)
        {
            posController.SampleTime = TunerParamsModel.GetSampleTime(Loop.Position, parametersModel.SelectedDrive);
            posController.Kp = parametersModel.GetBestParamValueAsDouble("KP[3]");

            UpdatePosControllerFilters(posController, parametersModel);

            for (int i = 0; i < SCHEDULED_FILTERS_NUMBER; i++)
            {
                posController.KpScheduled[i] = parametersModel.GetBestParamValueAsDouble("KG[" + (127 + i).ToString() + "]"); // KG[X]
            }

            posController.Scheduling = parametersModel.GetBestParamValueAsInteger("GS[2]");
        }

        /// <summary>
        /// Gantry velocity controller: uses the gantry loop's sample time and KP[4] and KI[4],
        /// loads only the two gantry filters, and sets scheduling to 0.
        /// </summary>
        public static void UpdateGantryVelocityController(VelocityControllerClass gantryVelController, IDriveParametersModel parametersModel)
        {
            gantryVelController.SampleTime = TunerParamsModel.GetSampleTime(Loop.Gantry, parametersModel.SelectedDrive);
            gantryVelController.Kp = parametersModel.GetBestParamValueAsDouble("KP[4]");
            gantryVelController.Ki = parametersModel.GetBestParamValueAsDouble("KI[4]");
            UpdateGantryControllerFilters(gantryVelController, parametersModel);
            gantryVelController.Scheduling = 0;
        }

        /// <summary>
        /// Gantry position controller: takes only the sample time and KP[5]; no filters are loaded.
        /// </summary>
        public static void UpdateGantryPositionController(PositionControllerClass gantryPosController, IDriveParametersModel parametersModel)
        {
            gantryPosController.SampleTime = TunerParamsModel.GetSampleTime(Loop.Gantry, parametersModel.SelectedDrive);
            gantryPosController.Kp = parametersModel.GetBestParamValueAsDouble("KP[5]");
            gantryPosController.Scheduling = 0;
        }

        #endregion

        /// <summary>
        /// Scans the four velocity filters for the Filter2ndOrder type and returns the smallest
        /// natural frequency among them, the entry four below the type such as KV[1], or 0 when
        /// none of them uses that type.
        /// </summary>
        public static double FindLpfFrequency(IDriveParametersModel parametersModel)
        {
            string[] categories = new[]{FirstVelocityFilterCategoryID,
                SecondVelocityFilterCategoryID,
                ThirdVelocityFilterCategoryID,
                FourthVelocityFilterCategoryID
            };
            string form = "KV[{0}]";
            float minFc = float.MaxValue;

            foreach (string category in categories)
            {
                int i = FiltersHelper.IndxByCategoryID(category, parametersModel.SelectedDrive);
                if (parametersModel.GetBestParamValueAsInteger(string.Format(form, i)) == (int)FilterType.Filter2ndOrder)
                {
                    var frequency = parametersModel.GetBestParamValueAsFloat(string.Format(form, (i - 4)));
                    if (frequency < minFc)
                    {
                        minFc = frequency;
                    }
                }
            }

            // float.MaxValue remaining here means no filter matched.
            return minFc == float.MaxValue ? 0 : minFc;
        }

        /// <summary>
        /// Builds fresh 63-slot arrays for the three scheduled filters, each slot with four
        /// coefficients set to 0. It copies KG coefficients for any filter whose KV type is not
        /// NoFilter, and outputs each filter's scheduling method as the enumeration's integer,
        /// decoded from GS[16], GS[17] and GS[18]. A filter set to NoFilter keeps zero coefficients
        /// and its default Type.
        /// </summary>
        public static void FillScheduledFilters(IDriveParametersModel parametersModel, out FilterStruct[] velocityScheduledFilter1, out FilterStruct[] velocityScheduledFilter2, out FilterStruct[] positionScheduledFilter1,
                                                    out int f1SchedulingMethod, out int f2SchedulingMethod, out int f3SchedulingMethod)
        {
            velocityScheduledFilter1 = new FilterStruct[SCHEDULED_FILTERS_NUMBER];
            velocityScheduledFilter2 = new FilterStruct[SCHEDULED_FILTERS_NUMBER];
            positionScheduledFilter1 = new FilterStruct[SCHEDULED_FILTERS_NUMBER];

            // Allocating every Params array up front means NoFilter filters also get four zero
            // coefficients; the copy only allocates when Params is null.
            for (int i = 0; i < SCHEDULED_FILTERS_NUMBER; i++)
            {
                velocityScheduledFilter1[i].Params = new double[4];
                velocityScheduledFilter2[i].Params = new double[4];
                positionScheduledFilter1[i].Params = new double[4];
            }

            FilterType filterSchedulingType = (FilterType)parametersModel.GetBestParamValueAsInteger(FiltersHelper.ParamNameByCategoryID(FiltersHelper.FirstGainScheduledFilterCategoryID, parametersModel));
            if (filterSchedulingType != FilterType.NoFilter)
            {
                FiltersHelper.CopyFiltersToFilterStructArray(velocityScheduledFilter1, FiltersHelper.FirstGainScheduledFilterCategoryID, filterSchedulingType, parametersModel);
            }

            filterSchedulingType = (FilterType)parametersModel.GetBestParamValueAsInteger(FiltersHelper.ParamNameByCategoryID(FiltersHelper.SecondGainScheduledFilterCategoryID, parametersModel));
            if (filterSchedulingType != FilterType.NoFilter)
            {
                FiltersHelper.CopyFiltersToFilterStructArray(velocityScheduledFilter2, FiltersHelper.SecondGainScheduledFilterCategoryID, filterSchedulingType, parametersModel);
            }

            filterSchedulingType = (FilterType)parametersModel.GetBestParamValueAsInteger(FiltersHelper.ParamNameByCategoryID(FiltersHelper.PositionGainScheduledFilterCategoryID, parametersModel));
            if (filterSchedulingType != FilterType.NoFilter)
            {
                FiltersHelper.CopyFiltersToFilterStructArray(positionScheduledFilter1, FiltersHelper.PositionGainScheduledFilterCategoryID, filterSchedulingType, parametersModel);
            }

            f1SchedulingMethod = (int)GetSchedulingMethod(FiltersHelper.GetGSValue(FiltersHelper.FirstGainScheduledFilterCategoryID, parametersModel));
            f2SchedulingMethod = (int)GetSchedulingMethod(FiltersHelper.GetGSValue(FiltersHelper.SecondGainScheduledFilterCategoryID, parametersModel));
            f3SchedulingMethod = (int)GetSchedulingMethod(FiltersHelper.GetGSValue(FiltersHelper.PositionGainScheduledFilterCategoryID, parametersModel));
        }
    }
}
