/*
 * For a Yaskawa port A serial absolute sensor, swaps the HwSensorResolution choices between the
 * two lists held in the handler's properties as the encoder type changes, then reselects the
 * model's current resolution. It also toggles which of the HwSensorResolution and
 * HwSensorResolutionRange rows is visible, and makes CountsPerRevolution read-only for an absolute
 * encoder. Both lists are supplied from outside through the properties. Nothing happens unless the
 * model has this sensor type and both resolution rows exist in the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    #region YaskawaHwResolutionValuesHandler
    /// <summary>
    /// This handler takes care for the SerialAbsoluteYaskawaPortASensorModel HwSensorResolution and Encoder Type logic.
    /// </summary>
    public class YaskawaHwResolutionValuesHandler : IModelPropertyChangedHandler
    {
        #region Properties

        /// <summary>
        /// Assigned as the HwSensorResolution choices for every encoder type except Absolute.
        /// </summary>
        public BetterObservableCollection<ListItemModel> IncrementalValues { get; set; }
        /// <summary>
        /// Assigned as the HwSensorResolution choices when the encoder type is Absolute.
        /// </summary>
        public BetterObservableCollection<ListItemModel> AbsoluteValues { get; set; }
        #endregion

        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            // An empty name stands for a full update and also passes this check.
            if (!string.IsNullOrEmpty(propertyName) && propertyName != "EncoderType")
            {
                //only when Incremental/Absolute get changed we update HwSensorResolution's values.
                return;
            }

            SerialAbsoluteYaskawaPortASensorModel sensor = model as SerialAbsoluteYaskawaPortASensorModel;
            PropItem<ListItemModel> hwSensorResolutionPropItem = propertyList.FirstOrDefault(x => x.Name == "HwSensorResolution") as
                                                                 PropItem<ListItemModel>;
            PropItem<int> hwSensorResolutionRangePropItem = propertyList.FirstOrDefault(x => x.Name == "HwSensorResolutionRange") as
                                                                 PropItem<int>;

            if (sensor != null && hwSensorResolutionPropItem != null && hwSensorResolutionRangePropItem != null)
            {

                #region Control the HwSensorResolution property item

                if (sensor.EncoderType == YaskawaEncoderType.Absolute)
                {
                    hwSensorResolutionPropItem.ValuesList = AbsoluteValues;
                }
                else
                {
                    hwSensorResolutionPropItem.ValuesList = IncrementalValues;
                }

                // The list is replaced first, so this lookup searches the new choices. A
                // resolution absent from them leaves the row's value null.
                if (hwSensorResolutionPropItem.Value == null || (int)hwSensorResolutionPropItem.Value.Value != sensor.HwSensorResolution)
                {
                    hwSensorResolutionPropItem.Value = hwSensorResolutionPropItem.ValuesList.FirstOrDefault(x => (int)x.Value == sensor.HwSensorResolution);
                }

                #endregion

                #region Change HwSensorResolution and HwSensorResolutionRange visibility

                // Incremental3 hides the fixed choice list and shows the range row instead, and
                // every other encoder type does the reverse. Each line keeps refresh true once an
                // earlier step has set it.
                if (sensor.EncoderType == YaskawaEncoderType.Incremental3)
                {
                    refresh = HandlersHelper.ChangePropertyVisibility(propertyList, "HwSensorResolution", false) ? true : refresh;
                    refresh = HandlersHelper.ChangePropertyVisibility(propertyList, "HwSensorResolutionRange", true) ? true : refresh;
                }
                else
                {
                    refresh = HandlersHelper.ChangePropertyVisibility(propertyList, "HwSensorResolution", true) ? true : refresh;
                    refresh = HandlersHelper.ChangePropertyVisibility(propertyList, "HwSensorResolutionRange", false) ? true : refresh;
                }

                #endregion

                #region CountsPerRevolution check
                //CountsPerRevolution should not be writable when when EncoderType is Absolute
                IPropItem pi = propertyList.FirstOrDefault(x => x.Name == "CountsPerRevolution");
                if (pi != null)
                {
                    bool isReadonly = sensor.EncoderType == YaskawaEncoderType.Absolute;
                    // Compared before the assignment, so refresh only turns true when the
                    // read-only state really flips.
                    refresh = pi.IsReadOnly != isReadonly ? true : refresh;
                    pi.IsReadOnly = isReadonly;
                }
                #endregion
            }
        }
        #endregion
    }
    #endregion
}
