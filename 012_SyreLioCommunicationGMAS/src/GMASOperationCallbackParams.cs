/*
 * Carries the outcome of one GMAS operation to a callback: the communication context, a raw status
 * word, whether the operation is a firmware download, and a progress percentage. The setters are
 * protected, so values are fixed at construction unless a subclass changes them.
 */
using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS
{
    public class GMASOperationCallbackParams : IGMASOperationCallbackParams
    {
        /// <summary>
        /// Leaves CommandError, CommandStatus and OperationErrorCode at their default of 0, so a
        /// zero in those fields can also mean they were never supplied.
        /// </summary>
        public GMASOperationCallbackParams(ICommunicationInfo cInfo, uint status, bool FirmwareDownload, short percent)
        {
            CommunicationInfo = cInfo;
            Status = status;
            IsFirmwareDownload = FirmwareDownload;
            Percent = percent;
        }

        /// <summary>
        /// Use this overload when the device reported command-level error and status codes
        /// alongside the operation error code.
        /// </summary>
        public GMASOperationCallbackParams(ICommunicationInfo cInfo, uint status, bool FirmwareDownload, short percent, short cmdErr, short cmdStat, short opError)
        {
            CommunicationInfo = cInfo;
            Status = status;
            IsFirmwareDownload = FirmwareDownload;
            Percent = percent;
            CommandError = cmdErr;
            CommandStatus = cmdStat;
            OperationErrorCode = opError;
        }

        public ICommunicationInfo CommunicationInfo { get; protected set; }
        public uint Status { get; protected set; }
        public bool IsFirmwareDownload { get; protected set; }
        public short Percent { get; protected set; }
        public short CommandError { get; protected set; }
        public short CommandStatus { get; protected set; }
        public short OperationErrorCode { get; protected set; }
    }
}
