namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// <see cref="BitHelper32"/> conversions called on the byte array itself.
    /// </summary>
    public static class BitHelperExtensions
    {
        /// <summary>
        /// The first two bytes in machine byte order; 0 for null or fewer than two bytes.
        /// </summary>
        public static ushort Uint16FromByteArray(this byte[] value)
        {
            return BitHelper32.Uint16FromByteArray(value);
        }
    }
}
