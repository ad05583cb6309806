namespace DraleLix.Drive.EASComponents.Utils
{
    /// <summary>
    /// 16-bit checksum of a PlatDrive recorder header: the 16-bit sum of its little-endian words.
    /// </summary>
    internal static class CheckSum
    {
        public static void CalcChecksum16bit(byte[] data, ref ushort checksum)
        {
            ushort sum = checksum;
            for (int i = 0; i < data.Length; i += 2)
                sum += (ushort)(i + 1 < data.Length ? data[i] | (data[i + 1] << 8) : data[i]);
            checksum = sum;
        }

        public static bool DoesChecksum16BitMatch(ushort calculated, ushort stored)
        {
            return calculated == stored;
        }
    }
}
