/*
 * Uploads personality data, a binary parameter block or the user program from a SimplIQ drive, and
 * passes the bytes to a writer that stores them at the model's StorePath. DoWork keeps the model
 * in updownModel and then reads the table of contents into _toc. The upload methods take their
 * start addresses from _toc, so they work only after that read. Every memory read goes through
 * UploadDataFromAddress, which splits a range into portions of at most PortionSize bytes and
 * fetches each one with UploadPortion. Progress, description and final status are reported only by
 * setting properties on updownModel.
 */
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.Drive.EASComponents.Properties;
using System.Linq;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Upload worker for SimplIQ drives
    /// </summary>
    public class SimpliqUploadWorker : Worker
    {
        #region Private Members
        /// <summary>
        /// Upper limit in bytes for a single LS read. Larger ranges are split into portions by
        /// UploadDataFromAddress.
        /// </summary>
        private readonly UInt16 PortionSize = 100;
        /// <summary>
        /// Set by DoWork. Every later method uses it to communicate with the drive and to report
        /// status.
        /// </summary>
        private UploadDownloadModel updownModel;
        /// <summary>
        /// Filled and converted by UploadTOC. Holds the start addresses and lengths that the three
        /// upload paths read.
        /// </summary>
        private SIQ_TOC _toc;
        #endregion Private Members

        /// <summary>
        /// Reads the table of contents first, since every upload takes its start addresses from it.
        /// If the read fails, the status is set to FAILED and the selected upload does not run.
        /// </summary>
        protected override void DoWork(IUploadDownloadModel model)
        {
            // A model of any other type ends the work at once, with no status change and no event.
            updownModel = model as UploadDownloadModel;
            if (updownModel == null)
            {
                return;
            }

            updownModel.Percent = 0;
            updownModel.Description = LibraryErrorDescriptions.Uploading;
            updownModel.OperationStatus = OPERATION_STATUS.STARTED;

            IDriveErrorObject error;

            if (UploadTOC(out error) == false)
            {
                // The description is replaced only when the error is a DriveErrorObject. The
                // FAILED status is set either way.
                var drvError = error as DriveErrorObject;
                if (drvError != null)
                {
                    updownModel.ChangeDescriptionWithoutEvent(drvError.GetRelevantDescription());
                }
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            // For any operation type other than these three, the work ends after the TOC read with
            // the status still STARTED.
            switch (updownModel.OperationType)
            {
                case OPERATION_TYPE.UPLOAD_PERSONALITY:
                    StartUploadPersonality();
                    break;

                case OPERATION_TYPE.UPLOAD_BIN_PARAMS:
                    StartUploadParameters();
                    break;

                case OPERATION_TYPE.UPLOAD_PROGRAM:
                    StartUploadProgram();
                    break;
            }
        }

        private bool UploadTOC(out IDriveErrorObject error)
        {
            // The TOC is read from address 0 in one portion of SIQ_TOC.Size() bytes, without the
            // splitting that other uploads use.
            byte[] res = UploadPortion(0, SIQ_TOC.Size(),out error);

            if (res == null)
            {
                return false;
            }
            // The array is pinned so the garbage collector cannot move it while PtrToStructure
            // copies it into the struct. The handle is freed right after the copy.
            GCHandle handle = GCHandle.Alloc(res, GCHandleType.Pinned);
            _toc = (SIQ_TOC)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(SIQ_TOC));
            handle.Free();

            #region Convert Values

            // Every field is converted after marshaling, because PtrToStructure copies the bytes
            // in the order they came from the drive. A field left out here would keep the raw
            // order.
            _toc.StartText1 = DataConverter.convertBig2LittelEndian(_toc.StartText1);
            _toc.LengthText1 = DataConverter.convertBig2LittelEndian(_toc.LengthText1);
            _toc.StartText2 = DataConverter.convertBig2LittelEndian(_toc.StartText2);
            _toc.LengthText2 = DataConverter.convertBig2LittelEndian(_toc.LengthText2);
            _toc.StartText3 = DataConverter.convertBig2LittelEndian(_toc.StartText3);
            _toc.LengthText3 = DataConverter.convertBig2LittelEndian(_toc.LengthText3);
            _toc.StartText4 = DataConverter.convertBig2LittelEndian(_toc.StartText4);
            _toc.LengthText4 = DataConverter.convertBig2LittelEndian(_toc.LengthText4);
            _toc.StartText5 = DataConverter.convertBig2LittelEndian(_toc.StartText5);
            _toc.LengthText5 = DataConverter.convertBig2LittelEndian(_toc.LengthText5);
            _toc.StartText6 = DataConverter.convertBig2LittelEndian(_toc.StartText6);
            _toc.LengthText6 = DataConverter.convertBig2LittelEndian(_toc.LengthText6);
            _toc.StartText7 = DataConverter.convertBig2LittelEndian(_toc.StartText7);
            _toc.LengthText7 = DataConverter.convertBig2LittelEndian(_toc.LengthText7);
            _toc.StartText8 = DataConverter.convertBig2LittelEndian(_toc.StartText8);
            _toc.LengthText8 = DataConverter.convertBig2LittelEndian(_toc.LengthText8);
            _toc.StartText9 = DataConverter.convertBig2LittelEndian(_toc.StartText9);
            _toc.LengthText9 = DataConverter.convertBig2LittelEndian(_toc.LengthText9);


            _toc.StartText10 = DataConverter.convertBig2LittelEndian(_toc.StartText10);
            _toc.LengthText10 = DataConverter.convertBig2LittelEndian(_toc.LengthText10);

            _toc.StartBinary1 = DataConverter.convertBig2LittelEndian(_toc.StartBinary1);
            _toc.LengthBinary1 = DataConverter.convertBig2LittelEndian(_toc.LengthBinary1);
            _toc.StartBinary2 = DataConverter.convertBig2LittelEndian(_toc.StartBinary2);
            _toc.LengthBinary2 = DataConverter.convertBig2LittelEndian(_toc.LengthBinary2);
            _toc.StartBinary3 = DataConverter.convertBig2LittelEndian(_toc.StartBinary3);
            _toc.LengthBinary3 = DataConverter.convertBig2LittelEndian(_toc.LengthBinary3);

            _toc.StartBinary4 = DataConverter.convertBig2LittelEndian(_toc.StartBinary4);
            // The Binary4 and Binary5 starts and the three partition starts also go through
            // InvertSwap_4 after the endian conversion. The other fields do not.
            _toc.StartBinary4 = DataConverter.InvertSwap_4(_toc.StartBinary4);
            _toc.LengthBinary4 = DataConverter.convertBig2LittelEndian(_toc.LengthBinary4);
            _toc.StartBinary5 = DataConverter.convertBig2LittelEndian(_toc.StartBinary5);
            _toc.StartBinary5 = DataConverter.InvertSwap_4(_toc.StartBinary5);
            _toc.LengthBinary5 = DataConverter.convertBig2LittelEndian(_toc.LengthBinary5);
            _toc.StartParametersPartition = DataConverter.convertBig2LittelEndian(_toc.StartParametersPartition);
            _toc.StartParametersPartition = DataConverter.InvertSwap_4(_toc.StartParametersPartition);
            _toc.StartFactoryCodePartition = DataConverter.convertBig2LittelEndian(_toc.StartFactoryCodePartition);
            _toc.StartFactoryCodePartition = DataConverter.InvertSwap_4(_toc.StartFactoryCodePartition);
            _toc.StartUserProgramPartition = DataConverter.convertBig2LittelEndian(_toc.StartUserProgramPartition);
            _toc.StartUserProgramPartition = DataConverter.InvertSwap_4(_toc.StartUserProgramPartition);

            #endregion Convert Values
            return true;
        }
 
        private byte[] UploadPortion(uint Addr, uint Size, out IDriveErrorObject error)
        {
            string answer;
            const int timeout = 2500;

            // Three commands are sent in order: the address to LP[1], the byte count to LP[2],
            // then LS. The first failure returns null, with error taken from that call.
            string command = "LP[1]=" + StringConverter.ToString(Addr);
            if (updownModel.Communication.SendCommandAnalyzeError(command, out answer, out error,timeout) == false)
            {
                return null;
            }

            //LP2=size 
            command = "LP[2]=" + StringConverter.ToString(Size);
            if (updownModel.Communication.SendCommandAnalyzeError(command, out answer, out error, timeout) == false)
            {
                return null;
            }

            command = "LS";
            if (updownModel.Communication.SendCommandAnalyzeError(command, out answer, out error, timeout) == false)
            {
                return null;
            }

            // The LS reply must have exactly two characters per byte plus 5 more, e.g. 205
            // characters for a 100-byte portion. Any other length returns null.
            if (answer.Length != (Size * 2 + 5))
            {
                return null;
            }
      
            const char chTerminator = (char)27;// Command Terminator is <esc>
            // Only the text before the first ESC character is decoded as hex. A reply without ESC
            // returns null.
            int iTrash = answer.IndexOf(chTerminator);
            if (iTrash < 0)
            {
                return null;
            }

            string hex = answer.Substring(0, iTrash);
            return DataConverter.ConvertFromHexBinFormatToByteArray(hex);
        }

        private byte[] UploadDataFromAddress(uint address, uint size, int totalPercentage = 100, int startPercentage = 0)
        {
            uint counter = 0;
            var TotalData = new byte[size];

            uint offset = 0;
            UInt16 currPacketSize = PortionSize;
            byte[] res = null;

            // Example: a size of 250 is read in portions of 100, 100 and 50, at offsets 0, 100 and
            // 200. A size of 0 skips the loop and returns an empty array.
            while (offset < size)
            {
                if ((size - offset) < this.PortionSize)
                {
                    currPacketSize = (UInt16)(size - offset);
                }
                else
                {
                    currPacketSize = this.PortionSize;
                }

                // Cancellation is checked before each portion, so it takes effect between LS
                // reads. The status becomes CANCELED, and the bytes already read are dropped.
                if (updownModel.cancelProcess)
                {
                    updownModel.OperationStatus = OPERATION_STATUS.CANCELED;
                    return null;
                }

                IDriveErrorObject error;
                res = UploadPortion(address + offset, currPacketSize,out error);

                if (res == null)
                {
                    // A null error, or library error code 5, is reported as a generic
                    // communication failure. Other errors use the drive's own description.
                    if (error == null || error.LibraryErrorCode == 5)
                    {
                        updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.CommunicationFailure);
                        updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                        return null;
                    }
                    updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                    updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return null;
                }

                int iCurr = 0;
                int siActualnumBytesLeft;
                // counter stays 0, so an odd portion size copies res.Length - 1 bytes into
                // TotalData at offset, and an even one copies all of res.
                if (currPacketSize % 2 != 0)
                {
                    siActualnumBytesLeft = (int)(res.Length - counter - 1);
                }
                else
                {
                    siActualnumBytesLeft = (int)(res.Length - counter);
                }

                for (iCurr = 0; iCurr < siActualnumBytesLeft; iCurr++)
                {
                    TotalData[offset + iCurr] = res[iCurr];
                }

                offset += currPacketSize;
                // Maps this range onto the caller's share of the bar: startPercentage plus the
                // fraction read times totalPercentage. With the defaults and size 250, Percent
                // reads 80 after the second portion.
                updownModel.Percent = startPercentage + (int)(((double)offset / (double)size) * totalPercentage);
            }
            return TotalData;
        }

        private string ByteArrayString(byte[] arr)
        {
            // Each byte becomes the char with the same code, one char per byte, so all values
            // 0-255 keep their code.
            char[] charArr = arr.Select(b => (char)b).ToArray();
            string str = new string(charArr);
            return str;
        }

        private int CalcProgress(int totalSize, int sectionSize)
        {
            // Gives sectionSize as a truncated percentage of totalSize, e.g. 100 of 400 gives 25.
            return (int)(((double)sectionSize / (double)totalSize) * 100);
        }

        private void StartUploadPersonality()
        {
            // The personality count from the TOC is the 100% basis that CalcProgress uses for
            // every section.
            int totalSize = _toc.GetPersonalityCount();

            int sectionStart = 0;
            IDriveErrorObject error;
            string strCtrlBoardVersion;

            // The vr reply is passed to the personality writer at the end.
            if (updownModel.Communication.SendCommandAnalyzeError("vr", out strCtrlBoardVersion, out error, 1000) == false)
            {
                updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
            }

            var personalityArray = new List<string>();

            // Each TOC section is uploaded in turn with its own share of the progress bar.
            // Example: sections of 300 and 100 out of 400 get start 0 with span 75, then start 75
            // with span 25.
            foreach (KeyValuePair<uint, UInt16> kvp in _toc.PersonalityParamsAndLenghts())
            {
                byte[] dataArr = UploadDataFromAddress(kvp.Key, kvp.Value, totalPercentage: CalcProgress(totalSize, kvp.Value),
                    startPercentage: CalcProgress(totalSize, sectionStart));

                // A failed or canceled section ends the whole upload. UploadDataFromAddress has
                // already set the status.
                if (dataArr == null)
                {
                    return;
                }

                sectionStart += kvp.Value;
                personalityArray.Add(ByteArrayString(dataArr));
            }

            // The writer gets one string per section, in TOC order.
            var wtr = new SimpliqPersonalityWriter(updownModel.StorePath, personalityArray);
            wtr.WritePersonality(strCtrlBoardVersion);

            updownModel.Percent = 100;
            updownModel.Description = LibraryErrorDescriptions.Succeed;
            updownModel.OperationStatus = OPERATION_STATUS.FINISHED;
        }

        private void StartUploadParameters()
        {
            var header = new PARAMHEADER_STRUCT();
            string sAnswer;

            //Get parameters header
            IDriveErrorObject error;
            // The 6-byte header sits at the start of the parameters partition, and it is read
            // first because its length sets how much data follows.
            byte[] res = UploadPortion(_toc.StartParametersPartition, PARAMHEADER_STRUCT.Size(),out error);
            if (res == null)
            {
                // A null error, or one that is not a DriveErrorObject, falls back to the generic
                // communication failure text.
                var drvError = error as DriveErrorObject;
                updownModel.ChangeDescriptionWithoutEvent(drvError != null ? drvError.GetRelevantDescription() : LibraryErrorDescriptions.CommunicationFailure);
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            GCHandle handle = GCHandle.Alloc(res, GCHandleType.Pinned);
            header = (PARAMHEADER_STRUCT)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(PARAMHEADER_STRUCT));
            handle.Free();

            header.real_cs = DataConverter.convertBig2LittelEndian(header.real_cs);
            header.length = DataConverter.convertBig2LittelEndian(header.length);
            header.cs = DataConverter.convertBig2LittelEndian(header.cs);

            // real_cs must equal 0xAA55 after conversion. Any other value stops the upload as a
            // checksum error before any data is read.
            if (header.real_cs != 0xAA55)
            {
                updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.WrongChecksum);
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            //Get parameters
            byte[] arrParameters = UploadDataFromAddress(this._toc.StartParametersPartition + PARAMHEADER_STRUCT.Size(),
                (uint)(header.length * 2),totalPercentage: 100, startPercentage: 0);

            // The data starts right after the header and is header.length 16-bit words long, e.g.
            // a length of 50 reads 100 bytes. A null result means the status was already set.
            if (arrParameters == null)
            {
                return;
            }

            // The VR reply and the hardware type go to ParametersBinWriter together with the data.
            if (updownModel.Communication.SendCommandAnalyzeError("VR", out sAnswer, out error, 500) == false)
            {
                updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
           
            var wtr = new ParametersBinWriter(updownModel.StorePath, arrParameters, sAnswer, updownModel.Communication.ProductInfo.HardwareType);
            wtr.WriteParametersFile();

            updownModel.Percent = 100;
            updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.Succeed);
            updownModel.OperationStatus = OPERATION_STATUS.FINISHED;
        }

        /// <summary>
        /// LP[4] returns the program length in bytes, which is parsed as a decimal number. A result
        /// that is empty is reported as "no program"; a null result keeps the status already set.
        /// </summary>
        private void StartUploadProgram()
        {
            string answer;
            IDriveErrorObject error;
            if (updownModel.Communication.SendCommandAnalyzeError("LP[4]", out answer, out error, 1000) == false)
            {
                updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            // The LP[4] reply sets how many bytes are read from the user program partition. A
            // length of 0 skips the read loop and gives an empty array.
            byte[] arrProgram = this.UploadDataFromAddress(_toc.StartUserProgramPartition, StringConverter.ParseUint32(answer));

            if (arrProgram == null)
            {
                return;
            }

            if (arrProgram.Length == 0)
            {
                updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.NoProgramExist);
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            var wtr = new ProgramWriter(updownModel.StorePath, arrProgram);
            // The writer is told whether the hardware type is exactly DriveHardwareType.SimplIQ.
            wtr.WriteProgram(updownModel.Communication.ProductInfo.HardwareType == DriveHardwareType.SimplIQ);

            updownModel.Percent = 100;
            updownModel.Description = LibraryErrorDescriptions.Succeed;
            updownModel.OperationStatus = OPERATION_STATUS.FINISHED;
        }
    }
}
