/*
 * Loads the CanlibCLSNET assembly at run time and calls static methods of its canlibCLSNET.Canlib
 * class by name through reflection. The assembly, type and instance are each loaded or created on
 * first use and cached in static fields. Each wrapper puts its arguments in an object array,
 * invokes the method of the same name and casts the boxed result. Where the library fills out
 * parameters, the wrapper reads them back from the array after the call.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DraleLix.Drive.EASComponents.DriveCAN.Kvaser
{
    internal static class CANBusKvaserAssemblyResolver
    {
        /// <summary>
        /// These values are passed through as int arguments or compared with int results, so they
        /// must match what the loaded library expects.
        /// </summary>
        public const int canBITRATE_100K = -5; 
        public const int canBITRATE_10K = -9;
        public const int canBITRATE_125K = -4;
        public const int canBITRATE_1M = -1;
        public const int canBITRATE_250K = -3;
        public const int canBITRATE_500K = -2;
        public const int canBITRATE_50K = -7;
        public const int canBITRATE_62K = -6;
        public const int canBITRATE_83K = -8;
        public const int canMSG_STD = 2; 
        public const int canMSGERR_HW_OVERRUN = 512;
        public const int canMSGERR_SW_OVERRUN = 1024;
        public const int canMSG_ERROR_FRAME = 32;
        public const int canFILTER_SET_MASK_STD = 4;
        public const int canFILTER_SET_CODE_STD = 3;
        public const int canOPEN_REQUIRE_EXTENDED = 16;
        public const int canDRIVER_NORMAL = 4;

        /// <summary>
        /// Filled lazily on first use and cached; none of the three caches is guarded by a lock.
        /// </summary>
        private static Assembly canlibCLSNET;
        private static Type canlibCLSNETType;
        private static object canlibCLSNETInstance;

        private static Assembly CanlibCLSNET
        {
            get
            {
                if (canlibCLSNET != null)
                    return canlibCLSNET;

                // The DLL is taken from a subfolder next to this assembly, chosen by process
                // bitness: KvaserLib64 for a 64-bit process, KvaserLib32 otherwise.
                // Assembly.LoadFile throws if the file is not there.
                string asmPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (Environment.Is64BitProcess)
                {
                    var canLib64Path = Path.Combine(asmPath, "KvaserLib64\\CanlibCLSNET.dll");
                    canlibCLSNET = Assembly.LoadFile(canLib64Path);
                }
                else
                {
                    var canLib32Path = Path.Combine(asmPath, "KvaserLib32\\CanlibCLSNET.dll");
                    canlibCLSNET = Assembly.LoadFile(canLib32Path);
                }

                return canlibCLSNET;
            }
        }

        private static Type CanlibCLSNETType
        {
            get
            {
                if (canlibCLSNETType != null)
                    return canlibCLSNETType;

                // GetType returns null for an unknown name, and because the cache check tests for
                // null, the lookup is then repeated on every access.
                canlibCLSNETType = CanlibCLSNET.GetType("canlibCLSNET.Canlib");
                return canlibCLSNETType;
            }
        }

        private static object CanlibCLSNETInstance
        {
            get
            {
                if (canlibCLSNETInstance != null)
                    return canlibCLSNETInstance;

                // The created instance is passed as the target of every InvokeMember call,
                // although each call binds with BindingFlags.Static.
                canlibCLSNETInstance = Activator.CreateInstance(CanlibCLSNETType);
                return canlibCLSNETInstance;
            }
        }

        public static void canInitializeLibrary()
        {
            // The remaining wrappers all repeat this pattern: arguments go into an object array,
            // the method is invoked by name, and the result is cast to canStatus or int.
            CanlibCLSNETType.InvokeMember("canInitializeLibrary",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, null);
        }

        public static canStatus canReadWait(int handle, out int id, [In, Out] byte[] msg, out int dlc, out int flag, out long time, long timeout)
        {
            // The out values are zeroed first because they are boxed into args as inputs.
            // InvokeMember writes by-ref results back into the array, so slots 1, 3, 4 and 5 are
            // read afterwards. msg is the caller's own array and is passed in place.
            id = dlc = flag = 0;
            time = 0;
            object[] args = new object[] {handle, id, msg, dlc, flag, time, timeout};
            canStatus ret = (canStatus)CanlibCLSNETType.InvokeMember("canReadWait",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
            id = (int)args[1];
            dlc = (int)args[3];
            flag = (int)args[4];
            time = (long)args[5];

            return ret;
        }

        public static canStatus canGetErrorText(canStatus err, out string buf_str)
        {
            // The library's nested canStatus type is looked up, and the local value is converted
            // to it by integer value. This makes the argument match the library method's parameter
            // type.
            Type canStatusType = CanlibCLSNET.GetType("canlibCLSNET.Canlib+canStatus");
            object canStatusEnum = Enum.ToObject(canStatusType, (int)err);

            buf_str = string.Empty;
            var args = new object[] {canStatusEnum, buf_str};
            var ret = (canStatus)CanlibCLSNETType.InvokeMember("canGetErrorText",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);

            // The text is read back from slot 1, where InvokeMember writes the by-ref result.
            buf_str = (string)args[1];

            return ret;
        }

        public static canStatus canWriteWait(int handle, int id, [In, Out] byte[] msg, int dlc, int flag, long timeout)
        {
            var args = new object[] { handle, id, msg, dlc, flag, timeout };
            return (canStatus)CanlibCLSNETType.InvokeMember("canWriteWait",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }

        public static int canOpenChannel(int channel, int flags)
        {
            var args = new object[] {channel, flags};
            // Returns a handle rather than a status; InitChanel treats a negative result as
            // failure.
            return (int)CanlibCLSNETType.InvokeMember("canOpenChannel",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }

        public static canStatus canSetBusParams(int handle, int freq, int tseg1, int tseg2, int sjw, int noSamp, int syncmode)
        {
            var args = new object[] {handle, freq, tseg1, tseg2, sjw, noSamp, syncmode};
            return (canStatus)CanlibCLSNETType.InvokeMember("canSetBusParams",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }

        public static canStatus canSetBusOutputControl(int handle, int drivertype)
        {
            var args = new object[] { handle, drivertype };
            return (canStatus)CanlibCLSNETType.InvokeMember("canSetBusOutputControl",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }

        public static canStatus canBusOn(int handle)
        {
            var args = new object[] {handle};
            return (canStatus)CanlibCLSNETType.InvokeMember("canBusOn",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }

        public static canStatus canAccept(int handle, int envelope, int flag)
        {
            var args = new object[] { handle, envelope, flag };
            return (canStatus)CanlibCLSNETType.InvokeMember("canAccept",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }

        public static canStatus canClose(int handle)
        {
            var args = new object[] {handle};
            return (canStatus)CanlibCLSNETType.InvokeMember("canClose",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }
        public static canStatus canBusOff(int handle)
        {
            var args = new object[] {handle};
            return (canStatus)CanlibCLSNETType.InvokeMember("canBusOff",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }

        public static canStatus canWrite(int handle, int id, [In]byte[] msg, int dlc, int flag)
        {
            var args = new object[] { handle, id, msg, dlc, flag };
            return (canStatus)CanlibCLSNETType.InvokeMember("canWrite",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
        }

        public static canStatus canGetNumberOfChannels(out int channelCount)
        {
            channelCount = 0;
            var args = new object[] { channelCount };
            var ret = (canStatus)CanlibCLSNETType.InvokeMember("canGetNumberOfChannels",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, CanlibCLSNETInstance, args);
            // The count is read from slot 0 after InvokeMember fills it.
            channelCount = (int)args[0];
            return ret;
        }

        /// <summary>
        /// Results from the library are cast straight to this enum, and canGetErrorText converts
        /// back by integer value, so each member's number must match the library's.
        /// </summary>
        public enum canStatus
        {
            canERR__RESERVED = -41,  
            canERR_SCRIPT_WRONG_VERSION = -40, 
            canERR_SCRIPT_FAIL = -39, 
            canERR_MEMO_FAIL = -38, 
            canERR_CONFIG = -37, 
            canERR_CRC = -36, 
            canERR_DISK = -35, 
            canERR_HOST_FILE = -34, 
            canERR_DEVICE_FILE = -33, 
            canERR_NOT_IMPLEMENTED = -32,
            canERR_NO_ACCESS = -31,
            canERR_INTERNAL = -30,
            canERR_LICENSE = -29,
            canERR_REGISTRY = -28,
            canERR_RESERVED_7 = -27,
            canERR_NOCARD = -26,            
            canERR_NOCONFIGMGR = -25, 
            canERR_DRIVERFAILED = -24, 
            canERR_DRIVERLOAD = -23,
            canERR_RESERVED_2 = -22,
            canERR_RESERVED_6 = -21, 
            canERR_RESERVED_5 = -20, 
            canERR_RESERVED_4 = -19, 
            canERR_DYNAINIT = -18, 
            canERR_DYNALIB = -17, 
            canERR_DYNALOAD = -16,
            canERR_HARDWARE = -15, 
            canERR_RESERVED_1 = -14,
            canERR_TXBUFOFL = -13, 
            canERR_DRIVER = -12, 
            canERR_INIFILE = -11,
            canERR_INVHANDLE = -10,  
            canERR_NOHANDLES = -9,  
            canERR_NOTINITIALIZED = -8,  
            canERR_TIMEOUT = -7,   
            canERR_RESERVED_3 = -6,   
            canERR_NOCHANNELS = -5, 
            canERR_NOMEM = -4,    
            canERR_NOTFOUND = -3,    
            canERR_NOMSG = -2, 
            canERR_PARAM = -1,    
            canOK = 0
        }
    }
}
