namespace SyreLio.Core.Base.Strings
{
    /// <summary>
    /// Names of drive parameters, grouped by what they set. FullName is the name with its index as
    /// the drive spells it; Command and Value are the parameter's name and index apart.
    /// </summary>
    public static class ParameterNaming
    {
        public static class FeedbackParams
        {
            public static class CA_18 { public const string Command = "CA"; public const int Value = 18; public const string FullName = "CA[18]"; }
            public static class CA_19 { public const string Command = "CA"; public const int Value = 19; public const string FullName = "CA[19]"; }
            public static class CA_28 { public const string Command = "CA"; public const int Value = 28; public const string FullName = "CA[28]"; }
            public static class CA_40 { public const string Command = "CA"; public const int Value = 40; public const string FullName = "CA[40]"; }
            public static class CA_45 { public const string Command = "CA"; public const int Value = 45; public const string FullName = "CA[45]"; }
            public static class CA_46 { public const string Command = "CA"; public const int Value = 46; public const string FullName = "CA[46]"; }
            public static class CA_47 { public const string Command = "CA"; public const int Value = 47; public const string FullName = "CA[47]"; }
            public static class CA_110 { public const string Command = "CA"; public const int Value = 110; public const string FullName = "CA[110]"; }
            public static class FF3 { public const string Command = "FF"; public const int Value = 3; public const string FullName = "FF[3]"; }
            public static class GS_2 { public const string Command = "GS"; public const int Value = 2; public const string FullName = "GS[2]"; }
            public static class TT_3 { public const string Command = "TT"; public const int Value = 3; public const string FullName = "TT[3]"; }
        }

        public static class DriveParams
        {
            public static class TS { public const string Command = "TS"; public const string FullName = "TS"; }
            public static class ZF_3 { public const string Command = "ZF"; public const int Value = 3; public const string FullName = "ZF[3]"; }
            public static class ZF_4 { public const string Command = "ZF"; public const int Value = 4; public const string FullName = "ZF[4]"; }
        }

        public static class CurrentLimitParams
        {
            public static class MC { public const string Command = "MC"; public const string FullName = "MC"; }
        }

        public static class EncoderAlignment
        {
            public static class EA_1 { public const string Command = "EA"; public const int Value = 1; public const string FullName = "EA[1]"; }
        }

        public static class MiscParams
        {
            public static class TT_6 { public const string Command = "TT"; public const int Value = 6; public const string FullName = "TT[6]"; }
        }
    }
}
