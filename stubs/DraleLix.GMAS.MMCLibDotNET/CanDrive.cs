// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): a drive on the
// controller's CAN bus, which the controller passes raw CAN frames to (SendAndReceiveCANRawData)
// and whose command line it reaches through SDO commands. The drive is one of the drive stand-in
// (DriveStandIn.Drive: its text command language, its state and its memory, its serial number the
// node's id); this is its CANopen side as 095's CANDS301 and CANDriveBase speak it: the binary
// interpreter on PDO2 (two letters, a 16-bit index whose bit 15 marks a float value, a 32-bit value;
// bit 14 set in the answer makes the value an error code), the OS interpreter (the command written to
// 0x1023:1, its status read from 0x1023:2, its output from 0x1023:3), the version text at 0x100A and
// the upload command (its request written to 0x2035, its bytes read from 0x2036), in expedited and
// segmented SDO transfers. Any other object is the node's object dictionary kept by the controller.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DraleLix.GMAS.MMCLibDotNET
{
    internal sealed class CanDrive
    {
        private const int Pdo2Request = 0x300, SdoRequest = 0x600;
        private const ushort OsCommand = 0x1023, OsCommandMode = 0x1024, Version = 0x100A, UploadRequest = 0x2035, UploadData = 0x2036;
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private readonly DriveStandIn.Drive _drive;
        private readonly ControllerMemory _memory;
        private readonly ushort _nodeId;
        /// <summary>The object a segmented download writes to and the bytes it brought so far.</summary>
        private ushort _index;
        private byte _subIndex;
        private readonly List<byte> _download = new List<byte>();
        /// <summary>What a segmented upload still has to send.</summary>
        private byte[] _upload = new byte[0];
        private int _uploaded;
        private byte _osStatus;
        private string _osOutput = string.Empty;
        private byte[] _uploadBytes = new byte[0];

        public CanDrive(ControllerMemory memory, ushort nodeId)
        {
            _memory = memory;
            _nodeId = nodeId;
            _drive = new DriveStandIn.Drive(nodeId.ToString(Invariant));
        }

        /// <summary>One frame of the given length to the drive and its answer (8 bytes), or nothing (length 0) for a frame it takes silently (NMT).</summary>
        public byte[] Exchange(MMCNode node, int cob, byte length, byte[] data, out byte replyLength)
        {
            var reply = new byte[8];
            var frame = new byte[8];
            Array.Copy(data ?? frame, frame, Math.Min(8, (data ?? frame).Length));
            replyLength = 0;
            if ((cob & 0x780) == Pdo2Request)
            {
                Interpret(frame, length >= 8, reply);
                replyLength = 8;
            }
            else if ((cob & 0x780) == SdoRequest)
            {
                Sdo(node, frame, reply);
                replyLength = 8;
            }
            return reply;
        }

        /// <summary>
        /// The drive's answer to a text command: true with its value, false with its error code. A
        /// value the controller wrote through the drive's SDO command line (DriveCommands, by node
        /// and command) is what the drive holds for that command, and a write here changes it too.
        /// </summary>
        private bool Answer(string command, out string value)
        {
            string text = command.Trim().ToUpperInvariant();
            int eq = text.IndexOf('=');
            string key = _nodeId + ":" + (eq < 0 ? text : text.Substring(0, eq).Trim());
            double held;
            bool written = _memory.DriveCommands.TryGetValue(key, out held);
            if (written && eq < 0)
            {
                value = held.ToString("R", Invariant);
                return true;
            }
            if (written && double.TryParse(text.Substring(eq + 1), NumberStyles.Float, Invariant, out held))
                _memory.DriveCommands[key] = held;
            string answer = _drive.Answer(command);
            value = answer.Substring(answer.IndexOf('\r') + 1).TrimEnd(';');
            if (!value.EndsWith("?", StringComparison.Ordinal))
            {
                return true;
            }
            value = value.Length == 2 ? ((int)value[0]).ToString(Invariant) : "0";
            return false;
        }

        /// <summary>The binary interpreter: the answer echoes the letters and index, with the value read or written.</summary>
        private void Interpret(byte[] data, bool write, byte[] reply)
        {
            int word = BitConverter.ToUInt16(data, 2), index = word & 0x3FFF;
            string command = Latin1.GetString(data, 0, 2) + (index != 0 ? "[" + index + "]" : string.Empty);
            if (write)
                command += "=" + ((word & 0x8000) != 0 ? BitConverter.ToSingle(data, 4).ToString("R", Invariant) : BitConverter.ToInt32(data, 4).ToString(Invariant));
            Array.Copy(data, reply, write ? 8 : 4);
            string value;
            long whole;
            float real;
            if (!Answer(command, out value))
            {
                BitConverter.GetBytes((ushort)(index | 0x4000)).CopyTo(reply, 2);
                BitConverter.GetBytes(int.Parse(value, Invariant)).CopyTo(reply, 4);
            }
            else if (!write && long.TryParse(value, NumberStyles.Integer, Invariant, out whole))
            {
                BitConverter.GetBytes(unchecked((int)whole)).CopyTo(reply, 4);
            }
            else if (!write && float.TryParse(value, NumberStyles.Float, Invariant, out real))
            {
                BitConverter.GetBytes((ushort)(index | 0x8000)).CopyTo(reply, 2);
                BitConverter.GetBytes(real).CopyTo(reply, 4);
            }
        }

        /// <summary>One SDO request (CiA 301 command specifiers: 1 initiate download, 0 download segment, 2 initiate upload, 3 upload segment).</summary>
        private void Sdo(MMCNode node, byte[] data, byte[] reply)
        {
            int specifier = data[0] >> 5;
            bool toggle = (data[0] & 0x10) != 0;
            Array.Copy(data, 1, reply, 1, 3);
            switch (specifier)
            {
                case 1:
                    _index = BitConverter.ToUInt16(data, 1);
                    _subIndex = data[3];
                    _download.Clear();
                    reply[0] = 0x60;
                    if ((data[0] & 0x2) != 0)
                    {
                        // Expedited: 4 bytes less the unused count when the size is given, none when it is not.
                        int count = (data[0] & 0x1) != 0 ? 4 - ((data[0] >> 2) & 0x3) : 0;
                        _download.AddRange(new ArraySegment<byte>(data, 4, count));
                        Store(node, _download.ToArray());
                    }
                    break;
                case 0:
                    _download.AddRange(new ArraySegment<byte>(data, 1, 7 - ((data[0] >> 1) & 0x7)));
                    reply[0] = (byte)(0x20 | (toggle ? 0x10 : 0));
                    if ((data[0] & 0x1) != 0)
                    {
                        Store(node, _download.ToArray());
                    }
                    break;
                case 2:
                    Fetch(node, BitConverter.ToUInt16(data, 1), data[3], reply);
                    break;
                case 3:
                    int size = Math.Min(7, _upload.Length - _uploaded);
                    Array.Clear(reply, 0, 8);
                    Array.Copy(_upload, _uploaded, reply, 1, size);
                    _uploaded += size;
                    reply[0] = (byte)((toggle ? 0x10 : 0) | ((7 - size) << 1) | (_uploaded == _upload.Length ? 1 : 0));
                    break;
                default:
                    // An abort, or a specifier the drive does not know: the transfer ends.
                    reply[0] = 0x80;
                    break;
            }
        }

        private void Store(MMCNode node, byte[] bytes)
        {
            if (_index == OsCommand && _subIndex == 1)
            {
                string value;
                // Status 1: done, with output; 3: refused, with the error code as output.
                _osStatus = Answer(Latin1.GetString(bytes), out value) ? (byte)1 : (byte)3;
                _osOutput = value;
            }
            else if (_index == UploadRequest)
            {
                var request = new byte[4];
                Array.Copy(bytes, request, Math.Min(4, bytes.Length));
                string value;
                Answer("UL=" + BitConverter.ToUInt32(request, 0).ToString(Invariant), out value);
                // The upload command's answer gives each 16-bit word as four hex digits, high byte first.
                _uploadBytes = new byte[value.Length / 2];
                for (int k = 0; k + 3 < value.Length; k += 4)
                {
                    _uploadBytes[k / 2] = byte.Parse(value.Substring(k + 2, 2), NumberStyles.HexNumber, Invariant);
                    _uploadBytes[k / 2 + 1] = byte.Parse(value.Substring(k, 2), NumberStyles.HexNumber, Invariant);
                }
            }
            else if (_index != OsCommandMode)
            {
                var value = new byte[4];
                Array.Copy(bytes, value, Math.Min(4, bytes.Length));
                node.DownloadSDO(_index, _subIndex, BitConverter.ToUInt32(value, 0), 0);
            }
        }

        /// <summary>Texts and uploaded bytes go in segments (the size in bytes 4 to 7), numbers expedited.</summary>
        private void Fetch(MMCNode node, ushort index, byte subIndex, byte[] reply)
        {
            byte[] bytes = null;
            uint number = 0;
            string version;
            if (index == OsCommand && subIndex == 2)
                number = _osStatus;
            else if (index == OsCommand && subIndex == 3)
                bytes = Latin1.GetBytes(_osOutput);
            else if (index == Version)
                bytes = Latin1.GetBytes(Answer("VR", out version) ? version : string.Empty);
            else if (index == UploadData)
                bytes = _uploadBytes;
            else
                node.UploadSDO(index, subIndex, out number, 0);
            if (bytes == null || bytes.Length == 0)
            {
                reply[0] = 0x43;
                BitConverter.GetBytes(number).CopyTo(reply, 4);
                return;
            }
            _upload = bytes;
            _uploaded = 0;
            reply[0] = 0x41;
            BitConverter.GetBytes(bytes.Length).CopyTo(reply, 4);
        }
    }
}
