/*
 * Unlocks property-grid entries according to the device's extended target type. It reads the
 * ExtendedTargetType entry, looks up the other entries by name and, for each listed target type,
 * clears the read-only flag on the entries that type may edit. Some types also move TargetID into
 * another category, and Pal_ver_2 marks TargetID read-only instead. The changed property itself is
 * never read, and no case makes other entries read-only, so they keep their earlier state; without
 * an ExtendedTargetType entry nothing changes, yet a refresh is still requested.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Tools.Properties;

namespace SyreLio.View.Tools.SystemConfiguration
{
    internal class TypePropertyHandler : BaseItemPropHandler, IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            // The lookup is by exact, case-sensitive name; a missing entry skips the whole switch.
            IPropItem extendedDevTypeProp = propertyList.FirstOrDefault(x => x.Name == "ExtendedTargetType");
            if (extendedDevTypeProp != null)
            {
                // Unboxing a null value into the enum throws NullReferenceException, so the entry
                // must hold a value.
                ExtendedTargetType extendedDevType = (ExtendedTargetType)extendedDevTypeProp.GetValue();
                // Each of these yields null when the list has no entry with that name.
                IPropItem nodeNumberProp = propertyList.FirstOrDefault(x => x.Name == "Nnc");
                IPropItem functionalityProp = propertyList.FirstOrDefault(x => x.Name == "Functionality");
                IPropItem withoutVirtueOption = propertyList.FirstOrDefault(x => x.Name == "NncWithoutVirtualOption");
                IPropItem targetIdPropItem = propertyList.FirstOrDefault(x => x.Name == "TargetID");
                IPropItem ipPropItem = propertyList.FirstOrDefault(x => x.Name == "IPPort");
                IPropItem prot232 = propertyList.FirstOrDefault(x => x.Name == "PortRS232");
                IPropItem portUSBPropItem = propertyList.FirstOrDefault(x => x.Name == "PortUSB");
                IPropItem buadRatePopItem = propertyList.FirstOrDefault(x => x.Name == "BaudRate");
                IPropItem buadRateSimpliQPopItem = propertyList.FirstOrDefault(x => x.Name == "SimpliQBaudRate");
                IPropItem buadRateCANPopItem = propertyList.FirstOrDefault(x => x.Name == "BaudRateCAN");
                IPropItem cyclePropItem = propertyList.FirstOrDefault(x => x.Name == "CycleTime");
                IPropItem namePropItem = propertyList.FirstOrDefault(x => x.Name == "Name");
                IPropItem hbtSupportPropItem = propertyList.FirstOrDefault(x => x.Name == "HbtSupport");
                IPropItem doutSupportPropItem = propertyList.FirstOrDefault(x => x.Name == "DoutSupport");
                IPropItem communnicationTypePropItem = propertyList.FirstOrDefault(x => x.Name == "CommunicationType");
                IPropItem syncDelayTimePropItem = propertyList.FirstOrDefault(x => x.Name == "SyncDelayTime");
                IPropItem connectWithGatewayPropItem = propertyList.FirstOrDefault(x => x.Name == "ConnectWithGateway");
                IPropItem deviceTypeGeneralPropItem = propertyList.FirstOrDefault(x => x.Name == "DeviceTypeGeneral");
                // Every case passes false to SetReadOnly except the TargetID call for Pal_ver_2.
                switch (extendedDevType)
                {
                    // Bi_hard and Gallerex_hard open the same two entries, Name and
                    // CommunicationType.
                    case ExtendedTargetType.Bi_hard:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(communnicationTypePropItem, false);
                            break;
                        }
                    case ExtendedTargetType.Gallerex_hard:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(communnicationTypePropItem, false);
                            break;
                        }
                    // The soft Gallerex variant also opens cycle time, sync delay, CAN baud rate,
                    // gateway connection and the HbtSupport and DoutSupport flags.
                    case ExtendedTargetType.Gallerex_soft:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(cyclePropItem, false);
                            SetReadOnly(syncDelayTimePropItem, false);
                            SetReadOnly(communnicationTypePropItem, false);
                            SetReadOnly(buadRateCANPopItem, false);
                            SetReadOnly(connectWithGatewayPropItem, false);
                            SetReadOnly(hbtSupportPropItem, false);
                            SetReadOnly(doutSupportPropItem, false);
                            break;
                        }
                    // RcapXml adds ConnectWithGateway to the Name and CommunicationType pair
                    // opened for the hard variants.
                    case ExtendedTargetType.RcapXml:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(communnicationTypePropItem, false);
                            SetReadOnly(connectWithGatewayPropItem, false);
                            break;
                        }
                    // RMIO opens Name, Nnc, TargetID, Functionality and both support flags, and
                    // files TargetID under the network parameters category.
                    case ExtendedTargetType.RMIO:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(nodeNumberProp, false);
                            // The null check guards the Category assignment, which would throw if
                            // there were no TargetID entry.
                            if (targetIdPropItem != null)
                            {
                                SetReadOnly(targetIdPropItem, false);
                                targetIdPropItem.Category = SystemConfigurationResources.NetworkParametersGategory;
                            }
                            SetReadOnly(functionalityProp, false);
                            SetReadOnly(hbtSupportPropItem, false);
                            SetReadOnly(doutSupportPropItem, false);
                            break;
                        }
                    // RMIO_R1E0 opens the same entries as RMIO but leaves TargetID in its current
                    // category.
                    case ExtendedTargetType.RMIO_R1E0:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(nodeNumberProp, false);
                            SetReadOnly(targetIdPropItem, false);
                            SetReadOnly(functionalityProp, false);
                            SetReadOnly(hbtSupportPropItem, false);
                            SetReadOnly(doutSupportPropItem, false);
                            break;
                        }
                    // PIM_ver_1 leaves Name untouched and opens NncWithoutVirtualOption rather
                    // than Nnc, plus Functionality and the two support flags.
                    case ExtendedTargetType.PIM_ver_1:
                        {
                            SetReadOnly(withoutVirtueOption, false);
                            SetReadOnly(functionalityProp, false);
                            SetReadOnly(hbtSupportPropItem, false);
                            SetReadOnly(doutSupportPropItem, false);
                            break;
                        }
                    // Pal_ver_2 is the only case that makes TargetID read-only; TargetID still
                    // moves to the network parameters category, and HbtSupport is the only support
                    // flag opened.
                    case ExtendedTargetType.Pal_ver_2:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(targetIdPropItem, true);
                            SetReadOnly(hbtSupportPropItem, false);
                            if (targetIdPropItem != null)
                            {
                                targetIdPropItem.Category = SystemConfigurationResources.NetworkParametersGategory;
                            }
                            break;
                        }
                    // Pal_ver_3 matches Pal_ver_2 except that TargetID becomes editable.
                    case ExtendedTargetType.Pal_ver_3:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(targetIdPropItem, false);
                            SetReadOnly(hbtSupportPropItem, false);
                            if (targetIdPropItem != null)
                            {
                                targetIdPropItem.Category = SystemConfigurationResources.NetworkParametersGategory;
                            }
                            break;
                        }
                    // CCD_xml_DIN opens TargetID but files it under the general category instead
                    // of network parameters.
                    case ExtendedTargetType.CCD_xml_DIN:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(targetIdPropItem, false);
                            if (targetIdPropItem != null)
                            {
                                targetIdPropItem.Category = SystemConfigurationResources.GeneralCategoryDisplayName;
                            }
                            break;
                        }
                    // PSB_Rev_A opens Name, Nnc and TargetID without changing TargetID's category.
                    case ExtendedTargetType.PSB_Rev_A:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(nodeNumberProp, false);
                            SetReadOnly(targetIdPropItem, false);
                            break;
                        }
                    // Pal_ver_1 opens only Name and TargetID and, unlike Pal_ver_2 and Pal_ver_3,
                    // leaves HbtSupport and the TargetID category alone.
                    case ExtendedTargetType.Pal_ver_1:
                        {
                            SetReadOnly(namePropItem, false);
                            SetReadOnly(targetIdPropItem, false);
                            break;
                        }
                    // Any target type not listed above leaves every entry as it was.
                    default:
                        {
                            break;
                        }
                }
            }
            // The refresh is requested even when no ExtendedTargetType entry was found.
            refresh = true;
        }
    }
}
