/*
 * Resizes the "Node" axis array to match a new "NumAxes" value. When no axis is chosen yet, it
 * fills the array with the available axes in list order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class LoopAxesNumAxesPropertyChangedHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
           
            if (changedProperty.Name == "NumAxes")
            {
                var propertyNumAxes = changedProperty as PropItem<int>;
                var propertyAxis = propertyList.First(item => item.Name == "Node") as ArrayListPropItem;

                var axisArr = propertyAxis.Value as ListItemModel[];
                // This is positive when the array grows: going from 2 to 4 gives 2, so the loop
                // fills indices 3 and 2 with empty items. When the array shrinks it is negative,
                // the loop does not run, and Array.Resize drops the trailing entries.
                var tmpSize = propertyNumAxes.Value - axisArr.Length;
                //size changed then fix it
                Array.Resize(ref axisArr, propertyNumAxes.Value);
                for (int i = 0; i < tmpSize; i++)
                {
                    axisArr[axisArr.Length - i - 1] = new ListItemModel();
                }
                propertyAxis.FromHandler = true;
                propertyAxis.Value = axisArr;

                if (this.LoadCommand(axisArr))
                {
                    this.SetDefultAxes(propertyAxis);
                }

                propertyAxis.FromHandler = false;
            }

            refresh = true;
        }

        /// <summary>
        /// Returns true only when every entry has a null Value, which is also the case for an empty
        /// array.
        /// </summary>
        public bool LoadCommand(ListItemModel[] arr)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i].Value != null)
                {
                    return false;
                }
            }
            return true;
        }
       
        public void SetDefultAxes(ArrayListPropItem prop)
        {        
            // Copies ValuesList item i into slot i only when both have the same count; otherwise
            // the array is left as it is.
            if (prop != null && prop.ValuesList.Count == prop.Value.Length)
            {
                 for (int i = 0; i < prop.ValuesList.Count; i++)
                 {
                     prop.Value.SetValue(prop.ValuesList[i], i);        
                 }
            }
        }
    }
}
