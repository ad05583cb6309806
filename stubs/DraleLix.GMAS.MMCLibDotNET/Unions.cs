// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): process image values
// as the overlaid views of the same bytes that callers read and write.
using System;

namespace DraleLix.GMAS.MMCLibDotNET
{
    /// <summary>A process image value of up to 4 bytes.</summary>
    public class PI_VAR_UNION
    {
        private readonly byte[] _bytes = new byte[4];

        public byte[] _rawData
        {
            get { return (byte[])_bytes.Clone(); }
            set
            {
                Array.Clear(_bytes, 0, _bytes.Length);
                if (value != null) Array.Copy(value, _bytes, Math.Min(value.Length, _bytes.Length));
            }
        }

        public byte _byte { get { return _bytes[0]; } set { _rawData = new[] { value }; } }
        public sbyte s_byte { get { return (sbyte)_bytes[0]; } set { _rawData = new[] { (byte)value }; } }
        public short _int16 { get { return BitConverter.ToInt16(_bytes, 0); } set { _rawData = BitConverter.GetBytes(value); } }
        public ushort _uint16 { get { return BitConverter.ToUInt16(_bytes, 0); } set { _rawData = BitConverter.GetBytes(value); } }
        public int _int32 { get { return BitConverter.ToInt32(_bytes, 0); } set { _rawData = BitConverter.GetBytes(value); } }
        public uint _uint32 { get { return BitConverter.ToUInt32(_bytes, 0); } set { _rawData = BitConverter.GetBytes(value); } }
        public float _single { get { return BitConverter.ToSingle(_bytes, 0); } set { _rawData = BitConverter.GetBytes(value); } }
    }

    /// <summary>A process image value of up to 8 bytes.</summary>
    public class PI_LARGE_VAR_UNION
    {
        private readonly byte[] _bytes = new byte[8];

        public byte[] _rawData
        {
            get { return (byte[])_bytes.Clone(); }
            set
            {
                Array.Clear(_bytes, 0, _bytes.Length);
                if (value != null) Array.Copy(value, _bytes, Math.Min(value.Length, _bytes.Length));
            }
        }

        public double _double { get { return BitConverter.ToDouble(_bytes, 0); } set { _rawData = BitConverter.GetBytes(value); } }
        public long _int64 { get { return BitConverter.ToInt64(_bytes, 0); } set { _rawData = BitConverter.GetBytes(value); } }
        public ulong _uint64 { get { return BitConverter.ToUInt64(_bytes, 0); } set { _rawData = BitConverter.GetBytes(value); } }
    }
}
