#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents.Utils;

#endregion

namespace DraleLix.Drive.EASComponents.DriveCAN
{
    /// <summary>
    /// SDO byte 0 is handled bit by bit, with BitArray index 0 as the least significant bit. Bits
    /// 5..7 hold the command specifier and bit 4 the toggle. Bits 2..3 in initiate frames, or bits
    /// 1..3 in segments, hold the count of unused data bytes. Bit 1 is the expedited flag, and bit
    /// 0 is the size-given or last-segment flag. In initiate frames bytes 1..2 hold the object
    /// index, byte 3 the subindex and bytes 4..7 data or a size.
    /// </summary>
    public class CANDS301
    {
        /// <summary>
        /// Lock taken by SDOUploadStringSeg and SDO_UploadBinaryArray, so those two uploads do not
        /// run at the same time on one instance.
        /// </summary>
        protected object _object;
        /// <summary>
        /// Lock for OSCommand alone. OSCommand calls SDOUploadStringSeg while holding it, so the
        /// lock order is always _os_object first, then _object.
        /// </summary>
        protected object _os_object;
        protected readonly char[] ws_symbols;
        private CANBus _canBus;

        public CANBus CANbus
        {
            get { return _canBus; }
            // Detaches OnReceiveFrame from the previous bus before attaching it to the new one. A
            // replaced bus then stops feeding ParseCANFrame, and reassigning the same bus leaves a
            // single subscription. Assigning null only detaches.
            set
            {
                if (_canBus != null)
                {
                    _canBus.ReceiveFrame -= OnReceiveFrame;
                }
                _canBus = value;
                if (_canBus != null)
                {
                    _canBus.ReceiveFrame += OnReceiveFrame;
                }
            }
        }

        public ushort CANnodeID { get; set; }

        /// <summary>
        /// Goes through the CANbus property, so the receive handler is attached here whenever
        /// canBus is not null.
        /// </summary>
        public CANDS301(ushort nodeID, CANBus canBus)
        {
            CANbus = canBus;
            CANnodeID = nodeID;
            _object = new object();
            _os_object = new object();
        }

        #region SDO

        /// <summary>
        /// True when bits 7, 6 and 5 of byte 0 read 1, 0, 0, the abort command specifier, so any
        /// byte 0 from 0x80 to 0x9F counts. The BitArray spans all of FrameData, but indexes 5..7
        /// still lie in byte 0.
        /// </summary>
        protected bool SDOAbort(CANFrame frame)
        {
            var bits = new BitArray(frame.FrameData);
            if (((bits[7] == true) && (bits[6] == false) && (bits[5] == false)))
            {
                return true;
            }
            return false;
        }

        #region Upload

        #region CreateSDOCommand

        /// <summary>
        /// Copies the low three bits of ccs into bits 5..7 of byte 0 and keeps bits 0..4. On a
        /// zeroed byte, ccs 1 gives 0x20, 2 gives 0x40 and 3 gives 0x60; higher bits of ccs are
        /// dropped.
        /// </summary>
        protected void SetCommandSpecifier(byte ccs, ref CANFrame frame)
        {
            var ccsArr = new BitArray(new[] { ccs });
            var curdata = new byte[1];
            curdata[0] = frame.FrameData[0];
            var curCmd = new BitArray(curdata);
            for (int i = 0; i < 3; i++)
            {
                int offSet;
                offSet = 0;
                curCmd.Set(i + 5 + offSet, ccsArr[i]);
            }
            curCmd.CopyTo(curdata, 0);
            frame.FrameData[0] = curdata[0];
        }

        /// <summary>
        /// Bit 1 of byte 0; true marks an expedited transfer.
        /// </summary>
        private void SetTransfirType(bool val, ref CANFrame frame)
        {
            var curdata = new byte[1];
            curdata[0] = frame.FrameData[0];
            var curCmd = new BitArray(curdata);
            curCmd.Set(1, val);
            curCmd.CopyTo(curdata, 0);
            frame.FrameData[0] = curdata[0];
        }

        /// <summary>
        /// Writes the low two bits of 4 - dataLength into bits 2..3. Length 1 stores 3 (0x0C) and
        /// length 4 stores 0. Length 0 gives 4, which also stores 0.
        /// </summary>
        private void SetDataSize(byte dataLength, ref CANFrame frame)
        {
            var dsArr = new BitArray(new[] { (byte)(4 - dataLength) });
            var curdata = new byte[1];
            curdata[0] = frame.FrameData[0];
            var curCmd = new BitArray(curdata);
            for (int i = 0; i < 2; i++)
            {
                curCmd.Set(i + 2, dsArr[i]);
            }
            curCmd.CopyTo(curdata, 0);
            frame.FrameData[0] = curdata[0];
        }

