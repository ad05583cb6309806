using System.Collections;

namespace DraleLix.Drive.EASComponents.ProductInfo
{
    /// <summary>
    /// What a drive reports about itself in its product word (WS[30]).
    /// </summary>
    public interface IDriveProductInfo
    {
        DriveHardwareType HardwareType { get; }
        uint WS30 { get; }
        string Name { get; }
        string Version { get; set; }
        bool BootMode { get; set; }
        bool[] Inputs { get; }
        bool[] Outputs { get; }
        bool PhaseMeasure { get; }
        bool IsSupportRs232PalDownload { get; }
    }

    public enum ProductInfoLoadErrors
    {
        None,
        OK = None,
        ConnectionError,
        BadRespons = ConnectionError,
        DriveInBootMode,
        Timeout = DriveInBootMode,
        CriticalProblem,
        Error = CriticalProblem
    }

    /// <summary>
    /// The product word, decoded. Layout: bits 28-31 product family (1 Gold, 2 SimplIQ,
    /// 3 PlatDrive, 4 Gold GCON), bits 24-27 feedback type, bit 23 phase measurement, bit 22 PAL
    /// download over RS232, bit 21 normal (not high) resolution, bits 16-19 number of digital
    /// outputs, bits 8-15 number of digital inputs. Every input and output below those counts is
    /// present.
    /// </summary>
    public class GallerexProductInfo : IDriveProductInfo
    {
        public const int MaxDigitalIo = 16;

        public GallerexProductInfo()
        {
            Inputs = new bool[MaxDigitalIo];
            Outputs = new bool[MaxDigitalIo];
            Name = string.Empty;
        }

        public DriveHardwareType HardwareType { get; set; }

        public uint WS30 { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public bool BootMode { get; set; }

        public bool[] Inputs { get; set; }

        public bool[] Outputs { get; set; }

        public bool PhaseMeasure { get; set; }

        public bool IsSupportRs232PalDownload { get; set; }

        /// <summary>
        /// Decodes a product word into the product info class of its family.
        /// </summary>
        public static void ParseProductInfo(uint wsd, out GallerexProductInfo info)
        {
            if (FamilyOf(wsd) == DriveHardwareType.SimplIQ)
            {
                info = new SimpliqProductInfo();
                FillProductInfoSimpleIQ(wsd, ref info);
            }
            else
            {
                info = new GoldProductInfo();
                FillProductInfoNG(wsd, ref info);
            }
        }

        /// <summary>
        /// Fills the info of a new-generation (Gold family) drive from its product word.
        /// </summary>
        public static void FillProductInfoNG(uint wsd, ref GallerexProductInfo info)
        {
            FillCommon(wsd, info);
            var gold = info as GoldProductInfo;
            if (gold != null)
                gold.FeedbackType = (GoldFeedbackType)((wsd >> 24) & 0xF);
        }

        /// <summary>
        /// Fills the info of a SimplIQ drive from its product word.
        /// </summary>
        public static void FillProductInfoSimpleIQ(uint wsd, ref GallerexProductInfo info)
        {
            FillCommon(wsd, info);
            info.HardwareType = DriveHardwareType.SimplIQ;
            info.Name = NameOf(DriveHardwareType.SimplIQ);
            var simpliq = info as SimpliqProductInfo;
            if (simpliq != null)
                simpliq.FeedbackType = (SimpliqFeedbackType)((wsd >> 24) & 0xF);
        }

        private static void FillCommon(uint wsd, GallerexProductInfo info)
        {
            info.WS30 = wsd;
            info.HardwareType = FamilyOf(wsd);
            info.Name = NameOf(info.HardwareType);
            info.PhaseMeasure = (wsd & 0x00800000) != 0;
            info.IsSupportRs232PalDownload = (wsd & 0x00400000) != 0;
            int outputs = (int)((wsd >> 16) & 0xF);
            int inputs = (int)((wsd >> 8) & 0xFF);
            info.Inputs = new bool[MaxDigitalIo];
            info.Outputs = new bool[MaxDigitalIo];
            for (int i = 0; i < MaxDigitalIo; i++)
            {
                info.Inputs[i] = i < inputs;
                info.Outputs[i] = i < outputs;
            }
        }

        private static DriveHardwareType FamilyOf(uint wsd)
        {
            switch ((wsd >> 28) & 0xF)
            {
                case 1:
                    return DriveHardwareType.Gold;
                case 2:
                    return DriveHardwareType.SimplIQ;
                case 3:
                    return DriveHardwareType.PlatDrive;
                case 4:
                    return DriveHardwareType.NG_IQ_GCON;
                default:
                    return DriveHardwareType.Unknown;
            }
        }

        private static string NameOf(DriveHardwareType type)
        {
            switch (type)
            {
                case DriveHardwareType.Gold:
                    return "Gold";
                case DriveHardwareType.SimplIQ:
                    return "SimplIQ";
                case DriveHardwareType.PlatDrive:
                    return "PlatDrive";
                case DriveHardwareType.NG_IQ_GCON:
                    return "GCON";
                default:
                    return "Unknown";
            }
        }

        public override string ToString()
        {
            return string.Format("{0} (WS[30]=0x{1:X8})", Name, WS30);
        }
    }

    public enum GoldFeedbackType
    {
        Incremental,
        Resolver,
        AnalogSinCos
    }

    public enum SimpliqFeedbackType
    {
        Incremental,
        Resolver,
        AnalogSinCos
    }
}
