using SyreLio.Communication.Base;
using SyreLio.Core.Base;

namespace SyreLio.Communication.GMAS
{
    /// <summary>
    /// Payload passed to the start, progress and finish callbacks of a long-running transfer.
    /// CommunicationInfo identifies which connection raised the callback.
    /// </summary>
    public interface IGMASOperationCallbackParams
    {
        /// <summary>
        /// Used as key.
        /// </summary>
        ICommunicationInfo CommunicationInfo { get; }

        /// <summary>
        /// gmasStatus
        /// </summary>
        uint Status { get; }

        /// <summary>
        /// Indicates whether the drive is in firmware download process or in configuration download process.
        /// </summary>
        bool IsFirmwareDownload { get; }

        /// <summary>
        /// Progress of the operation as a percentage.
        /// </summary>
        short Percent { get; }

        /// <summary>
        /// Error, status and operation error codes are reported as separate fields. Check all of
        /// them on finish rather than only Percent.
        /// </summary>
        short CommandError { get; }

        short CommandStatus{ get; }

        short OperationErrorCode { get; }
    }
}
