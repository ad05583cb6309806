// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): the exception its calls
// throw, and the callback types the program hands to it.
using System;
using System.Net;

namespace DraleLix.GMAS.MMCLibDotNET
{
    public class MMCException : Exception
    {
        internal MMCException(LibraryErrors libraryError, MMCErrors mmcError, ushort status, string what, string axisName = "", ushort commandId = 0)
            : base(what)
        {
            LibraryError = libraryError;
            MMCError = mmcError;
            Status = status;
            What = what;
            AxisName = axisName;
            CommandID = commandId;
        }

        public LibraryErrors LibraryError { get; private set; }
        public MMCErrors MMCError { get; private set; }
        public ushort Status { get; private set; }
        public string What { get; private set; }
        public string AxisName { get; private set; }
        public ushort CommandID { get; private set; }

        public override string ToString()
        {
            return string.Format("MMCException: {0} (library error {1}, MMC error {2}, status {3}, axis '{4}')",
                What, LibraryError, MMCError, Status, AxisName);
        }
    }

    public delegate void GMASStartOperationCallback(int comHandle, LoadType type);
    public delegate void GMASProgressOperationCallback(int comHandle, LoadType type, uint dataSize, Stage stage);
    public delegate void GMASFinishOperationCallback(int comHandle, LoadType type, Error error);
    public delegate bool GetFOEStatus(ref FOEStatus foeStatus);

    public delegate void AsyncReplyCallback(object sender, MMC_CAN_REPLY_DATA_OUT reply);
    public delegate void GlobalAsyncReplyCallback(object sender, MMC_GLOBAL_ASYNC_REPLY_DATA_OUT reply);
    public delegate void CommunicationFailCallback(ushort commandID, IPAddress destAddress, string axisName, LibraryErrors libError, MMCErrors mmcError);
    public delegate void ErrorStateCallback(ushort axisRef, short errCode, ushort emgCode);
    public delegate void UDPDataErrorCallback(MC_FUNC_IDS funcID, byte[] data);
    public delegate void EndMotionCallback(ushort axisRef, bool result);
    public delegate void EndHomingCallback(ushort axisRef, short errorId);
    public delegate void HBeatCallback(ushort axisRef);
    public delegate void PdoReceiveCallback(ushort axisRef, ushort groupId, UNPDODAT data1, UNPDODAT data2);
    public delegate void EmergencyCallback(ushort axisRef, ushort emergencyCode);
    public delegate void TouchProbeEndCallback(ushort axisRef, long position);
    public delegate void ModbusWriteCallback();
    public delegate void UserProgramCallback(byte[] data);
    public delegate void TableUnderflowCallback(ushort axisRef);
    public delegate void PolicyEndedCallback(PolicyEndData data);
    public delegate void StopOnLimitCallback(ushort errorId, uint statusRegister, uint limitRegister);
    public delegate void NodeConnectedCallback(ushort axisRef);
    public delegate void NodeInitFinishedCallback(ushort axisRef, ushort errorId);
    public delegate void FBNotificationCallback(ushort axisRef, int eventCode);
}
