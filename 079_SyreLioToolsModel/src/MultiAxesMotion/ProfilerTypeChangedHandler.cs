/*
 * Reacts to a PROFILER_TYPE property change by adjusting the BufferedMode item in the same
 * property list. Spline locks it to buffered mode; any other type unlocks it without changing its
 * value.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class ProfilerTypeChangedHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            PropItem<PROFILER_TYPE> changedPropertyTyped = changedProperty as PropItem<PROFILER_TYPE>;

            if (changedPropertyTyped != null)
            {
                // Assumes the list holds an item named BufferedMode; otherwise the following calls
                // throw a NullReferenceException.
                IPropItem bufferedModeItem = propertyList.FirstOrDefault(x => x.Name == "BufferedMode");

                if ((PROFILER_TYPE)changedPropertyTyped.GetValue() == PROFILER_TYPE.PROFILER_SPLINE)
                {
                    bufferedModeItem.SetValue(MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                    bufferedModeItem.IsReadOnly = true;
                }
                else
                {
                    bufferedModeItem.IsReadOnly = false;
                }
            }

            // Set to true for every call, including when the changed property is not a
            // PROFILER_TYPE item.
            refresh = true;
        }
    }
}
