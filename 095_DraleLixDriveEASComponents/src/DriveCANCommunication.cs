/*
 * Specializes DriveCommunication for CAN. InitCommunication finds or creates a shared CANBus for
 * the node's board, builds a node object for its node type, and wraps it in a CANCom stored in
 * comm, through which later calls run. SendCommand screens command text with a regular expression
 * before passing it to the base class. UploadPortion and DownloadSimplIQsRecords reach through
 * comm to the node for SDO transfers and SimplIQ record downloads. The upload and download
 * overrides create a model through the factory and attach a worker chosen by hardware type.
 */
using System;
using System.Text.RegularExpressions;
using DraleLix.Drive.EASComponents.DriveCAN;
using DraleLix.Drive.EASComponents.DriveCAN.Kvaser;
using DraleLix.Drive.EASComponents.Properties;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.Common.EASComponents;

namespace DraleLix.Drive.EASComponents
{
    public class DriveCANCommunication : DriveCommunication
    {
        /// <summary>
        /// Accepts two letters alone ("px"), two letters with =value ("px=100"), two letters with
        /// ## and optional text, or two letters with a bracketed index and an optional value
        /// ("ca[5]", "ca[5]=3"), in either case. It also accepts any text containing clrfls
        /// followed by non-space characters up to a line end. Multiline makes ^ and $ work per
        /// line, so "bad cmd\npx" passes on its second line, while "px 100" fails.
        /// </summary>
        private Regex commandValidation = new Regex(@"^((([a-z]){2})(=\S+|(##\S*|\[\d+\]($|=\S+))|$)$)|clrfls\S*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Initializes a new instance of the DriveCANCommunication class.
        /// </summary>
        internal DriveCANCommunication() : base()
        {
        }

        public override bool InitCommunication(IDriveCommunicationInfo comInfo)
        {
            //if communication Info is null or is not valid for CAN communication return false.
            if (comInfo == null || comInfo.IsValidForCANConnection() == false)
            {
                return false;
            }

            // Only the concrete CANNodeInfo type is accepted; other ICANNodeInfo implementations
            // return false.
            CANNodeInfo nodeInfo  = comInfo.CANNodeInfo as CANNodeInfo;
            if (nodeInfo == null)
            {
                return false;
            }

            // An existing bus registered for the same board is reused, so several nodes share one
            // bus object.
            CANBus canBus = CANBoardsDictionary.GetCANBus(nodeInfo);

            if (canBus==null)
            {
                // Only Kvaser and GMAS boards get a new bus; any other manufacturer leaves canBus
                // null and returns false.
                switch (nodeInfo.Manufacturer)
                {
                    case CANBoardManufacturer.Kvaser:
                    {
                        canBus = new CANBusKvaser(nodeInfo);
                        break;
                    }
                    case CANBoardManufacturer.GMAS:
                    {
                        canBus = new CANBusGMAS(nodeInfo, true);
                        break;
                    }
                }

                if (canBus == null)
                {
                    return false;
                }
                // The bus is registered so the next InitCommunication for the same board finds it
                // instead of creating another.
                CANBoardsDictionary.AddCANBus(nodeInfo, canBus);
            }
            else
            {
                uint baudRate;
                // The baud rate changes only on a reused bus that is disconnected, is not GMAS,
                // and has a rate string that parses as a uint. A connected bus keeps its current
                // rate.
                if (!canBus.Connected && (!(canBus is CANBusGMAS)) && uint.TryParse(nodeInfo.CANBoardBaudRate, out baudRate))
                {
                    canBus.BaudRate = baudRate;
                }
            }
            
            CANDriveBase newNode=null;

            // Only SimplIQ and Gold node types get a node object; a Default node type returns
            // false here, although CANCom would route it.
            switch (nodeInfo.CANNodeType)
            {
                case CANNodeType.GallerexSimplIQ:
                {
                    newNode = new CANDriveSimpleIQ(nodeInfo.CANNodeID, canBus, comInfo.CANNodeInfo.CANNodeAxisName);
                    break;
                }
                case CANNodeType.GallerexGold:
                {
                    newNode = new CANDriveBase(nodeInfo.CANNodeID, canBus, comInfo.CANNodeInfo.CANNodeAxisName);
                    break;
                }
            }
            if (newNode == null)
            {
                return false;
            }
            // comm is the channel the base class and the methods below use for all later traffic.
            comm = new CANCom(newNode);

            this.CommunicationInfo = comInfo;

            return true;
        }

        public override void SendCommand(string command, out string response, int timeout)
        {
            // Commands that fail validation are handed to DDLException.Throw with BadCommand
            // before any send is attempted.
            Match mCommand = commandValidation.Match(command);
            // Matching failure indicates invalid command.
            if (!mCommand.Success)
            {
                DDLException.Throw(this, command, LibraryErrorCodes.BadCommand);
            }
            base.SendCommand(command, out response, timeout);
        }

        /// <summary>
        /// Is applicable only for Gold family nodes
        /// Upload portion should be used only when there is no other option as the use of it is much slower, instead one of the direct SDO functions should be used.
        /// </summary>
        public byte[] UploadPortion(string cmd)
        {
            try
            {
                // Every failure, including exceptions swallowed by the empty catch below, returns
                // null.
                CANCom commTyped = this.comm as CANCom;
                if (commTyped == null)
                {
                    return null;
                }
                CANDriveBase node = commTyped.CANNode;
                if (node != null)
                {
                    // The address is written to object 0x2035, and the data is then read back from
                    // object 0x2036.
                    DATA_OBJECT ulCommand =
                        new DATA_OBJECT("ul", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2035, 0x00, string.Empty);
                    DATA_OBJECT ULResponse =
                        new DATA_OBJECT("UL", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2036, 0x00, string.Empty);

                    //Send UL command
                    CmdBuilder cmdBuilder = new CmdBuilder();
                    string address = cmdBuilder.GetUploadCommandStringValue(cmd);
                    // The address string is parsed as a decimal uint, and BitConverter yields four
                    // bytes in machine byte order; on a little-endian machine 4096 becomes 00 10
                    // 00 00.
                    uint uadd = uint.Parse(address);
                    byte[] buint = BitConverter.GetBytes(uadd);
                    if (node.SDOIntDownload(ulCommand.Index, ulCommand.SubIndex, buint.Length, buint, 2000) == false)
                    {
                        return null;
                    }

                    //Get UL response
                    int size = cmdBuilder.GetSizeFromUploadCommand(cmd);
                    // The buffer is two bytes larger than the requested size; a size of 100 gives
                    // 102 bytes, passed by ref to the upload.
                    byte[] data = new byte[size + 2];
                    if (node.SDO_UploadBinaryArray(ULResponse.Index, ULResponse.SubIndex, ref data, 2000) == false)
                    {
                        return null;
                    }

                    // The returned array is whatever the upload left in data, including the two
                    // extra bytes.
                    return data;
                }
            }
            catch
            {
            }
            return null;
        }

        internal SimpliqDownloadFirmwareAck DownloadSimplIQsRecords(int dspNum, UploadDownloadModel udModel, SimpliqFirmwareReader fileReader, UInt16 timeout)
        {
            // Load_Fail is returned if comm is not a CANCom or its node is not a SimplIQ node, so
            // Gold nodes never reach the record download.
            CANCom commTyped = this.comm as CANCom;
            if (commTyped == null)
            {
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }

            CANDriveSimpleIQ node = commTyped.CANNode as CANDriveSimpleIQ;
            if (node == null)
            {
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            return node.DlSimplIQSRecordsDSP(dspNum, udModel, fileReader, timeout);
        }

        public override IUploadDownloadModel UploadPersonality(string path, out IDriveErrorObject errorObject)
        {
            IUploadDownloadModel uploadModel = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.UPLOAD_PERSONALITY, this, out errorObject);

            // A null model from the factory is passed back with the factory's errorObject.
            if (uploadModel == null)
                return null;

            Worker dlWorker;
            // SimplIQ hardware uses the SimplIQ upload worker, and every other hardware type uses
            // the CAN Gold upload worker.
            if (ProductInfo.HardwareType == DriveHardwareType.SimplIQ)
                dlWorker = new SimpliqUploadWorker();
            else
                dlWorker = new CANGoldUploadWorker();
            // The worker is attached to the model here, and the model, not the worker, is
            // returned.
            dlWorker.AttachModel(uploadModel as UploadDownloadModel);

            return uploadModel;
        }

        public override IUploadDownloadModel UploadBinParameters(string path, UploadBinSettings settings, out IDriveErrorObject errorObject)
        {
            IUploadDownloadModel uploadModel = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.UPLOAD_BIN_PARAMS, this, settings, out errorObject);

            // Unlike UploadPersonality, a null model falls through and is returned with the
            // factory's errorObject.
            if (uploadModel != null)
            {
                Worker dlWorker;
                if (ProductInfo.HardwareType == DriveHardwareType.SimplIQ)
                    dlWorker = new SimpliqUploadWorker();
                else
                    dlWorker = new CANGoldUploadWorker();
                dlWorker.AttachModel(uploadModel as UploadDownloadModel);
            }

            return uploadModel;
        }

