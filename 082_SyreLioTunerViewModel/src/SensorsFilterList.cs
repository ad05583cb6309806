/*
 * Keeps a sorted view over a copy of a sequence of sensor view models. Once SetFilter is called,
 * the view hides sensors the drive version does not support, UVW sensors when the list is not
 * rotary, and sensors that conflict with one already held by a socket. Subclasses change these
 * rules by overriding the virtual hooks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.XPath;
using SyreLio.Core.PropertyGrid;
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.Tuner.ViewModel
{
    public class SensorsFilterList
    {
		private IEnumerable<PropertyGridVM> sensors;
        private bool isRotary;

        public SensorsFilterList()
		{
            
        }

        public IEnumerable<PropertyGridVM> Sensors
        {
            get
            {
                return sensors;
            }
            set
            {
                sensors = value;
                // The sequence is copied into a new list, so each assignment produces a new
                // default view. A filter set earlier does not carry over, so SetFilter must be
                // called again.
                FilteredList = CollectionViewSource.GetDefaultView(new List<PropertyGridVM>(Sensors));
                // Sorts by the view model's Model.Name, A to Z.
                FilteredList.SortDescriptions.Add(new SortDescription("Model.Name", ListSortDirection.Ascending));
            }
        }

        
        public void SetFilter()
        {
            FilteredList.Filter = Filter;
        }

        public void ClearFilter()
        {
            FilteredList.Filter = null;
        }

        public virtual bool IsRotary
        {
            get
            {
                return isRotary;
            }
            set
            {
                isRotary = value;
                // FilteredList is null until Sensors is first set, so no refresh happens before
                // then.
                if (FilteredList != null)
                    FilteredList.Refresh();
            }
        }

        public virtual List<Socket> Sockets
        {
            get; set;
        }


        public System.ComponentModel.ICollectionView FilteredList
        {
            get; private set;
        }

        /// <summary>
        /// Items whose model is not a SensorBaseModel skip the sensor rules and are kept or hidden
        /// according to AllowNull.
        /// </summary>
        private bool Filter(object item)
        {
            PropertyGridVM vm = item as PropertyGridVM; 
            SensorBaseModel sensor = vm.Model as SensorBaseModel;
            if (sensor == null)
                return this.AllowNull;
            return FilterSensor(sensor);
        }

        protected virtual bool AllowNull
        {
            get
            {
                return false;
            }
        }

        protected virtual bool FilterSensor(SensorBaseModel sensor)
        {
            if (!sensor.SupportedByDriveVersion)
                return false;
            // UVW is offered only when rotary. Changing IsRotary refreshes the view so this check
            // runs again.
            if (!IsRotary && sensor.SensorID == SensorID.UVW)
                return false;
            
            return FilterByUnmatchSensors(sensor);
        }


        /// <summary>
        /// Hides the sensor if any socket holds a sensor whose ID is in this sensor's
        /// UnMatchSensors. Example: UnMatchSensors is {A} and a socket holds A, so the result is
        /// false. Sockets must be set before the view filters.
        /// </summary>
        protected virtual bool FilterByUnmatchSensors(SensorBaseModel sensor)
        {
            foreach (SensorID id in sensor.UnMatchSensors)
            {
                foreach (Socket s in Sockets)
                    if (s.Sensor != null && s.Sensor.SensorID == id)
                    {
                        return false;
                    }
            }
            return true;
        }

    }
}
