/*
 * Downloads a firmware file to the drive in binary packets and then runs a signing sequence that
 * disconnects, waits for the drive and reconnects. DoWork stores the model in a field and
 * dispatches on OperationType; only firmware download has a body. The firmware path sends DF, an
 * init packet describing the whole file, numbered data packets and a final termination packet,
 * checking the drive's response code after each one. SignFirmware then steps the drive through its
 * signing commands, sharing one four-minute budget across its reconnect and version-poll loops.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace DraleLix.Drive.EASComponents
{
    internal class PlatDriveDownloadWorker : Worker
    {
        private const int SendMessageTimeout = 1000;
        /// <summary>
        /// Longer wait for the termination packet, whose reply is expected only after the burn
        /// completes.
        /// </summary>
        private const int SendLastFirmwareMessageTimeout = 30000;
        /// <summary>
        /// Packet payload size. For example, a 1300-byte file gives ceil(1300/512) = 3 messages of
        /// 512, 512 and 276 bytes, and the last one goes out as the termination packet.
        /// </summary>
        private const int MessageLength = 512;
        protected UploadsAndDownloads.UploadDownloadModel model;

        /// <summary>
        /// DOWNLOAD_TXT_PARAMS matches a case with no action.
        /// </summary>
        protected override void DoWork(UploadsAndDownloads.IUploadDownloadModel model)
        {
            this.model = model as UploadsAndDownloads.UploadDownloadModel;
            switch (model.OperationType)
            {
                case UploadsAndDownloads.OPERATION_TYPE.DOWNLOAD_FW:
                    startDownloadFirmware();
                    break;
                case UploadsAndDownloads.OPERATION_TYPE.DOWNLOAD_BIN_PARAMS:
                    startDownloadParametersBinary();
                    break;
                case UploadsAndDownloads.OPERATION_TYPE.DOWNLOAD_PROGRAM:
                    startDownloadProgram();
                    break;
                case UploadsAndDownloads.OPERATION_TYPE.DOWNLOAD_TXT_PARAMS:
                    break;
            }
        }

        private void startDownloadFirmware()
        {
            string error;
            FileWithoutFormatReader reader = new FileWithoutFormatReader();
            if (!reader.Read(model.StorePath, out error))
            {
                model.ChangeDescriptionWithoutEvent(error);
                model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                return;
            }
            int numOfMessages = (int)Math.Ceiling(reader.Data.Length / (double)MessageLength);
            string res;
            IDriveErrorObject errorObj;
            //set drive state to load firmware
            if (!model.Communication.SendCommandAnalyzeError("DF", out res, out errorObj, SendMessageTimeout))
            {
                model.ChangeDescriptionWithoutEvent(errorObj.ToString());
                model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                return;
            }
            //Send firmware information
            byte[] preparation;
            UploadsAndDownloads.CmdBuilder cmdBuilder = new UploadsAndDownloads.CmdBuilder();
            // The init packet carries the total length and the file data, so it must go out before
            // any data packet.
            cmdBuilder.CreateDownloadInitPack((uint)reader.Data.Length, reader.Data, UploadsAndDownloads.INTERNAL_DOWNLOAD_TYPE.DRIVE_FIRMWARE, out preparation);
            SendDataResponseCode sndDtaRespCode;
            if (!model.Communication.SendBinary(preparation, SendMessageTimeout, out sndDtaRespCode))
            {
                model.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.CommunicationFailure);
                model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                return;
            }
            if (sndDtaRespCode != SendDataResponseCode.DOWNLOAD_RESPONSE_ACK)
            {
                model.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.CommunicationFailure);
                model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                return;
            }
            model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.PROGRESSED;
            // Burning
            model.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.DownloadFirmwareOneOfThree);
            model.Percent = 0;
            // Data packets are numbered from 1 (i + 1). A single-message file skips them and sends
            // only the termination packet.
            for (int i = 0; i < numOfMessages; i++)
            {
                byte[] data = reader.Data.Skip(i * MessageLength).Take(MessageLength).ToArray();
                // Only DOWNLOAD_RESPONSE_ACK_CMPL counts as a finished burn; any other code fails
                // with Percent set to 50.
                if (i + 1 == numOfMessages)
                {
                    model.Description = Properties.LibraryErrorDescriptions.BurningStepTwoOfThree;
                    model.Percent = -1;//indeterminate progress bar
                    cmdBuilder.CreateTerminationDataPacket(data, (ushort)data.Length, out preparation);
                    // SendBinary's return value is not used here; only the response code it
                    // outputs decides the outcome.
                    model.Communication.SendBinary(preparation, SendLastFirmwareMessageTimeout, out sndDtaRespCode);
                    if (sndDtaRespCode == SendDataResponseCode.DOWNLOAD_RESPONSE_ACK_CMPL)
                    {
                        model.Percent = -1;//indeterminate progress bar
                        model.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.Resetting);
                        model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.PROGRESSED;
                        //finished. reseting and sign firmware
                        var status=SignFirmware(out errorObj);
                        if (!status)
                        {
                            model.Percent = 50;
                            // If SignFirmware produced no error object, a generic
                            // distribution-failure text is used.
                            model.ChangeDescriptionWithoutEvent(errorObj == null ? Properties.LibraryErrorDescriptions.FirmwareDistributionFailed : errorObj.ToString());
                            model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                            return;
                        }
                    }
                    else
                    {
                        model.Percent = 50;
                        model.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.BurningFailure);
                        model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                }
                else
                {
                    //send regular packet
                    cmdBuilder.CreateDownloadDataPacket(data, (ushort)data.Length, (ushort)(i + 1), out preparation);
                    model.Communication.SendBinary(preparation, SendMessageTimeout, out sndDtaRespCode);
                    if (sndDtaRespCode != SendDataResponseCode.DOWNLOAD_RESPONSE_ACK)
                    {
                        model.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.CommunicationFailure);
                        model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                }
                // For 3 messages, Percent goes 0, 33, 66 after each packet, then is set to 100
                // below.
                model.Percent = (int)(((double)i / numOfMessages) * 100);
            }
            model.Percent = 100;
            model.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.Succeed);
            model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FINISHED;
        }

        /// <summary>
        /// Sends BU[1]=0x1234, disconnects, waits, reconnects, polls VR until it returns a
        /// version-like reply, checks bit 9 of BZ[1], and finally sends BU[2]=0x4321. Returns false
        /// when the four-minute budget runs out or a step fails.
        /// </summary>
        private bool SignFirmware(out IDriveErrorObject errorObj)
        {
            // Step 1 - firmware signing initialization
            string res;
            if (!model.Communication.SendCommandAnalyzeError("BU[1]=0x1234", out res, out errorObj, SendMessageTimeout))
            {
                model.Percent = 50;
                model.ChangeDescriptionWithoutEvent(errorObj.ToString());
                model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                return false;
            }
            // The link is dropped after the first step; the reconnect loop below restores it.
            model.Communication.Disconnect();
            model.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.PROGRESSED;

            // Step 2 - firmware signing
            model.ChangeDescriptionWithoutEvent(Properties.LibraryErrorDescriptions.SigningFirmwareStepThreeOfThree);
            model.Percent = 0;
            Stopwatch walkClock = new Stopwatch();
            walkClock.Start();
            int walkedTime;
            // Waits a fixed 10 seconds before the first reconnect attempt. Percent is elapsed time
            // over four minutes, so 10 s shows 10 / 240 × 100 ≈ 4.
            for (walkedTime = 0; walkedTime < 10; walkedTime++)
            {
                Thread.Sleep(1000);
                model.Percent = (int)(((walkClock.Elapsed.TotalMinutes / 4) * 100));
            }
            IDriveErrorObject driveErrorObj;
            while (true)
            {
                // The same stopwatch limits both loops, so reconnecting and version polling share
                // one four-minute budget.
                if (walkClock.Elapsed.TotalMinutes > 4)
                    return false;
                model.Communication.Connect(out driveErrorObj);
                if (driveErrorObj == null)
                {
                    break;
                }
                Thread.Sleep(1000);
                model.Percent = (int)(((walkClock.Elapsed.TotalMinutes / 4) * 100));
            }
            while (true)
            {
                if (walkClock.Elapsed.TotalMinutes > 4)
                    return false;
                // The reply is judged only by VrResultIsOk; SendCommand's own result is not
                // checked.
                model.Communication.SendCommand("VR", out res, SendMessageTimeout);
                if (VrResultIsOk(res))
                {
                    break;
                }
                Thread.Sleep(1000);
                model.Percent = (int)(((walkClock.Elapsed.TotalMinutes / 4) * 100));
            }
            if (!model.Communication.SendCommandAnalyzeError("BZ[1]", out res, out errorObj, SendMessageTimeout)) return false;
            {
                uint dataRes=Convert.ToUInt32(res);
                // The mask is binary 1000000000 = 512. If that bit is set in the decimal BZ[1]
                // reply, signing is reported as failed.
                uint bitSignFirmware = Convert.ToUInt32("1000000000", 2);// bit 9
                if ((dataRes & bitSignFirmware) != 0)
                    return false;
            }
            int i = 0;
            // Up to three attempts 100 ms apart: the third failure sees i == 2 and returns false.
            while (!model.Communication.SendCommandAnalyzeError("BU[2]=0x4321", out res, out errorObj, SendMessageTimeout))
            {
                if (i == 2)
                    return false;
                i++;
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Accepts strings of at least 6 characters that contain a run of digits, then a non-digit,
        /// then another digit. "Drive 1.02" passes at the '0'; "Version 12" fails because no second
        /// digit run follows.
        /// </summary>
        private bool VrResultIsOk(string ver)
        {
            if (ver.Length < 6) return false;
            int checkMark = 0;
            foreach (char c in ver)
            {
                switch (checkMark)
                {
                    case 0:
                        if (Char.IsDigit(c)) checkMark++;
                        break;
                    case 1:
                        if (!Char.IsDigit(c)) checkMark++;
                        break;
                    case 2:
                        if (Char.IsDigit(c))
                            return true;
                        break;
                }
            }
            return false;
        }

        private void startDownloadParametersBinary()
        {
        }

        private void startDownloadProgram()
        {
        }
    }
}
