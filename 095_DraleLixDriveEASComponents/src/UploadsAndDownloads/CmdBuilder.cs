/*
 * Builds the byte packets for a download exchange and reads fields out of upload command strings.
 * CreateDownloadInitPack returns a fixed 24-byte init packet holding "DL", the file length, a
 * checksum over the file's 16-bit words and the download type. CreateDownloadDataPacket and
 * CreateTerminationDataPacket return variable-size data packets with a 4-byte header and a 4-byte
 * footer. Both packet kinds use CalculateChecksum and end with the marker 0x1234. Multi-byte
 * fields come from BitConverter, so their byte order is the machine's own.
 */
using System;
using System.Collections;
using System.Text;

namespace DraleLix.Drive.EASComponents.UploadsAndDownloads
{
    /// <summary>
    /// builds the upload and download command and packet data
    /// </summary>
    internal class CmdBuilder
    {
        private uint _addr;
        private ushort _size;

        /// <summary>
        /// Parses the decimal text after the first three characters and returns bits 20..27 of that
        /// integer, shifted down to give a value from 0 to 255. For example, the text "1048576" is
        /// 2^20, so only bit 20 is set and the result is 1. A string shorter than three characters,
        /// or text that is not an integer, throws.
        /// </summary>
        public int GetSizeFromUploadCommand(string cmd)
        {
            string tmp = cmd.Substring(3);
            int val = int.Parse(tmp);
            int[] sizeArr = new int[1] { val };
            // A BitArray built from an int[] maps index i to bit i of the int, counting from the
            // least significant bit.
            BitArray myBitArray = new BitArray(sizeArr);
            BitArray returnArray = new BitArray(32, false);
            for (int i = 20; i < 28; i++) //move bits 20..27 to the low bits
            {
                returnArray[i - 20] = (myBitArray[i]);
            }
            // All bits above 7 in returnArray stay false, so the value written back is never
            // negative.
            returnArray.CopyTo(sizeArr, 0);

            return sizeArr[0];
        }

        public string GetUploadCommandStringValue(string cmd)
        {
            return cmd.Substring(3);
        }

        /// <summary>
        /// Adds the first len words with 16-bit wraparound and returns the two's complement of the
        /// sum. Adding the result to that sum gives zero mod 65536. For example, the words 0x0001
        /// and 0x0002 give 0xFFFD. A len of 0 returns 0, and a len larger than data.Length throws.
        /// </summary>
        public static ushort CalculateChecksum(ushort[] data, uint len)
        {
            ushort sum = 0;
            for (int i = 0; i < len; i++)
            {
                sum += data[i];

            }
            // ~sum is computed as an int, and the cast keeps only the low 16 bits.
            sum = (ushort)(~(sum) + 1);

            return sum;
        }


        /// <summary>
        /// Total byte size of the init packet. It is written into the packet's size field and sets
        /// both the buffer length and the checksum range.
        /// </summary>
        private static ushort DL_ArraySize = 24;

        private class DL_Init_pack
        {
            private byte[] cmd;
            private ushort packetNum;
            private ushort packetSize;
            private ushort fileCheckSum;
            private uint filelength;
            private ushort sourthPathLength;
            private byte[] sourthPath;
            private ushort target;
            private ushort downLoadType;
            private ushort packetCheckSum;
            private ushort termination;
            private byte[] packetBuffer;
            
            public byte[] InitPacket
            { get { return packetBuffer; } }

            public DL_Init_pack(uint len, byte[] buff, INTERNAL_DOWNLOAD_TYPE dt)
            {
                cmd = new byte[2];
                cmd[0] = 68; // ascii for 'D'
                cmd[1] = 76; // ascii for 'L'
                packetNum = 0;
                packetSize = DL_ArraySize;

                filelength = len;

                // Pairs consecutive bytes into words and expects an even len no larger than
                // buff.Length. With an odd len, the last pass indexes past the end of file and
                // throws.
                ushort[] file = new ushort[len / 2];
                byte[] tmp = new byte[2];
                int p = 0;
                for (int n = 0; n < len; n++)
                {
                    tmp[0] = buff[n];
                    n++;
                    tmp[1] = buff[n];
                    file[p] = BitConverter.ToUInt16(tmp, 0);
                    p++;
                }

                fileCheckSum = CalculateChecksum(file, len / 2);

                sourthPathLength = 2;
                sourthPath = new byte[2];
                sourthPath[0] = 0x00;
                sourthPath[0] = 0x00;

                target = 0x0000;
                downLoadType = (ushort)dt;
                termination = 0x1234;

                // Layout: 0-1 'DL', 2-3 packet number, 4-5 size, 6-7 file checksum, 8-11 file
                // length, 12-13 path length, 14-15 path, 16-17 target, 18-19 type, 20-21 header
                // checksum, 22-23 terminator.
                packetBuffer = new byte[DL_ArraySize];
                packetBuffer.Initialize();

                packetBuffer[0] = cmd[0];
                packetBuffer[1] = cmd[1];

                byte[] tmp1 = BitConverter.GetBytes(packetNum);
                packetBuffer[2] = tmp1[0];
                packetBuffer[3] = tmp1[1];

                tmp1 = BitConverter.GetBytes(packetSize);
                packetBuffer[4] = tmp1[0];
                packetBuffer[5] = tmp1[1];

                tmp1 = BitConverter.GetBytes(fileCheckSum);
                packetBuffer[6] = tmp1[0];
                packetBuffer[7] = tmp1[1];

                tmp1 = BitConverter.GetBytes(filelength);
                packetBuffer[8] = tmp1[0];
                packetBuffer[9] = tmp1[1];
                packetBuffer[10] = tmp1[2];
                packetBuffer[11] = tmp1[3];

                tmp1 = BitConverter.GetBytes(sourthPathLength);
                packetBuffer[12] = tmp1[0];
                packetBuffer[13] = tmp1[1];
                packetBuffer[14] = sourthPath[0];
                packetBuffer[15] = sourthPath[1];

                tmp1 = BitConverter.GetBytes(target);
                packetBuffer[16] = tmp1[0];
                packetBuffer[17] = tmp1[1];

                tmp1 = BitConverter.GetBytes(downLoadType);
                packetBuffer[18] = tmp1[0];
                packetBuffer[19] = tmp1[1];

                // The header checksum covers bytes 0..19 as 10 words. It must therefore run only
                // after all of those bytes are written.
                uint hLen = (uint)(DL_ArraySize - 4) / 2;
                ushort[] header = new ushort[hLen];

                p = 0;
                for (int n = 0; n < (DL_ArraySize - 4); n++)
                {
                    tmp[0] = packetBuffer[n];
                    n++;
                    tmp[1] = packetBuffer[n];
                    header[p] = BitConverter.ToUInt16(tmp, 0);
                    p++;
                }

                packetCheckSum = CalculateChecksum(header, hLen);

                tmp1 = BitConverter.GetBytes(packetCheckSum);
                packetBuffer[20] = tmp1[0];
                packetBuffer[21] = tmp1[1];

                tmp1 = BitConverter.GetBytes(termination);
                packetBuffer[22] = tmp1[0];
                packetBuffer[23] = tmp1[1];
            }
        }

