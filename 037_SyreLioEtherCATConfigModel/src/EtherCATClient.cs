/*
 * Declares managed entry points into the native ECAT.dll, each using the C calling convention and
 * returning Int32, plus two size constants. CreateMaster writes a handle through its ref argument,
 * and that UInt32 handle is the first argument of every other call except StartClientEx and
 * StopClient. SlaveObjectDictionaryCreateObject likewise returns an Int32 object handle that the
 * other SlaveObjectDictionary methods take. Strings are marshaled as ANSI copies, which is the
 * DllImport default. IntPtr arguments must point at unmanaged memory the caller provides, and ref
 * arguments pass the address of one managed variable.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.EtherCATConfig.Model
{
    public static class EtherCATClient
    {
        /// <summary>
        /// Being const, the value is copied into calling assemblies at build time, so changing it
        /// means rebuilding them.
        /// </summary>
        public const int SlaveInformationInterfaceSize = 128;
        /// <summary>
        /// Equals the 2-byte RawData length of ECAT_REG_DL_STATUS_IDL.
        /// </summary>
        public const int ECAT_REG_DL_STATUS_SIZE = 2;

        [DllImport("ECAT.dll", EntryPoint = "StartClientEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 StartClientEx(string str, uint port);
        [DllImport("ECAT.dll", EntryPoint = "StopClient", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 StopClient();
        /// <summary>
        /// The handle comes back through the ref argument, so pass a UInt32 local by ref and read
        /// it after the call.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "CreateMaster", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CreateMaster(ref UInt32 pMasterHandle);
        [DllImport("ECAT.dll", EntryPoint = "ConnectMaster", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConnectMaster(UInt32 MasterHandle, Int32 MasterType, string Param1, string Param2);

		/// <summary>
		/// pSlaves passes the address of one Int16; for several slaves, pass ref to element 0 of an
		/// Int16 array so the other entries follow it in memory. pData must be unmanaged memory
		/// owned by the caller.
		/// </summary>
		[DllImport("ECAT.dll", EntryPoint = "ReadEEPROMByPosIndex", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 ReadEEPROMByPosIndex( UInt32 MasterHandle, Int16 SlaveCount, ref Int16 pSlaves, Int16 StartAddr, Int16 DataLength, IntPtr pData );

		/// <summary>
		/// Uses the same slave-list and buffer conventions as ReadEEPROMByPosIndex, but takes no
		/// start address or length.
		/// </summary>
		[DllImport("ECAT.dll", EntryPoint = "SSGetSIIContentByPosIndex", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 SSGetSIIContentByPosIndex( UInt32 MasterHandle, Int16 SlaveCount, ref Int16 pSlaves, IntPtr pData );

		[DllImport("ECAT.dll", EntryPoint = "SSGetSlaveCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 SSGetSlaveCount( UInt32 MasterHandle, ref Int16 pSlaveCount );

        /// <summary>
        /// The three byte arguments are passed as single bytes rather than bool, so callers supply
        /// numeric flags, and plCookie is passed by reference so the call can update it.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "LoadConfigFromString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 LoadConfigFromString(UInt32 MasterHandle, string PartXML, Int32 PartXMLLength, byte bDone, byte bStart, byte bSaveXML, ref Int32 plCookie);
        [DllImport("ECAT.dll", EntryPoint = "DisconnectMaster", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 DisconnectMaster(UInt32 MasterHandle);
        [DllImport("ECAT.dll", EntryPoint = "FreeMaster", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 FreeMaster(UInt32 MasterHandle);
        [DllImport("ECAT.dll", EntryPoint = "RequestSlaveState", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RequestSlaveState(UInt32 MasterHandle, Int16 SlaveID, byte State);
        /// <summary>
        /// States is a ref to one byte; for several slaves, pass ref to element 0 of a byte array
        /// alongside the Int16 position array.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "GetSlaveStateByPosIndex", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetSlaveStateByPosIndex(UInt32 MasterHandle, Int16 SlaveCount, ref Int16 pSlaves, ref byte States);

        [DllImport("ECAT.dll", EntryPoint = "RequestMasterState", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RequestMasterState(UInt32 MasterHandle, byte State);

        [DllImport("ECAT.dll", EntryPoint = "GetMasterState", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetMasterState(UInt32 MasterHandle, ref byte pState);
        [DllImport("ECAT.dll", EntryPoint = "StartCyclicOperation", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 StartCyclicOperation(UInt32 MasterHandle, Int32 CycleTimeout, Int32 SubCycleTimeout);
        /// <summary>
        /// The whole struct goes by reference, so the field order and sizes in all three nested
        /// structs must match what the native side writes.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "GetStatistics", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetStatistics(UInt32 MasterHandle, ref ECAT_STATISTICS_IDL pStat);
        [DllImport("ECAT.dll", EntryPoint = "ResetStatistics", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ResetStatistics(UInt32 MasterHandle);
        [DllImport("ECAT.dll", EntryPoint = "StopCyclicOperation", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 StopCyclicOperation(UInt32 MasterHandle);

        /// <summary>
        /// DLStatus points to caller-owned unmanaged memory that the call writes into.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "GetDLStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetDLStatus(UInt32 MasterHandle, Int16 SlaveCount, ref Int16 Slaves, IntPtr DLStatus);
        [DllImport("ECAT.dll", EntryPoint = "SetAutoRecoveryTimeout", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SetAutoRecoveryTimeout(UInt32 MasterHandle, Int32 RecTimeout);
        /// <summary>
        /// MaxDataLength gives the buffer capacity to the native side, and pDataLength is passed by
        /// reference for the length it reports.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "AddCoEObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 AddCoEObject(UInt32 MasterHandle, Int16 SlaveID, ushort Index, byte SubIndex, byte Service, Int32 lTimeout, IntPtr pData, Int32 MaxDataLength, ref Int32 pDataLength);
        /// <summary>
        /// The C# name differs from the export, and EntryPoint maps it to SlaveODCreateObject. The
        /// method can be renamed freely, but the EntryPoint text must match the DLL export exactly.
        /// phObject receives the handle the other SlaveObjectDictionary calls take.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "SlaveODCreateObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SlaveObjectDictionaryCreateObject(UInt32 MasterHandle, Int16 SlaveID, Int16 ListType, ref Int32 phObject);
        [DllImport("ECAT.dll", EntryPoint = "SlaveODDestroyObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SlaveObjectDictionaryDestroyObject(UInt32 MasterHandle, Int32 hObject);
        /// <summary>
        /// ObjectName is a ref string: an ANSI copy goes in, and a new managed string is built from
        /// the native text after the call.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "SlaveODGetDescription", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SlaveObjectDictionaryGetDescription(UInt32 MasterHandle, Int32 hObject, ushort Index, ref byte MaxSubIndex, ref byte ObjectType, Int32 MaxNameLength, ref String ObjectName);


        [DllImport("ECAT.dll", EntryPoint = "ClearSlaveStateError", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ClearSlaveStateError(UInt32 MasterHandle, Int16 SlaveID);

        /// <summary>
        /// Both diagnostic structs go by reference; for several slaves, pass ref to element 0 of
        /// the Int16 position array and of an ECAT_SLAVE_DIAGNOSTIC_INFO_IDL array.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "GetDiagnostics", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetDiagnostics(UInt32 MasterHandle, ref ECAT_MASTER_DIAGNOSTIC_INFO_IDL MasterDiagnost, Int16 SlaveCount, ref Int16 Slaves, ref ECAT_SLAVE_DIAGNOSTIC_INFO_IDL SlaveDiagnost);

        /// <summary>
        /// Unlike the ref Int16 slave lists elsewhere, Slaves is an [In] array, so its contents are
        /// passed in and nothing is copied back.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "ReadMemoryByPosIndex", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ReadMemoryByPosIndex(UInt32 MasterHandle, Int16 SlaveCount, [In] Int16[] Slaves, Int16 StartAddr, Int16 DataLen, IntPtr pReadData);

        /// <summary>
        /// pWriteData is marshaled only toward the native side; DataLen is passed separately from
        /// the array's own length.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "CWriteMemoryByPosIndex", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CWriteMemoryByPosIndex(UInt32 MasterHandle, Int16 SlaveCount, ref Int16 Slaves, Int16 StartAddr, Int16 DataLen, [In] byte[] pWriteData);

        [DllImport("ECAT.dll", EntryPoint = "SlaveODGetObjectIndexesEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SlaveObjectDictionaryGetObjectIndexesEx(UInt32 MasterHandle, Int32 hObject, IntPtr pIndexses, ref Int16 pIndexLen);

        /// <summary>
        /// All four ref string arguments are marshaled as in/out ANSI strings, and the numeric
        /// descriptors come back through ref variables.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "SlaveODGetEntryDescriptionEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SlaveObjectDictionaryGetEntryDescriptionEx(UInt32 MasterHandle, Int32 hObject, ushort Index, byte SubIndex, ref byte pValueInfo, ref Int16 pDataType, ref Int16 pBitLength, ref Int16 pObjectAccess, ref Int16 pUnitType, ref string pbStrDefValue, ref string pbStrMaxValue, ref string pbStrMinValue, Int32 MaxDataLength, ref string EntryName);

        [DllImport("ECAT.dll", EntryPoint = "GetProcessImageSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetProcessImageSize(UInt32 MasterHandle, ref Int16 InputsSize, ref Int16 OutputsSize);

        /// <summary>
        /// Offset and ReadSize are Int16, so neither can exceed 32767.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "GetInputs", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetInputs(UInt32 MasterHandle, Int16 Offset, IntPtr InputsData, Int16 ReadSize);

        [DllImport("ECAT.dll", EntryPoint = "GetOutputs", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetOutputs(UInt32 MasterHandle, Int16 Offset, IntPtr pData, Int16 OutputSize);
        [DllImport("ECAT.dll", EntryPoint = "SetOutputVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SetOutputVariable(UInt32 MasterHandle, Int16 BitSize, Int16 BitOffset, Int32 Value);

        /// <summary>
        /// Started is a single byte written by reference, not a bool.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "IsMasterStarted", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 IsMasterStarted(UInt32 MasterHandle, ref byte Started);

        [DllImport("ECAT.dll", EntryPoint = "GetSlaveEmgMessagesCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetSlaveEmgMessagesCount(uint MasterHandle, Int16 SlaveID, ref Int16 EmergecyCount);

        /// <summary>
        /// Delete is passed as an Int32 flag; ErrorCode, pData and TimeStamp are written through
        /// references, pData as a 64-bit value.
        /// </summary>
        [DllImport("ECAT.dll", EntryPoint = "GetSlaveNextEmgMessage", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetSlaveNextEmgMessage(uint MasterHandle, Int16 SlaveID, Int32 Delete, ref Int16 ErrorCode, ref UInt64 pData, ref UInt64 TimeStamp);
    }
}
