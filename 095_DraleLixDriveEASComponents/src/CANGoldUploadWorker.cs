namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// This class is used when the <see cref="DriveCommunication"/> is a type of <see cref="DriveCANCommunication"/>.
    /// </summary>
    internal class CANGoldUploadWorker : GoldUploadWorker
    {
        protected override byte[] UploadPortion(string cmd)
        {
            var canCommunication = updownModel.Communication as DriveCANCommunication;
            if (canCommunication != null)
                return canCommunication.UploadPortion(cmd);
            return null;
        }

        protected override byte[] UploadDataFromAdress(uint address, uint size, int percentageOfTheProcess)
        {
            // With an odd size, e.g. 5, 6 bytes are requested and the returned buffer is 6 long.
            uint sizeToSend = (size % 2 != 0) ? size + 1 : size; // CAN Uploads size must be in even length.
            byte[] results=base.UploadDataFromAdress(address, sizeToSend, percentageOfTheProcess);
            // A null result from a cancel keeps the CANCELED status; any other null is reported as
            // a communication failure.
            if (results!=null||updownModel.OperationStatus==UploadsAndDownloads.OPERATION_STATUS.CANCELED)
            {
                return results; 
            }
            updownModel.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.CommunicationFailure);
            updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
            return null;
        }
    }
}
