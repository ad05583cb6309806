/*
 * Builds and manages lists of bulk-read parameter descriptors and lists of target models through
 * extension methods. CreateParams and CreateParamsForStatus produce preset parameter lists.
 * AddParam, Remove, Find and Contains edit or query a list by name without regard to case, and
 * AddParam refuses duplicate names and stops at 32 entries. GetParamsSize, Print and
 * ToNC_BULKREAD_PARAM_LIST turn a finished list into a total size, a log string or the library's
 * parameter type. The target-list methods follow the same pattern and add lookup by axis reference
 * for entries that implement IGmasNodeModel.
 */
using DraleLix.GMAS.MMCLibDotNET;
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Target.Model.TargetDevices;
using gmas = DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Target.Model
{
    public static partial class BulkReadClientHelper
    {
        public static List<BulkReadParam> CreateParams(TargetDevices.GmasBulkReadModes workingMode)
        {
            List<BulkReadParam> parameters = null;

            switch (workingMode)
            {
                // Six entries: position and velocity are read as doubles, each built from two
                // parameter IDs, while current, inputs and the two error codes are single integer
                // reads.
                case TargetDevices.GmasBulkReadModes.TwoBuffers:
                    parameters = new List<BulkReadParam>
                    {
                        new DoubleBulkReadParam("ActualPosition", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_ACTUAL_POSITION_FEEDBACK, NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_ACTUAL_POSITION_FEEDBACK2),
                        new DoubleBulkReadParam("ActualVelocity", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_ACTUAL_VELOCITY_FEEDBACK, NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_ACTUAL_VELOCITY_FEEDBACK2),
                        new IntBulkReadParam("ActiveCurrent", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_ACTIVE_I),
                        new UintBulkReadParam("DigitalInputs", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_DIGITAL_INPUTS),
                        new UintBulkReadParam("LastEmcyErrorCode", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_ER),
                        new UintBulkReadParam("CommunicationErrorCode", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_CER)
                    };
                    break;
                // Nine entries, each a single-ID integer read; position and velocity come from PFB
                // and VFB here instead of the two-ID pairs used by TwoBuffers, and axis, motion
                // and status registers are added.
                case TargetDevices.GmasBulkReadModes.DynamicPreset:
                    parameters = new List<BulkReadParam>
                    {
                        new UintBulkReadParam("ActualPosition", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_PFB),
                        new UintBulkReadParam("ActualVelocity", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_VFB),
                        new IntBulkReadParam("ActiveCurrent", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_ACTIVE_I),
                        new UintBulkReadParam("AxisStatus", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_AS),
                        new UintBulkReadParam("DigitalInputs", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_DIGITAL_INPUTS),
                        new UintBulkReadParam("MotionMode", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_MS),
                        new UintBulkReadParam("StatusRegister", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_BS),
                        new UintBulkReadParam("LastEmcyErrorCode", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_ER),
                        new UintBulkReadParam("CommunicationErrorCode", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_CER)
                    };
                    break;
                // Preset5 and any unlisted mode build nothing, so the method returns null rather
                // than an empty list and callers must check for it.
                case TargetDevices.GmasBulkReadModes.Preset5:
                    break;
                default:
                    break;
            }

            return parameters;
        }

        /// <summary>
        /// Fixed set of three status registers; MS is named OpMode here but MotionMode in the
        /// DynamicPreset list, so a lookup by name does not match across the two lists.
        /// </summary>
        public static List<BulkReadParam> CreateParamsForStatus()
        {
            List<BulkReadParam> parameters = new List<BulkReadParam>
            {
                new UintBulkReadParam("AxisStatus", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_AS),
                new UintBulkReadParam("StatusRegister", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_BS),
                new UintBulkReadParam("OpMode", NC_PARAM_NAMES_ENUM.NC_INTERNAL_PARAM_MS),
            };

            return parameters;
        }

        public static bool Contains(this List<BulkReadParam> list, string name)
        {
            if (list == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            // Matching is case-insensitive under the invariant culture, so "actualposition" finds
            // the "ActualPosition" entry.
            return list.Any(param => string.Compare(name, param.Name, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        public static BulkReadParam Find(this List<BulkReadParam> list, string name)
        {
            if (list == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            return list.FirstOrDefault(param => string.Compare(name, param.Name, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        public static void AddParam(this List<BulkReadParam> list, BulkReadParam param)
        {
            // The add is skipped without any error when the list or parameter is null, when a
            // parameter with the same name already exists (compared as in Contains), or when the
            // list already holds 32 entries; the caller cannot tell whether the item went in.
            if (list == null ||
                param == null || list.Contains(param.Name) ||
                list.Count == 32)
            {
                return;
            }

            list.Add(param);
        }

        public static void Remove(this List<BulkReadParam> list, string name)
        {
            // Find already returns null for a null list or empty name, so those inputs end here
            // without an exception; only the first entry with a matching name is removed.
            var param = list.Find(name);
            if (param == null)
            {
                return;
            }

            list.Remove(param);
        }

        public static bool IsEqual(this List<BulkReadParam> list1, List<BulkReadParam> list2)
        {
            if (list1 == null || list2 == null)
            {
                return list1 == list2;
            }

            // list2.Contains binds to List's own Contains, which uses element equality, not the
            // name-based extension; order is ignored and only membership is checked, so [a, a] and
            // [a, b] also compare equal.
            return (list1.Count == list2.Count) && list1.All(list2.Contains);
        }

        public static int GetParamsSize(this List<BulkReadParam> list)
        {
            if (list != null)
            {
                // A null list gives 0, and an empty list also sums to 0.
                return list.Sum(param => param.ParamSize);
            }

            return 0;
        }

        public static string Print(this List<BulkReadParam> list)
        {
            if (list == null || list.Count == 0)
            {
                return "Empty";
            }

            // Names are joined with a bare comma, e.g. "AxisStatus,StatusRegister,OpMode" for the
            // status list; null and empty lists both print "Empty".
            return string.Join(",", list.Select(param => param.Name).ToList());
        }

        public static List<NC_BULKREAD_PARAM> ToNC_BULKREAD_PARAM_LIST(this List<BulkReadParam> list)
        {
            if (list != null && list.Count > 0)
            {
                // Each entry goes through the explicit conversion to NC_BULKREAD_PARAM; a null or
                // empty input yields null, not an empty list.
                return list.Select(param => (NC_BULKREAD_PARAM)param).ToList();
            }

            return null;
        }
    }
}

namespace SyreLio.Target.Model
{
    /// <summary>
    /// Static utility functions for TargetManagerModel
    /// </summary>
    public static partial class BulkReadClientHelper
    {
        /// <summary>
        /// Check whether the target is in the list by it's name
        /// </summary>
        /// <param name="list"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool Contains(this List<TargetModel> list, string name)
        {
            if (list == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            // Same case-insensitive invariant-culture match as for parameters, so names that
            // differ only in case count as the same target.
            return list.Any(target => string.Compare(name, target.Name, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Indicates whether the target with the specified axis reference is in the target list of item collection.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="axisRef">The axis reference.</param>
        /// <returns></returns>
        public static bool Contains(this List<TargetModel> list, UInt16 axisRef)
        {
            if (list == null)
            {
                return false;
            }

            // Targets that do not implement IGmasNodeModel carry no axis reference and are never
            // matched.
            return list.OfType<IGmasNodeModel>().Any(node => node.AxisReference == axisRef);
        }


        /// <summary>
        /// Finds the target with the specified name.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static TargetModel Find(this List<TargetModel> list, string name)
        {
            if (list == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            return list.FirstOrDefault(target => string.Compare(name, target.Name, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Finds the specified axis reference.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="axisRef">The axis reference.</param>
        /// <returns></returns>
        public static TargetModel Find(this List<TargetModel> list, UInt16 axisRef)
        {
            if (list == null)
            {
                return null;
            }

            // Pairs each target with its IGmasNodeModel view, keeps those whose axis reference
            // matches, and returns the original TargetModel; if two targets match, only the
            // earlier one in list order is returned.
            return list.Select(target => new { target, node = target as IGmasNodeModel})
                       .Where(e => e.node != null && e.node.AxisReference == axisRef)
                       .Select(e => e.target)
                       .FirstOrDefault();
        }

        /// <summary>
        /// Adds the target.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="target">The target.</param>
        public static void AddTarget(this List<TargetModel> list, TargetModel target)
        {
            // Names stay unique without regard to case, but unlike AddParam there is no size cap,
            // and a repeated axis reference under a different name is still accepted.
            if (list == null || target == null || list.Contains(target.Name))
            {
                return;
            }

            list.Add(target);
        }
        /// <summary>
        /// Removes the target by name.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="name">The name.</param>
        public static void Remove(this List<TargetModel> list, string name)
        {
            // A null list or empty name makes Find return null, so the call ends without effect.
            var target = list.Find(name);
            if (target == null)
            {
                return;
            }

            list.Remove(target);
        }

        /// <summary>
        /// Removes the target with the specified axis reference.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="axisRef">The axis reference.</param>
        public static void Remove(this List<TargetModel> list, UInt16 axisRef)
        {
            // Only the first target with this axis reference is removed, the same one Find
            // returns.
            var target = list.Find(axisRef);
            if (target == null)
            {
                return;
            }

            list.Remove(target);
        }
        /// <summary>
        /// Gets the axis references of list.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        public static UInt16[] GetAxisRefs(this List<TargetModel> list)
        {
            if (list == null || list.Count == 0)
            {
                return null;
            }

            // The array is index-aligned with the list, so a non-node entry leaves its slot at 0:
            // [node 3, plain target, node 7] gives [3, 0, 7].
            var axisRefs = new UInt16[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                var target = list[i] as IGmasNodeModel;
                if (target != null)
                {
                    axisRefs[i] = target.AxisReference;
                }
            }

            return axisRefs;
        }

        /// <summary>
        /// Determines whether the item collections are equal.
        /// </summary>
        /// <param name="list1">The list1.</param>
        /// <param name="list2">The list2.</param>
        /// <returns>
        ///   <c>true</c> if both collections are equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEqual(this List<TargetModel> list1, List<TargetModel> list2)
        {
            if (list1 == null || list2 == null)
            {
                return list1 == list2;
            }

            // As for parameter lists, this is List.Contains on element equality, ignoring order,
            // not the name-based extension.
            return (list1.Count == list2.Count) && list1.All(list2.Contains);
        }

        /// <summary>
        /// Prints the names of the targets in the list
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string Print(this List<TargetModel> list)
        {
            if (list == null || list.Count == 0)
            {
                return "Empty";
            }

            return string.Join(",", list.Select(target => target.Name).ToList());
        }
    }
}
