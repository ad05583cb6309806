namespace DraleLix.Drive.EASComponents.DriveCAN
{
    using DraleLix.Drive.EASComponents.DriveCAN.Kvaser;
    using System.Collections.Generic;

    /// <summary>
    /// A process-wide registry, one bus per key, so nodes on the same board share one CANBus.
    /// </summary>
    public static class CANBoardsDictionary
    {
        private static Dictionary<string, CANBus> canBusses;

        public static Dictionary<string, CANBus> CANBusses 
        { 
            get 
            {
                // Created lazily without locking.
                if (canBusses == null)
                {
                    canBusses = new Dictionary<string, CANBus>();
                }
                return canBusses;
            } 
        }

        /// <summary>
        /// Get object representing CANBus
        /// </summary>
        /// <param name="info">ICANNodeInfo representing the CANBus</param>
        /// <returns></returns>
        public static CANBus GetCANBus(ICANNodeInfo info)
        {
            if (info == null)
            {
                return null;
            }
            // A null key from a manufacturer's method means no bus is looked up.
            string busKey=null;
            switch (info.Manufacturer)
            {
                case CANBoardManufacturer.GMAS:
                    busKey = CANBusGMAS.GetBusKey(info);
                    break;
                case CANBoardManufacturer.Kvaser:
                    busKey = CANBusKvaser.GetBusKey(info);
                    break;
                default:
                    busKey=  CANBus.GetBusKey(info);
                    break;
            }
            if (busKey == null)
                return null;

            return GetCANBus(busKey);
        }

        /// <summary>
        /// Get object representing CANBus
        /// </summary>
        /// <param name="busKey">The internal key that represents the canbus</param>
        /// <returns></returns>
        public static CANBus GetCANBus(string busKey)
        {
            // Returns null when the key is absent; a null busKey would throw.
            if (CANBusses.ContainsKey(busKey) == false)
            {
                return null;
            }

            return CANBusses[busKey];
        }

        /// <summary>
        /// Add a new CANBus object that represents a CANBus.
        /// </summary>
        /// <param name="info">ICANNodeInfo object</param>
        /// <param name="canBus">CanBus object</param>
        public static void AddCANBus(ICANNodeInfo info, CANBus canBus)
        {
            // The key comes from the bus instance, not from info, which is ignored. If the key
            // already exists, the bus registered first is kept and this one is dropped.
            string key = canBus.GetBusKey();
            if (CANBusses.ContainsKey(key))
            {
                return;
            }
            CANBusses.Add(key, canBus);
        }
    }
}
