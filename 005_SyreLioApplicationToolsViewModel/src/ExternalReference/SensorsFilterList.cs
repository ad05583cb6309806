/*
 * Sensor settings and a sensor filter list for the external reference page. The properties class
 * always reports a rotary, enabled sensor on whatever socket the caller put in SelectedSocket. The
 * filter list narrows the inherited sensor list with the IsCurrent and IsPositionUnits flags and
 * by sensor conflicts on other sockets. A change to either flag refreshes FilteredList.
 */
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.ApplicationTools.ViewModel.ExternalReference
{
    public class ExternalReferenceSensorProperties : MainSensorProperties
	{
		public Socket SelectedSocket { get; set; }

        protected override bool GetIsRotary()
        {
            return true;
        }

        protected override bool GetIsEnabled()
        {
            return true;
        }

        protected override Socket GetSocket()
        {
            return this.SelectedSocket;
        }
    }

    public class ExternalReferenceSensorsFilterList : SyreLio.Tuner.ViewModel.SensorsFilterList
    {
        public ExternalReferenceSensorProperties Properties { get; set; }

		private bool _isCurrent;
		public bool IsCurrent
		{
			get { return _isCurrent; }
			set
			{
				if (_isCurrent != value)
				{
					_isCurrent = value;
					FilteredList.Refresh();
				}
			}
		}

        private bool _isPositionUnits;
		public bool IsPositionUnits
		{
			get { return _isPositionUnits; }
			set
			{
				if (_isPositionUnits != value)
				{
					_isPositionUnits = value;
					FilteredList.Refresh();
				}
			}
		}

        /// <summary>
        /// Lets the inherited list accept an empty (null) selection.
        /// </summary>
        protected override bool AllowNull
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Current mode keeps only the two mini-current sensors, position units drop the embedded
        /// one, and the two offset-subtraction variants are always dropped. A sensor that passes
        /// these rules is then checked by the base filter.
        /// </summary>
        protected override bool FilterSensor(SensorBaseModel sensor)
        {
            if (IsCurrent && sensor.SensorID != SensorID.EmbeddedMiniCurrent && sensor.SensorID != SensorID.ExternalMiniCurrent)
			{
				return false;
			}
			if (IsPositionUnits && sensor.SensorID == SensorID.EmbeddedMiniCurrent)
			{
				return false;
			}
			if (sensor.SensorID == SensorID.ExternalMiniCurrentOffsetSubtraction || sensor.SensorID == SensorID.ExternalMiniCurrentSlitOffsetSubtraction)
			{
				return false;
			}
            return base.FilterSensor(sensor);
        }

        /// <summary>
        /// Rejects a sensor if a real socket other than Properties.SelectedSocket holds a sensor
        /// listed in its UnMatchSensors. A sensor with an empty list always passes.
        /// </summary>
        protected override bool FilterByUnmatchSensors(SensorBaseModel sensor)
        {
            foreach (SensorID unmatchSensorID in sensor.UnMatchSensors)
            {
                foreach (Socket socket in this.Sockets)
                {
                    if (this.Properties != null && this.Properties.SelectedSocket == socket)
                    {
                        continue;
                    }
                    if (socket.SocketNum != SocketEnum.NoSocket && socket.Sensor != null && socket.Sensor.SensorID == unmatchSensorID)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
