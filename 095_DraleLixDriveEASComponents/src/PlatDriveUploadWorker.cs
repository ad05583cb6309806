/*
 * Reads a stored file back from a drive in two stages. First the 64-byte table of contents at
 * address 0 is uploaded and marshalled into a PlatDrive_TOC. Then the file it describes is
 * uploaded and its CRC is compared with the one in the table. Both stages go through
 * UploadDataFromAdress, which splits a range into portions, and UploadPortion, which verifies each
 * portion's checksum. The updownModel field carries progress, status, description and the cancel
 * flag for all three methods, so it must be set in DoWork before the helpers run.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents
{
    class PlatDriveUploadWorker : Worker
    {
        readonly uint TOC1_start = 0;
        /// <summary>
        /// Used both as the length of the table of contents and, for personality uploads, as the
        /// address where the file data starts.
        /// </summary>
        readonly uint TOC1_finish = 64;
        private UploadDownloadModel updownModel;
        /// <summary>
        /// This is the largest number of bytes asked for in one upload command, so a 600-byte range
        /// goes as 252, 252 and 96.
        /// </summary>
        readonly ushort PortionSize = 252;

        protected override void DoWork(IUploadDownloadModel model)
        {
            updownModel = model as UploadDownloadModel;

            updownModel.Percent = 0;
            updownModel.Description = LibraryErrorDescriptions.Uploading;
            updownModel.OperationStatus = OPERATION_STATUS.STARTED;

            byte[] toc_data = null;


            // For Version 2 of Titan upload protocol
            toc_data = UploadDataFromAdress(TOC1_start, TOC1_finish, 10);

            // The TOC takes the first 10 percent of progress. A null result means cancellation or
            // a failed portion, and the shown helpers have already set CANCELED or FAILED, so
            // returning is enough.
            if (toc_data == null)
            {
                return;
            }

            // convert upload data to PlatDrive_TOC struct
            GCHandle gc = GCHandle.Alloc(toc_data, GCHandleType.Pinned);
            // Pinning keeps the array from moving while its address is read. PtrToStructure copies
            // the bytes into a new struct, so the handle can be freed at once.
            PlatDrive_TOC pdTOC = (PlatDrive_TOC)Marshal.PtrToStructure(gc.AddrOfPinnedObject(), typeof(PlatDrive_TOC));
            gc.Free();

            uint file_size = pdTOC.fileSize;

            uint upload_start_address = 0u;

            switch (model.OperationType)
            {
                case OPERATION_TYPE.UPLOAD_PERSONALITY:
                    // Personality data sits directly after the 64-byte table, while the other
                    // types read from address 0.
                    upload_start_address = TOC1_finish;
                    break;
                case OPERATION_TYPE.UPLOAD_BIN_PARAMS:
                    break;
                case OPERATION_TYPE.UPLOAD_TXT_PARAMS:
                    break;
                case OPERATION_TYPE.UPLOAD_PROGRAM:
                    break;
            }
            // An odd size is padded by one byte, so 101 becomes 102. The remaining 90 percent of
            // progress is spread over this transfer, so the two calls together reach 100.
            toc_data = UploadDataFromAdress(upload_start_address, file_size + file_size % 2, 90);

            // With no data the checksum is -1, and the branch below tells the two failures apart
            // by testing toc_data itself.
            int calculatedCheckSum = (toc_data != null) ? DataConverter.Crc16bitFull(toc_data, 14775) : -1;

            // check upload file validity
            if (calculatedCheckSum != pdTOC.fileCrc) 
            {
                if (toc_data == null)
                {
                    updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.UploadEmptyData); // Upload failed due to corrupted file.
                }
                else
                {
                    updownModel.ChangeDescriptionWithoutEvent(string.Format(LibraryErrorDescriptions.UploadCrcIsInvalid,
                        DataConverter.CalcCheckSum(toc_data, false), pdTOC.fileCrc));
                }

                updownModel.OperationStatus = OPERATION_STATUS.FAILED;                
                return;
            }

            // The CRC covered the padded length, so only now is the extra byte dropped, trimming
            // 102 uploaded bytes back to the 101 the table declares.
            if (file_size % 2 == 1)
                Array.Resize(ref toc_data, (int)file_size);

            switch (model.OperationType)
            {
                case OPERATION_TYPE.UPLOAD_PERSONALITY:
                    string drive_ver;
                    IDriveErrorObject error_obj;
                    // for new version upload protocol VR + VR[3]
                    if (!model.Communication.SendCommandAnalyzeError("VR", out drive_ver, out error_obj, 500))
                    {
                        // error extraction from the master results on the error that prevented from starting the upload.
                        updownModel.ChangeDescriptionWithoutEvent(updownModel.Description = (error_obj as DriveErrorObject).GetRelevantDescription());
                        updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                        return;
                    }

                    string personality_version;
                    // VR[3] is optional, so if it fails the plain VR reply is kept as the version
                    // string.
                    if (model.Communication.SendCommandAnalyzeError("VR[3]", out personality_version, out error_obj, 500))
                    {
                        drive_ver = string.Format("{0} Pal: {1}", drive_ver, personality_version);
                    }

                    // An exception from the writer becomes a FAILED status with its message
                    // instead of leaving the worker.
                    try
                    {
                        // This function returns only if there's no error
                        SavePersonalityToFile(model.StorePath, toc_data, null, drive_ver);
                    }
                    catch (Exception ex)
                    {
                        updownModel.ChangeDescriptionWithoutEvent(ex.Message);
                        updownModel.OperationStatus = OPERATION_STATUS.FAILED;                
                        return;
                    }

                    break;
                case OPERATION_TYPE.UPLOAD_BIN_PARAMS:
                    break;
                case OPERATION_TYPE.UPLOAD_PROGRAM:
                    break;
            }

            // Types other than personality reach this point without writing anything.
            updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.Succeed);
            updownModel.OperationStatus = OPERATION_STATUS.FINISHED;
        }

        /// <summary>
        /// Fills a buffer of size bytes from consecutive addresses and adds up to
        /// percentageOfTheProcess points onto the Percent found on entry. It returns null on
        /// cancellation, which is checked before every portion, or when a portion fails. A size of
        /// 0 returns an empty array.
        /// </summary>
        protected virtual byte[] UploadDataFromAdress(uint address, uint size, int percentageOfTheProcess)
        {
            // Here we upload toc from the drive

            // get original progress percentage
            int percent = updownModel.Percent;

            byte[] dataFull = new byte[size];
            uint uploadedLength = 0u;

            UInt16 currentLength = 0;

            byte[] data = null;
            
            while (uploadedLength < size)
            {
                data = null;

                if (size - uploadedLength < PortionSize)
                    currentLength = (UInt16)(size - uploadedLength);
                else
                    currentLength = PortionSize;

                PlatDriveUploadCommand cmd = new PlatDriveUploadCommand()
                {
                    uploadType = TitanUploadTypes.TOCAndPersonality,
                    addr = address + uploadedLength,
                    size = currentLength,
                    BinaryFormat = true
                };

                // check if user cancelled the upload process
                if (updownModel.cancelProcess)
                {
                    updownModel.OperationStatus = OPERATION_STATUS.CANCELED;
                    return null;
                }

                data = UploadPortion(cmd);


                if (data == null)
                {
                    return null;
                }

                // Copies data.Length bytes, which UploadPortion limits to the requested portion
                // size.
                for (int i = 0, iEnd = data.Length; i < iEnd; i++)
                {
                    dataFull[uploadedLength + i] = data[i];
                }

                // Progress is truncated. With a start of 10, a share of 90 and 252 of 600 bytes
                // done, 37.8 becomes 37 and Percent is 47.
                uploadedLength += currentLength;

                // we need to calculate progress status depending on previous progress
                updownModel.Percent = percent + (int)(((double)uploadedLength / size) * percentageOfTheProcess);

                updownModel.OperationStatus = OPERATION_STATUS.PROGRESSED;
            }

            return dataFull;
        }

        /// <summary>
        /// Sends one command and reads a reply holding cmdText.Length + 3 leading bytes, then
        /// cmd.size data bytes, then one trailing byte. The two bytes just before the data hold the
        /// checksum.
        /// </summary>
        protected virtual byte[] UploadPortion(PlatDriveUploadCommand cmd)
        {
            string cmdText = cmd.GetCommandText();
            byte[] response;
            // For a 10-character command and 252 bytes, idxStart is 13 and 266 bytes are read. The
            // checksum sits at indexes 11 and 12, and the data runs from 13 to 264.
            uint idxStart = (uint)cmdText.Length + 3;

            // '\x2' + {BINARY} + chksum-16bit + '\x1'

            // original errors: Upload failure || Upload failure due to erroneous response.
            if (!updownModel.Communication.ReadBinary(cmdText, idxStart + cmd.size + 1, 8000, out response))
            {
                updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.CommunicationFailure); // Upload failed due to communication problem.
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return null;
            }

            // then checksum
            UInt16 recvchecksum = BitConverter.ToUInt16(response.Skip((int)idxStart-2).Take(2).ToArray(), 0);

            byte[] recvdata = response.Skip((int)idxStart).Take((int)cmd.size).ToArray();

            // BitConverter reads the received checksum in the machine's byte order. It must equal
            // CalcCheckSum over the data bytes alone.
            UInt16 usercheck = DataConverter.CalcCheckSum(recvdata, false);

            if (recvchecksum != usercheck)
            {
                updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.CommunicationFailureInvalidChecksum); // "Upload communication failure - invalid checksum received from the drive."
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return null;
            }

            return recvdata;
        }

        /// <summary>
        /// Reverses the byte order inside each 4-byte group, so 01 02 03 04 becomes 04 03 02 01.
        /// The length must be a multiple of 4, or the last group indexes past the end and throws.
        /// </summary>
        protected void SwapBytesEndians(ref byte[] bytes)
        {
            byte[] iByte = new byte[2];
            for (int i = 0, j = bytes.Length; i < j; i += 4)
            {
                iByte[0] = bytes[i];
                iByte[1] = bytes[i + 1];
                bytes[i] = bytes[i + 3];
                bytes[i + 1] = bytes[i + 2];
                bytes[i + 2] = iByte[1];
                bytes[i + 3] = iByte[0];
            }
        }

        /// <summary>
        /// bin5Data is passed as null from DoWork. Exceptions from PersonalityWriter propagate to
        /// the catch there.
        /// </summary>
        private void SavePersonalityToFile(string path, byte[] data, byte[] bin5Data, string version)
        {
            // Here we create personality file
            PersonalityWriter pw = new PersonalityWriter(path, data, bin5Data);
            pw.WritePlatDrivePersonality(version);
        }
    }
}
