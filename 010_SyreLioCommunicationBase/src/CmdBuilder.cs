/*
 * Builds the frames for an upload/download exchange. CreateUploadCmd packs an address and a size
 * into one 32-bit word behind a "UL=" prefix, and GetSizeFromUploadCommand pulls the size back
 * out. The download methods wrap two nested builders: one lays out a fixed 24-byte init packet and
 * the other variable-length data packets. Both packet kinds end with a 16-bit two's-complement
 * checksum from CalculateChecksum and the word 0x1234. Multi-byte fields are written in
 * BitConverter's host byte order. The upload methods keep their last arguments in _addr and _size,
 * while the packet builders keep nothing between calls.
 */
using System;
using System.Collections;

namespace SyreLio.Communication.Base
{
    public class CmdBuilder
    {
        /// <summary>
        /// Length in bytes of the download init packet; it is also written into that packet's size
        /// field and bounds its header checksum loop.
        /// </summary>
        private static UInt16 DL_ArraySize = 24;

        /// <summary>
        /// Last address and size passed to CreateUploadCmd.
        /// </summary>
        private UInt32 _addr;
        private UInt16 _size;

        /// <summary>
        /// Copies all 32 address bits, then overwrites bits 20 to 27 with the low 8 bits of size,
        /// so address bits 20 to 27 and size bits above 7 do not survive. Example: addr 0x1000 and
        /// size 5 give 0x00501000, that is 5246976, before formatting.
        /// </summary>
        public String CreateUploadCmd(UInt32 addr, UInt16 size)
        {
            _addr = addr;
            _size = size;

            BitArray ret = new BitArray(32);
            ret.SetAll(false);

            //first assign the address
            int[] temparr = new int[1];
            // The cast keeps the bit pattern, so an address above Int32.MaxValue becomes a
            // negative int with the same 32 bits.
            temparr[0] = (int)_addr;
            BitArray addrArr = new BitArray(temparr);

            //size
            temparr[0] = _size;
            BitArray sizeArr = new BitArray(temparr);

            for(int i = 0 ; i < addrArr.Length; i++)
            {
                ret.Set(i, addrArr.Get(i));
            }

            // Only eight size bits fit here, between the address's low 20 bits and its top 4 bits.
            for(int i = 20; i < 28 ; i++)
            {
                ret.Set(i, sizeArr.Get(i-20));
            }

            int[] resinArr = new int[1];
            // CopyTo puts bit i of the array into bit i of the int, so the word reads back exactly
            // as built.
            ret.CopyTo(resinArr, 0);

            String strRet = "UL=" + Core.Base.Strings.StringHelper.ToString(resinArr[0]);

            return strRet;
        }

        /// <summary>
        /// Reverses CreateUploadCmd for the size: skips the three-character prefix, parses the rest
        /// with Int32.Parse, which throws on text that is not an Int32, and moves bits 20 to 27
        /// down to bits 0 to 7. Example: "UL=5246976" yields 5.
        /// </summary>
        public Int32 GetSizeFromUploadCommand(String cmd)
        {
            String valStamdBlue = cmd.Substring(3);
            int val = Int32.Parse(valStamdBlue);

            int[] resIntArr = new int[1];
            resIntArr[0] = val;

            BitArray intArray = new BitArray(resIntArr);

            // Starting all false keeps bits 8 to 31 of the result at zero, so the returned size is
            // always 0 to 255.
            BitArray resArray = new BitArray(32, false);

            for(int i = 20 ; i < 28 ; i++)
            {
                resArray[i - 20] = intArray[i];
            }

            resArray.CopyTo(resIntArr,0);
            
            return resIntArr[0];
        }

        /// <summary>
        /// Returns everything after the first three characters; a command of exactly three
        /// characters gives an empty string and a shorter one throws.
        /// </summary>
        public String GetUploadCommandStringValue(String cmd)
        {
            return cmd.Substring(3);
        }

        /// <summary>
        /// Adds the first len words with 16-bit wraparound and returns the two's complement of the
        /// sum, so the data words plus the checksum total 0 modulo 65536. Example: {1, 2} sums to 3
        /// and gives 0xFFFD; a zero sum or len 0 gives 0, and len above data.Length throws.
        /// </summary>
        public static UInt16 CalculateChecksum(UInt16[] data, UInt32 len)
        {
            UInt16 sum = 0;
            for (int i = 0; i < len; i++)
            {
            sum += data[i];
            }
            sum = (UInt16)(~sum + 1);
            return sum;
        }

