/*
 * Discovers drives reachable from this machine and returns connection info for each. UDP discovery
 * asks UdpLocator for 1.5 seconds and keys each result by device id. The USB and RS-232 searches
 * both query WMI for Win32_PnPEntity devices and split them by the manufacturer constant, so a COM
 * device counts as USB when its manufacturer matches and as RS-232 otherwise. Port names are cut
 * out of each device caption, and RS-232 entries get a default baud rate and no parity.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using DeviceUdpLocator;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents.Locator
{
    public class DriveLocator
    {
        public static IList<KeyValuePair<string, IDriveCommunicationInfo>> GetUDPDevices()
        {
            IList<KeyValuePair<string,IDriveCommunicationInfo> > devices = new List<KeyValuePair<string,IDriveCommunicationInfo>>();
            List<IpAddressIdentity> rawDevices = UdpLocator.LocateGoldDrives(1500); //1.5 sec
            foreach (var item in rawDevices)
            {
                // Results go into a list, not a dictionary, so two answers with the same device id
                // are both kept.
                devices.Add(
                    new KeyValuePair<string, IDriveCommunicationInfo>( 
                        item.DeviceId,
                        DriveCommunicationFactory.CreateUDPCommunicationInfo((IPAddress)item.DeviceIpAddress,
                                                                             (IPAddress)item.NicIpAddress,
                                                                             item.DeviceType)
                                                                             )
                            );
            }
            return devices;
        }

        public static IList<IDriveCommunicationInfo> GetUSBDevices()
        {
            IList<IDriveCommunicationInfo> devices = new List<IDriveCommunicationInfo>();
            var ports = GetUSBPorts();
            foreach (var port in ports)
            {
                devices.Add(DriveCommunicationFactory.CreateUSBCommunicationInfo(port));
            }
            return devices;
        }

        /// <summary>
        /// Get all RS232 devices available on the machine
        /// </summary>
        /// <returns></returns>
        public static IList<IDriveCommunicationInfo> GetRS232Devices()
        {
            IList<IDriveCommunicationInfo> devices = new List<IDriveCommunicationInfo>();
            var ports = GetRS232Ports();
            foreach (var port in ports)
            {
                // Each RS-232 port is offered at 115200 baud with no parity; the actual device
                // settings are not probed.
                devices.Add(DriveCommunicationFactory.CreateRS232CommunicationInfo(port, defaultBaudRate, Parity.None));
            }
            return devices;
        }

        private static List<string> GetUSBPorts()
        {
            List<string> devices = new List<string>();
            // Every plug-and-play entity is listed, and the filtering by Manufacturer happens in
            // the loop rather than in the WQL query.
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
            foreach (System.Management.ManagementObject sysDeviceInfo in searcher.Get())
            {
                // Any failure for one device, such as a null Caption, only skips that device.
                try
                {
                    string manufacturer = string.Empty;
                    if (sysDeviceInfo["Manufacturer"] != null)
                    {
                        manufacturer = sysDeviceInfo["Manufacturer"].ToString();
                    }

                    if (manufacturer == Elmomanufacturer)
                    {
                        string name = sysDeviceInfo["Caption"].ToString();
                        // The port name is the text inside the last parentheses of the caption.
                        // For a caption ending "(COM5)", start is one past '(' and lenght covers
                        // C, O, M and 5, giving "COM5". With no '(' start is 0, and with ')'
                        // missing or placed before '(' lenght is not positive, so the device is
                        // skipped.
                        int start = name.LastIndexOf('(') + 1;
                        int lenght = name.LastIndexOf(')') - start;
                        if (start > 0 && lenght > 0)
                            devices.Add(name.Substring(start, lenght));
                    }
                }
                catch { }
            }
            return devices;
        }

        private static List<string> GetRS232Ports()
        {
            List<string> devices = new List<string>();
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
            foreach (System.Management.ManagementObject sysDeviceInfo in searcher.Get())
            {
                try
                {
                    string manufacturer = string.Empty;
                    if (sysDeviceInfo["Manufacturer"] != null)
                    {
                        manufacturer = sysDeviceInfo["Manufacturer"].ToString();
                    }

                    // Matching "COM" anywhere in the caption and excluding the manufacturer
                    // constant makes this search the complement of the USB search for COM devices.
                    if (sysDeviceInfo["Caption"].ToString().Contains("COM") && manufacturer != Elmomanufacturer)
                    {
                        string name = sysDeviceInfo["Caption"].ToString();
                        int start = name.LastIndexOf('(') + 1;
                        int lenght = name.LastIndexOf(')') - start;
                        if (start > 0 && lenght > 0)
                            devices.Add(name.Substring(start, lenght));
                    }
                }
                catch { }
            }
            return devices;
        }
        #region inner members

        static readonly uint defaultBaudRate = 115200;
        static readonly string Elmomanufacturer = "GALLEREX LTD.";

        #endregion

    }
}
