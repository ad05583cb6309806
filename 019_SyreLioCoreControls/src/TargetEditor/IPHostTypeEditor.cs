/*
 * Offers a drop-down editor that lists the IPv4 addresses of Ethernet adapters that are up and
 * returns the chosen address as a string. GetAdaptersShort builds entries of the form description,
 * " , ", address. FillListBoxItems loads those entries inside a CursorKeeper scope; when there are
 * none, it shows an error panel and returns false. PrepareValidReturnValue splits the selected
 * entry at its comma to recover the address. The structs and the GetAdaptersInfo import describe
 * the iphlpapi adapter layout for native calls.
 */
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.Core.UI.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyreLio.Core.Controls.TargetEditor
{
    public class IPHostTypeEditor : DropDownUITypeEditor
    {
        #region-- Class members --

        /// <summary>
        /// Field order and the fixed SizeConst lengths set the marshalled layout, so reordering or
        /// resizing fields shifts every later field read from native memory.
        /// </summary>
        public struct IP_ADDR_STRING
        {
            public IntPtr Next;
            public IP_ADDRESS_STRING IpAddress;
            public IP_ADDRESS_STRING IpMask;
            public int Context;
        }
        public struct IP_ADDRESS_STRING
        {
            [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 16)]
            public string Address;
        }
        public struct IP_ADAPTER_INFO
        {
        /// <summary>
        /// Next holds the native pointer to the following adapter record, forming a linked list.
        /// </summary>
        public IntPtr Next;
        public int ComboIndex;
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 260)]
        public string AdapterName;
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 132)]
        public string AdapterDescription;
        public UInt32 AddressLength;
        [MarshalAs(UnmanagedType.ByValArray,SizeConst = 8)]
        public byte[] Address;
        public int Index;
        public UInt32 Type;
        public UInt32 DhcpEnabled;
        public IntPtr CurrentIpAddress;
        public IP_ADDR_STRING IpAddressList;
        public IP_ADDR_STRING GatewayList;
        public IP_ADDR_STRING DhcpServer;
        public bool HaveWins;
        public IP_ADDR_STRING PrimaryWinsServer;
        public IP_ADDR_STRING SecondaryWinsServer;
        public int LeaseObtained;
        public int LeaseExpires;

    }
        public const int ERROR_BUFFER_OVERFLOW = 111;
        public const int MAX_ADAPTER_NAME_LENGTH = 256;
        public const int MAX_ADAPTER_ADDRESS_LENGTH = 8;
        public const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;

        /// <summary>
        /// The ref buffer length lets the native call report the size it needs.
        /// </summary>
        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
        public static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref long pBufOutLen);
        #endregion

        protected override bool FillListBoxItems(ListBox listBox, ITypeDescriptorContext context, object value)
        {
            using (CursorKeeper cursor = new CursorKeeper())
            {
                List<string> adapters = GetAdaptersShort();
                // A null list is checked as well as an empty one, and both lead to the same error
                // result.
                if ((adapters == null) || (adapters.Count == 0))
                {
                    MessagePanel.ShowErrorMessagePanel("System configuration", "No Host Communications", MessageBoxButtons.OK);
                    return false;
                } // if

                foreach (string adapter in adapters)
                {
                    listBox.Items.Add(adapter);
                } // foreach
            } // using

            return true;

        }
        /// <summary>
        /// Without a selection, the incoming value passes through unchanged.
        /// </summary>
        protected override object PrepareValidReturnValue(ListBox listBox, ITypeDescriptorContext context, object value)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                string item = listBox.SelectedItems[0].ToString();
                char[] delimiterChars = { ',' };

                string[] words = item.Split(delimiterChars);

                // For example, the entry "Eth , A" splits into "Eth " and " A", and Trim gives
                // "A".
                value = words[1].Trim();
            } // if


            // A null value becomes an empty string, so callers never receive null.
            return value ?? string.Empty;
        }

        protected override object PrepareInvalidReturnValue(ITypeDescriptorContext context, object value)
        {
            return value ?? string.Empty;
        }
        public static List<string> GetAdaptersShort()
        {
            List<string> adapters = new List<string>();

            // The adapter description and address are joined with " , " so that
            // PrepareValidReturnValue can split them apart again.
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only Ethernet interfaces whose status is Up are included.
                if ((networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet) &&
                    (networkInterface.OperationalStatus == OperationalStatus.Up))
                {
                    IPInterfaceProperties ipProperties = networkInterface.GetIPProperties();
                    foreach (UnicastIPAddressInformation ip in ipProperties.UnicastAddresses)
                    {
                        // Only IPv4 (InterNetwork) addresses are kept, so each adapter adds one
                        // entry per IPv4 address and none for IPv6.
                        if (!ip.Address.IsIPv6LinkLocal && (ip.Address.AddressFamily == AddressFamily.InterNetwork))
                        {
                            adapters.Add(networkInterface.Description + " , " + ip.Address);
                        } // if
                    } // foreach
                } // if
            } // foreach

            return adapters;
        }

    }
}