        public override IUploadDownloadModel UploadProgram(string path, out IDriveErrorObject errorObject)
        {
            IUploadDownloadModel uploadModel = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.UPLOAD_PROGRAM, this, out errorObject);

            if (uploadModel != null)
            {
                Worker dlWorker;
                // Worker choice follows the same SimplIQ/Gold rule as the other uploads.
                if (ProductInfo.HardwareType == DriveHardwareType.SimplIQ)
                    dlWorker = new SimpliqUploadWorker();
                else
                    dlWorker = new CANGoldUploadWorker();
                dlWorker.AttachModel(uploadModel as UploadDownloadModel);
            }

            return uploadModel;
        }

        public override IUploadDownloadModel DownloadFirmware(string path, out IDriveErrorObject errorObject)
        {
            IUploadDownloadModel uploadModel = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.DOWNLOAD_FW, this, out errorObject);

            if (uploadModel != null)
            {
                Worker dlWorker;
                // Firmware downloads use download workers: the CAN SimplIQ one for SimplIQ
                // hardware, and the Gold one for all others.
                if (ProductInfo.HardwareType == DriveHardwareType.SimplIQ)
                {
                    dlWorker = new CANSimpliqDownloadWorker();
                }
                else
                {
                    dlWorker = new GoldDownloadWorker();
                }
                dlWorker.AttachModel(uploadModel as UploadDownloadModel);
            }

            return uploadModel;
        }
    }
}
