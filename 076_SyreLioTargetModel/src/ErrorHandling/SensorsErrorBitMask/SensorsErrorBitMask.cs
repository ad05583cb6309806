/*
 * Builds, for each encoder type, a table that pairs bit positions of the ee1 value with an error
 * text and a resolution text from the GoldFeedbackErrors resources. Each subclass passes ee1 and
 * the encoder socket number to the SensorErrorBitMask base, then fills the inherited bitMask in
 * its constructor, so the table is complete once the object exists. A few subclasses replace the
 * base lookups. The two BiSS masks answer GetError and GetResolution by testing bits directly, and
 * several masks override ResolutionSuffix to format a suffix around the socket number.
 */
using System;
using SyreLio.Target.Model.Properties;

namespace SyreLio.Target.Model.ErrorHandling.SensorsErrorBitMask
{
    /// <summary>
    /// Analog feedback has a single entry, for bit 5.
    /// </summary>
    public class AnalogErrorBitMask : SensorErrorBitMask
    {
        public AnalogErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            // Each tuple is (bit position, error text, resolution text); the base constructor has
            // already run with ee1 when this entry is added.
            bitMask.Add(new Tuple<int, string, string>(5,GoldFeedbackErrors.AnalogBit5, GoldFeedbackErrors.AnalogBit5_Resolution));
        }
    }

    /// <summary>
    /// BiSS mask with entries for bits 0 and 1. It still fills bitMask, but its GetError and
    /// GetResolution overrides decide the result from the bits themselves.
    /// </summary>
    public class BissErrorBitMask : SensorErrorBitMask
    {
        public BissErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(0, GoldFeedbackErrors.BissBit0, GoldFeedbackErrors.BissBit0_Resolution));
            bitMask.Add(new Tuple<int, string, string>(1, GoldFeedbackErrors.BissBit1, GoldFeedbackErrors.BissBit1_Resolution));
        }

        /// <summary>
        /// A condition is reported when IsBitSet returns false, and bit 1 is tested before bit 0,
        /// so at most one text comes back. If bit 1 is not set, the result is BissBit1 with isError
        /// true. If bit 1 is set and bit 0 is not, the result is BissBit0 with isError false. If
        /// both are set, the result is null with isError still true, so callers must test the
        /// string, not only the flag.
        /// </summary>
        public override string GetError(out bool isError)
        {
            // This default covers both the bit-1 case and the both-set case that returns null.
            isError = true;

            if (!ee1BitHelper.IsBitSet(1))
            {
                return GoldFeedbackErrors.BissBit1;
            }
            else if (!ee1BitHelper.IsBitSet(0))
            {
                // Bit 0 alone comes back as text but flagged as not an error, so a caller that
                // filters on isError skips it.
                isError = false;
                return GoldFeedbackErrors.BissBit0;
            }

            return null;
        }

        /// <summary>
        /// Tests the bits in the same order as GetError, so the resolution matches the message
        /// returned for the same ee1. Bit 1 comes first, then bit 0, and the result is null when
        /// both are set.
        /// </summary>
        public override string GetResolution()
        {
            if (!ee1BitHelper.IsBitSet(1))
            {
                return GoldFeedbackErrors.BissBit1_Resolution;
            }
            else if (!ee1BitHelper.IsBitSet(0))
            {
                return GoldFeedbackErrors.BissBit0_Resolution;
            }

            return null;
        }
    }

    /// <summary>
    /// EnDat mask covering bit 0 and the contiguous range 16 to 22.
    /// </summary>
    public class EnDatErrorBitMask : SensorErrorBitMask
    {
        public EnDatErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(0, GoldFeedbackErrors.EnDatBit0, GoldFeedbackErrors.EnDatBit0_Resolution));
            bitMask.Add(new Tuple<int, string, string>(16, GoldFeedbackErrors.EnDatBit16, GoldFeedbackErrors.EnDatBit16_Resolution));
            bitMask.Add(new Tuple<int, string, string>(17, GoldFeedbackErrors.EnDatBit17, GoldFeedbackErrors.EnDatBit17_Resolution));
            bitMask.Add(new Tuple<int, string, string>(18, GoldFeedbackErrors.EnDatBit18, GoldFeedbackErrors.EnDatBit18_Resolution));
            bitMask.Add(new Tuple<int, string, string>(19, GoldFeedbackErrors.EnDatBit19, GoldFeedbackErrors.EnDatBit19_Resolution));
            bitMask.Add(new Tuple<int, string, string>(20, GoldFeedbackErrors.EnDatBit20, GoldFeedbackErrors.EnDatBit20_Resolution));
            bitMask.Add(new Tuple<int, string, string>(21, GoldFeedbackErrors.EnDatBit21, GoldFeedbackErrors.EnDatBit21_Resolution));
            bitMask.Add(new Tuple<int, string, string>(22, GoldFeedbackErrors.EnDatBit22, GoldFeedbackErrors.EnDatBit22_Resolution));
        }
    }

    /// <summary>
    /// General BiSS variant that checks only bit 0 and, like BissErrorBitMask, answers through its
    /// own GetError and GetResolution.
    /// </summary>
    public class GeneralBissErrorBitMask : SensorErrorBitMask
    {
        private int priority = -1;

        public GeneralBissErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(0, GoldFeedbackErrors.GeneralBissBit0, GoldFeedbackErrors.GeneralBissBit0_Resolution));
        }

        /// <summary>
        /// If bit 0 is not set, the result is GeneralBissBit0, otherwise null. isError is true in
        /// both cases.
        /// </summary>
        public override string GetError(out bool isError)
        {
            isError = true;

            if (!ee1BitHelper.IsBitSet(0))
            {
                return GoldFeedbackErrors.GeneralBissBit0;
            }

            return null;
        }

        /// <summary>
        /// Uses the same single test as GetError so the message and resolution stay paired.
        /// </summary>
        public override string GetResolution()
        {
            if (!ee1BitHelper.IsBitSet(0))
            {
                return GoldFeedbackErrors.GeneralBissBit0_Resolution;
            }

            return null;
        }
    }

    /// <summary>
    /// Gurley mask covering bits 1 through 5. Bit 0 has no entry, so it adds no text here.
    /// </summary>
    public class GurleyErrorBitMask : SensorErrorBitMask
    {
        public GurleyErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(1, GoldFeedbackErrors.GurleyBit1, GoldFeedbackErrors.GurleyBit1_Resolution));
            bitMask.Add(new Tuple<int, string, string>(2, GoldFeedbackErrors.GurleyBit2, GoldFeedbackErrors.GurleyBit2_Resolution));
            bitMask.Add(new Tuple<int, string, string>(3, GoldFeedbackErrors.GurleyBit3, GoldFeedbackErrors.GurleyBit3_Resolution));
            bitMask.Add(new Tuple<int, string, string>(4, GoldFeedbackErrors.GurleyBit4, GoldFeedbackErrors.GurleyBit4_Resolution));
            bitMask.Add(new Tuple<int, string, string>(5, GoldFeedbackErrors.GurleyBit5, GoldFeedbackErrors.GurleyBit5_Resolution));
        }

    }

    /// <summary>
    /// Solnera mask covering bits 0 to 2.
    /// </summary>
    public class SolneraErrorBitMask : SensorErrorBitMask
    {
        public SolneraErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(0, GoldFeedbackErrors.SolneRaBit0, GoldFeedbackErrors.SolneRaBit0_Resolution));
            bitMask.Add(new Tuple<int, string, string>(1, GoldFeedbackErrors.SolneRaBit1, GoldFeedbackErrors.SolneRaBit1_Resolution));
            bitMask.Add(new Tuple<int, string, string>(2, GoldFeedbackErrors.SolneRaBit2, GoldFeedbackErrors.SolneRaBit2_Resolution));
        }

    }

    /// <summary>
    /// Mitutoyo mask covering bits 5 to 7.
    /// </summary>
    public class MitutoyoErrorBitMask : SensorErrorBitMask
    {
        public MitutoyoErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(5, GoldFeedbackErrors.MitutoyoBit5, GoldFeedbackErrors.MitutoyoBit5_Resolution));
            bitMask.Add(new Tuple<int, string, string>(6, GoldFeedbackErrors.MitutoyoBit6, GoldFeedbackErrors.MitutoyoBit6_Resolution));
            bitMask.Add(new Tuple<int, string, string>(7, GoldFeedbackErrors.MitutoyoBit7, GoldFeedbackErrors.MitutoyoBit7_Resolution));
        }
    }

    /// <summary>
    /// The table depends on isSingleTurn. Single-turn adds bits 1, 5, 6 and 7, and multi-turn adds
    /// bits 3 and 2, so the same ee1 yields different texts depending on the flag the caller
    /// passes.
    /// </summary>
    public class LorvolinErrorBitMask : SensorErrorBitMask
    {
        public LorvolinErrorBitMask(uint ee1, int encoderSocketNum, bool isSingleTurn)
            : base(ee1, encoderSocketNum)
        {
            if (isSingleTurn)
            {
                bitMask.Add(new Tuple<int, string, string>(1, GoldFeedbackErrors.LorvolinSingleTurnBit1, GoldFeedbackErrors.LorvolinSingleTurnBit1_Resolution));
                bitMask.Add(new Tuple<int, string, string>(5, GoldFeedbackErrors.LorvolinSingleTurnBit5, GoldFeedbackErrors.LorvolinSingleTurnBit5_Resolution));
                bitMask.Add(new Tuple<int, string, string>(6, GoldFeedbackErrors.LorvolinSingleTurnBit6, GoldFeedbackErrors.LorvolinSingleTurnBit6_Resolution));
                bitMask.Add(new Tuple<int, string, string>(7, GoldFeedbackErrors.LorvolinSingleTurnBit7, GoldFeedbackErrors.LorvolinSingleTurnBit7_Resolution));
            }
            else
            {
                // Entries are added with bit 3 before bit 2.
                bitMask.Add(new Tuple<int, string, string>(3, GoldFeedbackErrors.LorvolinMultiTurnBit3, GoldFeedbackErrors.LorvolinMultiTurnBit3_Resolution));
                bitMask.Add(new Tuple<int, string, string>(2, GoldFeedbackErrors.LorvolinMultiTurnBit2, GoldFeedbackErrors.LorvolinMultiTurnBit2_Resolution));
            }
        }

        /// <summary>
        /// Always the TW20 suffix formatted with the socket number, whatever ee1 holds.
        /// </summary>
        public override string ResolutionSuffix => string.Format(GoldFeedbackErrors.ResolutionSuffixTW20, encoderSocketNum);
    }

    /// <summary>
    /// Sanyo mask with bits 0 to 3, 16 to 22, 24 and 25; bit 23 has no entry.
    /// </summary>
    public class SanyoErrorBitMask : SensorErrorBitMask
    {
        public SanyoErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(0, GoldFeedbackErrors.SanyoBit0, GoldFeedbackErrors.SanyoBit0_Resolution));
            bitMask.Add(new Tuple<int, string, string>(1, GoldFeedbackErrors.SanyoBit1, GoldFeedbackErrors.SanyoBit1_Resolution));
            bitMask.Add(new Tuple<int, string, string>(2, GoldFeedbackErrors.SanyoBit2, GoldFeedbackErrors.SanyoBit2_Resolution));
            bitMask.Add(new Tuple<int, string, string>(3, GoldFeedbackErrors.SanyoBit3, GoldFeedbackErrors.SanyoBit3_Resolution));
            bitMask.Add(new Tuple<int, string, string>(16, GoldFeedbackErrors.SanyoBit16, GoldFeedbackErrors.SanyoBit16_Resolution));
            bitMask.Add(new Tuple<int, string, string>(17, GoldFeedbackErrors.SanyoBit17, GoldFeedbackErrors.SanyoBit17_Resolution));
            bitMask.Add(new Tuple<int, string, string>(18, GoldFeedbackErrors.SanyoBit18, GoldFeedbackErrors.SanyoBit18_Resolution));
            bitMask.Add(new Tuple<int, string, string>(19, GoldFeedbackErrors.SanyoBit19, GoldFeedbackErrors.SanyoBit19_Resolution));
            bitMask.Add(new Tuple<int, string, string>(20, GoldFeedbackErrors.SanyoBit20, GoldFeedbackErrors.SanyoBit20_Resolution));
            bitMask.Add(new Tuple<int, string, string>(21, GoldFeedbackErrors.SanyoBit21, GoldFeedbackErrors.SanyoBit21_Resolution));
            bitMask.Add(new Tuple<int, string, string>(22, GoldFeedbackErrors.SanyoBit22, GoldFeedbackErrors.SanyoBit22_Resolution));
            bitMask.Add(new Tuple<int, string, string>(24, GoldFeedbackErrors.SanyoBit24, GoldFeedbackErrors.SanyoBit24_Resolution));
            bitMask.Add(new Tuple<int, string, string>(25, GoldFeedbackErrors.SanyoBit25, GoldFeedbackErrors.SanyoBit25_Resolution));
        }

        /// <summary>
        /// Unlike the fixed-suffix masks, this suffix depends on ee1. If bit 0 is set, the TW19
        /// format is used, otherwise TW20, each formatted with encoderSocketNum. For example, with
        /// socket 2 and bit 0 set, the TW19 text is formatted with 2.
        /// </summary>
        public override string ResolutionSuffix
        {
            get
            {
                if (ee1BitHelper.IsBitSet(0))
                {
                    return string.Format(GoldFeedbackErrors.ResolutionSuffixTW19, encoderSocketNum);
                }
                else
                {
                    return string.Format(GoldFeedbackErrors.ResolutionSuffixTW20, encoderSocketNum);
                }
            }
        }
        
    }

    /// <summary>
    /// SSI mask with a single entry for bit 0.
    /// </summary>
    public class SSIErrorBitMask : SensorErrorBitMask
    {
        public SSIErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(0, GoldFeedbackErrors.SSIBit0, GoldFeedbackErrors.SSIBit0_Resolution));
        }
    }

    /// <summary>
    /// Single-turn Tamagawa uses only bit 5. Multi-turn uses bits 0, 1, 2 and 4 to 7, skipping bit
    /// 3, and gives bit 5 a different text from the single-turn one.
    /// </summary>
    public class TamagawaErrorBitMask : SensorErrorBitMask
    {
        public TamagawaErrorBitMask(uint ee1, int encoderSocketNum, bool isSingleTurn)
            : base(ee1, encoderSocketNum)
        {
            if (isSingleTurn)
            {
                bitMask.Add(new Tuple<int, string, string>(5, GoldFeedbackErrors.TamagawaSingleTurnBit5, GoldFeedbackErrors.TamagawaSingleTurnBit5_Resolution));
            }
            else
            {
                bitMask.Add(new Tuple<int, string, string>(0, GoldFeedbackErrors.TamagawaMultiTurnBit0, GoldFeedbackErrors.TamagawaMultiTurnBit0_Resolution));
                bitMask.Add(new Tuple<int, string, string>(1, GoldFeedbackErrors.TamagawaMultiTurnBit1, GoldFeedbackErrors.TamagawaMultiTurnBit1_Resolution));
                bitMask.Add(new Tuple<int, string, string>(2, GoldFeedbackErrors.TamagawaMultiTurnBit2, GoldFeedbackErrors.TamagawaMultiTurnBit2_Resolution));
                bitMask.Add(new Tuple<int, string, string>(4, GoldFeedbackErrors.TamagawaMultiTurnBit4, GoldFeedbackErrors.TamagawaMultiTurnBit4_Resolution));
                bitMask.Add(new Tuple<int, string, string>(5, GoldFeedbackErrors.TamagawaMultiTurnBit5, GoldFeedbackErrors.TamagawaMultiTurnBit5_Resolution));
                bitMask.Add(new Tuple<int, string, string>(6, GoldFeedbackErrors.TamagawaMultiTurnBit6, GoldFeedbackErrors.TamagawaMultiTurnBit6_Resolution));
                bitMask.Add(new Tuple<int, string, string>(7, GoldFeedbackErrors.TamagawaMultiTurnBit7, GoldFeedbackErrors.TamagawaMultiTurnBit7_Resolution));
            }
        }

        /// <summary>
        /// Fixed TW20 suffix, the same for single-turn and multi-turn encoders.
        /// </summary>
        public override string ResolutionSuffix => string.Format(GoldFeedbackErrors.ResolutionSuffixTW20, encoderSocketNum);

    }

    /// <summary>
    /// Yaskawa mask covering bits 1 to 7.
    /// </summary>
    public class YaskawaErrorBitMask : SensorErrorBitMask
    {
        public YaskawaErrorBitMask(uint ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(1, GoldFeedbackErrors.YaskawaBit1, GoldFeedbackErrors.YaskawaBit1_Resolution));
            bitMask.Add(new Tuple<int, string, string>(2, GoldFeedbackErrors.YaskawaBit2, GoldFeedbackErrors.YaskawaBit2_Resolution));
            bitMask.Add(new Tuple<int, string, string>(3, GoldFeedbackErrors.YaskawaBit3, GoldFeedbackErrors.YaskawaBit3_Resolution));
            bitMask.Add(new Tuple<int, string, string>(4, GoldFeedbackErrors.YaskawaBit4, GoldFeedbackErrors.YaskawaBit4_Resolution));
            bitMask.Add(new Tuple<int, string, string>(5, GoldFeedbackErrors.YaskawaBit5, GoldFeedbackErrors.YaskawaBit5_Resolution));
            bitMask.Add(new Tuple<int, string, string>(6, GoldFeedbackErrors.YaskawaBit6, GoldFeedbackErrors.YaskawaBit6_Resolution));
            bitMask.Add(new Tuple<int, string, string>(7, GoldFeedbackErrors.YaskawaBit7, GoldFeedbackErrors.YaskawaBit7_Resolution));
        }

        /// <summary>
        /// Same fixed TW20 suffix as the Lorvolin and Tamagawa masks.
        /// </summary>
        public override string ResolutionSuffix => string.Format(GoldFeedbackErrors.ResolutionSuffixTW20, encoderSocketNum);

    }
}
