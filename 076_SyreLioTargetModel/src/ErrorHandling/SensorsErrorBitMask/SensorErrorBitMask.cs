/*
 * Turns a 32-bit sensor error word into readable error and resolution text. The base class holds a
 * list of entries (bit number, error text, resolution text) that subclasses fill in their
 * constructors. GetError joins the error texts of set bits with commas behind a lead-in phrase,
 * and GetResolution puts their resolutions one per line and appends ResolutionSuffix when a
 * subclass supplies one. EnDat22ErrorBitMask maps bits 16 to 31. The Lorvolin subclass instead
 * reads the low four bits as one value and returns a single text.
 */
using System;
using System.Collections.Generic;
using SyreLio.Target.Model.Properties;
using SyreLio.Core.Base.Utils;

namespace SyreLio.Target.Model.ErrorHandling.SensorsErrorBitMask
{
    /// <summary>
    /// The word is fixed at construction; output depends only on it and on bitMask, whose entry
    /// order sets the order of the text.
    /// </summary>
    public class SensorErrorBitMask
    {
        protected UInt32 ee1Val;
        protected BitHelper32 ee1BitHelper;
        /// <summary>
        /// Item1 is the bit number, Item2 the error text, Item3 the resolution; the list is empty
        /// in the base class, so a bare base instance reports no error.
        /// </summary>
        protected List<Tuple<int, string, string>> bitMask;
        protected int encoderSocketNum;

        public SensorErrorBitMask(UInt32 ee1, int encoderSocketNum)
        {
            ee1Val = ee1;
            ee1BitHelper = new BitHelper32(ee1);
            this.encoderSocketNum = encoderSocketNum;
            bitMask = new List<Tuple<int, string, string>>();
        }

        /// <param name="isError">is false means that no error was found, even if we returned a string (it can be the empty string).</param>
        virtual public string GetError(out bool isError)
        {
            // Overwritten below; isError ends up false exactly when no listed bit is set.
            isError = true;
            string strError = String.Empty;
            foreach (Tuple<int, string, string> bit in bitMask)
            {
                // For example, with bits 16 and 18 set, EnDat22 yields the lead-in followed by the
                // bit-16 text, a comma and the bit-18 text.
                if (ee1BitHelper.IsBitSet(bit.Item1))
                {
                    if (strError != String.Empty)
                        strError += ", ";

                    strError += bit.Item2;
                }
            }

            if (strError != String.Empty)
                strError = GoldFeedbackErrors.TheFollowingErrorsOccurred + " " + strError;

            isError = strError != String.Empty;
            return strError;
        }

        virtual public string GetResolution()
        {
            string strResolution = String.Empty;
            foreach (Tuple<int, string, string> bit in bitMask)
            {
                if (ee1BitHelper.IsBitSet(bit.Item1))
                {
                    if (strResolution != String.Empty)
                        strResolution += Environment.NewLine;

                    strResolution += bit.Item3;
                }
            }
            
            // The suffix is appended even when no bit is set, giving a leading newline before it.
            if (ResolutionSuffix != null)
                strResolution = strResolution + Environment.NewLine + ResolutionSuffix;

            return strResolution;
        }


        /// <summary>
        /// Null in the base class means no suffix.
        /// </summary>
        virtual public string ResolutionSuffix
        {
            get { return null; }
        }
    }


    /// <summary>
    /// Only bits 16 to 31 are listed, so set bits in the low 16 bits add no text.
    /// </summary>
    public class EnDat22ErrorBitMask : SensorErrorBitMask
    {
        public EnDat22ErrorBitMask(UInt32 ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(16, GoldFeedbackErrors.EnDat22Bit16,
                GoldFeedbackErrors.EnDat22Bit16_Resolution));
            bitMask.Add(new Tuple<int, string, string>(17, GoldFeedbackErrors.EnDat22Bit17,
                GoldFeedbackErrors.EnDat22Bit17_Resolution));
            bitMask.Add(new Tuple<int, string, string>(18, GoldFeedbackErrors.EnDat22Bit18,
                GoldFeedbackErrors.EnDat22Bit18_Resolution));
            bitMask.Add(new Tuple<int, string, string>(19, GoldFeedbackErrors.EnDat22Bit19,
                GoldFeedbackErrors.EnDat22Bit19_Resolution));
            bitMask.Add(new Tuple<int, string, string>(20, GoldFeedbackErrors.EnDat22Bit20,
                GoldFeedbackErrors.EnDat22Bit20_Resolution));
            bitMask.Add(new Tuple<int, string, string>(21, GoldFeedbackErrors.EnDat22Bit21,
                GoldFeedbackErrors.EnDat22Bit21_Resolution));
            bitMask.Add(new Tuple<int, string, string>(22, GoldFeedbackErrors.EnDat22Bit22,
                GoldFeedbackErrors.EnDat22Bit22_Resolution));
            bitMask.Add(new Tuple<int, string, string>(23, GoldFeedbackErrors.EnDat22Bit23,
                GoldFeedbackErrors.EnDat22Bit23_Resolution));
            bitMask.Add(new Tuple<int, string, string>(24, GoldFeedbackErrors.EnDat22Bit24,
                GoldFeedbackErrors.EnDat22Bit24_Resolution));
            bitMask.Add(new Tuple<int, string, string>(25, GoldFeedbackErrors.EnDat22Bit25,
                GoldFeedbackErrors.EnDat22Bit25_Resolution));
            bitMask.Add(new Tuple<int, string, string>(26, GoldFeedbackErrors.EnDat22Bit26,
                GoldFeedbackErrors.EnDat22Bit26_Resolution));
            bitMask.Add(new Tuple<int, string, string>(27, GoldFeedbackErrors.EnDat22Bit27,
                GoldFeedbackErrors.EnDat22Bit27_Resolution));
            bitMask.Add(new Tuple<int, string, string>(28, GoldFeedbackErrors.EnDat22Bit28,
                GoldFeedbackErrors.EnDat22Bit28_Resolution));
            bitMask.Add(new Tuple<int, string, string>(29, GoldFeedbackErrors.EnDat22Bit29,
                GoldFeedbackErrors.EnDat22Bit29_Resolution));
            bitMask.Add(new Tuple<int, string, string>(30, GoldFeedbackErrors.EnDat22Bit30,
                GoldFeedbackErrors.EnDat22Bit30_Resolution));
            bitMask.Add(new Tuple<int, string, string>(31, GoldFeedbackErrors.EnDat22Bit31,
                GoldFeedbackErrors.EnDat22Bit31_Resolution));
        }

