/*
 * Rebuilds the per-axis property groups when "NumAxes" changes. The current axis count is read
 * from the category of the last property in the kinematics category. If that count differs from
 * the new value, all of those properties are removed. Then, for each axis from 1 to NumAxes, every
 * template property whose category contains "Temp" is cloned into a category numbered for that
 * axis.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class NumAxesPropertyChangedHandler : IPropItemChangedHandler
    {
        #region IPropItemChangedHandler Members

        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;

            IPropItem isFromLoadScriptPropertyNumAxes = propertyList.FirstOrDefault(x => x.Name == "IsFromLoadScriptProperty");
            // While the flag is true, this handler leaves the axis groups alone; every other run
            // leaves the flag false.
            var isFromLoadScript = isFromLoadScriptPropertyNumAxes != null && (bool)isFromLoadScriptPropertyNumAxes.GetValue();
            if (isFromLoadScript)
            {
                return;
            }

            int tempIndex = 0;
            int newNumAxes = (int)propertyList.FirstOrDefault(x => x.Name == "NumAxes").GetValue();

            var tempProps = propertyList.Where(x => x.Category.Contains("Temp")).ToList();
            string name = propertyList.FirstOrDefault(x => x.Name == "Name").GetValue().ToString();
            string category = Properties.Resources.CartesianKinematicsCategory;
            var axisCustomProperties = propertyList.Where(x => x.Category.Contains(category)).ToList();

            if (axisCustomProperties.Count > 0)
            {
                // Only the final character of the category is parsed, so a category ending in "3"
                // yields 3. With no axis properties, tempIndex stays 0, so a NumAxes of 0 adds
                // nothing.
                tempIndex = Convert.ToInt32(axisCustomProperties.Last().Category.Last().ToString());

                if (newNumAxes != tempIndex)
                {
                    //remove old Axis
                    for (int i = 0; i < axisCustomProperties.Count; i++)
                    {
                        // The list of items to remove was built before this loop, so removing them
                        // from propertyList does not disturb the iteration.
                        propertyList.Remove(axisCustomProperties[i]);
                    }

                    refresh = true;
                }
            }

            if (newNumAxes != tempIndex)
            {
                //Add new Axis
                for (int i = 1; i <= newNumAxes; i++)
                {
                    for (int k = 0; k < tempProps.Count(); k++)
                    {
                        var clone = (IPropItem)tempProps[k].Clone();
                        // With templates A and B and NumAxes 2, this produces A1 and B1 in the
                        // category ending " 1", then A2 and B2 in the one ending " 2".
                        clone.Name = clone.Name + i;
                        clone.Category = category + " " + i;
                        clone.IsPropertyVisible = true;
                        propertyList.Add(clone);
                    }
                }
                refresh = true;
            }

            if (isFromLoadScriptPropertyNumAxes != null && !(bool)isFromLoadScriptPropertyNumAxes.GetValue())
            {
                isFromLoadScriptPropertyNumAxes.SetValue(false);
            }
        }

        #endregion
    }
}
