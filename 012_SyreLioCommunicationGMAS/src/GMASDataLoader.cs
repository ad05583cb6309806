/*
 * Provides two static flags shared by every instance and subclass, plus a helper that strips IPv6
 * addresses from an address list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS
{
    public class GMASDataLoader
    {
        /// <summary>
        /// Because these are static, setting either flag affects all loaders at once, not just one
        /// instance.
        /// </summary>
        protected static bool _started;
        protected static bool _cancel;

        public static IPAddress[] Filter(IPAddress[] addrs)
        {
            IEnumerable<IPAddress> addrsFiltered = addrs.Where(addr => addr.IsIPv6LinkLocal == false && addr.AddressFamily != AddressFamily.InterNetworkV6);
            IPAddress[] ret = new IPAddress[addrsFiltered.Count()];
            int i = 0;
            foreach (IPAddress ip in addrsFiltered)
            {
                ret[i++] = ip;
            }
            return ret;
        }
    }
}
