/*
 * Downloads SimplIQ firmware records over CAN to the drive's two DSPs and reports progress and
 * outcome through the inherited updownModel. Both steps require the model's communication object
 * to be a DriveCANCommunication. Both hand the record transfer to its DownloadSimplIQsRecords,
 * passing 1 in the DSP1 path and 2 in the DSP2 path. Before its transfer, the DSP2 step sends four
 * commands through the generic Communication interface and stops at the first one that fails. Any
 * result other than Load_Finish is returned as Load_Fail, with the status set to FAILED.
 */
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents
{
    internal class CANSimpliqDownloadWorker : SimpliqDownloadWorker
    {
        internal override SimpliqDownloadFirmwareAck DownloadFirmwareToDSP1(SimpliqFirmwareReader fileReader)
        {
            // Description and Percent are set before the communication check, so the preparing
            // state is already in the model even when the cast below fails.
            updownModel.Description = LibraryErrorDescriptions.PreparingStep1;
            updownModel.Percent = -1;
            // The as-cast gives null for any other communication type. That case is reported as a
            // failed download, and nothing is sent to the drive.
            var communication = updownModel.Communication as DriveCANCommunication;
            if (communication == null)
            {
                updownModel.Description = LibraryErrorDescriptions.DownloadFailed;
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            // Only Load_Finish counts as success. Any other ack from the record transfer falls
            // through to the failure path below.
            if (communication.DownloadSimplIQsRecords(1, updownModel, fileReader, 2000) == SimpliqDownloadFirmwareAck.Load_Finish)
            {
                updownModel.Description = LibraryErrorDescriptions.Step1CompletedSuccessfully;
                updownModel.Percent = -1;
                updownModel.OperationStatus = OPERATION_STATUS.PROGRESSED;
                return SimpliqDownloadFirmwareAck.Load_Finish;
            }
            updownModel.Description = LibraryErrorDescriptions.DownloadFailed;
            updownModel.Percent = -1;
            updownModel.OperationStatus = OPERATION_STATUS.FAILED;
            return SimpliqDownloadFirmwareAck.Load_Fail;
        }

        internal override SimpliqDownloadFirmwareAck DownloadFirmwareToDSP2(SimpliqFirmwareReader fileReader)
        {
            updownModel.Description = LibraryErrorDescriptions.PreparingStep2;
            updownModel.Percent = -1;
            string strResponse;
            IDriveErrorObject driveErrorObject;


            //STEP 1 -  DSP1 Consumer (WS)
            const string sCommand = "WS[6]";
            // The order matters. The WS[6] reply is kept in strResponse and written into TP[6] by
            // the next command. Then faults are cleared with clrfls(1), and TP[6] is set back to 0
            // before the record transfer starts.
            if(updownModel.Communication.SendCommandAnalyzeError(sCommand, out strResponse, out driveErrorObject, 1000) == false)
            {
                // When a command fails, the text of the drive's error object becomes the
                // description, and the method returns before any later command or the download
                // runs.
                updownModel.Description = driveErrorObject.ToString();
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;                
            }

            // STEP 1 - DSP1 TP[6]=VALUE
            var newCommmand ="TP[6]=" + strResponse;
            // strResponse is an out argument here too. The WS[6] value must already have been
            // copied into the command string, because this call overwrites it.
            if (updownModel.Communication.SendCommandAnalyzeError(newCommmand, out strResponse, out driveErrorObject, 1000) == false)
            {
                updownModel.Description = driveErrorObject.ToString();
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }

            // STEP 1 - DSP1 Clear DSP2 Faults (CLRFLS)
            newCommmand = "clrfls(1)";
            if (updownModel.Communication.SendCommandAnalyzeError(newCommmand, out strResponse, out driveErrorObject, 1000) == false)
            {
                updownModel.Description = driveErrorObject.ToString();
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            
            // STEP 1 - DSP1 TP[6]=0
            newCommmand = "TP[6]=0";
            if (updownModel.Communication.SendCommandAnalyzeError(newCommmand, out strResponse, out driveErrorObject, 1000) == false)
            {
                updownModel.Description = driveErrorObject.ToString();
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            
            updownModel.Description = LibraryErrorDescriptions.Step2;
            updownModel.Percent = 0;
            // The CAN cast is checked only after the four commands, because those use the generic
            // Communication interface.
            var communication = updownModel.Communication as DriveCANCommunication;
            if (communication == null)
            {
                updownModel.Description = LibraryErrorDescriptions.DownloadFailed;
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
           // This is the same transfer call as the DSP1 path, but with 2 where that path passes 1.
           // The returned ack alone decides success.
           SimpliqDownloadFirmwareAck copiesCount = communication.DownloadSimplIQsRecords(2, updownModel, fileReader, 2000);
            if ( copiesCount == SimpliqDownloadFirmwareAck.Load_Finish )
            {
                updownModel.Description = LibraryErrorDescriptions.Step1CompletedSuccessfully;
                
                updownModel.Percent = -1;
                updownModel.OperationStatus = OPERATION_STATUS.PROGRESSED;
                return SimpliqDownloadFirmwareAck.Load_Finish;
            }
            updownModel.Description = LibraryErrorDescriptions.DownloadFailed;
            updownModel.Percent = -1;
            updownModel.OperationStatus = OPERATION_STATUS.FAILED;
            return SimpliqDownloadFirmwareAck.Load_Fail;
        }
    }
}
