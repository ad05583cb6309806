/*
 * Trigger slope and condition codes numbered from -1 upward; default(TriggerSlopeGmas) is Rising,
 * since Rising holds zero.
 */
namespace SyreLio.Recorder.Model.Setup
{
    public enum TriggerSlopeGmas
    {
        None = -1,
        Rising = 0,
        Falling = 1,
        IntoWindow = 2,
        OutsideWindow = 3,
        Bg = 4,
        Lt = 5,
        InsideAWindow = 6,
        OutsideAWindow = 7,
        RisingWithMask = 8,
        FallingWithMask = 9,
        EqWithMask = 10,
        NotEqWithMask = 11,
        /// <summary>
        /// Alias of None, so both names share -1, and ToString on that value may return either
        /// name.
        /// </summary>
        NOSLOPE = None,
        EITHER = 12,
        EITHER_HYT_POS = 13,
        NEGATIVE = 14,
        EITHER_HYT_NEG = 15,
        BOTH = 16,
        BOTH_HYST_POS = 17,
        BOTH_HYST_NEG = 18,
        BOTH_HYST_NEG_POS = 19,
        EXPRESSION = 20,
        NEWTRIGG = 21,
        HYST_NEG = 22,
        HYST_NEG_POS = 23,
        TriggerData = 24,
        TriggerThreshold = 25,
        TriggerTime = 26,
        TriggerTimeAfterEvent = 27
    }
}