        /// <summary>
        /// Bit 0 of byte 0; true says a size is given.
        /// </summary>
        private void SetSizeIndicator(bool val, ref CANFrame frame)
        {
            var curdata = new byte[1];
            curdata[0] = frame.FrameData[0];
            var curCmd = new BitArray(curdata);
            curCmd.Set(0, val);
            curCmd.CopyTo(curdata, 0);
            frame.FrameData[0] = curdata[0];
        }

        /// <summary>
        /// BitConverter uses host byte order, so on a little-endian host the low byte of index
        /// lands in byte 1 and the high byte in byte 2.
        /// </summary>
        private void SetIndex(ushort index, ref CANFrame frame)
        {
            var ind = BitConverter.GetBytes(index);
            frame.FrameData[1] = ind[0];
            frame.FrameData[2] = ind[1];
        }

        private void SetSubIndex(byte subindex, ref CANFrame frame)
        {
            frame.FrameData[3] = subindex;
        }

        /// <summary>
        /// Copies at most four bytes into bytes 4..7. A longer array is cut to its first four
        /// bytes, and a shorter one leaves the rest of bytes 4..7 unchanged.
        /// </summary>
        private void SetExpeditData(byte[] data, ref CANFrame frame)
        {
            byte length = (byte)data.Length;

            if (length > 4)
            {
                // wrong parameter data length for SDO message         
                length = 4;
            }

            for (int i = 0; i < length; i++)
            {
                frame.FrameData[4 + i] = data[i];
            }
        }

        /// <summary>
        /// In a segment frame, bit 0 of byte 0 marks the last segment. CopyTo writes the BitArray
        /// straight back into byte 0.
        /// </summary>
        protected void SetCompleted(ref CANFrame frame, bool val)
        {
            var curCmd = new BitArray(new[] { frame.FrameData[0] });
            curCmd.Set(0, val);
            curCmd.CopyTo(frame.FrameData, 0);
        }

        /// <summary>
        /// Stores the low three bits of val, the count of unused bytes in this segment, in bits
        /// 1..3; val 4 sets 0x08.
        /// </summary>
        protected void SetSegmentedValid(byte val, ref CANFrame frame)
        {
            var sizeIndicator = new BitArray(new[] { val });
            var curSDOindex = new BitArray(new[] { frame.FrameData[0] });
            for (int i = 0; i < 3; i++)
            {
                curSDOindex.Set(i + 1, sizeIndicator[i]);
            }
            curSDOindex.CopyTo(frame.FrameData, 0);
        }

        /// <summary>
        /// Writes from byte 1 on, which leaves room for seven data bytes after byte 0.
        /// </summary>
        protected void SetSegmentedData(byte[] data, ref CANFrame frame)
        {
            for (int i = 0; i < data.Length; i++)
            {
                frame.FrameData[1 + i] = data[i];
            }
        }

        /// <summary>
        /// Bit 4 of byte 0 (0x10) is the segment toggle.
        /// </summary>
        protected void SetToggle(ref CANFrame frame, bool value)
        {
            var curSDOindex = new BitArray(new[] { frame.FrameData[0] });
            curSDOindex.Set(4, value);
            curSDOindex.CopyTo(frame.FrameData, 0);
        }

        #endregion

        #region ParseSDOResponce

        /// <summary>
        /// BitArray index 4 is bit 4 of byte 0, the toggle.
        /// </summary>
        protected bool GetToggle(CANFrame frame)
        {
            var curCmd = new BitArray(frame.FrameData);
            return curCmd[4];
        }

        /// <summary>
        /// Returns the unused-byte count n from bits 2..3 only when bits 0 and 1 are both set, and
        /// 0 otherwise. Example: byte 0 of 0x4B has bits 0, 1 and 3 set, so n is 2 and two data
        /// bytes are valid.
        /// </summary>
        private byte GetExpValidCount(CANFrame frame)
        {
            var bdata = new byte[1];
            var curCmd = new BitArray(new[] { frame.FrameData[0] });
            var validCount = new BitArray(2);
            if (curCmd[0] && curCmd[1])
            {
                validCount.Set(0, curCmd[2]);
                validCount.Set(1, curCmd[3]);
                validCount.CopyTo(bdata, 0);
                return bdata[0];
            }

            return 0;
        }

