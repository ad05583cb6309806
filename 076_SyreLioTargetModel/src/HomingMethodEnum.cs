/*
 * Homing method codes: methods 1 to 35 under their own numbers, and four homing-on-block variants
 * at -1 to -4, so block codes never collide with method numbers.
 */
using SyreLio.Core.Base.Enums;

namespace SyreLio.Target.Model
{
    public enum HomingMethodEnum
    {
        HomingOnBlock1 = -1,
        HomingOnBlock2 = -2,
        HomingOnBlock3 = -3,
        HomingOnBlock4 = -4,
        HomingMethod1 = 1,
        HomingMethod2 = 2,
        HomingMethod3 = 3,
        HomingMethod4 = 4,
        HomingMethod5 = 5,
        HomingMethod6 = 6,
        HomingMethod7 = 7,
        HomingMethod8 = 8,
        HomingMethod9 = 9,
        HomingMethod10 = 10,
        HomingMethod11 = 11,
        HomingMethod12 = 12,
        HomingMethod13 = 13,
        HomingMethod14 = 14,
        /// <summary>
        /// Methods 15, 16, 31 and 32 are the only members marked EnumItem(false); their numbers
        /// stay in sequence, so stored codes keep their meaning.
        /// </summary>
        [EnumItem(false)]HomingMethod15 = 15,
        [EnumItem(false)]HomingMethod16 = 16,
        HomingMethod17 = 17,
        HomingMethod18 = 18,
        HomingMethod19 = 19,
        HomingMethod20 = 20,
        HomingMethod21 = 21,
        HomingMethod22 = 22,
        HomingMethod23 = 23,
        HomingMethod24 = 24,
        HomingMethod25 = 25,
        HomingMethod26 = 26,
        HomingMethod27 = 27,
        HomingMethod28 = 28,
        HomingMethod29 = 29,
        HomingMethod30 = 30,
        [EnumItem(false)]HomingMethod31 = 31,
        [EnumItem(false)]HomingMethod32 = 32,
        HomingMethod33 = 33,
        HomingMethod34 = 34,
        HomingMethod35 = 35,
    }
}
