/*
 * Downloads firmware, PAL data, parameter binaries and program images to a drive over its
 * communication link, and reports progress, status and descriptions through the shared model.
 * DoWork stores the model in a field and dispatches on the operation type to one start method.
 * That method reads the file at model.StorePath, picks the bytes to send and calls
 * DownloadDataArray. DownloadDataArray sends an init pack, then numbered data packets and a final
 * termination packet, and each one must be acknowledged before the next is sent. Firmware
 * downloads add device-status checks, reconnects and burn waits around that transfer, and their
 * failure paths set a description and a FAILED or CANCELED status before returning.
 */
using System;
using System.Threading;
using DraleLix.Drive.EASComponents.Properties;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using System.IO;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// A separate thread for downloading to drive.
    /// </summary>
    class GoldDownloadWorker : Worker
    {
        /// <summary>
        /// Set at the start of DoWork and read by every other method, so none of them work until
        /// DoWork has stored it.
        /// </summary>
        private UploadDownloadModel model;

        /// <summary>
        /// The main operation
        /// </summary>
        /// <param name="model">The parent's model</param>
        protected override void DoWork(IUploadDownloadModel model)
        {
            this.model = model as UploadDownloadModel;
            // Dispatches on the parameter's operation type. Any type not listed here returns
            // without touching status, progress or description.
            switch (model.OperationType)
            {
                case OPERATION_TYPE.DOWNLOAD_FW:
                    startDownloadFirmware();
                    break;
                case OPERATION_TYPE.DOWNLOAD_PAL:
                    startDownloadPal();
                    break;
                case OPERATION_TYPE.DOWNLOAD_BIN_PARAMS:
                    startDownloadParametersBinary();
                    break;
                case OPERATION_TYPE.DOWNLOAD_PROGRAM:
                    startDownloadProgram();
                    break;
            }
        }

        /// <summary>
        /// Downloads a data array to the drive. The process includes preparation, streaming, and completion confirmation.
        /// </summary>
        /// <param name="data">The binary data to download</param>
        /// <param name="dt">Determines the kind of download</param>
        /// <param name="checksum">The program checksum, used only when downloading a program</param>
        /// <returns>true for success</returns>
        private bool DownloadDataArray(byte[] data, INTERNAL_DOWNLOAD_TYPE dt, int checksum = -1)
        {
            // Applies to each SendBinary call separately: the init pack, every data packet and the
            // termination packet.
            const int TIMEOUT = 15000;        //Milliseconds to wait for each adequate response
            // Share of the bar given to streaming. After each acknowledged data packet the percent
            // is set to the value reached after the init pack plus Offset/Length of this share, so
            // with 90 and a start of 5 the bar nears 95 before the final packet.
            int PercentOfBothHalves = 90;             //Progress share of the data streaming stage
            string errorCode = "";
            IDriveErrorObject errorObj = null;

            // Null data fails at once. An empty non-null array still sends the init pack, and
            // because the streaming loop then never runs, the method returns true.
            if (data == null)
            {
                model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.NoDataDetected);
                model.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }

            model.OperationStatus = OPERATION_STATUS.PROGRESSED;

            //Create the binary data stream
            byte[] Stream = null;
            // Keeps the stream length even: 7 data bytes give an 8-byte Stream. The extra byte
            // keeps the zero value that a new byte array starts with, because the copy loop below
            // fills only data.Length bytes.
            if (data.Length % 2 != 0)
            {
                //Extend the binary data by a single byte (0x00) if the original binary length is odd
                Stream = new byte[data.Length + 1];
            }
            else
            {
                Stream = new byte[data.Length];
            }

            Stream.Initialize();

            // Progress climbs through 1, 2, 3 and 5 during preparation, before streaming takes
            // over.
            model.Percent = 1;

            //Populate Stream
            int i;
            for (i = 0; i < data.Length; i++)
            {
                Stream[i] = data[i];
            }


            model.Percent = 2;

            // Firmware and PAL use 56-byte packets, while parameters and programs switch to 16.
            // For example, 100 bytes at 16 give six full data packets and a 4-byte termination
            // packet.
            int DefaultPacketSize = 56;

            // Each type sets its description and may change the progress share and packet size.
            // FAE_FIRMWARE and any unlisted type, such as DOWNLOAD_BOOT, keep the defaults of 90
            // and 56.
            switch (dt)
            {
                case INTERNAL_DOWNLOAD_TYPE.DRIVE_FIRMWARE:
                    model.Description = LibraryErrorDescriptions.DownloadingFirmwareStep2;
                    break;
                case INTERNAL_DOWNLOAD_TYPE.FAE_FIRMWARE:
                    break;
                case INTERNAL_DOWNLOAD_TYPE.PAL:
                    PercentOfBothHalves = 40;
                    model.Description = LibraryErrorDescriptions.DownloadPal;
                    DefaultPacketSize = 56;

                    // PAL sends "DL" only over RS232, with a 2000 ms timeout. On other links the
                    // transfer starts directly with the init pack.
                    if ((model.Communication is DriveRS232Communication) && !(model.Communication.SendCommandAnalyzeError("DL", out errorCode, out errorObj, 2000)))
                    {
                        model.ChangeDescriptionWithoutEvent((errorObj as DriveErrorObject).GetRelevantDescription());
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return false;
                    }
                    break;
                case INTERNAL_DOWNLOAD_TYPE.ATMEL_FIRMWARE:
                    model.Description = LibraryErrorDescriptions.DownloadingFirmwareStep1;
                    break;
                case INTERNAL_DOWNLOAD_TYPE.DRIVE_APPLICATION:
                    PercentOfBothHalves = 40;
                    model.Description = LibraryErrorDescriptions.DownloadParameters;
                    DefaultPacketSize = 16;

                    // Parameters send "DL" over every link except CAN, with a 1000 ms timeout. The
                    // program case below does the same with 2000 ms.
                    if (!(model.Communication is DriveCANCommunication) && !model.Communication.SendCommandAnalyzeError("DL", out errorCode, out errorObj, 1000))
                    {
                        model.ChangeDescriptionWithoutEvent((errorObj as DriveErrorObject).GetRelevantDescription());
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return false;
                    }
                    break;
                case INTERNAL_DOWNLOAD_TYPE.DOWNLOAD_PROGRAM_SECTOR_DIRECTLY:
                    PercentOfBothHalves = 40;
                    model.Description = LibraryErrorDescriptions.DownloadProgram;
                    DefaultPacketSize = 16;

                    if (!(model.Communication is DriveCANCommunication) && !model.Communication.SendCommandAnalyzeError("DL", out errorCode, out errorObj, 2000))
                    {
                        model.ChangeDescriptionWithoutEvent((errorObj as DriveErrorObject).GetRelevantDescription());
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return false;
                    }
                    break;
            }
            //Get the command pack for Initial Package
            byte[] package = null;
            CmdBuilder builder = new CmdBuilder();
            // The init pack is built from the padded length, the stream and the download type. The
            // same builder then creates every data and termination packet.
            builder.CreateDownloadInitPack((UInt32)Stream.Length, Stream, dt, out package);
            model.Percent = 3;


            //Sending the init package
            SendDataResponseCode responseByte;
            // Only DOWNLOAD_RESPONSE_ACK_DATA lets streaming start. Any other response code fails
            // the download.
            model.Communication.SendBinary(package, TIMEOUT, out responseByte);
            model.Percent = 5;
            if (responseByte != SendDataResponseCode.DOWNLOAD_RESPONSE_ACK_DATA)
            {
                //In CAN RS232 the drive will start to reboot itself right after it gets a ACK command
                if (dt == INTERNAL_DOWNLOAD_TYPE.DRIVE_APPLICATION)
                {
                    // For parameter downloads, this failure path first waits 10 × 200 ms and adds
                    // 8 to Percent each time, 80 in all, before reporting the communication
                    // failure.
                    for (int j = 0; j < 10; j++)
                    {
                        Thread.Sleep(200);
                        model.Percent += 8;
                    }
                }

                model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.CommunicationFailure);
                model.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }

            //Now start the main data streaming loop, starting at offset 0.
            byte[] Data = null;                                     // Holds a single packet of data
            // Offset is the index of the first byte not yet acknowledged. It moves only after a
            // data packet is acknowledged.
            UInt32 Offset = 0;                                         // Keeps track of the stream offset
            byte[] CMDPack = null;
            Boolean IsLastPacket = false;

            //PercentOfBothHalves is 90% of the bar (the remaining is for completion confirmation in which case the actual
            //percentage that represents the remaining data downloaded might be smaller). The value is 40% for PAL, parameters and program.
            int startPercent = model.Percent;

            // Loops while unsent bytes remain. The final packet returns from inside the loop, so
            // the return after it is reached only for an empty stream.
            while (Stream.Length > Offset)
            {
                //Check if user requested to cancel
                if (model.cancelProcess)
                {
                    // The cancel flag is checked before every packet, so a cancel request stops
                    // the transfer between packets, never in the middle of one.
                    Cancel();
                    return false;
                }

                //Do not create an array bigger than the packet size. if the chunk size is smaller, create the appropriate range array and set the IsLastPacket flag as well.
                if (Stream.Length - Offset > DefaultPacketSize)
                {
                    // A remainder exactly equal to the packet size counts as the last packet. For
                    // example, 112 bytes with 56-byte packets give one data packet and then a
                    // 56-byte termination packet.
                    Data = new byte[DefaultPacketSize];
                    IsLastPacket = false;
                }
                else
                {
                    Data = new byte[Stream.Length - Offset];
                    IsLastPacket = true;
                }

                int dataIndex = 0;
                // Copies the chunk that starts at Offset into Data.
                for (UInt32 streamIndex = Offset; streamIndex < Offset + Data.Length; streamIndex++)
                {
                    Data[dataIndex] = Stream[streamIndex];
                    dataIndex++;
                }

                if (IsLastPacket)
                {
                    // The final chunk goes into a termination packet, which is built without the
                    // packet number that data packets carry.
                    builder.CreateTerminationDataPacket(Data, (UInt16)Data.Length, out CMDPack);

                    model.Communication.SendBinary(CMDPack, TIMEOUT, out responseByte);
                    model.Percent += 5;


                    // The termination packet accepts either ACK_DATA or ACK_CMPL. Any other
                    // response fails the download.
                    if (responseByte != SendDataResponseCode.DOWNLOAD_RESPONSE_ACK_DATA && responseByte != SendDataResponseCode.DOWNLOAD_RESPONSE_ACK_CMPL )
                    {
                        model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.CommunicationFailure);
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return false;
                    }

                    //When downloading program to flash, the program checksum is sent to the drive with the CC command.
                    if(dt == INTERNAL_DOWNLOAD_TYPE.DOWNLOAD_PROGRAM_SECTOR_DIRECTLY){

                        // Only for programs: the checksum from the caller passes through two
                        // byte-order helpers and is sent as decimal text in "CC=" with a 10000 ms
                        // timeout. startDownloadProgram always passes reader.Checksum, so the
                        // default of -1 is not used on that path.
                        int checksumReversed = DataConverter.InvertSwap_4(checksum);
                        int checksumSwapped = DataConverter.convertBig2LittelEndian(checksumReversed);
                        if(!model.Communication.SendCommandAnalyzeError("CC=" + checksumSwapped, out errorCode, out errorObj, 10000))
                        {
                            model.ChangeDescriptionWithoutEvent(errorObj.ErrorDescription);
                            model.OperationStatus = OPERATION_STATUS.FAILED;
                            return false; 
                        }
                    }

                    // Firmware types return right after the final acknowledgement. Waiting for the
                    // burn is left to the callers, through WaitTillDriveDoneBurning or
                    // IsBurnSuccess.
                    if (dt == INTERNAL_DOWNLOAD_TYPE.DOWNLOAD_BOOT || dt == INTERNAL_DOWNLOAD_TYPE.ATMEL_FIRMWARE || dt == INTERNAL_DOWNLOAD_TYPE.DRIVE_FIRMWARE)
                    {
                        return true;
                    }

                    //Local Variables
                    int progressFromNow = model.Percent;        //Since we reached this stage, this percentage is already passed
                    // Spreads the remaining bar over 100 steps. With Percent at 50, each step adds
                    // 0.5, and the last value is 50 + 0.5 × 99 = 99.5, truncated to 99. The
                    // callers then set 100 on success. The whole fill takes about 100 × 45 ms =
                    // 4.5 s and can be cancelled.
                    double percent = ((100 - model.Percent) / 100.0);    //Percentage to increment per progress incrementation

                    for (int step = 0; step < 100 ; step++)
                    {
                        if (model.cancelProcess)
                        {
                            Cancel();
                            return false;
                        }

                        //Increment the percentage gradually
                        model.Percent = (int)(progressFromNow + percent * step);
                        Thread.Sleep(45);
                    }

                    return true;
                }
                else
                {
                    // Data packets are numbered from 1 using the offset: with 56-byte packets and
                    // Offset 112, the number is 1 + 2 = 3. The cast to UInt16 wraps once the
                    // number passes 65535.
                    builder.CreateDownloadDataPacket(Data, (UInt16)Data.Length, (UInt16)(Convert.ToInt64(1 + (Offset / DefaultPacketSize))), out CMDPack);
                    model.Communication.SendBinary(CMDPack, TIMEOUT, out responseByte);

                    if (responseByte != SendDataResponseCode.DOWNLOAD_RESPONSE_ACK_DATA )
                    {
                        //Com Lost or bad response. Stop and update the user.
                        model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.CommunicationFailure);
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return false;
                    }

                    // With startPercent 5, a share of 90 and a 560-byte stream, the first
                    // acknowledged 56 bytes set Percent to 5 + 0.1 × 90 = 14.
                    Offset += (UInt32)Data.Length;
                    //Percentage of the data streaming part of the progress bar.
                    model.Percent = (int)(startPercent + (Offset / (double)Stream.Length) * PercentOfBothHalves);
                    model.OperationStatus = OPERATION_STATUS.PROGRESSED;
                }
            }

            return true;

        }

        private void Cancel()
        {
            // Saves the current percent and shows -1 for four seconds. It then restores the saved
            // value and reports CANCELED. The description is set through the property, while the
            // failure paths use ChangeDescriptionWithoutEvent.
            int percent = model.Percent;
            model.Description = LibraryErrorDescriptions.Cancelling;
            model.Percent = -1;
            Thread.Sleep(4000);
            model.Percent = percent;
            model.OperationStatus = OPERATION_STATUS.CANCELED;
        }

        private void startDownloadFirmware()
        {
            // Both RS232 and CAN links count as isRS232 and download only the DSP part. Any other
            // link chooses its path from the device status.
            model.OperationStatus = OPERATION_STATUS.STARTED;
            Boolean result = false;

            //In Rs232/CAN the fw is downloaded into flash in the download itself.
            bool isRS232 = model.Communication is DriveRS232Communication || model.Communication is DriveCANCommunication;
            
            if (isRS232)
            {
                result = DownloadFirmwareDSPPart();
            }
            else
            {
                // An ATML_BOOT status goes straight to both parts. An ATML_FIRMWARE_DSP_UNDEFINED
                // status first sends the command held in boot, reconnects over 10 × 500 ms and
                // confirms ATML_BOOT. Any other status fails.
                if (DeviceStatusMatch(DEVICE_STATUS.ATML_BOOT))
                {
                    result = DownloadFirmwareParts();
                }
                else if (DeviceStatusMatch(DEVICE_STATUS.ATML_FIRMWARE_DSP_UNDEFINED))
                {
                    string boot = "AA[3]=ELMOHM";
                    string resp;
                    IDriveErrorObject error;
                    if (model.Communication.SendCommandAnalyzeError(boot, out resp, out error, 500))
                    {
                        // InternalReconnect has already set FAILED and a description on its false
                        // path.
                        if (!InternalReconnect(500, 10))
                            return;

                        if (CheckIfDeviceStatusMatch(DEVICE_STATUS.ATML_BOOT, 500))
                        {
                            result = DownloadFirmwareParts();
                        }
                        else
                        {
                            this.model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.UnappropriatedDeviceStatus);
                            this.model.OperationStatus = OPERATION_STATUS.FAILED;
                            return;
                        }

                    }
                    else
                    {
                        model.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                        this.model.OperationStatus = OPERATION_STATUS.FAILED;
                        return;
                    }
                }
                else
                {
                    this.model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.UnappropriatedDeviceStatus);
                    this.model.OperationStatus = OPERATION_STATUS.FAILED;
                    return;
                }
            }

            // When result is false, nothing is set here, because the callee that failed has
            // already set FAILED or CANCELED.
            if (result)
            {
                //check IF fw is burned successfully.
                string error;

                // Serial and CAN links skip IsBurnSuccess because WaitTillDriveDoneBurning has
                // already polled the drive. Other links run up to 100 status checks with 500 ms
                // between them.
                if (isRS232 || IsBurnSuccess(500, 100, out error))
                {
                    model.Percent = 100;
                    model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.Succeed);
                    model.OperationStatus = OPERATION_STATUS.FINISHED;
                }
                else
                {
                    // On a failed burn check, the bar resets to 0 and the error text from
                    // IsBurnSuccess becomes the description.
                    model.Percent = 0;
                    model.ChangeDescriptionWithoutEvent(error);
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                }
            }
        }

        private Boolean DeviceStatusMatch(DEVICE_STATUS ds)
        {
            // Reads the device status with "AA[1]". The reply passes through HexStrToDecimal and
            // then ParseUint32 before the mask test.
            string checkDeviceStatusCmd = "AA[1]";
            string resp;
            IDriveErrorObject error;
            // A failed command counts as no match, so callers cannot tell a communication failure
            // from a different status.
            if (!model.Communication.SendCommandAnalyzeError(checkDeviceStatusCmd, out resp, out error, 500))
            {
                return false;
            }
            else
            {
                UploadDownloadHelper.HexStrToDecimal(ref resp);
                UInt32 deviceStatus = UploadDownloadHelper.ParseUint32(resp);
                // Matches only when every bit of ds is set. With ds 0x3, a status of 0x7 matches
                // and 0x5 does not.
                if ((deviceStatus & (UInt32)ds) == (UInt32)ds)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Download a single firmware part.
        /// </summary>
        /// <param name="dt">the download type: dsp boot, dsp fw or atmel fw</param>
        /// <param name="reader">the file reader</param>
        /// <returns></returns>
        private bool DownloadFirmwarePart(INTERNAL_DOWNLOAD_TYPE dt, GoldFirmwareReader reader)
        {
            byte[] data = null;
            // Picks the reader's byte array for the download type. The method is only called here
            // with ATMEL_FIRMWARE or DRIVE_FIRMWARE.
            switch (dt)
            {
                case INTERNAL_DOWNLOAD_TYPE.DRIVE_BOOT:
                    data = reader.DSP_BOOT_DATA;
                    break;
                case INTERNAL_DOWNLOAD_TYPE.DRIVE_FIRMWARE:
                    data = reader.DSP_FW_DATA;
                    break;
                case INTERNAL_DOWNLOAD_TYPE.ATMEL_FIRMWARE:
                    data = reader.ATML_FW_DATA;
                    break;
            }

            // If the reader has no bytes for the selected part, the download fails as a corrupted
            // file and DownloadDataArray is never called.
            if (data != null)
            {
                return DownloadDataArray(data, dt);
            }
            else
            {
                model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.FailedFileIsCorrupted);
                model.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }
        }

        /// <summary>
        /// Download the DSP firmware part in RS232 or CAN
        /// </summary>
        /// <returns></returns>
        private bool DownloadFirmwareDSPPart()
        {
            GoldFirmwareReader reader = new GoldFirmwareReader(model.StorePath);

            string errorCode = "";
            IDriveErrorObject error;
            // "DF" must succeed within 5000 ms before the DSP firmware bytes are streamed.
            if (model.Communication.SendCommandAnalyzeError("DF", out errorCode, out error, 5000))
            {
                if (DownloadFirmwarePart(INTERNAL_DOWNLOAD_TYPE.DRIVE_FIRMWARE, reader))
                {
                    model.Description = LibraryErrorDescriptions.FinalStep;
                    // Percent is set to -1 while the drive is polled, because no progress value is
                    // known during that wait.
                    model.Percent = -1;
                    model.OperationStatus = OPERATION_STATUS.PROGRESSED;

                    if (WaitTillDriveDoneBurning())
                    {
                        return true;
                    }
                    else
                    {
                        model.Description = LibraryErrorDescriptions.FailedToBurnImage;
                        model.Percent = -1;
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.InternalDownloadFirmwareError);
                model.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }
        }

        /// <summary>
        /// Wait till DSP is done burning
        /// </summary>
        /// <returns>true when done </returns>
        private bool WaitTillDriveDoneBurning()
        {
            string errorCode = "";
            IDriveErrorObject error;

            int timeout = 30000;
            int totalTime = 0;

            // Polls "VR" every 500 ms until a reply is non-blank. totalTime counts only the
            // sleeps, so there are at most 60 polls. Each command may itself wait up to 5000 ms,
            // so the real elapsed time can exceed 30 s.
            while (totalTime < timeout)
            {
                if (model.Communication.SendCommandAnalyzeError("VR", out errorCode, out error, 5000) &&
                    (!string.IsNullOrWhiteSpace(errorCode)))
                {
                    return true;
                }

                totalTime += 500;
                Thread.Sleep(500);
            }

            return false;
        }

        private bool DownloadFirmwareParts()
        {
            GoldFirmwareReader reader = new GoldFirmwareReader(this.model.StorePath);

            bool result = false;
            // The Atmel part goes first. It is followed by a reconnect over 20 × 500 ms = 10 s, a
            // status check, "DF", and then the DSP firmware part.
            result = DownloadFirmwarePart(INTERNAL_DOWNLOAD_TYPE.ATMEL_FIRMWARE, reader);

            if (result)
            {
                //wait for the device to be running again after the first part.
                if (!InternalReconnect(500, 20))
                    return false;

                // The DSP part is sent only when the status shows all ATML_FIRMWARE_DSP_UNDEFINED
                // bits after the reconnect.
                if (!DeviceStatusMatch(DEVICE_STATUS.ATML_FIRMWARE_DSP_UNDEFINED))
                {
                    model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.BootModeDeviceStatusDetected);
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                    return false;
                }

                string errorCode = "";
                IDriveErrorObject errorObj;
                if (model.Communication.SendCommandAnalyzeError("DF", out errorCode, out errorObj, 5000))
                {
                    result = DownloadFirmwarePart(INTERNAL_DOWNLOAD_TYPE.DRIVE_FIRMWARE, reader);

                }
                else
                {
                    model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.InternalDownloadFirmwareError);
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Waits for the device to burn the firmware and validates that its device status shows the firmware is running. 
        /// </summary>
        /// <param name="timeout">The time to wait between checks</param>
        /// <param name="max_try_count">The maximum number of checks</param>
        /// <param name="error">The error description on failure</param>
        /// <returns></returns>
        private bool IsBurnSuccess(int timeout, int max_try_count, out string error)
        {
            // Starts with a fixed wait of 300 × 50 ms = 15 s. Percent = 50 × (i + 1) / 300 in
            // integer math, so the bar reaches only 50 at the end; at i = 5, for example, it is 1.
            model.Description = LibraryErrorDescriptions.FinalStep;

            /**IN USB THE DEVICE WILL BURN THE FW ON ITS OWN. 
             * IN ORDER TO UPDATE THE PROGRESSBAR WE WILL USE A WAIT()**/

            model.Percent = 0;
            for (int i = 0; i < 300; i++)
            {
                int sleepTime = 50;         //ms
                Thread.Sleep(sleepTime);
                model.Percent = (sleepTime * (i + 1)) / 300;
            }

            model.Description = LibraryErrorDescriptions.ImageValidation;
            model.Percent = -1;

            // Then runs up to max_try_count rounds. Each round does up to five status polls 50 ms
            // apart, followed by a sleep of timeout. On a match, the link is disconnected and
            // reconnected, and a failed reconnect returns the drive's error description.
            for (int i = 0; i < max_try_count; i++)
            {
                if (CheckIfDeviceStatusMatch(DEVICE_STATUS.ATML_FIRMWARE_DSP_FIRMWARE, 50))
                {
                    model.Communication.Disconnect();
                    IDriveErrorObject driveError;
                    if (!model.Communication.Connect(out driveError))
                    {
                        error = (driveError as DriveErrorObject).GetRelevantDescription();
                        return false;
                    }
                    error = null;
                    return true;
                }
               Thread.Sleep(timeout);
            }
            // This error is reported only after every round has failed to show all
            // ATML_FIRMWARE_DSP_FIRMWARE bits.
            error = LibraryErrorDescriptions.FailedToDownloadFirmware;
            return false;

        }

        private bool CheckIfDeviceStatusMatch(DEVICE_STATUS ds, int timeout)
        {
            bool matched = false;
            int count = 0;
            // Polls up to five times and sleeps after each poll, even the matching one. With 500
            // ms, a match on the first try returns after one 500 ms sleep, and no match costs five
            // polls plus 2500 ms.
            while (matched == false && count < 5)
            {
                matched = DeviceStatusMatch(ds);
                count++;
                Thread.Sleep(timeout);
            }

            return matched;
        }

        /// <summary>
        /// Try to re-connect to a device.
        /// </summary>
        /// <param name="timeout">The timeout to wait between tries.</param>
        /// <param name="max_try_count">The maximum tries that will be done before reconnecting fails.</param>
        /// <returns></returns>
        private bool InternalReconnect(int timeout, int max_try_count)
        {
            // An exception from Disconnect is caught and reported as FAILED with its message.
            model.Description = LibraryErrorDescriptions.Disconnecting;
            // The wait is timeout × max_try_count: for 500 × 20 that is 10000 ms over 20 sleeps.
            // Percent is computed from i before it is incremented, so it shows 0, 5, …, 95.
            int wait_time = timeout * max_try_count;
            try
            {
                model.Communication.Disconnect();
            }
            catch (Exception e)
            {
                model.ChangeDescriptionWithoutEvent(e.Message);
                model.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }

            model.Percent = 0;
            for (int i = 0; i < wait_time; i = i + timeout)
            {
                Thread.Sleep(timeout);
                model.Percent = (int)(((double)i / wait_time) * 100);
            }

            model.Description = LibraryErrorDescriptions.Reconnecting;
            model.Percent = -1;
            IDriveErrorObject driveError;
            // A failed Connect resets Percent to 0 and reports the drive's error description with
            // FAILED.
            if (!model.Communication.Connect(out driveError))
            {
                model.Percent = 0;
                model.ChangeDescriptionWithoutEvent((driveError as DriveErrorObject).GetRelevantDescription());
                model.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }

            return true;
        }

        private void startDownloadPal()
        {
            try
            {
                // PAL download over RS232 is refused unless the product info says it is supported.
                // This check runs before the STARTED status is set.
                if ((model.Communication is DriveRS232Communication) && !model.Communication.ProductInfo.IsSupportRs232PalDownload)
                {
                    model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.DownloadingPalViaRs232);
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                    return;
                }

                model.OperationStatus = OPERATION_STATUS.STARTED;

                byte[] data = null;
                GoldFirmwareReader reader = new GoldFirmwareReader(model.StorePath);

                PalSettings settings = (model.Settings as PalSettings);
                // PalSection is 1-based: values 1 to NumberPal are valid, and 1 selects Pals[0]. A
                // value of 0 or one above the count fails with the hardware type prefixed, and any
                // unlisted hardware type fails as undefined.
                switch (settings.HardwareType)
                {
                    case HardwareType.SCORE:
                        if (settings.PalSection < 1 || settings.PalSection > reader.SectionPalScore.NumberPal)
                        {
                            model.ChangeDescriptionWithoutEvent(HardwareType.SCORE + " " + LibraryErrorDescriptions.WrongPalSection);
                            model.OperationStatus = OPERATION_STATUS.FAILED;
                            return;
                        }
                        data = reader.SectionPalScore.Pals[settings.PalSection - 1].Data;
                        break;
                    case HardwareType.GCONA:
                        if (settings.PalSection < 1 || settings.PalSection > reader.SectionPalA.NumberPal)
                        {
                            model.ChangeDescriptionWithoutEvent(HardwareType.GCONA + " " + LibraryErrorDescriptions.WrongPalSection);
                            model.OperationStatus = OPERATION_STATUS.FAILED;
                            return;
                        }
                        data = reader.SectionPalA.Pals[settings.PalSection - 1].Data;
                        break;
                    case HardwareType.GCONC:
                        if (settings.PalSection < 1 || settings.PalSection > reader.SectionPalC.NumberPal)
                        {
                            model.ChangeDescriptionWithoutEvent(HardwareType.GCONC + " " + LibraryErrorDescriptions.WrongPalSection);
                            model.OperationStatus = OPERATION_STATUS.FAILED;
                            return;
                        }
                        data = reader.SectionPalC.Pals[settings.PalSection - 1].Data;
                        break;
                    case HardwareType.GCONE:
                        if (settings.PalSection < 1 || settings.PalSection > reader.SectionPalE.NumberPal)
                        {
                            model.ChangeDescriptionWithoutEvent(HardwareType.GCONE + " " + LibraryErrorDescriptions.WrongPalSection);
                            model.OperationStatus = OPERATION_STATUS.FAILED;
                            return;
                        }
                        data = reader.SectionPalE.Pals[settings.PalSection - 1].Data;
                        break;
                    default:
                        model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.PalUndefined);
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return;

                }
                // DownloadDataArray has already set FAILED or CANCELED when it returns false.
                if (!DownloadDataArray(data, INTERNAL_DOWNLOAD_TYPE.PAL))
                {
                    return;
                }
                model.Percent = 100;
                // The success text asks for a reboot, so this path ends at 100 with FINISHED.
                model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.SucceedPleaseReboot);
                model.OperationStatus = OPERATION_STATUS.FINISHED;
            }
            catch (Exception e)
            {
                // Exceptions from the reader, the settings cast or the transfer end the operation
                // as FAILED, with the exception message as the description.
                model.ChangeDescriptionWithoutEvent(e.Message);
                model.OperationStatus = OPERATION_STATUS.FAILED;
            }
        }

        private void startDownloadParametersBinary()
        { 
            try
            {
                model.OperationStatus = OPERATION_STATUS.STARTED;



                // The parameter bytes are sent as DRIVE_APPLICATION, using 16-byte packets and a
                // 40 share of the bar.
                ParametersBinReader reader = new ParametersBinReader(model.StorePath);
                if (!DownloadDataArray(reader.Parameters, INTERNAL_DOWNLOAD_TYPE.DRIVE_APPLICATION))
                {
                    return;
                }

                // When LoadToRAM is set, "SV" and then "LD" are sent, each with a 1000 ms timeout.
                // The first failure stops the sequence with a prefixed error description.
                if ((model.Settings as DownloadBinSettings).LoadToRAM)
                {
                    model.Description = LibraryErrorDescriptions.LoadParametersFromFlashToRam;
                    IDriveErrorObject driveError;
                    string resp;
                    if (!model.Communication.SendCommandAnalyzeError("SV", out resp, out driveError, 1000))
                    {
                        model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.LoadParametersFromFlashToRamError + (driveError  as DriveErrorObject).GetRelevantDescription());
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return;
                    }
                    if (!model.Communication.SendCommandAnalyzeError("LD", out resp, out driveError, 1000))
                    {
                        model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.LoadParametersFromFlashToRamError + (driveError as DriveErrorObject).GetRelevantDescription());
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return;
                    }
                }

                model.Percent = 100;
                model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.Succeed);
                model.OperationStatus = OPERATION_STATUS.FINISHED;
            }
            catch (Exception e)
            {
                model.ChangeDescriptionWithoutEvent(e.Message);
                model.OperationStatus = OPERATION_STATUS.FAILED;
            }
        }

        private void startDownloadProgram()
        {
            try
            {
                model.OperationStatus = OPERATION_STATUS.STARTED;

                ProgramImageReader reader = new ProgramImageReader(model.StorePath);

                // The image's checksum is passed along and sent as "CC=" after the termination
                // packet is acknowledged.
                if (!DownloadDataArray(reader.Parameters, INTERNAL_DOWNLOAD_TYPE.DOWNLOAD_PROGRAM_SECTOR_DIRECTLY, reader.Checksum))
                {
                    return;
                }

                // Success is reported only when the transfer, including the checksum command,
                // returned true.
                model.Percent = 100;
                model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.Succeed);
                model.OperationStatus = OPERATION_STATUS.FINISHED;
            }
            catch (Exception e)
            {
                model.ChangeDescriptionWithoutEvent(e.Message);
                model.OperationStatus = OPERATION_STATUS.FAILED;
            }
        }
    }
}