        /// <summary>
        /// Reads bits 1..3 as a value from 0 to 7 with no flag check; seven minus it is the data
        /// byte count of a segment. Byte 0 of 0x0B sets bits 1 and 3, giving 5, so two bytes are
        /// valid.
        /// </summary>
        protected byte GetSegValidCount(CANFrame frame)
        {
            var bdata = new byte[1];
            var curCmd = new BitArray(new[] { frame.FrameData[0] });
            var validCount = new BitArray(3);
            validCount.Set(0, curCmd[1]);
            validCount.Set(1, curCmd[2]);
            validCount.Set(2, curCmd[3]);
            validCount.CopyTo(bdata, 0);
            return bdata[0];
        }


        /// <summary>
        /// Always returns four bytes: the first 4 - n come from bytes 4..7 and the rest stay zero.
        /// With n of 2, data is FrameData[4], FrameData[5], 0, 0.
        /// </summary>
        private void GetExpData(CANFrame frame, out byte[] data)
        {
            var dataArr = new byte[4];
            data = new byte[4];
            byte validCount = GetExpValidCount(frame);
            for (var i = 0; i < 4 - validCount; i++)
            {
                dataArr[i] = frame.FrameData[4 + i];
            }
            Buffer.BlockCopy(dataArr, 0, data, 0, 4 - validCount);
        }

        /// <summary>
        /// Only bit 1 is read; the size flag is not checked.
        /// </summary>
        protected bool IsExpeditedUpload(CANFrame frame)
        {
            var curCmd = new BitArray(new[] { frame.FrameData[0] });
            return (curCmd[1]);
        }

        /// <summary>
        /// A segmented reply has bit 0 set and bit 1 clear. Its size is found by joining
        /// StringHelper.ToString of bytes 7, 6, 5 and 4 in that order and parsing the text with
        /// int.TryParse, which leaves segDataLength at 0 when parsing fails.
        /// </summary>
        protected bool IsSegmentedUpload(CANFrame frame, out int segDataLength)
        {
            segDataLength = 0;
            var curCmd = new BitArray(new[] { frame.FrameData[0] });
            bool val = (curCmd[0] && curCmd[1] == false);
            if (val)
            {
                string size = string.Empty;
                size += StringHelper.ToString(frame.FrameData[7]);
                size += StringHelper.ToString(frame.FrameData[6]);
                size += StringHelper.ToString(frame.FrameData[5]);
                size += StringHelper.ToString(frame.FrameData[4]);
                int.TryParse(size, out segDataLength);
            }
            return val;
        }

