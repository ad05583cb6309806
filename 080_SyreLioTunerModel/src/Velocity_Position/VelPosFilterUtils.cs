/*
 * Moves filter settings between a FilterClass, which holds a filter type and a four-entry double
 * array, and groups of property-grid items made of a FilterType item and float items whose names
 * carry a number. That number picks the array slot: plain filters use index % 5 - 1, and scheduled
 * filters use fixed index ranges. Overloads that take a category ID first narrow the items to that
 * CategoryID and then call the overload without it. Methods that copy a filter into items first
 * zero the float items, so no earlier value survives.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.A.AB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelPosFilterUtils
    {
        /// <summary>
        /// Builds the number from every character char.IsNumber accepts, wherever it sits in the
        /// name, so "Param12" and "P1a2" both give 12. A name with no digits, or with a digit run
        /// too large for an int, fails TryParse and returns -1, which callers skip because they
        /// only use indices above zero.
        /// </summary>
        public static int ParamNameToParamIndex(string name)
        {
            int outValue;
            string numOnly = new string(name.Where(cs => char.IsNumber(cs)).ToArray());
            if (int.TryParse(numOnly, out outValue))
            {
                return outValue;
            }

            return -1;
        }

        /// <summary>
        /// Maps a plain parameter index to a slot in the four-entry array: 1 gives 0, 4 gives 3 and
        /// 7 gives 1, because the remainder repeats every five indices.
        /// </summary>
        public static int ParamIndexToFilterIndex(int index)
        {
            return index % 5 - 1;
        }

        /// <summary>
        /// Maps a scheduled parameter index by range: three blocks of 252 indices start at 190, 442
        /// and 694, and each block is cut into four runs of 63 that give slots 0 to 3 in order. For
        /// example, 260 lies in 253–315 and gives 1, and 500 lies in 442–504 and gives 0. Anything
        /// below 190 or above 945 gives -1.
        /// </summary>
        public static int ScheduledParamIndexToFilterIndex(int index)
        {
            if ((index >= 190 && index <= 252) || (index >= 442 && index <= 504) || (index >= 694 && index <= 756))
            {
                return 0;
            }
            else if ((index >= 253 && index <= 315) || (index >= 505 && index <= 567) || (index >= 757 && index <= 819))
            {
                return 1;
            }
            else if ((index >= 316 && index <= 378) || (index >= 568 && index <= 630) || (index >= 820 && index <= 882))
            {
                return 2;
            }
            else if ((index >= 379 && index <= 441) || (index >= 631 && index <= 693) || (index >= 883 && index <= 945))
            {
                return 3;
            }

            return -1;
        }

        /// <summary>
        /// Sets the type to NONE and drops the parameter array, so a later SetFilterStruct call
        /// starts with no array.
        /// </summary>
        public static void ResetFilterStruct(ref FilterClass filter)
        {
            filter.Type = FilterType.NONE;
            filter.Params = null;
        }

        /// <summary>
        /// Copies up to four parameters; slots past the given count become 0 and values past the
        /// fourth are ignored, so (2.0, 3.0) yields [2, 3, 0, 0]. A call with no values passes an
        /// empty params array, which zeroes all four slots; only an explicit null leaves the
        /// existing values untouched.
        /// </summary>
        public static void SetFilterStruct(ref FilterClass filter, FilterType type, params double[] parameters)
        {
            filter.Type = type;
            // The array is created when it is missing and either the type is not NONE or
            // parameters are given.
            if ((type != FilterType.NONE || parameters != null) && filter.Params == null)
            {
                filter.Params = new double[4];
            }

            if (parameters != null)
            {
                if (parameters.Length > 0)
                {
                    filter.Params[0] = parameters[0];
                }
                else
                {
                    filter.Params[0] = 0;
                }

                if (parameters.Length > 1)
                {
                    filter.Params[1] = parameters[1];
                }
                else
                {
                    filter.Params[1] = 0;
                }

                if (parameters.Length > 2)
                {
                    filter.Params[2] = parameters[2];
                }
                else
                {
                    filter.Params[2] = 0;
                }

                if (parameters.Length > 3)
                {
                    filter.Params[3] = parameters[3];
                }
                else
                {
                    filter.Params[3] = 0;
                }
            }
        }

        /// <summary>
        /// If no item has a matching CategoryID, the narrowed list is empty and the filter stays as
        /// it was.
        /// </summary>
        public static void SetFilterStruct(ref FilterClass filter, IEnumerable<IPropItem> propertyList, string categoryID)
        {
            SetFilterStruct(ref filter, propertyList.Where(item => item.CategoryID == categoryID));
        }

        /// <summary>
        /// A null list sets the type to NONE but keeps the current array. Only the first FilterType
        /// item counts, and without one the filter is left unchanged. For any type other than NONE,
        /// a fresh four-entry array replaces the old one, so slots with no matching float item end
        /// at 0.
        /// </summary>
        public static void SetFilterStruct(ref FilterClass filter, IEnumerable<IPropItem> propertyList)
        {
            if (propertyList == null)
            {
                filter.Type = FilterType.NONE;
                return;
            }

            var typePropItem = propertyList.FirstOrDefault(item => item is PropItem<FilterType>) as PropItem<FilterType>;
            if (typePropItem != null)
            {
                filter.Type = typePropItem.Value;
                if (typePropItem.Value != FilterType.NONE)
                {
                    filter.Params = new double[4];
                    int paramIndex;
                    foreach (var item in propertyList)
                    {
                        if (item is PropItem<float>)
                        {
                            paramIndex = ParamNameToParamIndex(item.Name);

                            // Indices of 0 or -1, from names without a usable number, are skipped;
                            // a float item named "Gain7" goes to slot 1.
                            if (paramIndex > 0)
                            {
                                filter.Params[ParamIndexToFilterIndex(paramIndex)] = (item as PropItem<float>).Value;
                            }
                        }
                    }
                }
            }
        }

        public static void SetSceduledFilterStruct(ref FilterClass filter, IEnumerable<IPropItem> propertyList, string categoryID)
        {
            SetSceduledFilterStruct(ref filter, propertyList.Where(item => item.CategoryID == categoryID));
        }

        /// <summary>
        /// Works like SetFilterStruct but does not create the array: it writes into filter.Params
        /// as it stands, so the filter must already hold four entries. Slots follow the scheduled
        /// ranges, so an item numbered 320 goes to slot 2.
        /// </summary>
        public static void SetSceduledFilterStruct(ref FilterClass filter, IEnumerable<IPropItem> propertyList)
        {
            if (propertyList == null)
            {
                filter.Type = FilterType.NONE;
                return;
            }

            var typePropItem = propertyList.FirstOrDefault(item => item is PropItem<FilterType>) as PropItem<FilterType>;
            if (typePropItem != null)
            {
                filter.Type = typePropItem.Value;
                if (typePropItem.Value != FilterType.NONE)
                {
                    int paramIndex;
                    foreach (var item in propertyList)
                    {
                        if (item is PropItem<float>)
                        {
                            paramIndex = ParamNameToParamIndex(item.Name);

                            if (paramIndex > 0)
                            {
                                filter.Params[ScheduledParamIndexToFilterIndex(paramIndex)] = (item as PropItem<float>).Value;
                            }
                        }
                    }
                }
            }
        }

        public static void ResetPropItems(IEnumerable<IPropItem> propertyList, string categoryID)
        {
            ResetPropItems(propertyList.Where(item => item.CategoryID == categoryID));
        }

        /// <summary>
        /// A null list does nothing; otherwise every float item is zeroed first, and then the first
        /// FilterType item is set to NONE.
        /// </summary>
        public static void ResetPropItems(IEnumerable<IPropItem> propertyList)
        {
            if (propertyList == null)
            {
                return;
            }

            ResetPropItemFloatValues(propertyList);

            var typePropItem = propertyList.FirstOrDefault(item => item is PropItem<FilterType>) as PropItem<FilterType>;
            if (typePropItem != null)
            {
                typePropItem.Value = FilterType.NONE;
            }
        }

        private static void ResetPropItemFloatValues(IEnumerable<IPropItem> propertyList)
        {
            foreach (var item in propertyList)
            {
                if (item is PropItem<float>)
                {
                    (item as PropItem<float>).Value = 0;
                }
            }
        }

        public static void SetPropItems(IEnumerable<IPropItem> propertyList, FilterClass filter, string categoryID)
        {
            SetPropItems(propertyList.Where(item => item.CategoryID == categoryID), filter);
        }

        /// <summary>
        /// Resets the items before copying, so a NONE filter leaves them at zero and NONE. For any
        /// other type, each float item with a positive index reads its slot back through the same
        /// index % 5 - 1 mapping, narrowed to float by Convert.ToSingle, which needs filter.Params
        /// to hold four entries.
        /// </summary>
        public static void SetPropItems(IEnumerable<IPropItem> propertyList, FilterClass filter)
        {
            ResetPropItems(propertyList);

            if (filter.Type != FilterType.NONE)
            {
                var typePropItem = propertyList.FirstOrDefault(item => item is PropItem<FilterType>) as PropItem<FilterType>;
                if (typePropItem != null)
                {
                    typePropItem.Value = filter.Type;
                }

                int paramIndex;
                foreach (var item in propertyList)
                {
                    if (item is PropItem<float>)
                    {
                        paramIndex = ParamNameToParamIndex(item.Name);
                        if (paramIndex > 0)
                        {
                            (item as PropItem<float>).Value = Convert.ToSingle(filter.Params[ParamIndexToFilterIndex(paramIndex)]);
                        }
                    }
                }
            }
        }

        public static void SetSchedulingPropItems(IEnumerable<IPropItem> propertyList, FilterClass filter, string categoryID)
        {
            SetSchedulingPropItems(propertyList.Where(item => item.CategoryID == categoryID), filter);
        }

        /// <summary>
        /// Unlike SetPropItems, this zeroes only the float items and copies the type even when it
        /// is NONE. Values come from the scheduled range mapping, so item 700 reads slot 0.
        /// </summary>
        public static void SetSchedulingPropItems(IEnumerable<IPropItem> propertyList, FilterClass filter)
        {
            ResetPropItemFloatValues(propertyList);

            var typePropItem = propertyList.FirstOrDefault(item => item is PropItem<FilterType>) as PropItem<FilterType>;
            if (typePropItem != null)
            {
                typePropItem.Value = filter.Type;
            }

            if (filter.Type != FilterType.NONE)
            {

                int paramIndex;
                foreach (var item in propertyList)
                {
                    if (item is PropItem<float>)
                    {
                        paramIndex = ParamNameToParamIndex(item.Name);
                        if (paramIndex > 0)
                        {
                            (item as PropItem<float>).Value = Convert.ToSingle(filter.Params[ScheduledParamIndexToFilterIndex(paramIndex)]);
                        }
                    }
                }
            }

        }
    }
}
