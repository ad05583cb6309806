/*
 * Identifies a signal by its index plus an optional axis or socket index, with value equality and
 * a matching hash so it can serve as a dictionary key. Implicit conversions let a plain int stand
 * in for a key.
 */
using SyreLio.Core.Base;

namespace SyreLio.Recorder.Model.Setup
{
    public class SignalKey
    {
        public int SignalIndex
        { get; set; }

        public int? AxisOrSocktIndex
        { get; set; }

        public SignalKey(int signalIndex, int? axisOrSocktIndex)
        {
            SignalIndex = signalIndex;
            AxisOrSocktIndex = axisOrSocktIndex;
        }
        public SignalKey(){}

        /// <summary>
        /// The key gets no axis index, so 5 equals new SignalKey(5, null) but not new SignalKey(5,
        /// 0).
        /// </summary>
        public static implicit operator SignalKey(int signalIndex)
        {
            return new SignalKey(signalIndex,null);
        }

        /// <summary>
        /// This drops the axis index, and a null key throws NullReferenceException.
        /// </summary>
        public static implicit operator int(SignalKey key)
        {
            return key.SignalIndex;
        }

        public override bool Equals(object obj)
        {
            SignalKey key = obj as SignalKey;
            return key != null && key.SignalIndex == SignalIndex && 
                key.AxisOrSocktIndex == AxisOrSocktIndex;
        }

        public override int GetHashCode()
        {
            if (AxisOrSocktIndex.HasValue)
            {
                // Shift binds tighter than OR, so index 3 with axis 2 gives 3 | 131072 = 131075.
                return SignalIndex | AxisOrSocktIndex.Value << 16;
            }
            else
            {
                return SignalIndex;
            }
        }
    }
}
