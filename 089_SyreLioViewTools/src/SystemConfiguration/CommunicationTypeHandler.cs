/*
 * Shows or hides a property grid's connection fields, and sets whether they can be edited, when
 * the communication sender type changes. Execute reads the new SenderTypes value and finds the
 * connection items in the supplied list by name. For each listed sender type it shows the fields
 * that type uses and hides the rest. SetCANProperties then shows or hides the four CAN card items
 * as one group. Some extended target types leave the grid untouched, and the out flag tells the
 * caller whether to redraw it.
 */
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System.Collections.ObjectModel;
using SyreLio.Communication.Base;

namespace SyreLio.View.Tools.SystemConfiguration
{
    /// <summary>
    /// Visibility and read-only changes go through SetVisable, SetNonVisable and SetReadOnly, which
    /// are inherited from BaseItemPropHandler; this class only decides which item gets which state.
    /// </summary>
    public class CommunicationTypeHandler:BaseItemPropHandler, IPropItemChangedHandler
    {
        /// <summary>
        /// changedProperty's value is cast straight to SenderTypes, so it must hold that enum;
        /// propertyList is searched by item Name, not by position.
        /// </summary>
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            // Stays false on the early return below, so the caller can tell that nothing was
            // changed.
            refresh = false;

            SenderTypes selectedSenderType = (SenderTypes)changedProperty.GetValue();

            // Each lookup takes the first item with exactly that name and yields null when none
            // matches; if a name appears twice, only the first item is updated.
            IPropItem IPPropItem = propertyList.FirstOrDefault(x => x.Name == "IP");
            IPropItem PortRS232PropItem = propertyList.FirstOrDefault(x => x.Name == "PortRS232");
            IPropItem PortUSBPropItem = propertyList.FirstOrDefault(x => x.Name == "PortUSB");
            IPropItem BaudRatePropItem = propertyList.FirstOrDefault(x => x.Name == "BaudRate");
            IPropItem SimpliQBaudRatePropItem = propertyList.FirstOrDefault(x => x.Name == "SimpliQBaudRate");
            IPropItem IPPortPropItem = propertyList.FirstOrDefault(x => x.Name == "IPPort");
            IPropItem IPHostPropItem = propertyList.FirstOrDefault(x => x.Name == "IPHost");
            IPropItem ExtendedTargetTypePropItem = propertyList.FirstOrDefault(x => x.Name == "ExtendedTargetType");
            IPropItem ParityPropItem = propertyList.FirstOrDefault(x => x.Name == "Parity");
            

            // If the list has no ExtendedTargetType item, the target check is skipped and the
            // switch always runs.
            if (ExtendedTargetTypePropItem != null)
            {
                SyreLio.Target.Model.ExtendedTargetType extendedTargetTypePropItem = (SyreLio.Target.Model.ExtendedTargetType)ExtendedTargetTypePropItem.GetValue();
                // For AccuLoad, MicroLab_24 and DMU48 targets the method returns before changing
                // anything, so the connection fields keep their current state and refresh stays
                // false.
                if (extendedTargetTypePropItem == SyreLio.Target.Model.ExtendedTargetType.AccuLoad ||
                    extendedTargetTypePropItem == SyreLio.Target.Model.ExtendedTargetType.MicroLab_24 ||
                    extendedTargetTypePropItem == SyreLio.Target.Model.ExtendedTargetType.DMU48)
                    return;
            }


