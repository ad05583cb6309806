/*
 * Shows the SensorType row in a property grid only when the model is a SensorBaseModel whose
 * sensor type is not Unknown. The refresh flag reports whether that row's visibility actually
 * changed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class SensorTypeVisibilityHandler: IModelPropertyChangedHandler
    {
        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            // A null or empty property name means a full update, so the check runs then as well.
            if (!string.IsNullOrEmpty(propertyName) && propertyName != "SensorType")
            {
                return;
            }

            SensorBaseModel sensor = model as SensorBaseModel;
            if (sensor != null && HandlersHelper.ChangePropertyVisibility(propertyList, "SensorType", sensor.SensorType != SensorTypeEnum.Unknown))
            {
                refresh = true;
            }
        }

        #endregion
    }
}
