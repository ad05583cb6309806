/*
 * Renames the Gain property's label to match the analog input's signal type. It runs on a full
 * refresh (null or empty property name) or when SignalType changes. The label is read from the
 * resource entry whose key is AnalogInputGain_ followed by the SignalType value, formatted with
 * string.Format. refresh is never set.
 */
#region

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;
using SyreLio.Tuner.Model.Properties;

#endregion


namespace SyreLio.Tuner.Model.Feedback.Handlers
{
	public class AnalogInputGainDisplayNameHandler : IModelPropertyChangedHandler
	{
		#region IModelPropertyChangedHandler Members

		public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName,
		                    out bool refresh)
		{
			refresh = false;

			if (!string.IsNullOrEmpty(propertyName) && propertyName != "SignalType")
				return;

            var sensor = model as AnalogInputNumber1SensorModel;

			var gainProperty = propertyList.FirstOrDefault(x => x.Name == "Gain");
            if (sensor != null && gainProperty != null)
				gainProperty.DisplayName = Resources.ResourceManager.GetString(string.Format("AnalogInputGain_{0}", sensor.SignalType));
		}

		#endregion
	}
}