            // There is no default branch: a sender type not listed here changes nothing, yet
            // refresh still ends up true.
            switch (selectedSenderType)
            {
                    
                case SenderTypes.IPSinglePeer:
                    {
                        // IP, IPPort and IPHost are shown; the serial, USB, baud-rate and parity
                        // fields are hidden.
                        SetVisable(IPPropItem);
                        SetReadOnly(IPPropItem, false);

                        // The hidden port items still have read-only cleared, while IPPort is
                        // shown with its read-only flag left as it was.
                        SetNonVisable(PortRS232PropItem);
                        SetReadOnly(PortRS232PropItem, false);

                        SetNonVisable(PortUSBPropItem);
                        SetReadOnly(PortUSBPropItem, false);

                        SetNonVisable(BaudRatePropItem);
                        SetNonVisable(SimpliQBaudRatePropItem);

                        SetVisable(IPPortPropItem);
                        SetVisable(IPHostPropItem);
                        SetReadOnly(IPHostPropItem, false);
                        SetNonVisable(ParityPropItem);

                        // Every branch ends with SetCANProperties, and only the CAN branch passes
                        // true, so the CAN items are hidden for all other sender types.
                        SetCANProperties(false, propertyList);

                        break;
                    }

                // Gives exactly the same field set as IPSinglePeer.
                case SenderTypes.IPSingleGw:
                    {
                        SetVisable(IPPropItem);
                        SetReadOnly(IPPropItem, false);

                        SetNonVisable(PortRS232PropItem);
                        SetReadOnly(PortRS232PropItem, false);

                        SetNonVisable(PortUSBPropItem);
                        SetReadOnly(PortUSBPropItem, false);

                        SetNonVisable(BaudRatePropItem);
                        SetNonVisable(SimpliQBaudRatePropItem);
                        SetVisable(IPPortPropItem);
                        SetVisable(IPHostPropItem);
                        SetReadOnly(IPHostPropItem, false);
                        SetNonVisable(ParityPropItem);

                        SetCANProperties(false, propertyList);

                        break;
                    }

                // Unlike IPSingleGw, IPPort is hidden, so only IP and IPHost are shown.
                case SenderTypes.IPMulti:
                    {
                        SetVisable(IPPropItem);
                        SetReadOnly(IPPropItem, false);

                        SetNonVisable(PortRS232PropItem);
                        SetReadOnly(PortRS232PropItem, false);

                        SetNonVisable(PortUSBPropItem);
                        SetReadOnly(PortUSBPropItem, false);

                        SetNonVisable(BaudRatePropItem);
                        SetNonVisable(SimpliQBaudRatePropItem);
                        SetNonVisable(IPPortPropItem);
                        SetVisable(IPHostPropItem);
                        SetReadOnly(IPHostPropItem, false);
                        SetNonVisable(ParityPropItem);

                        SetCANProperties(false, propertyList);

                        break;
                    }

                case SenderTypes.SerialSinglePeer:
                    {
                        // Serial uses the RS232 port, both baud-rate fields and parity, all shown
                        // and made editable; the IP and USB fields are hidden.
                        SetNonVisable(IPPropItem);

                        SetVisable(PortRS232PropItem);
                        SetReadOnly(PortRS232PropItem, false);

                        SetNonVisable(PortUSBPropItem);

                        SetVisable(BaudRatePropItem);
                        SetReadOnly(BaudRatePropItem, false);

                        SetVisable(SimpliQBaudRatePropItem);
                        SetReadOnly(SimpliQBaudRatePropItem, false);

                        SetNonVisable(IPPortPropItem);

                        // IPHost is hidden but still has its read-only flag cleared, as in the IP
                        // branches.
                        SetNonVisable(IPHostPropItem);
                        SetReadOnly(IPHostPropItem, false);

                        SetVisable(ParityPropItem);
                        SetReadOnly(ParityPropItem, false);

                        SetCANProperties(false, propertyList);

                        break;
                    }
                    
                case SenderTypes.USBSinglePeer:
                    {
                        // Only PortUSB is shown and made editable; every other connection field is
                        // hidden, including both baud-rate fields and parity.
                        SetNonVisable(IPPropItem);
                        SetNonVisable(PortRS232PropItem);

                        SetVisable(PortUSBPropItem);
                        SetReadOnly(PortUSBPropItem, false);

                        SetNonVisable(BaudRatePropItem);
                        SetNonVisable(SimpliQBaudRatePropItem);
                        
                        SetNonVisable(IPPortPropItem);
                        
                        SetNonVisable(IPHostPropItem);
                        SetReadOnly(IPHostPropItem, false);
                        SetNonVisable(ParityPropItem);
                        
                        SetCANProperties(false, propertyList);
                        
                        break;
                    }
                    
                // CAN and Offline change visibility only. Read-only flags keep whatever an earlier
                // branch set.
                case SenderTypes.CAN:
                    {
                        // All eight connection fields are hidden, and the four CAN card items are
                        // shown in their place.
                        SetNonVisable(IPPropItem);
                        SetNonVisable(PortRS232PropItem);
                        SetNonVisable(PortUSBPropItem);
                        SetNonVisable(BaudRatePropItem);
                        SetNonVisable(SimpliQBaudRatePropItem);
                        SetNonVisable(IPPortPropItem);
                        SetNonVisable(IPHostPropItem);
                        SetNonVisable(ParityPropItem);
                        SetCANProperties(true, propertyList);
                        break;
                    }
                case SenderTypes.Offline:
                    {
                        // Hides the connection fields and the CAN items alike, so no connection
                        // setting stays visible.
                        SetNonVisable(IPPropItem);
                        SetNonVisable(PortRS232PropItem);
                        SetNonVisable(PortUSBPropItem);
                        SetNonVisable(BaudRatePropItem);
                        SetNonVisable(SimpliQBaudRatePropItem);
                        SetNonVisable(IPPortPropItem);
                        SetNonVisable(IPHostPropItem);
                        SetNonVisable(ParityPropItem);
                        SetCANProperties(false, propertyList);
                        break;
                    }

            }
            // Set after any branch, including a sender type that matched no case.
            refresh = true;

        }

        /// <summary>
        /// Looks up CANCardManufacture, CANCardBusId, CANCardBaudRate and CANNodeId by name and
        /// gives all four the same visibility, leaving their read-only flags alone. A name with no
        /// matching item yields null for that item.
        /// </summary>
        public void SetCANProperties(bool visible, Collection<IPropItem> propertyList)
        {
            IPropItem CANCardManufacturePItem = propertyList.FirstOrDefault(x => x.Name == "CANCardManufacture");
            IPropItem CANCardBusIdPItem = propertyList.FirstOrDefault(x => x.Name == "CANCardBusId");
            IPropItem CANCardBaudRatePItem = propertyList.FirstOrDefault(x => x.Name == "CANCardBaudRate");
            IPropItem CANNodeIdPItem = propertyList.FirstOrDefault(x => x.Name == "CANNodeId");

            if (visible)
            {
                SetVisable(CANCardManufacturePItem);
                SetVisable(CANCardBusIdPItem);
                SetVisable(CANCardBaudRatePItem);
                SetVisable(CANNodeIdPItem);
            }
            else
            {
                SetNonVisable(CANCardManufacturePItem);
                SetNonVisable(CANCardBusIdPItem);
                SetNonVisable(CANCardBaudRatePItem);
                SetNonVisable(CANNodeIdPItem);
            }
        }
    }
}
