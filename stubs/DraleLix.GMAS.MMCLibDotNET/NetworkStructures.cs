// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): network statistics,
// diagnostics and bulk read result structures, filled from the in-memory controller.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraleLix.GMAS.MMCLibDotNET
{
    /// <summary>Identity a slave reports (its SII).</summary>
    public struct SII_CONTENT
    {
        public uint ulVendorId;
        public uint ulProductCode;
        public uint ulRevisionNo;
        public uint ulSerialNo;
    }

    /// <summary>Statistics of the fieldbus master and its slaves.</summary>
    public class MMCComStatisticsEx
    {
        public MMCComStatisticsEx()
        {
            pucAxesState = new byte[256];
            pstSII_Content = new SII_CONTENT[256];
        }

        public short usErrorID;
        public ushort usNumOfSlaves;
        public byte ucMasterState;
        public byte ucMasterDiagnosticState;
        /// <summary>Diagnostic state of each slave; 0 when it has nothing to report.</summary>
        public byte[] pucAxesDiagnosticState = new byte[256];
        public uint dwParseErrors;
        public uint dwReceiveErrors;
        public uint dwSendErrors;
        public uint dwWrongWC;
        /// <summary>Link layer state of each slave (see <see cref="LinkLayerState"/>).</summary>
        public byte[] pucAxesState;
        public SII_CONTENT[] pstSII_Content;

        internal static MMCComStatisticsEx From(ControllerMemory memory, ushort[] slaves, byte count)
        {
            var result = new MMCComStatisticsEx();
            byte state = (byte)(memory.OperationMode == 0 ? LinkLayerState.Operational : LinkLayerState.PreOperational);
            result.ucMasterState = state;
            int n = Math.Min(count, slaves == null ? 0 : slaves.Length);
            result.usNumOfSlaves = (ushort)memory.AxesByRef.Values.Count(a => !a.IsGroup);
            // The callers ask by slave number (0, 1, ...): slave n is the n-th single axis by
            // reference, as in MmcNetworkInfo, so a number below the slave count is on the bus.
            for (int i = 0; i < n && i < result.pucAxesState.Length; i++)
            {
                result.pucAxesState[i] = slaves[i] < result.usNumOfSlaves ? state : (byte)0;
            }
            return result;
        }
    }

    /// <summary>Error counters of one slave's two ports.</summary>
    public class MMC_ETHERCAT_DIAGNOSTICS_INFO
    {
        public uint RXErrorsPort0;
        public uint RXErrorsPort1;
        public uint LostLinkErrorsPort0;
        public uint LostLinkErrorsPort1;
        public uint InvalidFramesPort0;
        public uint InvalidFramesPort1;
    }

    public class MmcCommdiagnostics
    {
        public MmcCommdiagnostics()
        {
            DiagnosticsSlavesArr = Enumerable.Range(0, 256).Select(i => new MMC_ETHERCAT_DIAGNOSTICS_INFO()).ToArray();
        }

        public short usErrorID;
        public MMC_ETHERCAT_DIAGNOSTICS_INFO[] DiagnosticsSlavesArr;

        /// <summary>The in-memory bus has no transmission errors: every counter reads 0.</summary>
        internal static MmcCommdiagnostics From(ControllerMemory memory)
        {
            return new MmcCommdiagnostics();
        }
    }

    /// <summary>Where the diagnostic counters sit in a slave's memory (EtherCAT register area).</summary>
    public static class MMCNodeInfo
    {
        public const int CurrentOffset = 0x300;
        public const ushort TotalSize = 20;
    }

    public struct MmcResetNetworkStatistic
    {
    }

    public struct MmcResetNetworkDiagnostic
    {
    }

    /// <summary>One node of the network as the controller sees it.</summary>
    public struct MMC_NODE_INFO
    {
        public byte ucNodeID;
        /// <summary>0 while the node is on the network.</summary>
        public byte ucNodeState;
    }

    public class MmcNetworkInfo
    {
        public MmcNetworkInfo()
        {
            NodesInfo = new MMC_NODE_INFO[256];
        }

        public MMC_NODE_INFO[] NodesInfo;

        internal static MmcNetworkInfo From(ControllerMemory memory)
        {
            var info = new MmcNetworkInfo();
            int i = 0;
            foreach (var axis in memory.AxesByRef.Values.Where(a => !a.IsGroup).OrderBy(a => a.Reference))
            {
                if (i >= info.NodesInfo.Length) break;
                info.NodesInfo[i++] = new MMC_NODE_INFO { ucNodeID = (byte)axis.Reference, ucNodeState = 0 };
            }
            return info;
        }
    }

    /// <summary>A bulk read value seen as a byte, a 16 bit or a 32 bit number.</summary>
    public class NC_BULKREAD_VAR
    {
        public uint ulVar;
        public ushort usVar { get { return (ushort)ulVar; } set { ulVar = value; } }
        public byte ucVar { get { return (byte)ulVar; } set { ulVar = value; } }
    }

    /// <summary>Which parameter (and, for 64 bit values, which second parameter) a bulk read returns.</summary>
    public class NC_BULKREAD_PARAM
    {
        public NC_PARAM_NAMES_ENUM? ParamLow { get; set; }
        public NC_PARAM_NAMES_ENUM? ParamHigh { get; set; }
        public Type ParamType { get; set; }
        /// <summary>Values the parameter takes in a read result: 2 for a 64 bit one.</summary>
        public int ParamSize { get { return ParamHigh.HasValue ? 2 : 1; } }
    }

    /// <summary>Motion values of one node from a bulk read.</summary>
    public class NC_BULKREAD_CUSTOM_MOTION_PRESET
    {
        /// <summary>Values per node when no user units are read.</summary>
        public const int DataSizeWithoutUserUnits = 9;

        public double aPos;
        public double aVel;
        public int aTorque;
        public uint ulAxisStatus;
        public uint uiInputs;
        public OPM402 eOpMode;
        public uint uiStatusRegister;
        public NC_BULKREAD_VAR usLastEmcyErrorCode = new NC_BULKREAD_VAR();
        public NC_BULKREAD_VAR ucCommError = new NC_BULKREAD_VAR();
    }

    /// <summary>Bulk read values of one node for a list of chosen parameters.</summary>
    public class NC_BULKREAD_CUSTOM_MOTION_PRESET_EX : NC_BULKREAD_CUSTOM_MOTION_PRESET
    {
        public NC_BULKREAD_CUSTOM_MOTION_PRESET_EX(List<NC_BULKREAD_PARAM> parameters)
        {
            BulkReadParams = parameters ?? new List<NC_BULKREAD_PARAM>();
        }

        public List<NC_BULKREAD_PARAM> BulkReadParams { get; private set; }
        public int BulkReadParamsCount { get { return BulkReadParams.Count; } }
        /// <summary>Values this node takes in the read result: one per parameter, two for a 64 bit one.</summary>
        public int BulkReadDataSize { get { return BulkReadParams.Sum(p => p.ParamHigh.HasValue ? 2 : 1); } }

        public double dPos;
        public double dVel;
        public double dAcDc;
        public double tPos;
        public double tVel;
        public double tTorque;
        public float faInputs;
        public uint uiOutputs;
        public uint uStatusWord;
        public uint uControlWord;
    }

    /// <summary>Status values of one node from a bulk read.</summary>
    public static class NC_BULKREAD_CUSTOM_Status_PRESET
    {
        public const int DataSize = 9;
    }

    /// <summary>The fixed set of motion values (preset 5) of one node from a bulk read.</summary>
    public class NC_BULKREAD_PRESET_5 : NC_BULKREAD_CUSTOM_MOTION_PRESET
    {
        public const int DataSize = 9;

        public NC_BULKREAD_PRESET_5()
        {
        }

        internal NC_BULKREAD_PRESET_5(AxisRecord axis)
        {
            aPos = axis.ActualPosition;
            aVel = axis.ActualVelocity;
            aTorque = (int)Math.Round(axis.ActualTorque);
            ulAxisStatus = axis.StatusRegister;
            uiStatusRegister = axis.StatusRegister;
            eOpMode = axis.OpMode;
            usLastEmcyErrorCode.ulVar = axis.ErrorId;
        }
    }

    /// <summary>State of a file transfer over EtherCAT (FoE), reported while it runs.</summary>
    public class FOEStatus
    {
        public FOEStatus()
        {
            pstSlavesErrorID = new FOE_SLAVE_ERROR[256];
        }

        public byte ucProgress;
        public byte ucNumOfSlaves;
        public FOE_SLAVE_ERROR[] pstSlavesErrorID;
    }

    public struct FOE_SLAVE_ERROR
    {
        public ushort usSlaveID;
        public short sErrorID;
    }
}
