/*
 * Switches a property grid between the fields for a motion device and those for every other device
 * functionality. Execute casts the changed value to DeviceFunctionality and takes one of two
 * branches, each flipping the same set of items by name through the inherited visibility helpers.
 * Each item is changed only if it is present, and refresh is set once either branch finishes.
 */
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.View.Model.SystemConfiguration;
using System.Collections.ObjectModel;

namespace SyreLio.View.Tools.SystemConfiguration
{
	public class DeviceFuncioalityHandler:BaseItemPropHandler, IPropItemChangedHandler
	{
		public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
		{
			// No path returns early, so this false is always overwritten before the method ends.
			refresh = false;
            DeviceFunctionality deviceFunctionalityType = (DeviceFunctionality)changedProperty.GetValue();
			// Motion shows DeviceTypeMotion, DoutSupport, both cycle-time fields and both
			// Nnc fields, and hides DeviceTypeGeneral. Every other value does the opposite.
			if (deviceFunctionalityType == DeviceFunctionality.Motion)
			{
				// Takes the first item with exactly this name; the null check skips any field the
				// list lacks, so a partial list does not stop the others from updating.
				IPropItem deviceTypeMotionPItem = propertyList.FirstOrDefault(x => x.Name == "DeviceTypeMotion");
				if (deviceTypeMotionPItem != null)
					SetVisable(deviceTypeMotionPItem);

                // deviceTypeMotionPItem is reused for the DeviceTypeGeneral and DeviceTypeIO
                // lookups, and each new lookup replaces the previous item before it is checked.
                deviceTypeMotionPItem = propertyList.FirstOrDefault(x => x.Name == "DeviceTypeGeneral");
                if (deviceTypeMotionPItem != null)
                    SetNonVisable(deviceTypeMotionPItem);

				IPropItem doutSupportPItem = propertyList.FirstOrDefault(x => x.Name == "DoutSupport");
				if (doutSupportPItem != null)
					SetVisable(doutSupportPItem);

                // DeviceTypeIO is hidden in both branches, so this handler never shows it.
                deviceTypeMotionPItem = propertyList.FirstOrDefault(x => x.Name == "DeviceTypeIO");
                if (deviceTypeMotionPItem != null)
                    SetNonVisable(deviceTypeMotionPItem);

				
				IPropItem cycleTimeDividerPItem = propertyList.FirstOrDefault(x => x.Name == "CycleTimeDivider");
				if (cycleTimeDividerPItem != null)
					SetVisable(cycleTimeDividerPItem);

				IPropItem cycleTimeModuloPItem = propertyList.FirstOrDefault(x => x.Name == "CycleTimeModulo");
				if (cycleTimeModuloPItem != null)
					SetVisable(cycleTimeModuloPItem);

				IPropItem nncWithoutVirtualOptionPItem = propertyList.FirstOrDefault(x => x.Name == "NncWithoutVirtualOption");
				if (nncWithoutVirtualOptionPItem != null)
					SetVisable(nncWithoutVirtualOptionPItem);

				IPropItem nncPItem = propertyList.FirstOrDefault(x => x.Name == "Nnc");
				if (nncPItem != null)
					SetVisable(nncPItem);
			}
			else
			{
				// Switching from Motion to any other value hides both cycle-time items and both
				// Nnc items, and shows DeviceTypeGeneral.
				IPropItem deviceTypeMotionPItem = propertyList.FirstOrDefault(x => x.Name == "DeviceTypeMotion");
				if (deviceTypeMotionPItem != null)
					SetNonVisable(deviceTypeMotionPItem);

                deviceTypeMotionPItem = propertyList.FirstOrDefault(x => x.Name == "DeviceTypeGeneral");
                if (deviceTypeMotionPItem != null)
                    SetVisable(deviceTypeMotionPItem);


				IPropItem doutSupportPItem = propertyList.FirstOrDefault(x => x.Name == "DoutSupport");
				if (doutSupportPItem != null)
					SetNonVisable(doutSupportPItem);

                deviceTypeMotionPItem = propertyList.FirstOrDefault(x => x.Name == "DeviceTypeIO");
                if (deviceTypeMotionPItem != null)
                    SetNonVisable(deviceTypeMotionPItem);

				IPropItem cycleTimeDividerPItem = propertyList.FirstOrDefault(x => x.Name == "CycleTimeDivider");
				if (cycleTimeDividerPItem != null)
					SetNonVisable(cycleTimeDividerPItem);

				IPropItem cycleTimeModuloPItem = propertyList.FirstOrDefault(x => x.Name == "CycleTimeModulo");
				if (cycleTimeModuloPItem != null)
					SetNonVisable(cycleTimeModuloPItem);

				IPropItem nncWithoutVirtualOptionPItem = propertyList.FirstOrDefault(x => x.Name == "NncWithoutVirtualOption");
				if (nncWithoutVirtualOptionPItem != null)
					SetNonVisable(nncWithoutVirtualOptionPItem);

				IPropItem nncPItem = propertyList.FirstOrDefault(x => x.Name == "Nnc");
				if (nncPItem != null)
					SetNonVisable(nncPItem);
			}
			// Tells the caller to redraw the grid after either branch.
			refresh = true;
		}
	}
}