        /// <summary>
        /// Fills sendArray with the 24-byte init packet describing fileLength bytes of fileBuff and
        /// the given download type.
        /// </summary>
        public void CreateDownloadInitPack(UInt32 fileLength, Byte[] fileBuff, DOWNLOAD_TYPE downloadType, out Byte[] sendArray)
        {
            DL_Init_pack initPack = new DL_Init_pack(fileLength, fileBuff, downloadType);
            sendArray = initPack.InitPacket;
        }

        public void CreateDownloadDataPacket(byte[] data, UInt16 datalength, UInt16 packetNum, out byte[] sendPacket)
        {
            DL_Data_pack dataPack = new DL_Data_pack(data, datalength, packetNum);
            sendPacket = dataPack.DataPacket;            
        }

        /// <summary>
        /// Builds an ordinary data packet whose number field is 0xFFFF instead of a caller-supplied
        /// number.
        /// </summary>
        public void CreateTerminationDataPacket(byte[] data, UInt16 datalength, out byte[] sendPacket)
        {
            DL_Data_pack dataPack = new DL_Data_pack(data, datalength, 0xffff);
            sendPacket = dataPack.DataPacket;            
        }

        /// <summary>
        /// Lays out the 24-byte init packet: "DL", packet number 0, size 24, file checksum, 32-bit
        /// file length, path length 2 and two path bytes, target 0, download type, header checksum,
        /// then 0x1234.
        /// </summary>
        private class DL_Init_pack
        {
            private Byte[] cmd;
            private UInt16 packetNum;
            private UInt16 packetSize;
            private UInt16 fileCheckSum;
            private UInt32 filelength;
            private UInt16 sourthPathLength;
            private Byte[] sourthPath;
            private UInt16 target;
            private UInt16 downLoadType;
            private UInt16 packetCheckSum;
            private UInt16 termination;
            private Byte[] packetBuffer;

            public Byte[] InitPacket
            {
                get { return packetBuffer; }
            }

            public DL_Init_pack(UInt32 len, Byte[] buff, DOWNLOAD_TYPE dt)
            {
                cmd = new Byte[2];
                cmd[0] = (Byte)'D';
                cmd[1] = (Byte)'L';
                packetNum = 0;
                packetSize = DL_ArraySize;
                filelength = len;

                // Pairs file bytes into 16-bit words for the file checksum; the loop reads two
                // bytes per step, so len has to be even and no larger than buff.Length.
                UInt32 fileBuffLen = len / 2;
                UInt16[] tempBuff = new UInt16[fileBuffLen];
                Byte[] tempByte = new Byte[2];

                int tmpIdx = 0;
                for (int idx = 0; idx < len; )
                {
                    tempByte[0] = buff[idx];
                    idx++;
                    tempByte[1] = buff[idx];

                    tempBuff[tmpIdx] = BitConverter.ToUInt16(tempByte, 0);
                    idx++;
                    tmpIdx++;
                }

                fileCheckSum = CmdBuilder.CalculateChecksum(tempBuff, len / 2);

                sourthPathLength = 2;
                sourthPath = new Byte[2];
                sourthPath[0] = 0x0;
                sourthPath[0] = 0x0;

                target = 0;
                downLoadType = (UInt16)dt;
                termination = 0x1234;

                packetBuffer = new byte[24];
                packetBuffer.Initialize();

                packetBuffer[0] = cmd[0];
                packetBuffer[1] = cmd[1];

                Byte[] tmpArr;
                tmpArr = BitConverter.GetBytes(packetNum);
                packetBuffer[2] = tmpArr[0];
                packetBuffer[3] = tmpArr[1];

                tmpArr = BitConverter.GetBytes(packetSize);
                packetBuffer[4] = tmpArr[0];
                packetBuffer[5] = tmpArr[1];

                tmpArr = BitConverter.GetBytes(fileCheckSum);
                packetBuffer[6] = tmpArr[0];
                packetBuffer[7] = tmpArr[1];

                tmpArr = BitConverter.GetBytes(filelength);
                packetBuffer[8] = tmpArr[0];
                packetBuffer[9] = tmpArr[1];
                packetBuffer[10] = tmpArr[2];
                packetBuffer[11] = tmpArr[3];

                tmpArr = BitConverter.GetBytes(sourthPathLength);
                packetBuffer[12] = tmpArr[0];
                packetBuffer[13] = tmpArr[1];

                packetBuffer[14] = sourthPath[0];
                packetBuffer[15] = sourthPath[1];

                tmpArr = BitConverter.GetBytes(target);
                packetBuffer[16] = tmpArr[0];
                packetBuffer[17] = tmpArr[1];

                tmpArr = BitConverter.GetBytes(downLoadType);
                packetBuffer[18] = tmpArr[0];
                packetBuffer[19] = tmpArr[1];

                // The header checksum covers bytes 0 to 19 as ten words, so those words plus the
                // checksum stored at bytes 20 to 21 sum to 0 modulo 65536.
                UInt32 len1 = (UInt32)(DL_ArraySize - 4) / 2;
                UInt16[] tempBuff1 = new UInt16[len1];

                tmpIdx = 0;
                for (int idx = 0; idx < (DL_ArraySize-4); )
                {
                    tempByte[0] = packetBuffer[idx];
                    idx++;
                    tempByte[1] = packetBuffer[idx];

                    tempBuff1[tmpIdx] = BitConverter.ToUInt16(tempByte, 0);
                    idx++;
                    tmpIdx++;
                }

                packetCheckSum = CmdBuilder.CalculateChecksum(tempBuff1, len1);

                tmpArr = BitConverter.GetBytes(packetCheckSum);
                packetBuffer[20] = tmpArr[0];
                packetBuffer[21] = tmpArr[1];

                tmpArr = BitConverter.GetBytes(termination);
                packetBuffer[22] = tmpArr[0];
                packetBuffer[23] = tmpArr[1];
            }
        }

