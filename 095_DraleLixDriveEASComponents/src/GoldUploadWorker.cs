/*
 * Uploads a region of drive memory and saves it to a file as a personality image, a user program
 * or a parameter binary. DoWork first reads a 256-byte table at 0x010000 and maps it onto NG_TOC.
 * It then picks a start address and a byte count for the requested operation, reads that range and
 * passes the bytes to a writer. Reads go through UploadDataFromAdress, which splits a range into
 * commands of at most 120 bytes, and UploadPortion, which sends one command and decodes its hex
 * reply; both are virtual, and CANGoldUploadWorker overrides them. Each step reports through the
 * shared updownModel, so a helper that fails sets FAILED or CANCELED itself and its caller only
 * has to stop.
 */
using System;
using System.Runtime.InteropServices;
using Resources = DraleLix.Drive.EASComponents.Properties.LibraryErrorDescriptions;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Percent rises only during reads given a nonzero percentageOfTheProcess: 10 for the table
    /// read and 90 for the main read, so a full run ends at 100.
    /// </summary>
    internal class GoldUploadWorker : Worker
    {
        /// <summary>
        /// Inclusive bounds of the table read: 0x0100FF - 0x010000 + 1 = 256 bytes, fetched as
        /// portions of 120, 120 and 16.
        /// </summary>
        private readonly uint TOC1_start = 0x010000, TOC1_finish = 0x0100FF;
        private readonly uint Personality_start = 0x010100;
        private readonly uint Params_start = 0x090000, Params_finish = 0x09FFFF;
        /// <summary>
        /// Largest byte count asked for in one upload command; longer ranges are split into several
        /// commands.
        /// </summary>
        private readonly ushort PortionSize = 120;  //0x78
        /// <summary>
        /// Assigned at the start of DoWork and read by every helper, so the helpers only work once
        /// DoWork has set it.
        /// </summary>
        protected UploadsAndDownloads.UploadDownloadModel updownModel;

        protected override void DoWork(UploadsAndDownloads.IUploadDownloadModel model)
        {
            // Precondition: the model must be an UploadDownloadModel, because the as cast gives
            // null otherwise and the next line dereferences the result.
            updownModel = model as UploadsAndDownloads.UploadDownloadModel;
            updownModel.Percent = 0;
            updownModel.ChangeDescriptionWithoutEvent(Resources.Uploading);
            updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.STARTED;

            byte[] data = null;
            data = UploadDataFromAdress(TOC1_start, TOC1_finish - TOC1_start + 1, 10);
            if (data == null)
            {
                updownModel.ChangeDescriptionWithoutEvent(Resources.CommunicationFailure);
                updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                return;
            }
            // Pinning keeps the array at a fixed address while PtrToStructure copies its bytes
            // into toc; the result no longer refers to data, so the handle can be freed at once.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            NG_TOC toc = (NG_TOC)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(NG_TOC));
            handle.Free();
            uint startAdd = 0, finAdd = 0;
            // finAdd is passed as the size argument of the main read, so it counts bytes from
            // startAdd.
            switch (model.OperationType)
            {
                case UploadsAndDownloads.OPERATION_TYPE.UPLOAD_PERSONALITY:
                    startAdd = Personality_start;
                    finAdd = toc.startBinar1 - 1;
                    break;
                case UploadsAndDownloads.OPERATION_TYPE.UPLOAD_PROGRAM:
                    startAdd = toc.startUserProgPart;
                    finAdd = toc.maxLenUserProgPart;
                    // The program is uploaded only when the header check returns true; false fails
                    // with the release-mode text.
                    bool? debugMode = IsProgramInDebugMode(startAdd);
                    // A null result means UploadDataFromAdress already set FAILED or CANCELED.
                    if (debugMode == null)
                        return;
                    if (debugMode == false)
                    {
                        updownModel.ChangeDescriptionWithoutEvent(Resources.ProgramIsInReleaseModeOrNotExist);
                        updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                    break;
                case UploadsAndDownloads.OPERATION_TYPE.UPLOAD_BIN_PARAMS:
                    // When SaveToFlash is set, SV is sent with a 1000 ms timeout before reading,
                    // and a refusal fails the operation with the drive's error text.
                    if ((updownModel.Settings as UploadsAndDownloads.UploadBinSettings).SaveToFlash)
                    {
                        updownModel.Description = Resources.SaveParametersRamToFlashBeforeUploading;
                        string saveResponse;
                        IDriveErrorObject errorObj;
                        if (!model.Communication.SendCommandAnalyzeError("SV", out saveResponse, out errorObj, 1000))
                        {
                            updownModel.ChangeDescriptionWithoutEvent(Resources.SaveParametersFromRamToFlashError + (errorObj as DriveErrorObject).GetRelevantDescription());
                            updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                            return;
                        }
                        updownModel.Description = Resources.Uploading;
                    }
                    // A 6-byte header sits at Params_start: bytes 0–1 hold the length in 16-bit
                    // words, bytes 2–3 must equal 0x55AA, and bytes 4–5 are read into M1Sum.
                    uint CHKSUM_M1_start = Params_start;
                    uint CHKSUM_M1_size = 6;
                    byte[] validCheckChksum = null;
                    validCheckChksum = UploadDataFromAdress(CHKSUM_M1_start, CHKSUM_M1_size, 0);
                    if (validCheckChksum == null)
                    {
                        updownModel.ChangeDescriptionWithoutEvent(Resources.FailedToUploadDataFromTheDrive);
                        updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                    // UploadPortion has already swapped each byte pair; BitConverter then reads in
                    // machine byte order, so on little-endian hosts byte 2 is the low byte.
                    ushort M1Inverse = BitConverter.ToUInt16(new byte[] { validCheckChksum[2], validCheckChksum[3] }, 0);
                    if (M1Inverse != 0x55AA)
                    {
                        updownModel.Description = Resources.FailedToUploadDataFromTheDrive;
                        updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                    ushort size = BitConverter.ToUInt16(new byte[] { validCheckChksum[0], validCheckChksum[1] }, 0);
                    // Converts words to bytes. For example, 0x0080 words gives 256 bytes, read
                    // from 0x090006, just past the header.
                    size *= 2;
                    startAdd = CHKSUM_M1_start + CHKSUM_M1_size;
                    finAdd = size;
                    ushort M1Sum = BitConverter.ToUInt16(new byte[] { validCheckChksum[4], validCheckChksum[5] }, 0);
                    break;
            }

            // Adds 90 to the 10 reached by the table read. The header and program-type reads pass
            // 0, so they leave Percent unchanged.
            data = UploadDataFromAdress(startAdd, finAdd, 90);
            // A null result means UploadPortion or the cancel check has already set the status.
            if (data == null) return;
            switch (model.OperationType)
            {
                case UploadsAndDownloads.OPERATION_TYPE.UPLOAD_PERSONALITY:
                    byte[] bin5Data = null;
                    // A startBinar5 of UInt32.MaxValue is taken as no fifth block, and the two
                    // bytes {0xFF, 0xFF} are passed instead. Otherwise its offset from
                    // startOFtext1 is added to Personality_start: for example, 0x2000 − 0x1000
                    // gives 0x011100.
                    if (toc.startBinar5 < UInt32.MaxValue)
                        bin5Data = UploadDataFromAdress(Personality_start + toc.startBinar5 - toc.startOFtext1, toc.lenBinar5, 0);
                    else
                        bin5Data = new byte[] { 0xFF, 0xFF };
                    if (bin5Data == null) return;
                    string vrResponse, vpResponse;
                    IDriveErrorObject errObj2;
                    if (!model.Communication.SendCommandAnalyzeError("VR", out vrResponse, out errObj2, 500))
                    {
                        updownModel.ChangeDescriptionWithoutEvent(updownModel.Description = (errObj2 as DriveErrorObject).GetRelevantDescription());
                        updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                    // VP is optional: when it succeeds, the version string becomes "<VR reply>
                    // Pal: <VP reply>"; when it fails, the VR reply is used alone.
                    if (model.Communication.SendCommandAnalyzeError("VP", out vpResponse, out errObj2, 500))
                        vrResponse = string.Format("{0} Pal: {1}", vrResponse, vpResponse);
                    // Writer exceptions are turned into FAILED, with the exception message as the
                    // description.
                    try
                    {
                        SavePersonalityToFile(model.StorePath, data, bin5Data, toc, vrResponse);
                    }
                    catch (Exception exp)
                    {
                        updownModel.ChangeDescriptionWithoutEvent(exp.Message);
                        updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                    break;
                case UploadsAndDownloads.OPERATION_TYPE.UPLOAD_BIN_PARAMS:
                    string vrResponse2;
                    IDriveErrorObject errObj3;
                    if (!model.Communication.SendCommandAnalyzeError("VR", out vrResponse2, out errObj3, 500))
                    {
                        updownModel.ChangeDescriptionWithoutEvent(updownModel.Description = (errObj3 as DriveErrorObject).GetRelevantDescription());
                        updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                    try
                    {
                        SaveParametersToFile(model.StorePath, data, vrResponse2);
                    }
                    catch (Exception exp)
                    {
                        updownModel.ChangeDescriptionWithoutEvent(exp.Message);
                        updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                    break;
                case UploadsAndDownloads.OPERATION_TYPE.UPLOAD_PROGRAM:
                    try
                    {
                        SaveUserProgramToFile(model.StorePath, data);
                    }
                    catch (Exception exp)
                    {
                        updownModel.ChangeDescriptionWithoutEvent(exp.Message);
                        updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                        return;
                    }
                    break;
            }
            updownModel.ChangeDescriptionWithoutEvent(Resources.Succeed);
            updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FINISHED;
        }

        /// <summary>
        /// Fills a buffer of size bytes starting at address. Each command asks for address +
        /// fromAddress, and the portion is copied to the same offset in the buffer. Returns null
        /// when cancelled or when a portion fails.
        /// </summary>
        protected virtual byte[] UploadDataFromAdress(uint address, uint size, int percentageOfTheProcess)
        {
            var lastValue = updownModel.Percent;
            // Each decoded reply begins with 2 bytes that are skipped before the data is copied.
            uint REPEAT_NUMY_LEN = 2;
            byte[] uploadedBlock = new byte[size];
            uint fromAddress = 0;
            ushort currentUploadSize = 0;
            byte[] uploadedPortion = null;
            string cmd;
            int dataSize;
            while (fromAddress < size)
            {
                uploadedPortion = null;
                // For size 256 the portions are 120, 120 and then 16, since 256 − 240 < 120.
                if (size - fromAddress < PortionSize)
                    currentUploadSize = (ushort)(size - fromAddress);
                else
                    currentUploadSize = PortionSize;
                cmd = UploadDownloadHelper.CreateGoldUploadCmd(address + fromAddress, currentUploadSize);

                // Cancellation is checked before every portion, so a cancel takes effect within
                // one command.
                if (updownModel.cancelProcess == true)
                {
                    updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.CANCELED;
                    return null;
                }
                uploadedPortion = UploadPortion(cmd);
                if (uploadedPortion == null)
                    return null;

                int i = 0;
                // For an odd request the reply carries one extra byte, which is dropped:
                // requesting 15 with an 18-byte reply gives 18 − 2 − 1 = 15 bytes copied.
                if (currentUploadSize % 2 != 0)//if this i odd number round it to even 
                    dataSize = uploadedPortion.Length - (int)REPEAT_NUMY_LEN - 1;
                else
                    dataSize = uploadedPortion.Length - (int)REPEAT_NUMY_LEN;
                for (i = 0; i < dataSize; i++)
                    uploadedBlock[fromAddress + i] = uploadedPortion[i + REPEAT_NUMY_LEN];
                fromAddress += currentUploadSize;
                if (percentageOfTheProcess != 0)
                {
                    // With lastValue 0 and weight 10, after 240 of 256 bytes Percent =
                    // (int)(0.9375 × 10) = 9.
                    updownModel.Percent = (int)(lastValue + ((double)fromAddress / size) * percentageOfTheProcess);
                    updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.PROGRESSED;
                }
            }
            return uploadedBlock;
        }

        /// <summary>
        /// Sends one upload command with a 4000 ms timeout, converts the hex-text reply to bytes
        /// and swaps each byte pair. Every failure sets FAILED with a description before returning
        /// null.
        /// </summary>
        protected virtual byte[] UploadPortion(string cmd)
        {
            byte[] uploadedPortion = null;
            string resultForByteConvertionPurposes = "";
            IDriveErrorObject errorObject;
            if (!updownModel.Communication.SendCommandAnalyzeError(cmd, out resultForByteConvertionPurposes, out errorObject, 4000))
            {
                // A communication failure gets the library's generic text; any other error gets
                // the drive's own description.
                if (errorObject.LibraryErrorCode == (int)UploadsAndDownloads.LibraryErrorCode.CommunicationFailure)
                {
                    updownModel.ChangeDescriptionWithoutEvent(Resources.CommunicationFailure);
                    updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                    return null;
                }
                updownModel.ChangeDescriptionWithoutEvent((errorObject as DriveErrorObject).GetRelevantDescription());
                updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                return null;
            }
            try
            {
                uploadedPortion = UploadDownloadHelper.ConvertFromHexBinFormatToByteArray(resultForByteConvertionPurposes);
                SwapBytesEndians(ref uploadedPortion);
                return uploadedPortion;
            }
            catch
            {
                updownModel.ChangeDescriptionWithoutEvent(Resources.CommunicationFailure);
                updownModel.OperationStatus = UploadsAndDownloads.OPERATION_STATUS.FAILED;
                return null;
            }
        }

        /// <summary>
        /// Swaps each adjacent pair in place, so [A, B, C] becomes [B, A, C]; a trailing odd byte
        /// stays where it is.
        /// </summary>
        protected void SwapBytesEndians(ref byte[] bytes)
        {
            byte temp;
            int length = bytes.Length;
            if (length % 2 != 0)
                length -= 1;
            for (int i = 0; i < length; i += 2)
            {
                temp = bytes[i];
                bytes[i] = bytes[i + 1];
                bytes[i + 1] = temp;
            }
        }

        /// <summary>
        /// Reads 4 bytes at startAddress + 0x10. Returns null if the read fails (status is already
        /// set), false if the value is 0 or 0xFFFFFFFF, and true otherwise.
        /// </summary>
        private bool? IsProgramInDebugMode(uint startAddress)
        {
            byte[] programType = UploadDataFromAdress(startAddress + 0x10, 4, 0);
            if (programType == null)
                return null;
            uint programLength = BitConverter.ToUInt32(programType, 0);
            if (programLength == 0 || programLength == 0xFFFFFFFF)
                return false;
            return true;
        }

        private void SaveParametersToFile(string path, byte[] data, string version)
        {
            ParametersBinWriter parWriter = new ParametersBinWriter(path, data, version, updownModel.Communication.ProductInfo.HardwareType);
            parWriter.WriteParametersFile();
            // With CreateFoEXml set, an FoE file is also written, tagged with GetCRC in hex, so
            // 255 becomes "FF".
            if ((updownModel.Settings as UploadsAndDownloads.UploadBinSettings).CreateFoEXml)
                parWriter.WriteFoEParamrtersFile(updownModel.Communication.PersonalityModel, string.Format("{0:X}", GetCRC()));
        }

        /// <summary>
        /// Returns 0 for SimplIQ hardware, for a failed OV[52] query and for a non-integer reply;
        /// otherwise it returns the parsed value.
        /// </summary>
        private int GetCRC()
        {
            if (updownModel.Communication.ProductInfo.HardwareType == DriveHardwareType.SimplIQ)
                return 0;
            IDriveErrorObject errObj;
            String result;
            if (!updownModel.Communication.SendCommandAnalyzeError("OV[52]", out result, out errObj, 1000))
            {
                return 0;
            }
            int value;
            if (int.TryParse(result, out value))
            {
                return value;
            }
            else
                return 0;
        }

        private void SaveUserProgramToFile(string path, byte[] data)
        {
            ProgramWriter progWriter = new ProgramWriter(path, data);
            // The writer is told whether the drive is SimplIQ hardware.
            progWriter.WriteProgram(updownModel.Communication.ProductInfo.HardwareType == DriveHardwareType.SimplIQ);
        }

        private void SavePersonalityToFile(string path, byte[] data, byte[] bin5Data, NG_TOC toc, string version)
        {
            PersonalityWriter personalityWriter = new PersonalityWriter(path, data, bin5Data);
            personalityWriter.WritePersonality(version, toc);
        }
    }
}