        /// <summary>
        /// True when all four data bytes 4..7 are zero.
        /// </summary>
        private bool IsNullExpededData(CANFrame frame)
        {
            if ((frame.FrameData[4] == 0) && (frame.FrameData[5] == 0) && (frame.FrameData[6] == 0) &&
                (frame.FrameData[7] == 0))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region ParsingInfoObjRespounce

        /// <summary>
        /// Byte 1 is split into bit fields: bits 0..3 here (0..15), bits 4..5 in GetVarType and
        /// bits 6..7 in GetDataRepresent. A byte 1 of 0x2C yields 12, 2 and 0 from the three
        /// methods.
        /// </summary>
        protected int GetTimeMultiPlier(CANFrame frame)
        {
            var sdoInfo = new BitArray(new[] { frame.FrameData[1] });
            var timeMupliPlier = new BitArray(4);
            timeMupliPlier.SetAll(false);
            timeMupliPlier.Set(0, sdoInfo[0]);
            timeMupliPlier.Set(1, sdoInfo[1]);
            timeMupliPlier.Set(2, sdoInfo[2]);
            timeMupliPlier.Set(3, sdoInfo[3]);
            var data = new int[1];
            data[0] = 0;
            timeMupliPlier.CopyTo(data, 0);
            return data[0];
        }

        protected int GetVarType(CANFrame frame)
        {
            var sdoInfo = new BitArray(new[] { frame.FrameData[1] });
            var varType = new BitArray(2);
            varType.SetAll(false);
            varType.Set(0, sdoInfo[4]);
            varType.Set(1, sdoInfo[5]);
            var data = new int[1];
            data[0] = 0;
            varType.CopyTo(data, 0);
            return data[0];
        }

        /// <summary>
        /// Reads bytes 4..7 as a float in host byte order.
        /// </summary>
        protected float GetDoubleRecordFactor(CANFrame frame)
        {
            var data = new byte[4];
            data[0] = frame.FrameData[4];
            data[1] = frame.FrameData[5];
            data[2] = frame.FrameData[6];
            data[3] = frame.FrameData[7];

            BitConverter.ToSingle(data, 0);
            return BitConverter.ToSingle(data, 0);
        }

        /// <summary>
        /// Packs bytes 4..7 into an int with byte 4 least significant, whatever the host order,
        /// because BitArray numbers bits from the lowest bit of byte 4. Bytes 10 00 00 00 hex give
        /// 16.
        /// </summary>
        protected int GetIntRecordFactor(CANFrame frame)
        {
            var intBits = new BitArray(new[] { frame.FrameData[4], frame.FrameData[5], frame.FrameData[6], frame.FrameData[7] });
            var data = new int[1];
            data.Initialize();
            intBits.CopyTo(data, 0);
            return data[0];
        }

        /// <summary>
        /// Reads bytes 2..3 as a ushort in host byte order.
        /// </summary>
        protected ushort GetRecordLength(CANFrame frame)
        {
            return BitConverter.ToUInt16(new[] { frame.FrameData[2], frame.FrameData[3] }, 0);
        }

        protected int GetDataRepresent(CANFrame frame)
        {
            var sdoInfo = new BitArray(new[] { frame.FrameData[1] });
            var recRep = new BitArray(2);
            recRep.SetAll(false);
            recRep.Set(0, sdoInfo[6]);
            recRep.Set(1, sdoInfo[7]);
            var data = new int[1];
            data[0] = 0;
            recRep.CopyTo(data, 0);
            return data[0];
        }

        #endregion

        #endregion

        #region Segmented

        /// <summary>
        /// Bit 0 of a segment reply is the last-segment flag.
        /// </summary>
        protected bool IsUploadCompleted(CANFrame frame)
        {
            var completed = new BitArray(new[] { frame.FrameData[0] });
            return completed[0];
        }

        #endregion

        #endregion

        #region Receive

        /// <summary>
        /// Bus event handler attached by the CANbus setter; null frames stop here.
        /// </summary>
        private void OnReceiveFrame(CANFrame frame)
        {
            if (frame == null)
                return;
            ParseCANFrame(frame);
        }


        /// <summary>
        /// Empty by default; a subclass overrides it to act on received frames.
        /// </summary>
        protected virtual void ParseCANFrame(CANFrame canFrame)
        {
        }

        #endregion

        #region NMT - Network Management

        /// <summary>
        /// Byte 1 carries nodeID, so SendNMTToAll addresses node 0, which reaches all nodes.
        /// Byte 0 is the low byte of the command specifier.
        /// </summary>
        public bool SendNMT(byte nodeID, NMTCommandSpecifier cs, out string errorText)
        {
            errorText = string.Empty;
            var data = BitConverter.GetBytes((ushort)cs);
            data[1] = nodeID;

            var frame = new CANFrame();
            // The frame uses node ID 0, so its CobID is the NMT function code itself, with a
            // two-byte payload.
            frame.InitializeFrame(CANFunctionCode.NMT, 0, data, 2);
            return CANbus.VirtualTransmit(frame, out errorText);
        }

        public bool SendNMTToAll(NMTCommandSpecifier cs, out string errorText)
        {
            errorText = string.Empty;
            return SendNMT(0, cs, out errorText);
        }

        #endregion

        #region PDO - Process Data Object

        public bool WritePDO(byte pdoNumber, byte[] data, ushort length)
        {
            // Function codes step by 256 per PDO: pdoNumber 1 gives 512 and 2 gives 768. A result
            // that is not a defined CANFunctionCode returns false before anything is sent.
            object functionCode = (CANFunctionCode)(512 + ((pdoNumber - 1) * 256));
            //Checks if value is one of the CANFunctionCode enums
            if (!Enum.IsDefined(typeof(CANFunctionCode), functionCode))
            {
                // Wrong parameter. number defined  
                return false;
            }
            var frame = new CANFrame();
            // The CobID adds CANnodeID to the function code; the transmit error text is discarded.
            frame.InitializeFrame((CANFunctionCode)functionCode, CANnodeID, data, length);
            string errorText;
            return CANbus.VirtualTransmit(frame, out errorText);
        }

        public bool ReadPDO(byte pdoNumber, ref byte[] data, ushort timeout)
        {
            // pdoNumber 1 gives 384 and 2 gives 640, checked the same way as in WritePDO.
            object functionCode = (CANFunctionCode)(384 + ((pdoNumber - 1) * 256));
            //Checks if value is one of the CANFunctionCode enums
            if (!Enum.IsDefined(typeof(CANFunctionCode), functionCode))
            {
                // Wrong parameter. number defined  
                return false;
            }
            // reqFrame carries the expected CobID into VirtualReceive and comes back by ref
            // holding the received frame.
            var reqFrame = new CANFrame((CANFunctionCode)functionCode, CANnodeID);
            bool val = CANbus.VirtualReceive(ref reqFrame, timeout);
            // Copies reqFrame.Length bytes whether or not the receive succeeded, so data must
            // already hold at least that many bytes or BlockCopy throws.
            Buffer.BlockCopy(reqFrame.FrameData, 0, data, 0, reqFrame.Length);

            return val;
        }

        #endregion

        #region SDO - Service Data Object

        #region Download
        #region Int
        /// <summary>
        /// Chooses the initiate form from dataLength. With 0, the frame is expedited with no size.
        /// With 1..4, it is expedited and declares its size. Above 4, it is a segmented initiate
        /// with the size carried in bytes 4..7. The method returns false when the send or
        /// receive fails. An abort reply throws a CANException.
        /// </summary>
        public bool SDOIntDownload(ushort index, byte subindex, int dataLength, byte[] data, ushort timeout)
        {
            ushort length = 8;
            var dataArr = new byte[length];
            var frame = new CANFrame();
            frame.InitializeFrame(CANFunctionCode.SDO_rx, CANnodeID, dataArr, length);
            // Byte 0 is built field by field on a zeroed frame. For dataLength 2 it becomes 0x20 +
            // 0x02 + 0x01 + 0x08 = 0x2B. dataLength 0 gives 0x22, and a length above 4 gives 0x21.
            SetCommandSpecifier(1, ref frame);
            if (dataLength == 0)
            {
                SetTransfirType(true, ref frame);
                SetSizeIndicator(false, ref frame);
                SetDataSize(0, ref frame);
            }
            else
            {
                if (dataLength <= 4)
                {
                    SetTransfirType(true, ref frame);
                    SetSizeIndicator(true, ref frame);
                    SetDataSize((byte) dataLength, ref frame);
                    SetExpeditData(data, ref frame);
                }
                else
                {
                    SetTransfirType(false, ref frame);
                    SetSizeIndicator(true, ref frame);
                    SetDataSize(0, ref frame);
                    // In the segmented initiate, data holds the size. SDODownloadSeg passes the
                    // bytes of dataLength here, so bytes 4..7 carry the total.
                    SetExpeditData(data, ref frame);
                }
            }
            SetIndex(index, ref frame);
            SetSubIndex(subindex, ref frame);
            CANFrame responceFrame;
            // отправляем на контроллер        
            bool val = SDOTrRx(frame, out responceFrame, timeout);

            // A failed exchange returns false at once; only a received reply is checked for null
            // and abort.
            if (val)
            {
                if (responceFrame == null)
                {
                    throw new CANException(EXCEPTION_LEVEL.CRITICAL_LEVEL, CAN_OP_TYPE.CAN_RECEIVE, responceFrame);
                }
                if (SDOAbort(responceFrame))
                {
                    throw new CANException(EXCEPTION_LEVEL.NORMAL_LEVEL, CAN_OP_TYPE.CAN_RECEIVE, responceFrame);
                }
            }
            return val;
        }
        #endregion
        #region Seg

        public bool SDODownloadSeg(ushort index, byte subindex, int dataLength, byte[] data, ushort timeout)
        {
            // The initiate carries the total size, so SDOIntDownload takes its segmented branch
            // when dataLength is above 4.
            var dataRec = BitConverter.GetBytes(dataLength);
            if (!SDOIntDownload(index, subindex, dataLength, dataRec, timeout))
            {
                return false;
            }          
            ushort length = 8;
            var dataArr = new byte[length];
            var frame = new CANFrame();
            // Byte 0 starts at zero, so the segment command specifier and the first toggle are
            // both 0 until set.
            frame.InitializeFrame(CANFunctionCode.SDO_rx, CANnodeID, dataArr, length);
            //  первый пакет
            CANFrame replyFrame;
            int i = 0;
            int dataTransfered = 7;
            // Sends seven bytes per segment until dataLength bytes are out; a dataLength of 0 or
            // less sends only the initiate and returns true. With 10 bytes, the first segment
            // carries 7 bytes with byte 0 at 0x00. The second sees 3 left, so it sets the last
            // flag (0x01) and n of 4 (0x08), plus 0x10 if the reply toggle was 0, giving 0x19.
            while (i < dataLength)
            {
                // пакет имеет следующие признаки
                if ((i + dataTransfered) >= dataLength)
                {
                    SetCompleted(ref frame, true);
                }
                // оставшиеся данные имеют длину меньше 7(октетов),и это последний пакет в голове сообщения Valid устанавливается согласно длинне данных    
                if ((dataLength - i) < 7)
                {
                    dataTransfered = dataLength - i;
                    SetSegmentedValid(((byte)(7 - dataTransfered)), ref frame);
                }
                // копируем данные
                var dataSent = new byte[dataTransfered];
                for (int k = 0; k < dataSent.Length; k++)
                {
                    dataSent[k] = data[i + k];
                }
                SetSegmentedData(dataSent, ref frame);

                // отправляем на контроллер
                bool val = SDOTrRx(frame, out replyFrame, timeout);

                if (!val || replyFrame == null)
                {
                    return false;
                }
                if (SDOAbort(replyFrame))
                {
                    return false;
                }
                // Zeroes all eight bytes so the previous segment's flags and data do not carry
                // over; the command specifier in byte 0 stays 0.
                frame.ClearData();
                // The next toggle is the inverse of the toggle in the reply just received.
                SetToggle(ref frame, !GetToggle(replyFrame));
                i += dataTransfered;
            }
            return true;
        }
            #endregion
        #region String

        public bool SDODownloadString(ushort index, byte subindex, string strCommand, ushort timeout)
        {
            // Each char is cast to a byte, keeping only its low eight bits.
            char[] dataTx = strCommand.ToCharArray();
            int length = dataTx.Length;
            var interTxData = new byte[length];
            for (int n = 0; n < length; n++)
            {
                interTxData[n] = (byte)dataTx[n];
            }
            // Strings of up to four bytes go expedited, an empty string as 0x22 with no data;
            // longer strings are segmented.
            if (length <= 4)
            {
                if (!SDOIntDownload(index, subindex, (byte)length, interTxData, timeout))
                {
                    return false;
                }
            }
            else
            {
                if (!SDODownloadSeg(index, subindex, length, interTxData, timeout))
                {
                    return false;
                }
            }
            return true;
        }


        #endregion
        #endregion

        #region Upload
        /// <summary>
        /// Основной метод получения данных в формате INT 
        /// </summary>
        public bool SDOIntUpload(ushort index, byte subindex, out CANFrame replyFrame, ushort timeout)
        {
            // Unlike SDOIntDownload, a null or abort reply returns false here instead of throwing.
            ushort length = 8;
            var dataArr = new byte[length];
            var frame = new CANFrame();

            frame.InitializeFrame(CANFunctionCode.SDO_rx, CANnodeID, dataArr, length);
            // Command specifier 2 is the initiate upload request. The reply comes back through
            // replyFrame.
            SetCommandSpecifier(2, ref frame);
            SetIndex(index, ref frame);
            SetSubIndex(subindex, ref frame);
            // отправляем на контроллер            
            bool val = SDOTrRx(frame, out replyFrame, timeout);

            if (val)
            {
                if (replyFrame == null)
                {
                    return false;
                }
                if (SDOAbort(replyFrame))
                {
                    return false;
                }
            }
            return val;
        }

        #region Expedited

        public bool SDOUploadDataExpedit(ushort index, byte subindex, out byte[] data, ushort timeout)
        {
            // This frame is replaced by the out value of SDOIntUpload.
            var replyFrame = new CANFrame(CANFunctionCode.SDO_tx, CANnodeID);
            data = new byte[4];
            if (!SDOIntUpload(index, subindex, out replyFrame, timeout))
            {
                return false;
            }
            // No expedited check is made here. A reply without both bits 0 and 1 set counts n as
            // 0, so all four bytes 4..7 are copied.
            GetExpData(replyFrame, out data);

            return true;
        }
        #endregion

        #region Segmented

        public bool SDOUploadStringSeg(ushort index, byte subindex, ref string resp, ushort timeout)
        {
            lock (_object)
            {
                var replyFrame = new CANFrame(CANFunctionCode.SDO_tx, CANnodeID);

                // отправляем на контроллер, 
                // первый ответ содержит только первый пакет и длинну данных
                if (!SDOIntUpload(index, subindex, out replyFrame, timeout))
                {
                    return false;
                }

                if (replyFrame == null)
                {
                    return false;
                }
                if (SDOAbort(replyFrame))
                {
                    return false;
                }
                string strResult = String.Empty;
                int upDataSize = 0;
                // Bit 1 chooses the path. Expedited replies carry their text in bytes 4..7;
                // otherwise the reply must be a segmented one that announces its size.
                if (IsExpeditedUpload(replyFrame))
                {

                    // получаем данные                 
                    if (IsNullExpededData(replyFrame))
                    {
                        // An all-zero expedited reply yields an empty string.
                        resp = strResult;
                        return true;
                    }
                    var res = new byte[4];
                    GetExpData(replyFrame, out res);

                    // конвертируем данные в строку        
                    strResult = StringHelper.ToString(res);
                    resp = strResult.TrimEnd(ws_symbols);
                    return true;
                }

                // SDOUploadStringSegmented appends to resp, so any text the caller passed in stays
                // at the front.
                if (IsSegmentedUpload(replyFrame, out upDataSize))
                {
                    return SDOUploadStringSegmented(timeout, upDataSize, ref resp);
                }
                // A reply of neither form returns false and leaves resp unchanged.
                return false;
            }
        }

        /// <summary>
        /// The expedited branch copies into bArr as passed in, so the caller must supply an array
        /// of at least 4 - n bytes. That branch then returns true.
        /// </summary>
        public bool SDO_UploadBinaryArray(ushort index, byte subindex, ref byte[] bArr, ushort timeout)
        {
            lock (_object)
            {
                CANFrame frame;
                if (!SDOIntUpload(index, subindex, out frame, timeout))
                {
                    bArr = null;
                    return false;
                }
                if (frame == null)
                {
                    bArr = null;
                    return false;
                }
                if (SDOAbort(frame))
                {
                    bArr = null;
                    return false;
                }
                var resp = new byte[4];
                resp[0] = frame.FrameData[4];
                resp[1] = frame.FrameData[5];
                resp[2] = frame.FrameData[6];
                resp[3] = frame.FrameData[7];
                int upDataSize = 0;
                if (IsExpeditedUpload(frame))
                {
                    // n comes from GetExpValidCount and is 0 unless bits 0 and 1 are both set;
                    // with n of 0, all four bytes 4..7 are copied.
                    byte validCount = GetExpValidCount(frame);
                    Buffer.BlockCopy(resp, 0, bArr, 0, 4 - validCount);
                    return true;
                }
                else
                {
                    if (IsSegmentedUpload(frame, out upDataSize))
                    {
                        // The virtual segmented reader replaces bArr only when it succeeds; on
                        // failure bArr keeps the caller's array.
                        return SDORxBinaryArraySegmented(timeout, upDataSize, ref bArr);
                    }
                    bArr = null;
                    return false;

                }
            }
        }
        #endregion

        #endregion

        #region Request - response

        /// <summary>
        /// Выполняет OS команду в контроллере
        /// </summary>
        /// <param name="txString"> команда для контроллера</param>
        /// <param name="rxString"> ответ контроллера</param>
        /// <param name="timeout"> задержка</param>
        public bool OSCommand(string txString, ref string rxString, ushort timeout)
        {
            // Runs four steps under _os_object: it downloads an empty string to 0x1024/0 and the
            // command to 0x1023/1. It then reads a four-byte result from 0x1023/2 and the output
            // text from 0x1023/3. Any failed step returns false and leaves rxString unchanged.
            lock (_os_object)
            {
                if (!SDODownloadString(0x1024, 0, string.Empty, timeout))
                {
                    return false;
                }
                // отправка команды контроллеру
                if (!SDODownloadString(0x1023, 1, txString, timeout))
                {
                    return false;
                }
                var answer = string.Empty;
                byte[] bCommandReturnValue = null;
                if (!SDOUploadDataExpedit(0x1023, 2, out bCommandReturnValue, timeout))
                {
                    return false;
                }
                byte commandReturnValue = 0xFF;
                if (bCommandReturnValue != null)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Builds text from the bytes in reverse order, index 3 down to 0, via
                        // StringHelper.ToString, then parses it as a byte. Text that does not
                        // parse counts as 0xFF.
                        answer += StringHelper.ToString(bCommandReturnValue[bCommandReturnValue.Length - (i + 1)]);
                    }
                    if (!byte.TryParse(answer, out commandReturnValue))
                        commandReturnValue = 0xFF;
                }
                // Results 0xFF and 3 end the call before the output is read.
                if ((commandReturnValue == 0xFF) || (commandReturnValue == 0x3))
                {
                    return false;
                }
                // answer is reset so the upload appends to an empty string.
                answer = string.Empty;
                // чтение выходных данных контроллера
                if (!SDOUploadStringSeg(0x1023, 3, ref answer, timeout))
                {
                    return false;
                }
                rxString = answer;
                return true;
            }
        }
        #endregion

