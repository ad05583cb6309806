/*
 * Reacts to a change of the device name property by choosing which of the device name, TypeIO and
 * Type properties the grid shows, so that only one of them is visible at a time, and then asks for
 * a grid refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.SystemConfiguration
{
    internal class DeviceNamePropertyHandler : BaseItemPropHandler, IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            string deviceName = (string)changedProperty.GetValue();

            // FirstOrDefault yields null when no property has that name; a list without TypeIO
            // takes its own branch below.
            IPropItem typeIOPropItem = propertyList.FirstOrDefault(x => x.Name == "TypeIO");
            IPropItem typePropItem = propertyList.FirstOrDefault(x => x.Name == "Type");

            // An empty name falls back to showing a type property: TypeIO when it holds a value,
            // Type otherwise.
            if (deviceName.Equals(string.Empty))//no one selected
            {
                if (typeIOPropItem != null)//type IO exist
                {
                    string typeIOStr = (string)typeIOPropItem.GetValue();
                    if (typeIOStr.Equals(string.Empty))//no type IO selected
                    {
                        SetNonVisable(changedProperty);
                        SetNonVisable(typeIOPropItem);
                        SetVisable(typePropItem);
                    }
                    else
                    {
                        SetNonVisable(changedProperty);
                        SetNonVisable(typePropItem);
                        SetVisable(typeIOPropItem);
                    }
                }
                else
                {
                    SetVisable(typePropItem);
                    SetNonVisable(changedProperty);
                }
            }
            else
            {
                // A non-empty device name hides both type properties, so a name such as "X" leaves
                // only the name row visible.
                SetNonVisable(typePropItem);
                SetNonVisable(typeIOPropItem);
                SetVisable(changedProperty);
            }
            refresh = true;
        }
    }
}
