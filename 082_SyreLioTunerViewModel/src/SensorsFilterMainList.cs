/*
 * Filters the sensor choices for a main sensor slot. Rotary state comes from MainProperties, items
 * without a sensor model are kept, and planar or VPF mode narrows the list to a single sensor
 * kind. Events from MainProperties and OtherMainProperties trigger refreshes, so Sensors should be
 * assigned before those events or the mode setters fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.Tuner.ViewModel
{
    public class SensorsFilterMainList : SensorsFilterList
    {
        private bool isPlannar;
        private bool isVPF;
        private MainSensorProperties otherMainProperties;
        private MainSensorProperties mainProperties;
        /// <summary>
        /// Set by a socket change so that the next SensorChanged event is handled as caused by that
        /// socket change; that event clears it.
        /// </summary>
        private bool changedbysocket;

        public bool IsPlannar
        {
            get
            {
                return isPlannar;
            }
            set
            {
                if (value != isPlannar)
                {
                    isPlannar = value;
                    // There is no null check, so Sensors must be assigned before this flag
                    // changes.
                    this.FilteredList.Refresh();
                }
            }
        }

        public bool IsVPF
        {
            get
            {
                return isVPF;
            }
            set
            {
                if (value != isVPF)
                {
                    isVPF = value;
                    this.FilteredList.Refresh();
                }
            }
        }

        public MainSensorProperties OtherMainProperties
        {
            get
            {
                return otherMainProperties;
            }
            set
            {
                otherMainProperties = value;
                // The other main sensor's choice and enabled state feed FilterByUnmatchSensors, so
                // a change to either one refreshes the view.
                otherMainProperties.SensorChanged += new EventHandler<SensorEventArgs>(mainProperties_Changed);
                otherMainProperties.IsEnabledChanged += new EventHandler(mainProperties_Changed);
                
            }
        }

        public MainSensorProperties MainProperties
        {
            get
            {
                return mainProperties;
            }
            set
            {
                mainProperties = value;
                // A socket change only raises the flag; the refresh waits for the sensor change
                // that follows it.
                mainProperties.SocketChanged += new EventHandler(mainProperties_SocketChanged);
                mainProperties.SensorChanged += new EventHandler<SensorEventArgs>(mainProperties_SensorChanged);
                mainProperties.IsRotaryChanged += new EventHandler(mainProperties_Changed);
            }
        }

        protected override bool AllowNull
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// MainProperties owns the rotary state, and this setter throws. The view refreshes through
        /// IsRotaryChanged instead.
        /// </summary>
        public override bool IsRotary
        {
            get
            {
                return MainProperties.IsRotary;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// The FilterByUnmatchSensors override below does not read this list.
        /// </summary>
        public override List<Socket> Sockets
        {
            get
            {
                return MainProperties.AllSockets;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only acts on a sensor change that came after a socket change. It clears the flag,
        /// refilters, and raises a Sensor property change on MainProperties. Other sensor changes
        /// are ignored here.
        /// </summary>
        void mainProperties_SensorChanged(object sender, SensorEventArgs e)
        {
            if (changedbysocket)
            {
                changedbysocket = false;
                FilteredList.Refresh();
                mainProperties.RaisePropertyChanged("Sensor");
            }
        }

        void mainProperties_SocketChanged(object sender, EventArgs e)
        {
            changedbysocket = true;
        }

        void mainProperties_Changed(object sender, EventArgs e)
        {
            if (FilteredList != null)
                FilteredList.Refresh();
        }

        public SensorsFilterMainList()
        {
        }

        /// <summary>
        /// Planar takes priority over VPF: with both set, only LinearIncremental passes. Otherwise
        /// the listed IDs are always hidden, and the remaining sensors go through the base checks.
        /// </summary>
        protected override bool FilterSensor(SensorBaseModel sensor)
        {
            if (IsPlannar)
            {
                if (sensor.SensorID == SensorID.LinearIncremental)
                    return true;
                return false;
            }
            if (IsVPF)
            {
                if (sensor.SensorID == SensorID.AnalogSinCos)
                    return true;
                return false;
            }
            if (sensor.SensorID == SensorID.AnalogEncoder || sensor.SensorID == SensorID.FORCRaw ||
                sensor.SensorID == SensorID.DigitalSinCos || sensor.SensorID == SensorID.AnalogSinCos ||
                sensor.SensorID == SensorID.Sigma || sensor.SensorID == SensorID.LinearSigma ||
                sensor.SensorID == SensorID.LinearAbsolute)
                return false;
            return base.FilterSensor(sensor);
        }


        /// <summary>
        /// Checks conflicts only against the other main sensor, not against every socket. Every
        /// sensor passes if the other slot is disabled, has no sensor, or uses the same default
        /// socket. Example: the other slot holds X on a different socket and UnMatchSensors
        /// contains X, so the sensor is hidden.
        /// </summary>
        protected override bool FilterByUnmatchSensors(SensorBaseModel sensor)
        {
            if (!OtherMainProperties.IsEnabled || OtherMainProperties.Sensor == null || OtherMainProperties.DefaultSocket == MainProperties.DefaultSocket)
                return true;
            return !sensor.UnMatchSensors.Any(id=> id == OtherMainProperties.Sensor.SensorID); 
        }
    }
}
