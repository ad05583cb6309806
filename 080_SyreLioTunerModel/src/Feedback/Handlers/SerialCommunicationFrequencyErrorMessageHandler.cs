/*
 * Puts an error message on the SerialCommunicationFrequency property of a serial exclusive sensor
 * when the frequency is F500 and TS is below 100, and clears it otherwise. It runs on a full
 * refresh or a change of TS or the frequency. For example, TS 50 at F500 shows the error, while TS
 * 100 clears it. refresh is never set.
 */
#region

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.Gantry;
using SyreLio.Tuner.Model.Properties;

#endregion


namespace SyreLio.Tuner.Model.Feedback.Handlers
{
	public class SerialCommunicationFrequencyErrorMessageHandler : IModelPropertyChangedHandler
	{
		#region IModelPropertyChangedHandler Members

	        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
		{
			refresh = false;

            if (!string.IsNullOrEmpty(propertyName) && propertyName != "TS" && propertyName != "SerialCommunicationFrequency")
               
				return;

			var sensor = model as SerialExclusiveSensorModel;
			var serialCommunicationFrequency = propertyList.FirstOrDefault(x => x.Name == "SerialCommunicationFrequency");
			if (sensor != null && serialCommunicationFrequency != null)
			  if (sensor.SerialCommunicationFrequency == SerialCommunicationFrequency.F500 && sensor.TS < 100)
			    serialCommunicationFrequency.ErrorMessage = Resources.SerialCommunicationFrequencyErrorMessage;
			  else
			    serialCommunicationFrequency.ErrorMessage = string.Empty;
		}

	    #endregion
	}
}