        /// <summary>
        /// Lays out a data packet: 2-byte packet number, 2-byte total size, the payload, a checksum
        /// over the header and payload words, then 0x1234. Example: datalength 16 gives size 24,
        /// with the checksum at bytes 20 to 21 and the terminator at 22 to 23.
        /// </summary>
        private class DL_Data_pack
        {
            private static UInt16 _headerSize = 4;
            private static UInt16 _footerSize = 4;
            private static UInt16 _termination = 0x1234;

            private UInt16 _packetNum;
            private UInt16 _packetSize;
            private UInt16 _packetChecksum;
            private Byte[] packet;

            public Byte[] DataPacket
            {
                get { return packet; }
            }

            public DL_Data_pack(byte[] data, UInt16 datalength, UInt16 packetNum)
            {
                // Total size counts 4 header and 4 footer bytes; the cast wraps for a datalength
                // above 65527.
                _packetSize = (UInt16)(datalength + _headerSize + _footerSize);
                packet = new byte[_packetSize];
                _packetNum = packetNum;

                Byte[] tmpArr = BitConverter.GetBytes(_packetNum);
                packet[0] = tmpArr[0];
                packet[1] = tmpArr[1];

                tmpArr = BitConverter.GetBytes(_packetSize);
                packet[2] = tmpArr[0];
                packet[3] = tmpArr[1];

                // Copies only datalength bytes, so data must hold at least that many.
                for (int i = 0; i < datalength; i++)
                {
                    packet[i + _headerSize] = data[i];
                }

                // The checksum pairs header and payload bytes into words, which needs an even
                // datalength because the header is already 4 bytes.
                UInt16 dataBuffLen = (UInt16)((datalength + _headerSize) / 2);
                UInt16[] tempBuff = new UInt16[dataBuffLen];
                Byte[] tempByte = new Byte[2];

                int tmpIdx;
                int tempPacketSize;
                tempPacketSize = datalength + _headerSize;
                tmpIdx = 0;
                for (int idx = 0; idx < tempPacketSize;)
                {
                    tempByte[0] = packet[idx];
                    idx++;
                    tempByte[1] = packet[idx];

                    tempBuff[tmpIdx] = BitConverter.ToUInt16(tempByte, 0);
                    idx++;
                    tmpIdx++;
                }
                _packetChecksum = CmdBuilder.CalculateChecksum(tempBuff, (UInt32)tempBuff.Length);

                tmpArr = BitConverter.GetBytes(_packetChecksum);
                packet[datalength + _headerSize] = tmpArr[0];
                packet[datalength + _headerSize + 1] = tmpArr[1];

                tmpArr = BitConverter.GetBytes(_termination);
                packet[datalength + _headerSize + 2] = tmpArr[0];
                packet[datalength + _headerSize + 3] = tmpArr[1];
            }
        }
    }
}
