/*
 * On a drive version change or a full pass, adjusts which serial absolute sensor properties are
 * visible, read-only or offered, based on sensor support flags and the connected drive's firmware.
 * Firmware thresholds are compared only when a drive is connected; offline, every version-gated
 * property is treated as supported. Visibility changes go through HandlersHelper and can set
 * refresh, while read-only flags, value lists and selections are changed directly without setting
 * it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using Resources = SyreLio.Core.Resources;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class VersionDependentPropertiesHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Two resolution value lists set from outside; one of them is assigned whole to the
        /// hardware resolution item below.
        /// </summary>
        public BetterObservableCollection<ListItemModel> PanaIncNewHwResValues { get; set; }
        public BetterObservableCollection<ListItemModel> PanaIncOldHwResValues { get; set; }

        /// <summary>
        /// Handler for properties changes.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="propertyList"></param>
        /// <param name="propertyName"></param>
        /// <param name="refresh"></param>
        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            if (!string.IsNullOrEmpty(propertyName) && propertyName != Resources.Strings.Prop_DB_DriveVersion)
            {
                return;
            }

            SerialAbsoluteSensorModel sensor = model as SerialAbsoluteSensorModel;
            if (sensor != null)
            {
                // Serial data polling support makes communication time editable and shows the data
                // polling property.
                var addDispFeature = sensor.SupportSerialDataPolling();

                var propItemCommunTime = propertyList.FirstOrDefault(x => x.Name == Resources.Strings.Prop_DB_CommunicationTime);
                if (propItemCommunTime != null)
                {
                    propItemCommunTime.IsReadOnly = !addDispFeature;
                }

                if (HandlersHelper.ChangePropertyVisibility(propertyList, Resources.Strings.Prop_DB_DataPolling, addDispFeature))
                {
                    refresh = true;
                }

                // Offline, or with no page or selected drive, counts as not connected.
                var isConnected = sensor.PageModel != null && sensor.PageModel.ToolModel.SelectedDrive != null && sensor.PageModel.ToolModel.SelectedDrive.Connected;
                // Input filter and clock frequency share one gate: they are shown offline, or when
                // the version reaches the sine-sweep threshold.
                var condition = !isConnected || sensor.DriveVersion >= NotationConventions.SineSweepUnitsFirmwareVersion;
                if (HandlersHelper.ChangePropertyVisibility(propertyList, Resources.Strings.Prop_DB_InputFilter, condition))
                {
                    refresh = true;
                }
                if (HandlersHelper.ChangePropertyVisibility(propertyList, Resources.Strings.Prop_DB_ClockFrequency, condition))
                {
                    refresh = true;
                }

                var hightBitMaskProp = propertyList.FirstOrDefault(x => x.Name == Resources.Strings.Prop_DB_HighBitsMask);
                if (hightBitMaskProp != null)
                {
                    // Read-only only when connected to a drive below the threshold; offline, it
                    // stays editable.
                    hightBitMaskProp.IsReadOnly = isConnected && sensor.DriveVersion < NotationConventions.HighResolutionMaskMk2FirmwareVersion;
                }

                if (sensor.SensorID == SensorID.SerialAbsoluteSanyoPortA)
                {
                    var hwSensorResolutionProp = propertyList.FirstOrDefault(x => x.Name == Resources.Strings.Prop_DB_HwSensorResolution);
                    if (hwSensorResolutionProp != null)
                    {
                        // The same rule as the mask, applied only for this sensor ID and with its
                        // own threshold.
                        hwSensorResolutionProp.IsReadOnly = isConnected && sensor.DriveVersion < NotationConventions.SanyoFirmwareVersion;
                    }
                }

                if (sensor.SensorID == SensorID.SerialPanasoniIncremental)
                {
                    var hwPanaResProp = propertyList.FirstOrDefault(x => x.Name == Resources.Strings.Prop_DB_HwSensorResolution) as PropItem<ListItemModel>;
                    if (hwPanaResProp != null)
                    {
                        // The old list is used only for a connected drive below the threshold;
                        // offline, the new list is used.
                        if (isConnected && sensor.DriveVersion < NotationConventions.PanaInc10000ResFirmwareVersion)
                        {
                            hwPanaResProp.ValuesList = PanaIncOldHwResValues;
                        }
                        else
                        {
                            hwPanaResProp.ValuesList = PanaIncNewHwResValues;
                        }

                        // After the list swap, the item matching the sensor's resolution is
                        // re-selected. If the chosen list lacks that value, the selection becomes
                        // null.
                        if (hwPanaResProp.Value == null || (int)hwPanaResProp.Value.Value != sensor.HwSensorResolution)
                        {
                            hwPanaResProp.Value = hwPanaResProp.ValuesList.FirstOrDefault(x => (int)x.Value == sensor.HwSensorResolution);
                        }
                    }
                }
                
                // Exactly one of the two mask properties ends up visible when both exist: the
                // plain error bit mask when bitwise masks are unsupported, and the bitwise mask
                // otherwise.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, Resources.Strings.Prop_DB_ErrorBitMask, !sensor.SupportErrorBitwiseMask))
                {
                    refresh = true;
                }
                if (HandlersHelper.ChangePropertyVisibility(propertyList, Resources.Strings.Prop_DB_ErrorBitwiseMask, sensor.SupportErrorBitwiseMask))
                {
                    refresh = true;
                }
            }
        }
    }
}
