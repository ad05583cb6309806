/*
 * Waits on a list of WaitHandles through the Win32 WaitForMultipleObjects call and returns its raw
 * result code. Callers fill Handles, choose the timeout and wait-all mode in the constructor or
 * fields, and compare the result with the WAIT_ constants.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;


namespace SyreLio.Core.Base.Utils
{
    public class MultiObjectWaitHelper
    {
        /// <summary>
        /// With wait-all off, a result of WAIT_OBJECT_0 + n or WAIT_ABANDONED_0 + n refers to
        /// handle n in list order.
        /// </summary>
        public const uint WAIT_OBJECT_0 = 0x00000000;
        public const uint WAIT_ABANDONED_0 = 0x00000080;
        public const uint WAIT_TIMEOUT = 0x00000102;
        public const uint WAIT_FAILED = uint.MaxValue;


        [DllImport("kernel32.dll")]
        static extern uint WaitForMultipleObjects(uint nCount,
            IntPtr[] lpHandles,
            bool bWaitAll,
            uint dwMilliseconds);


        public List<WaitHandle> Handles = new List<WaitHandle>();

        public uint WaitTimeout;
        public bool NeedWaitAll;

        public MultiObjectWaitHelper(uint timeout = 1000,  bool waitAll = false)
        {
            WaitTimeout = timeout;
            NeedWaitAll = waitAll;
        }

        public uint WaitFor(uint timeout)
        {
            uint count = (uint)Handles.Count;

            if (count == 0)
            {
                // An empty list returns at once without the native call.
                return WAIT_FAILED;
            }

            var hlist = new IntPtr[(int)count];
            uint i = 0;
            foreach (WaitHandle h in Handles)
            {
                // Only raw handles are passed, so the WaitHandle objects must stay undisposed
                // until the call returns.
                hlist[i++] = h.Handle;
            }

            return WaitForMultipleObjects(count, hlist, NeedWaitAll, timeout);
        }

        public uint WaitFor()
        {
            return WaitFor(WaitTimeout);
        }
    }
}
