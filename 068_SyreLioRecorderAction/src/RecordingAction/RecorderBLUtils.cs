using System;

namespace SyreLio.Recorder.Action.RecordingAction
{
    public static class RecorderBLUtils
    {
        /// <summary>
        ///   Bit shift uint to 8 bytes double
        /// </summary>
        /// <param name="isBigEndians"> if true  a1 is higher part of 4 bytes array  a2 is lower part , if false, a1 is lower part and a2 is higher part. </param>
        /// <param name="a1"> lower/higher part for 4 bytes array </param>
        /// <param name="a2"> lower/higher part for 4 bytes array </param>
        /// <returns> double value </returns>
        private static double GetValueDouble(bool isBigEndians, uint a1, uint a2)
        {
            // BitConverter uses machine byte order, so on a little-endian host b1 and b2 hold each
            // word's low byte first.
            var b1 = BitConverter.GetBytes(a1);
            var b2 = BitConverter.GetBytes(a2);
            var b = new byte[8];
            for (var i = 0; i < 4; i++)
            {
                // When the flag is true, a2 fills bytes 0-3 and a1 fills bytes 4-7, so a1 becomes
                // the high word. For example a1 = 0x3FF00000 and a2 = 0 give the double 1.0.
                if (isBigEndians)
                {
                    b[i] = b2[i];
                    b[i + 4] = b1[i];
                }
                else
                {
                    b[i] = b1[i];
                    b[i + 4] = b2[i];
                }
            }
            return BitConverter.ToDouble(b, 0);
        }

        /// <summary>
        ///   Bit shift uint to 8 bytes Long
        /// </summary>
        /// <param name="isBigEndians"> if true  a1 is higher part of 4 bytes array  a2 is lower part , if false, a1 is lower part and a2 is higher part. </param>
        /// <param name="a1"> lower/higher part for 4 bytes array </param>
        /// <param name="a2"> lower/higher part for 4 bytes array </param>
        /// <returns> Long value </returns>
        private static long GetValueLong(bool isBigEndians, uint a1, uint a2)
        {
            // Uses the same word ordering as GetValueDouble. For example a1 = 1, a2 = 0 with the
            // flag true gives 0x0000000100000000, which is 4294967296.
            var b1 = BitConverter.GetBytes(a1);
            var b2 = BitConverter.GetBytes(a2);
            var b = new byte[8];
            for (var i = 0; i < 4; i++)
            {
                if (isBigEndians)
                {
                    b[i] = b2[i];
                    b[i + 4] = b1[i];
                }
                else
                {
                    b[i] = b1[i];
                    b[i + 4] = b2[i];
                }
            }
            return BitConverter.ToInt64(b, 0);
        }

        /// <summary>
        /// Reinterprets the 32 bits as an IEEE single rather than converting the number. For
        /// example 0x3F800000 gives 1.0f.
        /// </summary>
        private static float GetValueFloat(int a1)
        {
            var bytes = BitConverter.GetBytes(a1);
            return BitConverter.ToSingle(bytes, 0);
        }
    }
}