        /// <summary>
        /// Data packet layout: bytes 0-1 packet number, 2-3 total size, then the payload, then a
        /// 2-byte checksum over the header and payload, then the 0x1234 terminator.
        /// </summary>
        private class DL_Data_pack
        {
            private ushort _packetNum;
            private ushort _packetSize;
            private ushort _packetChecksum;
            
            private static ushort _headerSize = 4;
            private static ushort _footerSize = 4;
            private byte[] packet;
            private static ushort _termination = 0x1234;

            public byte[] DataPacket
            { get { return packet; } }

            public DL_Data_pack(byte[] data, ushort datalength, ushort packetNum)
            {
                // For example, a datalength of 100 gives a size of 108. The ushort cast wraps when
                // datalength is above 65527.
                _packetSize = (ushort)(datalength + _headerSize + _footerSize);
                packet = new byte[_packetSize];
                _packetNum = packetNum;
               
                byte[] tmp = BitConverter.GetBytes(_packetNum);
                packet[0] = tmp[0];
                packet[1] = tmp[1];

                tmp = BitConverter.GetBytes(_packetSize);
                packet[2] = tmp[0];
                packet[3] = tmp[1];

                for (int i = 0; i < datalength; i++)
                {
                    packet[i + _headerSize] = data[i];
                }

                //calculate chksum
                ushort[] chkSumArray = new ushort[(datalength + _headerSize) / 2];
                // The words are paired from bytes 0 to datalength+3, so datalength must be even.
                // With an odd datalength, the last pass writes past the end of chkSumArray and
                // throws.
                byte[] tmparr = new byte[2];
                int x = 0;
                int j = 0;
                for (x = 0; x < (datalength + _headerSize); x++)
                {
                    tmparr[0] = packet[x];
                    x++;
                    tmparr[1] = packet[x];
                    chkSumArray[j] = BitConverter.ToUInt16(tmparr, 0);
                    j++;
                }

                _packetChecksum = CmdBuilder.CalculateChecksum(chkSumArray, (uint)chkSumArray.Length);

                tmp = BitConverter.GetBytes(_packetChecksum);
                // The checksum goes directly after the payload, which puts the terminator in the
                // final two bytes.
                packet[datalength + _headerSize] = tmp[0];
                packet[datalength + _headerSize + 1] = tmp[1];

                tmp = BitConverter.GetBytes(_termination);
                packet[datalength + _headerSize + 2] = tmp[0];
                packet[datalength + _headerSize + 3] = tmp[1];
            }
        }

        /// <summary>
        /// Returns the 24-byte init packet. fileBuff must hold at least fileLength bytes, because
        /// all of them are checksummed.
        /// </summary>
        public void CreateDownloadInitPack(uint fileLength, byte[] fileBuff, INTERNAL_DOWNLOAD_TYPE downloadType,  out byte[] sendArray)
        {
            DL_Init_pack idp = new DL_Init_pack(fileLength, fileBuff, downloadType);
            sendArray = idp.InitPacket;
        }

        public void CreateDownloadDataPacket(byte[] data, ushort datalength, ushort packetNum, out byte[] sendPacket)
        {
            DL_Data_pack dataPack = new DL_Data_pack(data, datalength, packetNum);
            sendPacket = dataPack.DataPacket;
        }

        public void CreateTerminationDataPacket(byte[] data, ushort datalength,out byte[] sendPacket)
            {
            // Packet number 0xFFFF marks the termination packet. In every other respect it is
            // built exactly like a data packet.
            DL_Data_pack dataPack = new DL_Data_pack(data, datalength, 0xFFFF);
            sendPacket = dataPack.DataPacket;
            }

    }
}
