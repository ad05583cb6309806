/*
 * Finds devices on the network and returns them keyed by IP address, keeping the first entry per
 * address. LocateUDPDrives queries DriveLocator over UDP, while the PMAS and GMAS searches share a
 * helper that converts MMC connection info. The parameterless LocateMaestroDevices runs both MMC
 * searches in parallel and merges them, letting GMAS entries take precedence.
 */
namespace SyreLio.Communication.Base.Locator
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using Common.Logging;
    using DraleLix.Drive.EASComponents.Locator;
    using DraleLix.GMAS.MMCLibDotNET.Locator;

    public class IPDeviceLocator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IPDeviceLocator));

        public static Dictionary<IPAddress, LocatedDevice> LocateUDPDrives()
        {
            var resultSet = new Dictionary<IPAddress, LocatedDevice>();
            var foundDrives = DriveLocator.GetUDPDevices();

            var items = from drive in foundDrives select drive;
            foreach (var item in items)
            {
                // Several found entries can share an address; only the first one reaching the loop
                // is kept.
                IPAddress driveEasIpAddress = item.Value.IPCommInfo.Address;
                //// Remove duplicate IP addresses
                if (resultSet.ContainsKey(driveEasIpAddress))
                {
                    continue;
                }

                // TargetName is the device type followed by the entry's dictionary key inside
                // "(SN. ...)", so type T with key 5 gives "T (SN. 5)".
                LocatedDevice result = new LocatedDevice
                {
                    IPAddress = driveEasIpAddress,
                    HostIP = item.Value.IPCommInfo.HostAddress.ToString(),
                    TargetIP = item.Value.IPCommInfo.Address.ToString(),
                    TargetName = string.Format(item.Value.DeviceType + " (SN. {0})", item.Key),
                };
                resultSet.Add(result.IPAddress, result);
            }

            return resultSet;
        }

        /// <summary>
        /// A null list logs a message and returns an empty dictionary; an empty list returns one
        /// silently. Duplicate device addresses keep the first entry.
        /// </summary>
        protected static Dictionary<IPAddress, LocatedDevice> LocateMaestroDevices(IList<MMCConnectionInfo> devices)
        {
            Dictionary<IPAddress, LocatedDevice> resultSet = new Dictionary<IPAddress, LocatedDevice>();
            if (devices != null)
            {
                if (devices.Count > 0)
                {
                    foreach (MMCConnectionInfo mmcConnectionInfo in devices)
                    {
                        LocatedDevice result = new LocatedDevice();
                        result.TargetIP = mmcConnectionInfo.DeviceIpAddress.ToString();
                        result.HostIP = mmcConnectionInfo.NicIpAddress.ToString();
                        result.IPAddress = mmcConnectionInfo.DeviceIpAddress;
                        result.TargetName = MMCConnectionInfo.MakeTargetName(mmcConnectionInfo.DeviceId);
                        if (!resultSet.ContainsKey(result.IPAddress))
                        {
                            resultSet.Add(result.IPAddress, result);
                        }
                    }

                    return resultSet;
                }
            }
            else
            {
                Log.Info("LocateMaestroDevices : No devices were found");
            }

            return resultSet;
        }

        public static Dictionary<IPAddress, LocatedDevice> LocatePmasDevices()
        {
            Dictionary<IPAddress, LocatedDevice> resultSet = LocateMaestroDevices(MMCLocator.GetPmasConnectionInfo());

            return resultSet;
        }

        public static Dictionary<IPAddress, LocatedDevice> LocateGmasDevices()
        {
            Dictionary<IPAddress, LocatedDevice> resultSet = LocateMaestroDevices(MMCLocator.GetGmasConnectionInfo());

            return resultSet;
        }

        public static Dictionary<IPAddress, LocatedDevice> LocateMaestroDevices()
        {
            Dictionary<IPAddress, LocatedDevice> gmasDict = null;
            Dictionary<IPAddress, LocatedDevice> pmasDict = null;

            // Both searches run on pool threads and WaitAll blocks until each finishes; an
            // exception in either surfaces from WaitAll as an AggregateException.
            List<Task> taskList = new List<Task>() 
            {
                Task.Factory.StartNew(() => { gmasDict = LocateGmasDevices(); }),
                Task.Factory.StartNew(() => { pmasDict = LocatePmasDevices(); }),
            };

            Task.WaitAll(taskList.ToArray());
            // Neither dictionary is null once both tasks complete, so with no GMAS devices the
            // PMAS result, possibly empty, is returned as is.
            if ((gmasDict == null) || (gmasDict.Count == 0))
            {
                return pmasDict;
            }

            if ((pmasDict != null) && (pmasDict.Count > 0))
            {
                // Only PMAS addresses absent from GMAS are added, so a device seen by both keeps
                // its GMAS entry; the returned dictionary is the GMAS one, extended in place.
                var notExistItems = from pair in pmasDict where !gmasDict.ContainsKey(pair.Key) select pair;
                foreach (var pair in notExistItems)
                {
                    gmasDict.Add(pair.Key, pair.Value);
                }
            }

            return gmasDict;
        }
    }
}
