using System;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace SyreLio.Communication.Base
{
	/// <summary>
	/// Communication parameters
	/// </summary>
	public interface ISingleAxisFunctionalityParams
    {
        /// <summary>
        /// Full path for a file for upload and download
        /// </summary>
        string StorePath { get; }

        /// <summary>
        /// Description displayed to operator sturct description is displayed as the description
        /// </summary>
        string Description { get; }
        /// <summary>
        /// Holds the upload operation type
        /// </summary>
        OPERATION_TYPE OperationType { get; }

        /// <summary>
        /// Progress percentage
        /// </summary>
        UInt16 Percent { get; }
        /// <summary>
        /// Flag determine are the uploaded files are to be deleted in the finish proc. e.g. Logger token file.
        /// </summary>
        bool AllowFinishProc { get; set; }
        /// <summary>
        /// Downloader or uploader status
        /// </summary>
        OPERATION_STATUS OperationStatus { get; set; }

        /// <summary>
        /// Identifies which link the transfer runs over.
        /// </summary>
        ICommunicationInfo CommunicationInfo { get; }

        /// <summary>
        /// LockObjectType records the type of LockObject so a receiver can cast it back.
        /// </summary>
        object LockObject { get; set; }
        Type LockObjectType { get; set; }
    }
}
