// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): the data structures its
// calls take and return, with the fields the program's parts use.
using System;
using System.Collections.Generic;

namespace DraleLix.GMAS.MMCLibDotNET
{
    /// <summary>Asynchronous reply of one axis command.</summary>
    public class MMC_CAN_REPLY_DATA_OUT
    {
        public byte btEventType;
        public short usErrorID;
        public ushort usAxisRef;
        public byte[] data = new byte[8];

        public MMC_CAN_REPLY_DATA_OUT()
        {
        }

        public MMC_CAN_REPLY_DATA_OUT(MMC_CAN_REPLY_DATA_OUT other)
            : this(other, false)
        {
        }

        /// <summary>Copy; with swap the multi-byte fields are turned to the other byte order.</summary>
        public MMC_CAN_REPLY_DATA_OUT(MMC_CAN_REPLY_DATA_OUT other, bool swap)
        {
            btEventType = other.btEventType;
            usErrorID = swap ? ByteOrder.Swap(other.usErrorID) : other.usErrorID;
            usAxisRef = swap ? ByteOrder.Swap(other.usAxisRef) : other.usAxisRef;
            data = other.data == null ? null : (byte[])other.data.Clone();
        }
    }

    /// <summary>Asynchronous reply of a system-wide command.</summary>
    public class MMC_GLOBAL_ASYNC_REPLY_DATA_OUT
    {
        public byte btEventType;
        public short usErrorid;

        public MMC_GLOBAL_ASYNC_REPLY_DATA_OUT()
        {
        }

        public MMC_GLOBAL_ASYNC_REPLY_DATA_OUT(MMC_GLOBAL_ASYNC_REPLY_DATA_OUT other)
            : this(other, false)
        {
        }

        public MMC_GLOBAL_ASYNC_REPLY_DATA_OUT(MMC_GLOBAL_ASYNC_REPLY_DATA_OUT other, bool swap)
        {
            btEventType = other.btEventType;
            usErrorid = swap ? ByteOrder.Swap(other.usErrorid) : other.usErrorid;
        }
    }

    internal static class ByteOrder
    {
        public static short Swap(short value)
        {
            return (short)Swap((ushort)value);
        }

        public static ushort Swap(ushort value)
        {
            return (ushort)((value >> 8) | (value << 8));
        }
    }

    /// <summary>One PDO data word.</summary>
    public struct UNPDODAT
    {
        public uint Value;

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    /// <summary>What the controller reports when a policy (error reaction) ends.</summary>
    public class PolicyEndData
    {
        public bool IsNodePolicy { get; set; }
        public ushort AxisReference { get; set; }
        public int PolicyEndState { get; set; }
        public ushort ErrorID { get; set; }
    }

    /// <summary>One parameter of a group write.</summary>
    public struct GroupParametersArgs
    {
        public double dbValue;
        public int iParameterNumber;
        public int iParameterIndex;
        public ushort usAxisRef;
    }

    /// <summary>One parameter of a group read.</summary>
    public struct ReadGroupParametersArgs
    {
        public uint uiParameterNumber;
        public int iParameterIndex;
        public ushort usAxisRef;
    }

    /// <summary>One process image variable of a bulk read.</summary>
    public struct PI_BULKREAD_ENTRY
    {
        public byte eDirection;
        public ushort usAxisRef;
        public ushort usIndex;
    }

    /// <summary>Header of the recorded data.</summary>
    public struct UploadRecorderHeaderParam
    {
    }

    /// <summary>User files to move, by name.</summary>
    public class UserFileTransferDictionary : Dictionary<string, string>
    {
    }
}