        override public string ResolutionSuffix
        {
            get
            {
                // The suffix is a format string filled with the encoder socket number.
                return string.Format(GoldFeedbackErrors.ResolutionSuffixTW20, encoderSocketNum);
            }
        }
    }

    /// <summary>
    /// The overrides below decide by the whole value of the low four bits rather than by these list
    /// entries.
    /// </summary>
    public class LorvolinIncrementalErrorBitMask : SensorErrorBitMask
    {
        public LorvolinIncrementalErrorBitMask(UInt32 ee1, int encoderSocketNum)
            : base(ee1, encoderSocketNum)
        {
            bitMask.Add(new Tuple<int, string, string>(8, GoldFeedbackErrors.LorvolinIncrementalErrorVal1,
                GoldFeedbackErrors.LorvolinIncrementaVal1_Resolution));
            bitMask.Add(new Tuple<int, string, string>(4, GoldFeedbackErrors.LorvolinIncrementalErrorVal2,
                GoldFeedbackErrors.LorvolinIncrementaVal2_Resolution));
            bitMask.Add(new Tuple<int, string, string>(12, GoldFeedbackErrors.LorvolinIncrementalErrorVal3,
                GoldFeedbackErrors.LorvolinIncrementaVal3_Resolution));
            bitMask.Add(new Tuple<int, string, string>(2, GoldFeedbackErrors.LorvolinIncrementalErrorVal4,
                GoldFeedbackErrors.LorvolinIncrementaVal4_Resolution));
            bitMask.Add(new Tuple<int, string, string>(10, GoldFeedbackErrors.LorvolinIncrementalErrorVal5,
                GoldFeedbackErrors.LorvolinIncrementaVal5_Resolution));
        }

        override public string GetError(out bool isError)
        {
            // Masks to the low nibble, e.g. 0x1C gives 12 and the third text, while 0x0E gives 14,
            // which matches no case.
            UInt32 ee1SVal = ee1Val & 0x0F;

            switch (ee1SVal)
            {
                // 12 has bits 8 and 4 set but maps to its own text, not to both of theirs.
                case 8:
                    isError = true;
                    return GoldFeedbackErrors.LorvolinIncrementalErrorVal1;
                case 4:
                    isError = true;
                    return GoldFeedbackErrors.LorvolinIncrementalErrorVal2;
                case 12:
                    isError = true;
                    return GoldFeedbackErrors.LorvolinIncrementalErrorVal3;
                case 2:
                    isError = true;
                    return GoldFeedbackErrors.LorvolinIncrementalErrorVal4;
                case 10:
                    isError = true;
                    return GoldFeedbackErrors.LorvolinIncrementalErrorVal5;
                default:
                    // Unlike the base class, an unmatched value returns null, not an empty string.
                    isError = false;
                    return null;
            }
        }

        /// <summary>
        /// Same low-nibble match as GetError; no ResolutionSuffix is appended here, and unmatched
        /// values return null.
        /// </summary>
        override public string GetResolution()
        {
            UInt32 ee1SVal = ee1Val & 0x0F;

            switch (ee1SVal)
            {
                case 8:
                    return GoldFeedbackErrors.LorvolinIncrementaVal1_Resolution;
                case 4:
                    return GoldFeedbackErrors.LorvolinIncrementaVal2_Resolution;
                case 12:
                    return GoldFeedbackErrors.LorvolinIncrementaVal3_Resolution;
                case 2:
                    return GoldFeedbackErrors.LorvolinIncrementaVal4_Resolution;
                case 10:
                    return GoldFeedbackErrors.LorvolinIncrementaVal5_Resolution;
                default:
                    return null;
            }
        }

        override public string ResolutionSuffix
        {
            get
            {
                return string.Format(GoldFeedbackErrors.ResolutionSuffixTW20, encoderSocketNum);
            }
        }
    }
}
