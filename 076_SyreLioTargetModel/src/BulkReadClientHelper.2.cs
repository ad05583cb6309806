using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.Generic;
using System.Linq;

using gmas = DraleLix.GMAS.MMCLibDotNET;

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
