/*
 * Holds an address, a host address and a port, each set once in the constructor. CompareTo reports
 * which field differs instead of giving an order: 0 when all three match, 1, 2 or 3 for the first
 * differing field, and -1 or -2 when the argument is null or not an IIPBaseInfo.
 */
using System;
using System.Net;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Holds IP address and port information
    /// </summary>
    public class IPBaseInfo : IIPBaseInfo, IComparable
    {
        private IPAddress _address;
        private IPAddress _host_address;
        private ushort _port;
        public IPBaseInfo(IPAddress address, IPAddress hostAddress, ushort port = 5001)
        {
            _address = address;
            _port = port;
            _host_address = hostAddress;
        }

        public IPAddress Address
        {
            get
            {
                return _address;
            }
        }

        public IPAddress HostAddress
        {
            get
            {
                return _host_address;
            }
        }

        public ushort Port
        {
            get
            {
                return _port;
            }
        }

        #region Comparable
        /// <summary>
        /// The codes depend only on which field differs, so a.CompareTo(b) and b.CompareTo(a)
        /// return the same value.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return (-1);
            }
            else
            {
                IIPBaseInfo ibi = obj as IIPBaseInfo;
                if (ibi == null)
                {
                    return (-2);
                }
                // The static object.Equals treats two null addresses as equal, and a null against
                // a non-null address as different.
                if (!Equals(this.Address, ibi.Address))
                {
                    return (1);
                }
                if (!Equals(this.HostAddress, ibi.HostAddress))
                {
                    return (2);
                }
                if (this.Port != ibi.Port)
                {
                    return (3);
                }
                return (0);
            }
        }
        #endregion
    }
}