        #endregion


        /// <summary>
        /// Calls WritePDO(2, ...) and ReadPDO(2, ...), which use function codes 768 and 640. The
        /// read runs only after a successful write.
        /// </summary>
        public bool SyncWriteAndReadPDO2(byte pdoNumber, byte[] txData, ushort length,  ref byte[] rxData, ushort timeout = 1000)
        {
            bool val = WritePDO(2, txData, length);
            if (val)
            {
                val = ReadPDO(2, ref rxData, timeout);
            }
            return val;
        }

        /// <summary>
        /// objRec is preset to SDO_tx plus CANnodeID before going by ref to VirtualReceive. The
        /// receive is tried only after a successful transmit, and the transmit error text is
        /// dropped.
        /// </summary>
        public bool SDOTrRx(CANFrame objSend, out CANFrame objRec, ushort timeout)
        {
            objRec = new CANFrame(CANFunctionCode.SDO_tx, CANnodeID);
            string errorText;
            bool val = CANbus.VirtualTransmit(objSend, out errorText);

            if (val)
                val = CANbus.VirtualReceive(ref objRec, timeout);

            return val;
        }

        #region Private

        /// <summary>
        /// Requests segments until a reply's last flag is set (true) or upDataSize bytes are
        /// counted without it (false); an upDataSize of 0 returns false at once. Each reply adds 7
        /// - n bytes from byte 1 on. With upDataSize 10, a reply with n of 0 adds 7 bytes and a
        /// last reply with n of 4 adds 3.
        /// </summary>
        private bool SDOUploadStringSegmented(ushort timeout, int upDataSize, ref string resp)
        {
            ushort length = 8;

            //определяем новый фрейм
            var dataArr = new byte[length];
            // инициализитуем фрейм
            var reqFrame = new CANFrame();
            reqFrame.InitializeFrame(CANFunctionCode.SDO_rx, CANnodeID, dataArr, length);
            // Upload segment requests use command specifier 3 (0x60) and start with toggle 0.
            SetCommandSpecifier(3, ref reqFrame);
            SetToggle(ref reqFrame, false);

            uint length_1 = 0;
            while (length_1 < upDataSize)
            {
                CANFrame repFrame;
                if (!SDOTrRx(reqFrame, out repFrame, timeout))
                {
                    return false;
                }
                if (repFrame == null)
                {
                    return false;
                }
                if (SDOAbort(repFrame))
                {
                    return false;
                }
                int countByte = 7 - GetSegValidCount(repFrame);
                length_1 += ((uint)countByte);
                var bArr = new byte[countByte];
                Buffer.BlockCopy(repFrame.FrameData, 1, bArr, 0, countByte);
                resp += StringHelper.ToString(bArr);
                if (IsUploadCompleted(repFrame))
                {
                    //transfer is succeed;
                    return true;
                }
                // The next request's toggle is the inverse of the reply's.
                SetToggle(ref reqFrame, !GetToggle(repFrame));
            }
            return false;
        }

