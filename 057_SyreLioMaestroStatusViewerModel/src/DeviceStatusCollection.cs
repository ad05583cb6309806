/*
 * Builds an observable list of device statuses from a list of targets or from a Maestro's network
 * targets. Each GMASNetworkTargetModel gets a status from BaseDeviceStatus.CreateInstance, and
 * entries of any other type are skipped. The copy methods put the same status objects into new
 * collections. Dispose runs once, optionally disposes every item and then empties the list.
 */
using SyreLio.Core.Base.Utils;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.MaestroStatusViewer.Model
{
    /// <summary>
    /// Device statuses collection
    /// </summary>
    public class DeviceStatusCollection : ObservableCollection<BaseDeviceStatus>, IDisposable
    {
        #region Constructors

        public DeviceStatusCollection(bool disposeItems)
            : base()
        {
            IsDisposed = false;
            DisposeItems = disposeItems;
        }

        /// <summary>
        /// By default the collection disposes its items when it is disposed.
        /// </summary>
        public DeviceStatusCollection() : this(true)
        {
            
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates a new instance of the device status collection
        /// </summary>

        public static DeviceStatusCollection CreateInstance(List<TargetModel> targets)
        {
            DeviceStatusCollection retVal = new DeviceStatusCollection();
            
            // A null list yields an empty collection.
            if (targets != null)
            {
                for (int i = 0; i < targets.Count; i++)
                {
                    GMASNetworkTargetModel target = targets[i] as GMASNetworkTargetModel;
                    
                    if (target != null)
                    {
                        BaseDeviceStatus targetStatus = BaseDeviceStatus.CreateInstance(target);
                        // RowIndex is the 1-based position in the source list, so skipped targets
                        // leave gaps: for [GMAS, other, GMAS] the row indexes are 1 and 3.
                        targetStatus.RowIndex = i + 1;
                        retVal.Add(targetStatus);
                    }                    
                }
            }

            return retVal;
        }

        public static DeviceStatusCollection CreateInstance(MaestroTargetModel maestro)
        {
            // A null Maestro leads to a null list and so to an empty collection.
            var targets = maestro != null ? maestro.GetNetworkTargets() : null;
            return CreateInstance(targets);
        }

        public object Copy()
        {
            DeviceStatusCollection retVal = new DeviceStatusCollection();

            retVal.AddRange(this);

            return retVal;
        }

        #endregion

        public DeviceStatusCollection Copy(int startFrom, int number = 0)
        {
            // Zero means "to the end": with Count 10 and startFrom 4, number becomes 6 and items 4
            // to 9 are copied.
            if (number == 0)
            {
                number = Count - startFrom;
            }

            DeviceStatusCollection retVal = new DeviceStatusCollection();

            // A request that is out of range yields an empty collection instead of throwing: with
            // Count 10, startFrom 8 and number 5 gives nothing, and so does a negative start or
            // number.
            if (startFrom >= 0 && number > 0 && startFrom + number <= Count)
            {
                for (int i = startFrom; i < startFrom + number; i++)
                {
                    retVal.Add(this[i]);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the number of displayed items
        /// </summary>
        public int DisplayedCount { get { return this.Count(status => status.IsDisplayed); } }

        public bool DisposeItems
        {
            get; set;
        }

        public bool IsDisposed { get; protected set; }

        public void Dispose()
        {
            // Repeated calls do nothing once the collection has been disposed.
            if (IsDisposed)
                return;

            if (Count > 0)
            {
                if (DisposeItems)
                {
                    for (int i = 0; i < Count; i++)
                    {
                        this[i].Dispose();
                    }
                }
                // The list is cleared even when DisposeItems is false, in which case the items are
                // only removed.
                Clear();
            }

            IsDisposed = true;
        }
    }
}
