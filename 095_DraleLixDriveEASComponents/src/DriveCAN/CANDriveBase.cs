/*
 * Executes text commands on a CANopen drive node over a CANBus. A static object dictionary maps
 * each command to an access route: an SDO upload (expedited, or a segmented record decoded into a
 * hex string), an SDO string download, a synchronous PDO2 exchange that packs mnemonic, index and
 * value into one frame, or an OS command. Connect opens the bus, can reset and start the node
 * through NMT, and then registers the device. Disconnect unregisters it and closes the bus once no
 * device is left. CANDriveSimpleIQ decodes records from a different header layout and adds a
 * segmented download of buffered record lines with progress reporting.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.Drive.EASComponents.Properties;
using DraleLix.Drive.EASComponents.Recording;
using DraleLix.Drive.EASComponents.Utils;

namespace DraleLix.Drive.EASComponents.DriveCAN
{    
        /// <summary>
        /// Each instance is one drive node on a bus. The node ID and bus go to CANDS301, whose SDO,
        /// NMT and frame helpers the methods below build on.
        /// </summary>
        public class CANDriveBase : CANDS301
        {
            /// <summary>
            /// Shared by every instance of this class and its subclasses: the first constructor
            /// creates it and all later ones reuse it. SendCommandEchoOFF and DlSimplIQSRecordsDSP
            /// look commands up here.
            /// </summary>
            static protected GallerexCANObjectDictionary oDict;

            /// <summary>
            /// On a CANBusGMAS bus, Connect uses this name to look up the node ID that replaces the
            /// one passed to the constructor.
            /// </summary>
            public String AxisName;

            /// <summary>
            /// Per-instance lock objects. In the code here, lock_SendCommand serialises the whole
            /// command dispatch, lock_sdo a segmented record upload and lock_pdo2 a PDO2
            /// request/reply pair. Another thread using the same drive therefore waits until the
            /// exchange finishes.
            /// </summary>
            protected object lock_pdo1;
            protected object lock_pdo2;
            protected object lock_pdo3;
            protected object lock_pdo4;
            protected object lock_sdo;
            protected object lock_OS_Command;
            protected object lock_SendCommand;

            #region Constructors & Init
            public CANDriveBase(ushort nodeID, CANBus canBus, String axisName)
                : base(nodeID, canBus)
            {
                AxisName = axisName;

                lock_pdo1 = new object();
                lock_pdo2 = new object();
                lock_pdo3 = new object();
                lock_pdo4 = new object();
                lock_sdo = new object();
                lock_OS_Command = new object();
                lock_SendCommand = new object(); 

                // The field is static, so this runs only while no instance has created the
                // dictionary yet.
                if (oDict == null)
                {
                    oDict = new GallerexCANObjectDictionary();
                }
            }

            /// <summary>
            /// Turns the first character of errData into a numeric text code. The character is read
            /// as a short and made non-negative. Codes up to 127 are returned as StringHelper text
            /// directly. Larger ones are re-encoded with the system default encoding, and the first
            /// resulting byte is returned instead. Example: "A..." gives 65. An empty string throws
            /// IndexOutOfRangeException at errData[0].
            /// </summary>
            protected string ProceedError(string errData)
            {
                string strResp = String.Empty;
                short errCode = (short)errData[0];

                if(errCode < 0)
                    errCode *= -1;

                if (errCode > 127)
                {
                    byte[] line = System.Text.Encoding.Default.GetBytes(errData);
                    strResp =  StringHelper.ToString(line[0]);
                    return strResp;
                }

                strResp = StringHelper.ToString(errCode);
                return strResp;
            }

            /// <summary>
            /// With no bus attached it returns false and leaves errorText empty instead of
            /// throwing.
            /// </summary>
            protected bool VirtualTransmit(CANFrame cObj, out String errorText)
            {
                errorText = String.Empty;
                return ((CANbus != null) && CANbus.VirtualTransmit(cObj, out errorText));

            }


            /// <summary>
            /// Same null-bus guard as VirtualTransmit: with no bus, cObj is left untouched and the
            /// result is false.
            /// </summary>
            protected bool VirtualReceive(ref CANFrame cObj, int timeout)
            {
                 return ((CANbus != null) && CANbus.VirtualReceive(ref cObj, timeout));
            }

            #endregion

            #region Virtual Connect/Disconnect Drive
            /// <summary>
            /// Opens the bus first. Only if that succeeds and sendStartNode is true does it send
            /// NMT Reset Communication and then Start Remote Node, each followed by a 20 ms pause.
            /// The device is registered with the bus only when every earlier step succeeded.
            /// Failures put a library error with code 11 into error and return false. With no bus
            /// it returns false and error stays null.
            /// </summary>
            public bool Connect(int timeout, out IDriveErrorObject error, bool sendStartNode = true)
            {
                error = null;
                bool success = false;
                if (CANbus != null)
                {
                    success = CANbus.Connect(timeout, out error);

                    if (sendStartNode)
                    {
                        if (success)
                        {
                            String errorText;
                            if (!SendNMT((byte)CANnodeID, NMTCommandSpecifier.ResetCommunication, out errorText))
                            {
                                error = DriveErrorObject.CreateDriveLibraryErrorObject((UInt16)11, LibraryErrorDescriptions.FailedSendingResetDrive + errorText);
                                success = false;
                            }

                            // This pause is taken whether or not the reset was sent; the start
                            // command below follows only if it was.
                            System.Threading.Thread.Sleep(20);
                            if (success)
                            {
                                if (!SendNMT((byte)CANnodeID, NMTCommandSpecifier.StartRemoteNode, out errorText))
                                {
                                    error = DriveErrorObject.CreateDriveLibraryErrorObject((UInt16)11, LibraryErrorDescriptions.FailedSendingStartDrive + errorText);
                                    success = false;
                                }
                                System.Threading.Thread.Sleep(20);
                            }
                        }
                    }

                    if (success)
                    {
                        // An exception from registration becomes error code 11 and false; nothing
                        // here disconnects the bus again.
                        try
                        {
                            CANbus.AddDevice(this);
                        }
                        catch (Exception)
                        {
                            error = DriveErrorObject.CreateDriveLibraryErrorObject((UInt16)11, LibraryErrorDescriptions.FailedInitiateConnectionDrive);
                            return false;
                        }

                        //for GMAS only
                        if (CANbus is CANBusGMAS)
                        {
                            // The GMAS node ID is resolved from AxisName only after AddDevice, so
                            // registration used the ID given to the constructor.
                            CANnodeID = (CANbus as CANBusGMAS).GetDeviceId(AxisName);
                        }
                    }
                }

                return success;
            }

            /// <summary>
            /// Only the last device to leave closes the bus, so other axes on the same bus keep
            /// their connection.
            /// </summary>
            public void Disconnect()
            {
                if (CANbus != null)
                {
                    CANbus.RemoveDevice(this);
                    if (CANbus.ConnectedDevices.Count == 0)
                    {
                        CANbus.Disconnect();
                    }
                }
            } 
            #endregion

            #region SendCommand Methods
            /// <summary>
            /// Wraps SendCommandEchoOFF in an echoed format: the command, a carriage return, the
            /// reply and ';'. Example: "PX" answered with "1000" gives "PX", CR, "1000;". On
            /// failure, a reply that parses as an integer N becomes the command line, the character
            /// with code N, then "?;". Any other non-blank reply gives the command line plus "?;",
            /// and a blank reply gives an empty string. Unknown commands fail with an empty reply.
            /// </summary>
            public bool SendCommand(String command, out String response,UInt16 timeout)
            {
                String commandLine = command + '\r';
                String local_response;

                if (!SendCommandEchoOFF(command,out local_response,timeout))
                {
                    if (!String.IsNullOrWhiteSpace(local_response))
                    {
                        int errCode;
                        if (int.TryParse(local_response, out errCode))
                        {
                            response = commandLine +(char)errCode + '?' + ';';
                        }
                        else
                            response = commandLine + '?' + ';';
                    }
                    else
                    {
                        response = string.Empty;
                    }
                    return false;
                }
                else
                {
                    response = commandLine + local_response + ';';
                }

                return true;    
                
            }

            /// <summary>
            /// Looks the command up in the dictionary and picks the transfer by its access kind,
            /// all inside lock_SendCommand. It returns false for an unknown command or a failed
            /// transfer. An OS command reports true, since OSCommand's result is not checked. An
            /// access kind outside the switch returns true with an empty response.
            /// </summary>
            public bool SendCommandEchoOFF(String command, out String response, UInt16 timeout)
            {
                lock (lock_SendCommand)
                {
                    response = String.Empty;
                    DATA_OBJECT dataObject = oDict.GetObjectByCommand(command);

                    if (dataObject == null)
                    {
                        return false;
                    }

                    switch (dataObject.Access)
                    {
                        case DATA_OBJECT_ACCESS.SDO_UPLOAD:
                            // String objects use the segmented string upload; every other type
                            // goes through the record upload with format 1.
                            if (dataObject.Type == DATA_OBJECT_TYPE.VisibleString)
                            {
                                if (!SDOUploadStringSeg(dataObject.Index, dataObject.SubIndex, ref response, timeout))
                                    return false;
                            }
                            else
                            {
                                if (!UploadRecordBySDOseg(dataObject.Index, dataObject.SubIndex, ref response, timeout, 1))
                                    return false;
                            }
                            break;

                        case DATA_OBJECT_ACCESS.SDO_DOWNLOAD:
                            // The full command text, not only its value part, is written to the
                            // object.
                            if (!SDODownloadString(dataObject.Index, dataObject.SubIndex, command, timeout))
                                return false;
                            break;

                        case DATA_OBJECT_ACCESS.PDO_COMMAND:                            
                            if (!PDO2_TransmitReceiveSynch(command, ref response, timeout))
                                return false;
                            // The reply must contain the command text. For command "AB" and reply
                            // "AB=1000", the Substring skips the command and the '=' and keeps
                            // "1000". A reply exactly as long as the command, such as "AB=5"
                            // echoed as "AB=5", yields an empty response.
                            if (response.IndexOf(command) == -1)
                                return false;
                            
                            if (command.Length == response.Length)
                                response = string.Empty;
                            else
                                response = response.Substring(command.Length + 1, response.Length - command.Length - 1);
                            break;

                        case DATA_OBJECT_ACCESS.OS_COMMAND:
                            OSCommand(command, ref response, timeout);
                            break;
                        
                    }
                }
                return true;
            }

            /// <summary>
            /// Same as SendCommand but drops the success flag, so callers learn of failure only
            /// from the response text.
            /// </summary>
            public void SendNativeCommand(string cmd, out string response, UInt16 timeout)
            {
                this.SendCommand(cmd, out response, timeout);
            }        
            #endregion

            #region SDO Segmented Record Upload/Receive
            /// <summary>
            /// SDO Segmented Record Uploader
            /// </summary>
            /// <param name="index"></param>
            /// <param name="subindex"></param>
            /// <param name="resp"></param>
            /// <param name="timeout"></param>
            /// <param name="format">0 = HEX (Note when uploding Hex - invert the order by using ToHEXStringR) , 1 = float/ int, 2 =  ASCII</param>
            /// <returns></returns>
            private bool UploadRecordBySDOseg(ushort index, byte subindex, ref string resp, ushort timeout, int format)
            {
                // Under lock_sdo, starts an SDO upload of the object; an abort or missing reply
                // returns false. An expedited reply holds its data in FrameData[4..7]: the text of
                // those four bytes is concatenated, and trailing ws_symbols characters are
                // trimmed. A segmented reply hands over to SDORxRecord, which subclasses override
                // for their own header layout. Anything else returns false.
                lock (lock_sdo)
                {
                    CANFrame RxObj = new CANFrame(CANFunctionCode.SDO_tx, CANnodeID);
                    int segDataLength;

                    if (!SDOIntUpload(index, subindex, out RxObj, timeout))
                        return false;
                    if (RxObj == null)
                        return false;

                    if (SDOAbort(RxObj))
                        return false;

                    if (IsExpeditedUpload(RxObj))
                    {
                        string tmp = string.Empty;

                        tmp += StringHelper.ToString(RxObj.FrameData[4]);
                        tmp += StringHelper.ToString(RxObj.FrameData[5]);
                        tmp += StringHelper.ToString(RxObj.FrameData[6]);
                        tmp += StringHelper.ToString(RxObj.FrameData[7]);

                        resp = tmp.TrimEnd(ws_symbols);

                        return true;
                    }

                    if (IsSegmentedUpload(RxObj, out segDataLength))
                    {
                        return SDORxRecord(timeout, ref resp, format);
                    }

                    return false;
                }
            }

            /// <summary>
            /// Fetches the record segment by segment, resending the same request with its toggle
            /// bit opposite to the last reply's toggle until the reply marks the upload complete.
            /// Each segment's data starts at FrameData[1] and is appended to payload. The assembled
            /// payload begins with a 10-byte header (type, twice the sample width, sample count,
            /// time multiplier, factor), followed by the samples, which DataConverting turns into
            /// hex text. Returns false on a missing frame, an abort, or sizes that do not fit.
            /// </summary>
            protected virtual bool SDORxRecord(ushort timeout, ref string resp, int format)
            {
                Int32 length = 0;

                CANFrame RxObj;
                const byte dataLength = 8;
                byte[] requestData = new byte[dataLength];
                CANFrame TxObj = new CANFrame();
                bool first = true;

                byte[] payload = null;
                BH_HEAD header = new BH_HEAD();

                int ifactor = 0;
                // 10 = 1 type byte + 1 width byte + 2 length bytes + 2 time-multiplier bytes + 4
                // factor bytes; samples start at this offset.
                int dataExp = 10;

                TxObj.InitializeFrame(CANFunctionCode.SDO_rx, CANnodeID, requestData, dataLength);

                SetCommandSpecifier(3, ref TxObj);

                //send request & receive answer
                while (true)
                {
                    SDOTrRx(TxObj, out RxObj, timeout);
                    if (RxObj == null)
                        return false;

                    if (SDOAbort(RxObj))//download aborted by slave device
                        return false;

                    // Example: GetSegValidCount returning 3 leaves 4 data bytes in this segment.
                    int segDataSize = 7 - GetSegValidCount(RxObj);

                    // The first segment's FrameData[1..4] are also the first payload bytes, so the
                    // header is peeked here to size the buffer before assembly. Its width byte is
                    // twice the sample width, hence the division by 2. Example: dataLength 100 and
                    // width byte 8 give 100 * 8 / 2 + 10 = 410 bytes.
                    if (first)
                    {
                        first = false;
                        header.varType = RxObj.FrameData[1];
                        header.represent = RxObj.FrameData[2];
                        header.dataLength = BitConverter.ToInt16(RxObj.FrameData, 3);
                        if (header.dataLength < 0)
                            return false;
                        payload = new byte[header.dataLength * header.represent / 2 + dataExp];
                    }

                    // Rejects a segment whose size is out of range or that would overrun payload,
                    // so a device sending more than its header announced fails the upload instead
                    // of throwing.
                    if (segDataSize < 0 || segDataSize > RxObj.FrameData.Length - 1 || length + segDataSize > payload.Length)
                        return false;

                    for (int i = 0; i < segDataSize; i++)
                        payload[length + i] = RxObj.FrameData[i + 1];

                    //increase length by the number of bytes that has been uploaded
                    length += segDataSize;

                    if (IsUploadCompleted(RxObj))
                        break;

                    //toggle bit alternates for every subsequent segment that is downloaded
                    SetToggle(ref TxObj, !GetToggle(RxObj));

                }//end while(true)

                // The header is read again from the assembled payload, this time with the width
                // byte halved to the sample width in bytes.
                header.varType = payload[0];//DATATYPE
                header.represent = payload[1] / 2;//CAST
                header.dataLength = BitConverter.ToInt16(payload, 2);//INT16
                header.timeMultiplier = BitConverter.ToInt16(payload, 4);//INT16
                header.fFactor = BitConverter.ToSingle(payload, 6);//float4b                
                // The same four factor bytes are also kept as raw Int32 bits, which is what
                // DataConverting prints.
                ifactor = BitConverter.ToInt32(payload, 6);//INT32

                // With the earlier example, 100 samples of 4 bytes need 100 * 4 + 10 = 410 bytes,
                // exactly the allocated size.
                if (header.dataLength < 0 || (header.dataLength * header.represent) + dataExp > payload.Length)
                    return false;

                DataConverting(ref resp, header, ifactor, dataExp, payload);

                return true;
            }

            /// <summary>
            /// Appends to resp, without clearing it, the header as hex: type X2, twice the width
            /// X2, count X4, time multiplier X4 and factor bits X8. Then every sample byte follows
            /// as two hex digits. Samples of 2, 4 or 8 bytes are first byte-reversed in place
            /// inside dataArr, so the caller's buffer is changed; width 3 is left as is. Example: a
            /// 2-byte sample stored as 34 12 prints as "1234".
            /// </summary>
            protected static void DataConverting(ref string resp, BH_HEAD bh, int ifactor, int dataExp, byte[] dataArr)
            {
                int i = 0;

                //var+represent+record length + time multiplier + ff
                resp += StringHelper.ToString(bh.varType, "X2");
                resp += StringHelper.ToString(bh.represent * 2, "X2");
                resp += StringHelper.ToString(bh.dataLength, "X4");
                resp += StringHelper.ToString(bh.timeMultiplier, "X4");
                resp += StringHelper.ToString(ifactor, "X8");
                byte[] bytes = null;

                for (i = dataExp; i < (bh.dataLength * bh.represent) + dataExp; i += bh.represent)
                {
                    switch (bh.represent)
                    {
                        case 3:
                            //No change needed - continue loop;
                            continue;
                        case 2:
                            bytes = new byte[2] { dataArr[i], dataArr[i + 1] };
                            dataArr[i] = bytes[1];
                            dataArr[i + 1] = bytes[0];
                            continue;
                        case 4:
                            bytes = new byte[4] { dataArr[i], dataArr[i + 1], dataArr[i + 2], dataArr[i + 3] };
                            dataArr[i] = bytes[3];
                            dataArr[i + 1] = bytes[2];
                            dataArr[i + 2] = bytes[1];
                            dataArr[i + 3] = bytes[0];
                            continue;
                        case 8:
                            bytes = new byte[8] { dataArr[i], dataArr[i + 1], dataArr[i + 2], dataArr[i + 3], dataArr[i + 4], dataArr[i + 5], dataArr[i + 6], dataArr[i + 7] };
                            dataArr[i] = bytes[7];
                            dataArr[i + 1] = bytes[6];
                            dataArr[i + 2] = bytes[5];
                            dataArr[i + 3] = bytes[4];
                            dataArr[i + 4] = bytes[3];
                            dataArr[i + 5] = bytes[2];
                            dataArr[i + 6] = bytes[1];
                            dataArr[i + 7] = bytes[0];
                            continue;
                    }//end switch                   
                }//end for

                // Walks the same byte range as the swap loop, so the output has 2 * dataLength *
                // represent hex digits after the header.
                for (i = dataExp; i < (bh.dataLength * bh.represent) + dataExp; i++)
                {
                    resp += dataArr[i].ToString("X2");
                }
            }
            #endregion            
            #region SDO Download Methods
            /// <summary>
            /// Sends dataArr by segmented SDO download to index 0x2051, sub-index 0; the
            /// DATA_OBJECT only carries that address. On success the reply text depends on the
            /// first two bytes: read little-endian as 0xFFFF they give "ACK_CMPL;", otherwise
            /// "ACK_DATA;". A null array returns false at once. An array shorter than two bytes
            /// throws IndexOutOfRangeException once the download succeeds.
            /// </summary>
            public bool SendData(byte[] dataArr, out String resp, UInt16 timeout)
            {
                resp = String.Empty;
                if (dataArr == null)
                {
                    return false;
                }

                DATA_OBJECT dataObject = new DATA_OBJECT("DL", DATA_OBJECT_ACCESS.SDO_DOWNLOAD, DATA_OBJECT_TYPE.VisibleString, (ushort)0x2051, (byte)0, String.Empty);
                if (SDODownloadSeg(dataObject.Index, dataObject.SubIndex, dataArr.Length, dataArr, timeout))
                {
                    if (BitConverter.ToUInt16(new byte[2] { dataArr[0], dataArr[1] }, 0) == 0xFFFF)
                    {
                        resp = "ACK_CMPL;";
                        return true;
                    }
                    else
                    {
                        resp = "ACK_DATA;";
                        return true;
                    }
                }
                return false;
            }
            #endregion

            #region PDO2 Methods
            /// <summary>
            /// Under lock_pdo2, encodes the command into a PDO2 frame, sends it, waits up to
            /// timeout for the 8-byte reply and then parses it. A failed exchange returns false and
            /// leaves resp unchanged.
            /// </summary>
            private bool PDO2_TransmitReceiveSynch(String cmd, ref String resp, UInt16 timeout)
            {
                lock (lock_pdo2)
                {
                    bool isIndex;
                    byte[] sndData;
                    UInt16 sndLength;

                    isIndex = false;

                    PrepareCommandToSendByPDO2(cmd, out isIndex, out sndData, out sndLength);

                    byte[] rcvdData = new byte[8];

                    bool reply = SyncWriteAndReadPDO2(2, sndData, sndLength, ref rcvdData, timeout);
                    CANFrame RxObj;

                    if (reply)
                    {
                        RxObj = new CANFrame(CANFunctionCode.PDO2_tx, CANnodeID, rcvdData);
                    }
                    else
                    {
                        RxObj = new CANFrame(CANFunctionCode.PDO2_tx, CANnodeID);
                        RxObj.ClearData();
                        return false;
                    }

                    if (RxObj == null)
                    {
                        return false;
                    }

                    return (ParsePDO(RxObj, ref resp, isIndex));
                }
            }

            /// <summary>
            /// Decodes a PDO2 reply laid out as two mnemonic characters (bytes 0-1), a 16-bit index
            /// word (bytes 2-3) and a 32-bit value (bytes 4-7). Index bit 0x4000 means the value is
            /// a result code: resp gets its text and false is returned. A 4-byte frame carries no
            /// value and gives the mnemonic alone, or with the bracketed index when isIndex is set.
            /// Otherwise bit 0x8000 selects a float value and is masked off with 0x3FFF, so index
            /// 0x8002 prints as 2 with a float value.
            /// </summary>
            bool ParsePDO(CANFrame frame, ref String resp, bool isIndex)
            {
                Char[] buff = new Char[2];
                buff.Initialize();
                buff[0] = (Char)frame.FrameData[0];
                buff[1] = (Char)frame.FrameData[1];

                Int16 index = BitConverter.ToInt16(frame.FrameData, 2);
                Int32 data = BitConverter.ToInt32(frame.FrameData, 4);

                if ((index & 0x4000) != 0)
                {
                    //result was sent instead of data since result byte is set.
                    resp = StringHelper.ToString(data);
                    return false;
                }

                if (frame.Length == 4)
                {
                    if (!isIndex)
                    {
                        resp = new String(buff);
                    }
                    else
                    {
                        resp = new String(buff) + '[' + StringHelper.ToString(index) + ']';
                    }
                    return true;
                }

                bool isFloat = false;

                if ((index & 0x8000) != 0)
                {
                    isFloat = true;
                    index = (Int16)(index & 0x3FFF);
                }

                float fdata = BitConverter.ToSingle(frame.FrameData, 4);

                if (isFloat)
                {
                    if (!isIndex)
                    {
                        resp = new String(buff) + "=" + StringHelper.ToString(fdata);
                    }
                    else
                    {
                        resp = new String(buff) + "[" + StringHelper.ToString(index) + "]=" + StringHelper.ToString(fdata);
                    }
                }
                else
                {
                    if (!isIndex)
                    {
                        resp = new String(buff) + "=" + StringHelper.ToString(data);
                    }
                    else
                    {
                        resp = new String(buff) + '[' + StringHelper.ToString(index) + "]=" + StringHelper.ToString(data);
                    }
                }
                return true;
            }

            /// <summary>
            /// Builds the PDO2 request from a command such as "AB", "AB[2]" or "AB[2]=1.5". Bytes
            /// 0-1 hold the low bytes of the first two characters, so the command needs at least
            /// two. Bytes 2-3 hold the bracketed index as a little-endian word, with bit 0x8000 set
            /// when the text contains '.'. A value after '=' fills bytes 4-7 as a float or Int32
            /// and raises the length to 8; without '=' it is a 4-byte query. Example: "AB[2]=1.5"
            /// gives index word 0x8002, the float's four bytes and length 8.
            /// </summary>
            private void PrepareCommandToSendByPDO2(String cmd, out bool isIndex, out byte[] data, out UInt16 sndLength)
            {
                int openBracketIndex, closeBracketIndex, equalIndex, dotIndex, indexWord;

                indexWord = 0;
                isIndex = false;
                sndLength = 4;
                Char[] charArr = cmd.ToCharArray();
                data = new byte[8];
                data.Initialize();

                data[0] = (byte)charArr[0];
                data[1] = (byte)charArr[1];

                openBracketIndex = cmd.IndexOf('[');
                closeBracketIndex = cmd.IndexOf(']');

                equalIndex = cmd.IndexOf('=');
                dotIndex = cmd.IndexOf('.');

                String inside = String.Empty;

                // Both brackets are needed for an index; isIndex tells ParsePDO to echo the index
                // back in the response.
                if ((openBracketIndex != -1) && (closeBracketIndex != -1))
                {
                    inside = cmd.Substring(openBracketIndex + 1, closeBracketIndex - openBracketIndex - 1);
                    indexWord = StringHelper.ParseInt16(inside);
                    isIndex = true;
                }
                if (dotIndex != -1)
                {
                    indexWord |= 0x8000;
                }

                byte[] indexBytes = BitConverter.GetBytes(indexWord);
                data[2] = indexBytes[0];
                data[3] = indexBytes[1];

                if (equalIndex != -1)
                {
                    inside = cmd.Substring(equalIndex + 1);
                    byte[] valueBytes;
                    int intValue;
                    if (dotIndex != -1)
                    {
                        float fdata = StringHelper.ParseFloat(inside);
                        valueBytes = BitConverter.GetBytes(fdata);
                    }
                    else
                    {
                        intValue = StringHelper.ParseInt32(inside);
                        valueBytes = BitConverter.GetBytes(intValue);
                    }
                    data[4] = valueBytes[0];
                    data[4 + 1] = valueBytes[1];
                    data[4 + 2] = valueBytes[2];
                    data[4 + 3] = valueBytes[3];
                    sndLength = 8;
                }
            }
            #endregion

            #region SDO Abort Description
            /// <summary>
            /// Maps a CANopen SDO abort code to its text. A known code replaces the default "SDO
            /// Abort" text, while any other code returns that default unchanged. It then sends the
            /// command "EC" through SendCommand with timeout 500 and passes the drive's reply out
            /// in devError.
            /// </summary>
            private string GetDescription(int abortCode, out String devError)
            {
                devError = string.Empty;
                string abortMessage = string.Empty;

                abortMessage = "SDO Abort:\n ";

                switch (abortCode)
                {
                    case 0x05030000:
                        {
                            abortMessage = "Toggle bit not alternated.";
                            break;
                        }
                    case 0x05040001:
                        {
                            abortMessage =
                                "TClient/server command specifier not valid or unknown.";
                            break;
                        }
                    case 0x05040005:
                        {
                            abortMessage = "Out of memory.";
                            break;
                        }
                    case 0x06010000:
                        {
                            abortMessage =
                                "Unsupported access to an object.";
                            break;
                        }
                    case 0x06010001:
                        {
                            abortMessage =
                                "Attempt to read a write only object.";
                            break;
                        }
                    case 0x06010002:
                        {
                            abortMessage =
                                "Attempt to write a read only object.";
                            break;
                        }
                    case 0x06020000:
                        {
                            abortMessage = "Object does not exist in the object dictionary.";
                            break;
                        }
                    case 0x06040041:
                        {
                            abortMessage = "Object cannot be mapped to the PDO.";
                            break;
                        }
                    case 0x06040042:
                        {
                            abortMessage = "The number and length of the objects to be mapped would exceed PDO length.";
                            break;
                        }
                    case 0x06040043:
                        {
                            abortMessage = "General parameter incompatibility reason.";
                            break;
                        }
                    case 0x06040047:
                        {
                            abortMessage = "General internal incompatibility in the device.";
                            break;
                        }
                    case 0x06060000:
                        {
                            abortMessage = "Access failed due to an hardware error.";
                            break;
                        }
                    case 0x06070010:
                        {
                            abortMessage = "Data type does not match, length of service parameter does not match.";
                            break;
                        }
                    case 0x06070012:
                        {
                            abortMessage = "Data type does not match, length of service parameter too high.";
                            break;
                        }
                    case 0x06070013:
                        {
                            abortMessage = "Data type does not match, length of service parameter too low.";
                            break;
                        }
                    case 0x06090011:
                        {
                            abortMessage = "Sub-index does not exist.";
                            break;
                        }
                    case 0x06090030:
                        {
                            abortMessage = "Value range of parameter exceeded (only for write access).";
                            break;
                        }
                    case 0x06090031:
                        {
                            abortMessage = "Value of parameter written too high.";
                            break;
                        }
                    case 0x06090032:
                        {
                            abortMessage = "Value of parameter written too low.";
                            break;
                        }
                    case 0x06090036:
                        {
                            abortMessage = "Maximum value is less than minimum value.";
                            break;
                        }
                    case 0x08000020:
                        {
                            abortMessage = "Data cannot be transferred or stored to the application.";
                            break;
                        }
                    case 0x08000021:
                        {
                            abortMessage = "Data cannot be transferred or stored to the application because of local control.";
                            break;
                        }
                    case 0x08000022:
                        {
                            abortMessage = "Data cannot be transferred or stored to the application because of the present device state.";
                            break;
                        }
                    case 0x08000023:
                        {
                            abortMessage = "Object dictionary dynamic generation fails or no object dictionary is present (e.g. object dictionary is generated from file and generation fails because of a file error).";
                            break;
                        }
                    case 0x08000000:
                        {
                            abortMessage = "SDO Aborted with general error!\n";
                            break;
                        }
                }

                SendCommand("EC", out devError, 500);
                return abortMessage;
            }
            #endregion
    }

    /// <summary>
    /// Drive variant whose segmented record upload reads its header through frame accessors rather
    /// than from the payload. It also adds a segmented download of buffered lines taken from a
    /// SimpliqFirmwareReader.
    /// </summary>
    class CANDriveSimpleIQ : CANDriveBase
    {
        public CANDriveSimpleIQ(UInt16 nodeID, CANBus canBus, string axisName) : base(nodeID, canBus, axisName){}

        /// <summary>
        /// Same request/toggle loop as the base, but the header (time multiplier, type, factor,
        /// length, width code) is read from the first reply through helper accessors, and that
        /// frame's bytes are not stored. Width code 0 means 2-byte samples; any other value means
        /// 4-byte samples. The buffer is exactly dataLength * width bytes, and samples start at
        /// offset 0 (dataExp 0). Example: length 50 with code 0 gives a 100-byte buffer. Later
        /// segments are bounds-checked before copying, then DataConverting formats the result.
        /// </summary>
        protected override bool SDORxRecord(ushort timeout, ref string resp, int format)
        {
            Int32 length = 0;
            CANFrame RxObj;
            const byte dataLength = 8;
            byte[] requestData = new byte[dataLength];
            CANFrame TxObj = new CANFrame();
            bool first = true;
            byte[] payload = null;
            BH_HEAD header = new BH_HEAD();

            int ifactor = 0;
            int dataExp = 0;

            TxObj.InitializeFrame(CANFunctionCode.SDO_rx, CANnodeID, requestData, dataLength);
            SetCommandSpecifier(3, ref TxObj);//Record Data



            while (true)
            {
                SDOTrRx(TxObj, out RxObj, timeout);
                if (RxObj == null)
                    return false;

                if (SDOAbort(RxObj))//download aborted by slave device
                    return false;

                int segDataSize = 7 - GetSegValidCount(RxObj);

                if (first)
                {
                    first = false;
                    header.timeMultiplier = (Int16)GetTimeMultiPlier(RxObj);
                    header.varType = GetVarType(RxObj);
                    header.fFactor = GetDoubleRecordFactor(RxObj);
                    ifactor = GetIntRecordFactor(RxObj);
                    header.dataLength = (Int16)GetRecordLength(RxObj);
                    if (header.dataLength < 0)
                        return false;

                    int dataRepresent = GetDataRepresent(RxObj);

                    switch (dataRepresent)
                    {
                        case 0://2 bytes
                            header.represent = 2;
                            break;
                        default://4 bytes
                            header.represent = 4;
                            break;
                    }

                    payload = new byte[header.dataLength * header.represent];
                }
                else
                {
                    if (payload == null)
                        return false;
                    if (segDataSize < 0 || segDataSize > RxObj.FrameData.Length - 1 || length + segDataSize > payload.Length)
                        return false;
                    //copy bytes to data buffer
                    for (int i = 0; i < segDataSize; i++)
                        payload[length + i] = RxObj.FrameData[i + 1];

                    //increase length by the number of bytes that has been uploaded
                    length += segDataSize;
                }

                //check if segmented upload has been completed
                if (IsUploadCompleted(RxObj))
                    break;

                //toggle bit alternates for every subsequent segment that is downloaded
                SetToggle(ref TxObj, !GetToggle(RxObj));

            }//end while(true)

            DataConverting(ref resp, header, ifactor, dataExp, payload);
            return true;
        }//end SDORxRecords

        /// <summary>
        /// Writes data to the object in 7-byte segments, reporting through updownModel. It first
        /// sends the four bytes of data.Length as the initiating download, then waits 7 s with
        /// Percent at -1. Each segment is then sent and acknowledged, with the next toggle bit
        /// taken from the reply; a missing reply or abort sets FAILED and returns Load_Fail. After
        /// the last segment it waits 4 s and sends NMT Start Remote Node without checking the
        /// result. Finally it reports 100 and returns Load_Finish.
        /// </summary>
        public SimpliqDownloadFirmwareAck SDODownloadSegsRecords(UploadDownloadModel updownModel, ushort index, byte subindex, byte[] data, ushort timeout)
        {
            SimpliqDownloadFirmwareAck methodAck = SimpliqDownloadFirmwareAck.Load_Fail;
            updownModel.Percent = 0;
            updownModel.Description = LibraryErrorDescriptions.StartingDownloadSRecords;
            updownModel.OperationStatus = OPERATION_STATUS.STARTED;

            // One percent step is a hundredth of the byte count, truncated: 12345 bytes give 123.
            // Since sendProgress resets to 0 rather than being reduced, every 18 segments (126
            // bytes) count as one percent. Data under 100 bytes gives a step of 0, so each segment
            // adds one.
            Int32 percentageStep = (Int32)((data.Length) / 100d);
            Int32 sendProgress = 0;

            byte[] arrLen = BitConverter.GetBytes(data.Length);
            if (!SDOIntDownload(index, subindex, data.Length, arrLen, timeout))
            {
                updownModel.Percent = 0;
                updownModel.Description = LibraryErrorDescriptions.IntDownloadFailed;
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return methodAck;
            }


            updownModel.Percent = -1;
            Thread.Sleep(7000);

            const byte dataLength = 8;
            byte[] buff = new byte[dataLength];
            CANFrame TxObj = new CANFrame();
            TxObj.InitializeFrame(CANFunctionCode.SDO_rx, CANnodeID, buff, dataLength);

            //Initialize and increment itterator variables
            Int32 bytesSent = 0;
            const int MAX_SEGMENT_SIZE = 7;
            Int32 segSize = MAX_SEGMENT_SIZE;

            CANFrame RxObj;

            updownModel.Percent = 0;
            //Segmented Download, send one segment at a time until all the data bytes have been sent
            while (bytesSent < data.Length)
            {
                //If no. of element remaining is less than maximum segment size
                //then compute the actual segment size and indicate the end of data
                //in the control byte
                if ((bytesSent + segSize) >= data.Length)
                {
                    //set complete bit
                    SetCompleted(ref TxObj, true);
                }

                //get the actual number bytes to be sent in this segment
                if ((data.Length - bytesSent) < MAX_SEGMENT_SIZE)
                {
                    // Only the final segment can be short. Example: 20 bytes go out as 7, 7 and 6,
                    // the last carrying 1 as its unused-byte count. 14 bytes end with a full
                    // 7-byte segment, which the >= check above still marks as complete.
                    segSize = data.Length - bytesSent;
                    SetSegmentedValid((byte)(MAX_SEGMENT_SIZE - segSize), ref TxObj);
                }

                //copy the appropriate bytes to be sent
                byte[] seg_data = new byte[segSize];
                for (int i = 0; i < seg_data.Length; i++)
                {
                    seg_data[i] = data[bytesSent + i];
                }

                //set the frame to be sent using the bytes that will be sent in
                //this particular segment
                SetSegmentedData(seg_data, ref TxObj);

                //send the actual segment to the slave device and wait for an acknowledge (ack)
                //If the ack is not received within the specified timeframe, then indicate the failure to receive ack
                SDOTrRx(TxObj, out RxObj, timeout);
                if (RxObj == null)
                {
                    updownModel.Description = LibraryErrorDescriptions.SendDataError;
                    updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return methodAck;
                }

                if (SDOAbort(RxObj))
                {
                    updownModel.Description = LibraryErrorDescriptions.SendDataAbort;
                    updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                    return methodAck;
                }

                //clear all the data and control bytes from the download buffer to send the next segment
                TxObj.ClearData();

                //toggle bit alternates for every subsequent segment that is downloaded
                SetToggle(ref TxObj, !GetToggle(RxObj));

                bytesSent += segSize;
                sendProgress += segSize;

                if (sendProgress >= percentageStep)
                {
                    updownModel.Percent = updownModel.Percent + 1;
                    updownModel.OperationStatus = OPERATION_STATUS.PROGRESSED;

                    sendProgress = 0;
                }
            }//end while
            updownModel.Percent = -1;
            Thread.Sleep(4000);
            String errorText;
            SendNMT((byte)CANnodeID, NMTCommandSpecifier.StartRemoteNode, out errorText);
            Thread.Sleep(20);

            updownModel.Percent = 100;
            updownModel.Description = LibraryErrorDescriptions.DownloadSRecordsCompleted;
            updownModel.OperationStatus = OPERATION_STATUS.PROGRESSED;
            return SimpliqDownloadFirmwareAck.Load_Finish;
        }

        /// <summary>
        /// Chooses command "DF" with the DSP1 lines when dspNumber is 1, otherwise "DS" with the
        /// DSP2 lines. That command is resolved to an object in the shared dictionary; an unknown
        /// command fails with CommandParsingError. Every line's characters are packed back to back,
        /// one low byte each, into a buffer of DSP1_length or DSP2_length bytes, which
        /// SDODownloadSegsRecords then downloads. The buffer must hold all characters, and any
        /// unused tail stays zero and is sent too.
        /// </summary>
        public SimpliqDownloadFirmwareAck DlSimplIQSRecordsDSP(int dspNumber, UploadDownloadModel updownModel, SimpliqFirmwareReader fileReader, ushort timeout)
        {
            String command;
            byte[] byteBuffer;
            int dataCount;

            if (dspNumber == 1)
            {
                command = "DF";
                byteBuffer = new byte[fileReader.DSP1_length];
                dataCount = fileReader.DSP1.Count;
            }
            else
            {
                command = "DS";
                byteBuffer = new byte[fileReader.DSP2_length];
                dataCount = fileReader.DSP2.Count;
            }

            DATA_OBJECT dataObject;
            dataObject = oDict.GetObjectByCommand(command);

            if (dataObject == null)
            {
                updownModel.Description = LibraryErrorDescriptions.CommandParsingError;
                updownModel.OperationStatus = OPERATION_STATUS.FAILED;
                return SimpliqDownloadFirmwareAck.Load_Fail;
            }
            
            int j;
            int byteLenghtLine;
            int bynteObjectIndex = 0;
            
            for (int i = 0; i < dataCount; i++)
            {
                if (dspNumber == 1)
                {
                    string line = fileReader.DSP1[i] as string;
                    byteLenghtLine = line.Length;
                    for (j = 0; j < byteLenghtLine; j++)
                    {
                        byteBuffer[bynteObjectIndex + j] = (byte)line[j];
                    }
                    // After the inner loop j equals the line length, so the write position moves
                    // to where the next line's bytes begin.
                    bynteObjectIndex += j;
                }
                else
                {
                    string line = fileReader.DSP2[i] as string;
                    byteLenghtLine = line.Length;
                    for (j = 0; j < byteLenghtLine; j++)
                    {
                        byteBuffer[bynteObjectIndex + j] = (byte)line[j];
                    }
                    bynteObjectIndex += j;
                }
            }

            return SDODownloadSegsRecords(updownModel, dataObject.Index, dataObject.SubIndex, byteBuffer, timeout);
        }
    }
}