        /// <summary>
        /// Virtual method that collects segment bytes into a buffer of upDataSize and hands that
        /// buffer to bArr on the reply with the last flag.
        /// </summary>
        protected virtual bool SDORxBinaryArraySegmented(ushort timeout, int upDataSize, ref byte[] bArr)
        {
            int count = 0;
            uint length = 0;
            var databytes = new byte[8];
            databytes.Initialize();

            var reqFrame = new CANFrame();
            reqFrame.InitializeFrame(CANFunctionCode.SDO_rx, CANnodeID, databytes, 8);
            SetCommandSpecifier(3, ref reqFrame);
            SetToggle(ref reqFrame, false);
            CANFrame repFrame;
            var resFrame = new byte[upDataSize];
            while (true)
            {
                if (!SDOTrRx(reqFrame, out repFrame, timeout))
                {
                    return false;
                }
                if (repFrame == null)
                {
                    return false;
                }
                if (SDOAbort(repFrame))
                {
                    return false;
                }

                int validBytes = GetSegValidCount(repFrame);
                int countByte = 7 - validBytes;

                length += ((uint)countByte);
                // Returns false before a segment would run past the end of the buffer.
                if (length > upDataSize)
                {
                    return false;
                }
                Buffer.BlockCopy(repFrame.FrameData, 1, resFrame, count, countByte);
                count += countByte;
                if (IsUploadCompleted(repFrame))
                {
                    break;
                }
                SetToggle(ref reqFrame, !GetToggle(repFrame));
            }
            // bArr becomes the whole buffer, so if fewer than upDataSize bytes arrived, the end is
            // left as zeros.
            bArr = resFrame;
            return true;
        }

        #endregion
    }
}
