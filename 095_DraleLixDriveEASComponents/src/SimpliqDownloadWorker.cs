/*
 * Sends binary parameters, a user program or a three-stage firmware image from a file on disk to a
 * drive, over the model's command channel. DoWork picks one routine from the model's operation
 * type. Each routine runs a fixed sequence of text commands and reports through the shared
 * updownModel: Percent, Description and OperationStatus. Bulk data always ends up in
 * DownloadPortion, which sets a target address and then sends one checksummed DL command;
 * DownloadDataArray and DownloadFirmwareImage slice larger buffers into such portions. Every
 * failing step writes its own description, sets FAILED and returns, so later steps never run after
 * an error.
 */
using System;
using System.Linq;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using System.IO;
using System.Threading;
using DraleLix.Common.EASComponents;
using System.Globalization;
using DraleLix.Drive.EASComponents.Properties;
using DraleLix.GMAS.MMCLibDotNET;
namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Runs one download per DoWork call. The model is stored in a field so that every helper reads
    /// and updates the same progress and status.
    /// </summary>
    public class SimpliqDownloadWorker : Worker
    {

        /// <summary>
        /// Set by DoWork before any helper runs. Every helper dereferences it without a null check,
        /// so helpers must only be reached through DoWork.
        /// </summary>
        protected UploadDownloadModel updownModel;
        /// <summary>
        /// Largest number of data bytes sent in one DL command for parameter and program downloads.
        /// Firmware images use their own size instead, computed in DownloadFirmwareImage.
        /// </summary>
        private readonly uint portionMaxSize = 100;

        /// <summary>
        /// A model that is not an UploadDownloadModel is ignored silently, with no status change.
        /// Otherwise progress is reset to 0 and status set to STARTED before dispatching on the
        /// operation type.
        /// </summary>
        protected override void DoWork(IUploadDownloadModel model)
        {
            this.updownModel = model as UploadDownloadModel;
            if (this.updownModel == null)
                return;
            this.updownModel.Percent = 0;
            this.updownModel.Description = LibraryErrorDescriptions.Downloading;
            this.updownModel.OperationStatus = OPERATION_STATUS.STARTED;
            switch (this.updownModel.OperationType)
            {
                case OPERATION_TYPE.DOWNLOAD_BIN_PARAMS:
                    this.StartDownloadBinParams();
                    break;
                case OPERATION_TYPE.DOWNLOAD_FW:
                    this.StartDownloadFirmware();
                    break;
                case OPERATION_TYPE.DOWNLOAD_PROGRAM:
                    this.StartDownloadProgram();
                    break;
                // Leaves the status at STARTED, since no transfer happens here.
                case OPERATION_TYPE.DOWNLOAD_TXT_PARAMS:
                    //don't have to do DownNow because model was downloaded by BasicCommands step by step.
                    break;
                // Unknown operation types also return with the status left at STARTED.
                default:
                    return;

            }

        }

        /// <summary>
        /// Writes one block at a device address in two commands: LP[1] is set to the address
        /// (appended as decimal text), then a DL command carries the data. SizePortion is never
        /// read; the whole data array is sent, so callers must pass an array of exactly the portion
        /// length. Returns false after recording a failure description and FAILED status.
        /// </summary>
        private bool DownloadPortion(UInt32 WriteAddr, uint SizePortion, Byte[] data)
        {
            IDriveErrorObject Error;
            String ErrorString;
            String commandLPx = "";
            commandLPx = "LP[1]=" + WriteAddr;
            // The address must be accepted before the data is sent; if it is not, no DL command
            // goes out.
            if (!this.updownModel.Communication.SendCommandAnalyzeError(commandLPx, out ErrorString , out Error, 1000))
            {
                this.updownModel.ChangeDescriptionWithoutEvent(((Error as DriveErrorObject).GetRelevantDescription()));
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }
            // The checksum is computed over these four fixed header bytes followed by the payload.
            // The payload alone is hex-encoded into the command, so the header only affects the
            // checksum value.
            Byte[] newDataArray = new Byte[data.Length + 4];
            newDataArray[0] = 0x44;
            newDataArray[1] = 0x4C;
            newDataArray[2] = 0x23;
            newDataArray[3] = 0x23;
            int i;
            for (i = 0; i < data.Length; i++)
            {
                newDataArray[i + 4] = data[i];
            }
            UInt16 checkSum = DataConverter.CalcCheckSum(newDataArray,true);
            String resultCommand = DataConverter.ConvertFromBinHexFormat(data);
            Char escapeChar = (Char)27;
            
            // Command layout: literal DL## prefix, payload as hex text, an ESC character (27),
            // then the 16-bit checksum as four upper-case hex digits.
            commandLPx = "DL##" + resultCommand + StringConverter.ToString(escapeChar) + StringConverter.ToString(checkSum, "X4");

            //Timeout for downloading should be at least 10 seconds for MMC controller
            if (!this.updownModel.Communication.SendCommandAnalyzeError(commandLPx, out ErrorString, out Error, 10000))
            {

                // Library error code 5 is reported with the generic communication-failure text.
                // Any other error uses the drive's own description.
                if (Error.LibraryErrorCode == 5)
                {
                    this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.CommunicationFailure);
                    this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return false;
                }
                else
                {
                    this.updownModel.ChangeDescriptionWithoutEvent((Error as DriveErrorObject).GetRelevantDescription());
                    this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends data in slices of at most portionMaxSize bytes, starting at writeAddr and
        /// advancing the address by each slice length. Progress is measured from the Percent value
        /// on entry, plus the sent fraction times maxPercentage. Example: entry 8, maxPercentage
        /// 90, 1000 bytes; after 500 bytes Percent = 8 + 0.5*90 = 53, and at the end 98. Empty data
        /// sends nothing and returns true.
        /// </summary>
        private bool DownloadDataArray(uint portionMaxSize, Byte[] data, UInt32 writeAddr, int maxPercentage = 99)
        {
            // Captured once so that each update is relative to the progress reached before this
            // call, not cumulative on top of itself.
            int start_percentage = this.updownModel.Percent;
            uint currentPos = 0;
            Byte[] portion = new Byte[portionMaxSize];
            while (currentPos < data.Length)
            {
                // Cancellation is checked only between slices. A slice already being sent
                // completes first, and the status becomes CANCELED rather than FAILED.
                if (this.updownModel.cancelProcess == true)
                {
                    this.updownModel.OperationStatus = OPERATION_STATUS.CANCELED;
                    return false;
                }
                uint currentSizeOfPortion;
                // The final short slice gets a freshly sized array because DownloadPortion sends
                // the whole array. Reusing the full-size buffer would send leftover bytes.
                // Example: 250 bytes gives slices of 100, 100 and 50.
                if (data.Length - currentPos < portionMaxSize)
                {
                    currentSizeOfPortion = (uint)data.Length - currentPos;
                    portion = new Byte[currentSizeOfPortion];
                }
                else
                    currentSizeOfPortion = portionMaxSize;

                for (int j = 0; j < currentSizeOfPortion; j++)
                {
                    portion[j] = data[currentPos + j];
                }
                // The address and position advance only after a successful slice. A failure
                // returns at once, with the status already set by DownloadPortion.
                if (DownloadPortion(writeAddr, currentSizeOfPortion, portion) == true)
                {
                    writeAddr += currentSizeOfPortion;
                    currentPos += currentSizeOfPortion;
                    this.updownModel.Percent = (int)(start_percentage + ((double)currentPos / (double)data.Length) * maxPercentage);
                }
                else
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Parameter download order: query the flash address, read the file, prepare and erase the
        /// target, write a header at that address, write the parameter bytes right after it, and
        /// optionally issue LD. Percent steps 1, 5 and 8 mark the fixed stages; the data transfer
        /// fills 8 to 98.
        /// </summary>
        private void StartDownloadBinParams()
        {
            UInt32 writeAddress;
            IDriveErrorObject Error;
            // The address must be known before anything is erased or written. A failure here
            // leaves the device untouched.
            if (GetParamatersAddressToDownload(out writeAddress, out Error) == false)
            {
                this.updownModel.ChangeDescriptionWithoutEvent((Error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            ParametersBinReader parReader = new ParametersBinReader(this.updownModel.StorePath);
            
            Byte[] parameters = parReader.Parameters;

            //Checksum should be converted from Big to Little endian.
            //length should be one half of amount of Unit16 ->/2

            PARAMHEADER_STRUCT header = new PARAMHEADER_STRUCT()
            {
                cs = DataConverter.convertBig2LittelEndian(parReader.Checksum)
                    ,
                real_cs = DataConverter.convertBig2LittelEndian((UInt16)0xAA55)
            ,
                length = DataConverter.convertBig2LittelEndian((UInt16)(parReader.ParametersLength / 2))
            };

            this.updownModel.Percent = 1;
            // Runs the erase sequence before any write. Flash written without this erase step is
            // not prepared by this routine.
            if (this.PrepareToParametersDownload(out Error) == false)
            {
                this.updownModel.ChangeDescriptionWithoutEvent((Error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            this.updownModel.Percent = 5;
            Byte[] headerByteArray = header.ToByteArray();
            if (this.DownloadPortion(writeAddress, (UInt32)headerByteArray.Length, headerByteArray) == false)
                return;
            this.updownModel.Percent = 8;
            // The parameter block starts immediately after the header, so the address advances by
            // the header's byte length.
            writeAddress += (UInt32)headerByteArray.Length;
            // A maxPercentage of 90 starting from 8 keeps this stage at or below 98, leaving 100
            // for the final success step.
            if (this.DownloadDataArray(portionMaxSize, parameters, writeAddress, 90) == false)
                return;
            this.updownModel.Description = LibraryErrorDescriptions.LoadingParametersFromFlashToRam;
            String command = "LD";
            String ErrorString;
            // The && short-circuits: when LoadToRAM is false, LD is never sent and the routine
            // goes straight to success.
            if ((this.updownModel.Settings as DownloadBinSettings).LoadToRAM && this.updownModel.Communication.SendCommandAnalyzeError(command, out ErrorString, out Error, 10000) == false)
            {
                this.updownModel.ChangeDescriptionWithoutEvent((Error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            this.updownModel.Percent = 100;
            this.updownModel.Description = LibraryErrorDescriptions.Succeed;
            this.updownModel.OperationStatus = OPERATION_STATUS.FINISHED;
            return;
        }

        /// <summary>
        /// Gets the flash write address by setting LP[1] to 84 (0x54 appended as decimal) and LP[2]
        /// to 4, then sending LS. The reply text before the first ESC character is hex text whose
        /// 4-byte order is swapped before it is parsed. Any failure produces library error code 6,
        /// except failed commands, which pass on the channel's own error.
        /// </summary>
        private bool GetParamatersAddressToDownload(out UInt32 address, out IDriveErrorObject error)
        {
            address = 0;
            String typeResponse;
            if (this.updownModel.Communication.SendCommandAnalyzeError("LP[1]=" + 0x54, out typeResponse, out error, 2500) == false)
            {

                return false;
            }
            if (this.updownModel.Communication.SendCommandAnalyzeError("LP[2]=" + 4, out typeResponse, out error, 2500) == false)
            {

                return false;
            }
            //send LS falsh address.
            if (this.updownModel.Communication.SendCommandAnalyzeError("LS", out typeResponse, out error, 2500) == false)
            {

                return false;
            }
            Char escapeChar = (Char)0x1b;
            int escapeCharIndex = -1;
            // A reply without an ESC terminator cannot be split, so it is treated as an address
            // failure, not parsed as-is.
            escapeCharIndex = typeResponse.IndexOf(escapeChar);
            if (escapeCharIndex < 0)
            {

                error = new DriveErrorObject();
                (error as DriveErrorObject).LibraryErrorCode = 6;
                (error as DriveErrorObject).LibraryErrorDescription = EASComponents.Properties.LibraryErrorDescriptions.CannotGetTheAddressForDownload;
                return false;
            }
            String command = typeResponse.Substring(0, escapeCharIndex);
            

            try
            {
                // Hex text to bytes, InvertSwap_4 reorders the bytes, back to hex text, then
                // parsed as one unsigned hex number. Any exception on malformed text is turned
                // into error code 6.
                Byte[] resultArray = DataConverter.ConvertFromHexBinFormatToByteArray(command);
                resultArray = DataConverter.InvertSwap_4(resultArray);
                String resultString = DataConverter.ConvertFromBinHexFormat(resultArray);
                address = UInt32.Parse(resultString, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                error = new DriveErrorObject();
                (error as DriveErrorObject).LibraryErrorCode = 6;
                (error as DriveErrorObject).LibraryErrorDescription = EASComponents.Properties.LibraryErrorDescriptions.CannotGetTheAddressForDownload;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Erase sequence for the parameter area. The value read from WS[6] is written into TP[6],
        /// flash sector 4 is cleared, and TP[6] is reset to 0. The clear step gets 5000 ms, against
        /// 500 ms for the other steps. The first failing command's error is returned through err.
        /// </summary>
        private bool PrepareToParametersDownload(out IDriveErrorObject err)
        {
            String command;
            String strResult;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError("WS[6]", out strResult, out err, 500)))
            {
                return false;
            }
            // The raw reply text of WS[6] is written back unchanged as the TP[6] value.
            command = "TP[6]=" + strResult;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out err, 500)))
            {
                return false;
            }
            command = "clrfls(" + 4 + ")";
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out err, 5000)))
            {
                return false;
            }
            command = "TP[6]=" + 0;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out err, 500)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Program download: CP is sent, LP[3] is read as the write address, the whole file is sent
        /// through DownloadDataArray, and a checksum of the file is sent as CC. The final Percent
        /// of 100 is set only after the checksum command succeeds.
        /// </summary>
        private void StartDownloadProgram()
        {
            this.updownModel.Percent = 1;
            String strResult;
            IDriveErrorObject Error;
            String command = "CP";
            if (this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out Error, 2500) == false)
            {
                this.updownModel.ChangeDescriptionWithoutEvent((Error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            this.updownModel.Percent = 4;

            // A fixed 100 ms pause between CP and the address query.
            Thread.Sleep(100);
            this.updownModel.Percent = 6;
            String commandLPx = "";
            commandLPx = "LP[3]";
            if (this.updownModel.Communication.SendCommandAnalyzeError(commandLPx, out strResult, out Error, 500) == false)
            {
                this.updownModel.ChangeDescriptionWithoutEvent((Error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            // The address comes from the LP[3] reply text. A reply that StringConverter cannot
            // parse is not caught here.
            uint writeAddr = StringConverter.ParseUint32(strResult);
            this.updownModel.Percent = 8;
            // The whole file is read into memory and the reader closed before any transfer starts.
            // A missing or locked file throws out of this method.
            BinaryReader reader = new BinaryReader(File.Open(this.updownModel.StorePath , System.IO.FileMode.Open));
            Byte[] byteArray = new Byte[reader.BaseStream.Length];
            reader.Read(byteArray, 0, (int)reader.BaseStream.Length);
            reader.Close();
            this.updownModel.Percent = 10;
            // Called with the default maxPercentage of 99, starting from Percent 10.
            if (this.DownloadDataArray(portionMaxSize, byteArray, writeAddr) == false)
                return;
            int calculatedCheckSum;
            String ErrorString;
            // The checksum is computed over the same bytes that were sent. A calculation error
            // fails the operation with the calculator's own message.
            if (ProgramImgChecksumCalc.CalcChecksum(byteArray, out calculatedCheckSum, out ErrorString) == false)
            {
                this.updownModel.ChangeDescriptionWithoutEvent(ErrorString);
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            // Two byte-order transforms are applied in sequence: a 4-byte swap, then big-to-little
            // endian. The resulting int is sent as decimal text in the CC command.
            calculatedCheckSum = DataConverter.InvertSwap_4(calculatedCheckSum);
            calculatedCheckSum = DataConverter.convertBig2LittelEndian(calculatedCheckSum);
            if (this.updownModel.Communication.SendCommandAnalyzeError("CC=" + calculatedCheckSum, out strResult, out Error, 1000) == false)
            {
                this.updownModel.ChangeDescriptionWithoutEvent(Error.ErrorDescription);
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            this.updownModel.Percent = 100;
            this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.Succeed);
            this.updownModel.OperationStatus = OPERATION_STATUS.FINISHED;
            return;
        }

        /// <summary>
        /// Reads WS[30] and reports an absolute encoder when bits 5 to 7 of the value equal 5.
        /// Example: 160 (0xA0) shifted right by 5 is 5, masked with 7 is 5, so it is true. Returns
        /// false with an error text when the read or the parse fails; error is null on success.
        /// </summary>
        private bool AbsoluteEncoderCheck(IDriveCommunication comm, out bool isAbsoluteEncoder, out String error)
        {
            IDriveErrorObject Error;
            String commandString;
            if (comm.SendCommandAnalyzeError("WS[30]", out commandString, out Error, 2000) == false)
            {
                error = Error.ToString();
                isAbsoluteEncoder = false;

                return false;
            }
            uint resultUint; ;
            try
            {
                resultUint = DataConverter.ParseAnyFormatToUint(commandString);
            }
            catch (Exception)
            {
                error = LibraryErrorDescriptions.UnexpectedReplyFromTheDrive;
                isAbsoluteEncoder = false;

                return false;
            }

            error = null;

            //Fedbck_Type
            isAbsoluteEncoder = ((((resultUint >> 5) & 7) == 5) ? true : false);

            return true;

        }

        /// <summary>
        /// Firmware download: the file is parsed, DSP1 records are sent, the encoder type is
        /// checked, DSP2 records are sent only for an absolute encoder, and then the flash sectors
        /// are written. Percent is set to -1 during steps that have no per-portion progress.
        /// </summary>
        protected void StartDownloadFirmware()
        {
            this.updownModel.Description = LibraryErrorDescriptions.Starting;
            this.updownModel.Percent = -1;
            SimpliqFirmwareReader fileReader = new SimpliqFirmwareReader(this.updownModel.StorePath);
            // Init must succeed before the DSP1, DSP2 and sector parts are read. A false result is
            // reported as a corrupted file.
            if (!fileReader.Init())
            {
                this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.TheFileIsCorrupted);
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            if (this.DownloadFirmwareToDSP1(fileReader) != SimpliqDownloadFirmwareAck.Load_Finish)
            {
                this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.TheDownloadForDsp1Failed);
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            bool IsAbsoluteEncoder;
            String absoluteEncoderError;
            if (this.AbsoluteEncoderCheck(this.updownModel.Communication, out IsAbsoluteEncoder, out absoluteEncoderError) == false)
            {
                this.updownModel.Description = absoluteEncoderError;
                this.updownModel.Percent = 0;
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            // The && short-circuits, so DSP2 is downloaded only when an absolute encoder was
            // detected.
            if ((IsAbsoluteEncoder == true) && (this.DownloadFirmwareToDSP2(fileReader) != SimpliqDownloadFirmwareAck.Load_Finish))
            {
                this.updownModel.Description = LibraryErrorDescriptions.TheDownloadForDsp1Failed;
                this.updownModel.Percent = 0;
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            // Runs whether or not DSP2 was sent, and sets the final status itself.
            this.DownloadFlashSectors(fileReader);
        }

        /// <summary>
        /// Sends DF, waits 7 s, then streams each DSP1 record through the RS232 channel's record
        /// sender. ACK and NACK both just advance progress. Load_Fail aborts. Load_Finish waits 4 s
        /// and returns success. Any other reply keeps going. If the records run out without
        /// Load_Finish, the last reply is returned, which StartDownloadFirmware treats as failure;
        /// an empty list returns Load_Fail.
        /// </summary>
        internal virtual SimpliqDownloadFirmwareAck DownloadFirmwareToDSP1(SimpliqFirmwareReader fileReader)
        {
            SimpliqDownloadFirmwareAck returnValue = SimpliqDownloadFirmwareAck.Load_Fail;
            String commandString;
            IDriveErrorObject error;
            if (!this.updownModel.Communication.SendCommandAnalyzeError("DF", out commandString, out error, 5000))
            {

                this.updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return returnValue;

            }
            // A fixed 7 s wait after DF, before the first record is sent.
            Thread.Sleep(7000);
            this.updownModel.Description = "Step 1";
            this.updownModel.Percent = 0;

            // Record streaming needs the RS232 channel type. Other channels fail with a
            // wrong-communication-type description.
            DriveRS232Communication com = this.updownModel.Communication as DriveRS232Communication;
            if (com == null)
            {

                this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.WrongCommunicationType);
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return returnValue;

            }

            String currentString;
            Byte[] currentBytes;
            for (int j = 0; j < fileReader.DSP1.Count; j++)
            {

                currentString = fileReader.DSP1[j] as String;
                currentBytes = new Byte[currentString.Length];
                for (int i = 0; i < currentString.Length; i++)
                {
                    currentBytes[i] = (Byte)currentString[i];
                }

                String errorDescription;
                if (!(com.SendSimpliqRecords(currentString, out returnValue, out errorDescription, 2000)))
                {

                    this.updownModel.ChangeDescriptionWithoutEvent(errorDescription);
                    this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return returnValue;
                }
                if ((returnValue == SimpliqDownloadFirmwareAck.ACK) || (returnValue == SimpliqDownloadFirmwareAck.NACK))
                {
                    // Progress uses the index before the current record, so it reaches at most
                    // (Count-1)/Count*100. Example: 200 records give 99 on the last one.
                    this.updownModel.Percent = (int)(((double)j / (double)fileReader.DSP1.Count) * 100);
                }
                else
                {
                    if (returnValue == SimpliqDownloadFirmwareAck.Load_Fail)
                    {
                        this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.SendDataError);
                        this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                        return returnValue;
                    }
                    if (returnValue == SimpliqDownloadFirmwareAck.Load_Finish)
                    {
                        this.updownModel.Description = LibraryErrorDescriptions.Waiting;
                        this.updownModel.Percent = -1;
                        Thread.Sleep(4000);
                        return returnValue;
                    }

                }

            }
            return returnValue;
        }

        /// <summary>
        /// Prepares DSP2 by copying the WS[6] reply into TP[6], clearing flash sector 1 and
        /// resetting TP[6] to 0. It then sends DS, waits 7 s and streams the DSP2 records with the
        /// same reply handling as DSP1. Errors use the error object's ToString. When the loop ends
        /// without a failure, Load_Finish is returned even if no record reported it.
        /// </summary>
        internal virtual SimpliqDownloadFirmwareAck DownloadFirmwareToDSP2(SimpliqFirmwareReader fileReader)
        {
            String command;
            IDriveErrorObject error;
            String strResult;
            this.updownModel.Description = LibraryErrorDescriptions.PreparingStep2;
            this.updownModel.Percent = -1;
            command = "WS[6]";
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out error, 1000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent(error.ToString());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            command = "TP[6]=" + strResult;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out error, 1000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent(error.ToString());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            command = "clrfls(1)";
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out error, 1000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent(error.ToString());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            command = "TP[6]=" + 0;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out error, 1000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent(error.ToString());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            command = "DS";
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out strResult, out error, 5000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent(error.ToString());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            Thread.Sleep(7000);

            this.updownModel.Description = LibraryErrorDescriptions.Step2;
            this.updownModel.Percent = 0;

            DriveRS232Communication com = this.updownModel.Communication as DriveRS232Communication;

            String currentString;
            Byte[] currentBytes;
            for (int j = 0; j < fileReader.DSP2.Count; j++)
            {

                currentString = fileReader.DSP2[j] as String;
                currentBytes = new Byte[currentString.Length];
                for (int i = 0; i < currentString.Length; i++)
                {
                    currentBytes[i] = (Byte)currentString[i];
                }

                String errorDescription;
                SimpliqDownloadFirmwareAck returnValue;
                if (!(com.SendSimpliqRecords(currentString, out returnValue, out errorDescription, 2000)))
                {

                    this.updownModel.ChangeDescriptionWithoutEvent(errorDescription);
                    this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return SimpliqDownloadFirmwareAck.Load_Fail;
                }
                if ((returnValue == SimpliqDownloadFirmwareAck.ACK) || (returnValue == SimpliqDownloadFirmwareAck.NACK))
                {
                    this.updownModel.Percent = (int)(((double)j / (double)fileReader.DSP2.Count) * 100);
                }
                else
                {
                    if (returnValue == SimpliqDownloadFirmwareAck.Load_Fail)
                    {
                        this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.SendDataError);
                        this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                        return SimpliqDownloadFirmwareAck.Load_Fail;
                    }
                    if (returnValue == SimpliqDownloadFirmwareAck.Load_Finish)
                    {
                        // After Load_Finish a 4 s wait precedes leaving the loop, and any
                        // remaining records are not sent.
                        Thread.Sleep(4000);
                        break;
                    }

                }

            }
            return SimpliqDownloadFirmwareAck.Load_Finish;
        }
        /// <summary>
        /// Writes three firmware parts in a fixed order: personality at address 0, the factory
        /// part, then the password part, at addresses parsed from the file. TP[6]=0 is sent after
        /// each part, and any failure stops the sequence. Success sets FINISHED with a reboot-drive
        /// message; Percent keeps the last image's value.
        /// </summary>
        private void DownloadFlashSectors(SimpliqFirmwareReader fileReader)
        {
            this.updownModel.Description = LibraryErrorDescriptions.DownloadPersonality;
            this.updownModel.Percent = -1;
            if (!this.DownloadFirmwareImage(0, fileReader.PersonalityPart, SimplIQFlash_Sectors.PERSONALITY))
                return;
            // The same TP[6]=0 command string is reused after the factory and password parts.
            String command = "TP[6]=" + 0;
            IDriveErrorObject error;
            String commandString;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out commandString, out error, 5000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            this.updownModel.Description = LibraryErrorDescriptions.DownloadFactoryPart;
            this.updownModel.Percent = -1;
            uint factoryPartAddress = StringConverter.ParseUint32(fileReader.FactoryPartAddress);
            if (!this.DownloadFirmwareImage(factoryPartAddress, fileReader.FactoryPart, SimplIQFlash_Sectors.FACTORY_PROG))
                return;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out commandString, out error, 5000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            this.updownModel.Description = LibraryErrorDescriptions.DownloadPasswordPart;
            this.updownModel.Percent = -1;
            uint passwordPartAddress = StringConverter.ParseUint32(fileReader.PasswordPartAddress);
            if (!this.DownloadFirmwareImage(passwordPartAddress, fileReader.PasswordPart, SimplIQFlash_Sectors.PASSWORD))
                return;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out commandString, out error, 5000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }

            this.updownModel.Description = LibraryErrorDescriptions.CompletedSuccessfullyPleaseRebootDrive;
            this.updownModel.OperationStatus = OPERATION_STATUS.FINISHED;
            return;
        }

        /// <summary>
        /// Writes one firmware part. The WS[6] reply is copied into TP[6], the sector is erased
        /// unless it is NOT_CLEAR or PASSWORD, the hex text is converted to bytes, and the bytes
        /// are sent in even-sized portions. Percent runs from 0 to 100 within this image.
        /// </summary>
        private bool DownloadFirmwareImage(uint flashAddress, String data, SimplIQFlash_Sectors FlashSector)
        {
            IDriveErrorObject error;
            String command;
            String commandString;
            command = "WS[6]";
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out commandString, out error, 5000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }
            command = "TP[6]=" + commandString;
            if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out commandString, out error, 1000)))
            {
                this.updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return false;
            }

            switch (FlashSector)
            {
                case SimplIQFlash_Sectors.NOT_CLEAR:
                    break;
                case SimplIQFlash_Sectors.PASSWORD:
                    break;
                default:
                    // The sector enum's integer value is used directly as the clrfls argument.
                    command = "clrfls(" + (int)FlashSector + ")";
                    if (!(this.updownModel.Communication.SendCommandAnalyzeError(command, out commandString, out error, 6000)))
                    {
                        this.updownModel.ChangeDescriptionWithoutEvent((error as DriveErrorObject).GetRelevantDescription());
                        this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                        return false;
                    }
                    break;
            }

            Byte[] firmwareArray = null;
            int firmwareArrayLength = 0;
            uint portionMaxSizePublic;

            switch (FlashSector)
            {
                case SimplIQFlash_Sectors.PERSONALITY:
                    firmwareArray = DataConverter.ConvertFromHexBinFormatToByteArray(data);
                    firmwareArrayLength = firmwareArray.Length;

                    break;
                case SimplIQFlash_Sectors.FACTORY_PROG:
                    firmwareArray = DataConverter.ConvertFromHexBinFormatToByteArray(data);
                    firmwareArrayLength = firmwareArray.Length;
                    break;
                case SimplIQFlash_Sectors.PASSWORD:
                    firmwareArray = DataConverter.ConvertFromHexBinFormatToByteArray(data);
                    firmwareArrayLength = firmwareArray.Length;
                    break;
                // Only the three known sectors are accepted. Any other sector has already been
                // erased by the first switch before it is rejected here.
                default:

                    this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.WrongImageType + " " + ((int)FlashSector).ToString(CultureInfo.InvariantCulture));
                    this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return false;
            }
            this.updownModel.Percent = 0;
            // The portion size aims at about 100 portions per image, capped at 100 bytes, and is
            // rounded up to an even count. Examples: 5000 bytes gives 51, so 52; 300 bytes gives
            // 4; 20000 bytes gives 100.
            int percentage = firmwareArray.Length / 100 + 1;
            portionMaxSizePublic = (uint)Math.Min(100, percentage);
            if (portionMaxSizePublic % 2 != 0)
                portionMaxSizePublic++;

            uint progressForFirmware = 0;
            uint sizeOfPortion = 0;
            UInt32 dlAddrPublic = flashAddress;
            Byte[] portionOfFirmware = null;
            while (progressForFirmware < firmwareArray.Length)
            {

                // Only the last portion can be shorter. With an odd total length it is the one
                // odd-sized portion.
                if (firmwareArray.Length - progressForFirmware < portionMaxSizePublic)
                {
                    sizeOfPortion = (uint)firmwareArray.Length - progressForFirmware;
                }
                else
                {
                    sizeOfPortion = portionMaxSizePublic;
                }

                portionOfFirmware = new Byte[sizeOfPortion];
                for (int j = 0; j < sizeOfPortion; j++)
                {
                    portionOfFirmware[j] = firmwareArray[progressForFirmware + j];
                }
                if (DownloadPortion(dlAddrPublic, sizeOfPortion, portionOfFirmware) == false)
                {

                    // Replaces the more specific description that DownloadPortion has already set.
                    this.updownModel.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.DownloadPortionFailed);
                    this.updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return false;
                }


                dlAddrPublic += sizeOfPortion;

                progressForFirmware += sizeOfPortion;


                // Progress is the fraction of bytes sent times 100. Example: 52 of 5000 bytes
                // gives 1.
                this.updownModel.Percent = (int)((double)progressForFirmware / (double)firmwareArrayLength * 100);
            }
            return true;
        }

    }
}
