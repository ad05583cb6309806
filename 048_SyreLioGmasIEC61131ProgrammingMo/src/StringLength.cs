/*
 * Defines StringLength, an enum of 256 members, F0 through F255. Each member's numeric value
 * equals its suffix. Each member also carries an EnumItem attribute whose text is that same
 * number. The TypeConverter attribute means TypeDescriptor-based consumers, such as property
 * grids, get EnumTypeConverter for this type rather than the default enum converter.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;

namespace SyreLio.GmasIEC61131Programming.Model
{
	

	#region Enums

    /// <summary>
    /// TypeDescriptor.GetConverter(typeof(StringLength)) resolves to EnumTypeConverter because of
    /// this attribute.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum StringLength
    {
        /// <summary>
        /// F0 has value 0, so it is also default(StringLength) and the value of an uninitialised
        /// field of this type. The first EnumItem argument is the text "0", the same digits as the
        /// value. The second argument is true here and on every other member.
        /// </summary>
        [EnumItem("0", true)]
        F0 = 0,
        /// <summary>
        /// Values run contiguously from 0 with no gaps. A cast maps an integer straight to its
        /// member: (StringLength)42 is F42, and (int)StringLength.F42 is 42.
        /// </summary>
        [EnumItem("1", true)]
        F1 = 1,
        [EnumItem("2", true)]
        F2 = 2,
        [EnumItem("3", true)]
        F3 = 3,
        [EnumItem("4", true)]
        F4 = 4,
        [EnumItem("5", true)]
        F5 = 5,
        [EnumItem("6", true)]
        F6 = 6,
        [EnumItem("7", true)]
        F7 = 7,
        [EnumItem("8", true)]
        F8 = 8,
        [EnumItem("9", true)]
        F9 = 9,
        [EnumItem("10", true)]
        F10 = 10,
        [EnumItem("11", true)]
        F11 = 11,
        [EnumItem("12", true)]
        F12 = 12,
        [EnumItem("13", true)]
        F13 = 13,
        [EnumItem("14", true)]
        F14 = 14,
        [EnumItem("15", true)]
        F15 = 15,
        [EnumItem("16", true)]
        F16 = 16,
        [EnumItem("17", true)]
        F17 = 17,
        [EnumItem("18", true)]
        F18 = 18,
        [EnumItem("19", true)]
        F19 = 19,
        /// <summary>
        /// The EnumItem text keeps matching the value across the whole range; for example, F20 is
        /// labelled "20".
        /// </summary>
        [EnumItem("20", true)]
        F20 = 20,
        [EnumItem("21", true)]
        F21 = 21,
        [EnumItem("22", true)]
        F22 = 22,
        [EnumItem("23", true)]
        F23 = 23,
        [EnumItem("24", true)]
        F24 = 24,
        [EnumItem("25", true)]
        F25 = 25,
        [EnumItem("26", true)]
        F26 = 26,
        [EnumItem("27", true)]
        F27 = 27,
        [EnumItem("28", true)]
        F28 = 28,
        [EnumItem("29", true)]
        F29 = 29,
        [EnumItem("30", true)]
        F30 = 30,
        [EnumItem("31", true)]
        F31 = 31,
        [EnumItem("32", true)]
        F32 = 32,
        [EnumItem("33", true)]
        F33 = 33,
        [EnumItem("34", true)]
        F34 = 34,
        [EnumItem("35", true)]
        F35 = 35,
        [EnumItem("36", true)]
        F36 = 36,
        [EnumItem("37", true)]
        F37 = 37,
        [EnumItem("38", true)]
        F38 = 38,
        [EnumItem("39", true)]
        F39 = 39,
        [EnumItem("40", true)]
        F40 = 40,
        [EnumItem("41", true)]
        F41 = 41,
        [EnumItem("42", true)]
        F42 = 42,
        [EnumItem("43", true)]
        F43 = 43,
        [EnumItem("44", true)]
        F44 = 44,
        [EnumItem("45", true)]
        F45 = 45,
        [EnumItem("46", true)]
        F46 = 46,
        [EnumItem("47", true)]
        F47 = 47,
        [EnumItem("48", true)]
        F48 = 48,
        [EnumItem("49", true)]
        F49 = 49,
        [EnumItem("50", true)]
        F50 = 50,
        [EnumItem("51", true)]
        F51 = 51,
        [EnumItem("52", true)]
        F52 = 52,
        [EnumItem("53", true)]
        F53 = 53,
        [EnumItem("54", true)]
        F54 = 54,
        [EnumItem("55", true)]
        F55 = 55,
        [EnumItem("56", true)]
        F56 = 56,
        [EnumItem("57", true)]
        F57 = 57,
        [EnumItem("58", true)]
        F58 = 58,
        [EnumItem("59", true)]
        F59 = 59,
        [EnumItem("60", true)]
        F60 = 60,
        [EnumItem("61", true)]
        F61 = 61,
        [EnumItem("62", true)]
        F62 = 62,
        [EnumItem("63", true)]
        F63 = 63,
        /// <summary>
        /// F64 is written out like every other member rather than as a power of two. The enum has
        /// no [Flags] attribute, so members are distinct values and are not meant to be combined.
        /// </summary>
        [EnumItem("64", true)]
        F64 = 64,
        [EnumItem("65", true)]
        F65 = 65,
        [EnumItem("66", true)]
        F66 = 66,
        [EnumItem("67", true)]
        F67 = 67,
        [EnumItem("68", true)]
        F68 = 68,
        [EnumItem("69", true)]
        F69 = 69,
        [EnumItem("70", true)]
        F70 = 70,
        [EnumItem("71", true)]
        F71 = 71,
        [EnumItem("72", true)]
        F72 = 72,
        [EnumItem("73", true)]
        F73 = 73,
        [EnumItem("74", true)]
        F74 = 74,
        [EnumItem("75", true)]
        F75 = 75,
        [EnumItem("76", true)]
        F76 = 76,
        [EnumItem("77", true)]
        F77 = 77,
        [EnumItem("78", true)]
        F78 = 78,
        [EnumItem("79", true)]
        F79 = 79,
        [EnumItem("80", true)]
        F80 = 80,
        [EnumItem("81", true)]
        F81 = 81,
        [EnumItem("82", true)]
        F82 = 82,
        [EnumItem("83", true)]
        F83 = 83,
        [EnumItem("84", true)]
        F84 = 84,
        [EnumItem("85", true)]
        F85 = 85,
        [EnumItem("86", true)]
        F86 = 86,
        [EnumItem("87", true)]
        F87 = 87,
        [EnumItem("88", true)]
        F88 = 88,
        [EnumItem("89", true)]
        F89 = 89,
        [EnumItem("90", true)]
        F90 = 90,
        [EnumItem("91", true)]
        F91 = 91,
        [EnumItem("92", true)]
        F92 = 92,
        [EnumItem("93", true)]
        F93 = 93,
        [EnumItem("94", true)]
        F94 = 94,
        [EnumItem("95", true)]
        F95 = 95,
        [EnumItem("96", true)]
        F96 = 96,
        [EnumItem("97", true)]
        F97 = 97,
        [EnumItem("98", true)]
        F98 = 98,
        [EnumItem("99", true)]
        F99 = 99,
        [EnumItem("100", true)]
        F100 = 100,
        [EnumItem("101", true)]
        F101 = 101,
        [EnumItem("102", true)]
        F102 = 102,
        [EnumItem("103", true)]
        F103 = 103,
        [EnumItem("104", true)]
        F104 = 104,
        [EnumItem("105", true)]
        F105 = 105,
        [EnumItem("106", true)]
        F106 = 106,
        [EnumItem("107", true)]
        F107 = 107,
        [EnumItem("108", true)]
        F108 = 108,
        [EnumItem("109", true)]
        F109 = 109,
        [EnumItem("110", true)]
        F110 = 110,
        [EnumItem("111", true)]
        F111 = 111,
        [EnumItem("112", true)]
        F112 = 112,
        [EnumItem("113", true)]
        F113 = 113,
        [EnumItem("114", true)]
        F114 = 114,
        [EnumItem("115", true)]
        F115 = 115,
        [EnumItem("116", true)]
        F116 = 116,
        [EnumItem("117", true)]
        F117 = 117,
        [EnumItem("118", true)]
        F118 = 118,
        [EnumItem("119", true)]
        F119 = 119,
        [EnumItem("120", true)]
        F120 = 120,
        [EnumItem("121", true)]
        F121 = 121,
        [EnumItem("122", true)]
        F122 = 122,
        [EnumItem("123", true)]
        F123 = 123,
        [EnumItem("124", true)]
        F124 = 124,
        [EnumItem("125", true)]
        F125 = 125,
        [EnumItem("126", true)]
        F126 = 126,
        [EnumItem("127", true)]
        F127 = 127,
        /// <summary>
        /// F128 is past 127. The underlying type is still the default int, so no sign or overflow
        /// issue arises at this boundary.
        /// </summary>
        [EnumItem("128", true)]
        F128 = 128,
        [EnumItem("129", true)]
        F129 = 129,
        [EnumItem("130", true)]
        F130 = 130,
        [EnumItem("131", true)]
        F131 = 131,
        [EnumItem("132", true)]
        F132 = 132,
        [EnumItem("133", true)]
        F133 = 133,
        [EnumItem("134", true)]
        F134 = 134,
        [EnumItem("135", true)]
        F135 = 135,
        [EnumItem("136", true)]
        F136 = 136,
        [EnumItem("137", true)]
        F137 = 137,
        [EnumItem("138", true)]
        F138 = 138,
        [EnumItem("139", true)]
        F139 = 139,
        [EnumItem("140", true)]
        F140 = 140,
        [EnumItem("141", true)]
        F141 = 141,
        [EnumItem("142", true)]
        F142 = 142,
        [EnumItem("143", true)]
        F143 = 143,
        [EnumItem("144", true)]
        F144 = 144,
        [EnumItem("145", true)]
        F145 = 145,
        [EnumItem("146", true)]
        F146 = 146,
        [EnumItem("147", true)]
        F147 = 147,
        [EnumItem("148", true)]
        F148 = 148,
        [EnumItem("149", true)]
        F149 = 149,
        [EnumItem("150", true)]
        F150 = 150,
        [EnumItem("151", true)]
        F151 = 151,
        [EnumItem("152", true)]
        F152 = 152,
        [EnumItem("153", true)]
        F153 = 153,
        [EnumItem("154", true)]
        F154 = 154,
        [EnumItem("155", true)]
        F155 = 155,
        [EnumItem("156", true)]
        F156 = 156,
        [EnumItem("157", true)]
        F157 = 157,
        [EnumItem("158", true)]
        F158 = 158,
        [EnumItem("159", true)]
        F159 = 159,
        [EnumItem("160", true)]
        F160 = 160,
        [EnumItem("161", true)]
        F161 = 161,
        [EnumItem("162", true)]
        F162 = 162,
        [EnumItem("163", true)]
        F163 = 163,
        [EnumItem("164", true)]
        F164 = 164,
        [EnumItem("165", true)]
        F165 = 165,
        [EnumItem("166", true)]
        F166 = 166,
        [EnumItem("167", true)]
        F167 = 167,
        [EnumItem("168", true)]
        F168 = 168,
        [EnumItem("169", true)]
        F169 = 169,
        [EnumItem("170", true)]
        F170 = 170,
        [EnumItem("171", true)]
        F171 = 171,
        [EnumItem("172", true)]
        F172 = 172,
        [EnumItem("173", true)]
        F173 = 173,
        [EnumItem("174", true)]
        F174 = 174,
        [EnumItem("175", true)]
        F175 = 175,
        [EnumItem("176", true)]
        F176 = 176,
        [EnumItem("177", true)]
        F177 = 177,
        [EnumItem("178", true)]
        F178 = 178,
        [EnumItem("179", true)]
        F179 = 179,
        [EnumItem("180", true)]
        F180 = 180,
        [EnumItem("181", true)]
        F181 = 181,
        [EnumItem("182", true)]
        F182 = 182,
        [EnumItem("183", true)]
        F183 = 183,
        [EnumItem("184", true)]
        F184 = 184,
        [EnumItem("185", true)]
        F185 = 185,
        [EnumItem("186", true)]
        F186 = 186,
        [EnumItem("187", true)]
        F187 = 187,
        [EnumItem("188", true)]
        F188 = 188,
        [EnumItem("189", true)]
        F189 = 189,
        [EnumItem("190", true)]
        F190 = 190,
        [EnumItem("191", true)]
        F191 = 191,
        [EnumItem("192", true)]
        F192 = 192,
        [EnumItem("193", true)]
        F193 = 193,
        [EnumItem("194", true)]
        F194 = 194,
        [EnumItem("195", true)]
        F195 = 195,
        [EnumItem("196", true)]
        F196 = 196,
        [EnumItem("197", true)]
        F197 = 197,
        [EnumItem("198", true)]
        F198 = 198,
        [EnumItem("199", true)]
        F199 = 199,
        /// <summary>
        /// Once the suffix reaches three digits, the label does too: F200 is labelled "200". The
        /// label text is not padded to a fixed width.
        /// </summary>
        [EnumItem("200", true)]
        F200 = 200,
        [EnumItem("201", true)]
        F201 = 201,
        [EnumItem("202", true)]
        F202 = 202,
        [EnumItem("203", true)]
        F203 = 203,
        [EnumItem("204", true)]
        F204 = 204,
        [EnumItem("205", true)]
        F205 = 205,
        [EnumItem("206", true)]
        F206 = 206,
        [EnumItem("207", true)]
        F207 = 207,
        [EnumItem("208", true)]
        F208 = 208,
        [EnumItem("209", true)]
        F209 = 209,
        [EnumItem("210", true)]
        F210 = 210,
        [EnumItem("211", true)]
        F211 = 211,
        [EnumItem("212", true)]
        F212 = 212,
        [EnumItem("213", true)]
        F213 = 213,
        [EnumItem("214", true)]
        F214 = 214,
        [EnumItem("215", true)]
        F215 = 215,
        [EnumItem("216", true)]
        F216 = 216,
        [EnumItem("217", true)]
        F217 = 217,
        [EnumItem("218", true)]
        F218 = 218,
        [EnumItem("219", true)]
        F219 = 219,
        [EnumItem("220", true)]
        F220 = 220,
        [EnumItem("221", true)]
        F221 = 221,
        [EnumItem("222", true)]
        F222 = 222,
        [EnumItem("223", true)]
        F223 = 223,
        [EnumItem("224", true)]
        F224 = 224,
        [EnumItem("225", true)]
        F225 = 225,
        [EnumItem("226", true)]
        F226 = 226,
        [EnumItem("227", true)]
        F227 = 227,
        [EnumItem("228", true)]
        F228 = 228,
        [EnumItem("229", true)]
        F229 = 229,
        [EnumItem("230", true)]
        F230 = 230,
        [EnumItem("231", true)]
        F231 = 231,
        [EnumItem("232", true)]
        F232 = 232,
        [EnumItem("233", true)]
        F233 = 233,
        [EnumItem("234", true)]
        F234 = 234,
        [EnumItem("235", true)]
        F235 = 235,
        [EnumItem("236", true)]
        F236 = 236,
        [EnumItem("237", true)]
        F237 = 237,
        [EnumItem("238", true)]
        F238 = 238,
        [EnumItem("239", true)]
        F239 = 239,
        [EnumItem("240", true)]
        F240 = 240,
        [EnumItem("241", true)]
        F241 = 241,
        [EnumItem("242", true)]
        F242 = 242,
        [EnumItem("243", true)]
        F243 = 243,
        [EnumItem("244", true)]
        F244 = 244,
        [EnumItem("245", true)]
        F245 = 245,
        [EnumItem("246", true)]
        F246 = 246,
        [EnumItem("247", true)]
        F247 = 247,
        [EnumItem("248", true)]
        F248 = 248,
        [EnumItem("249", true)]
        F249 = 249,
        /// <summary>
        /// Any member added here needs an EnumItem attribute with matching text to stay consistent
        /// with the rest of the enum.
        /// </summary>
        [EnumItem("250", true)]
        F250 = 250,
        [EnumItem("251", true)]
        F251 = 251,
        [EnumItem("252", true)]
        F252 = 252,
        [EnumItem("253", true)]
        F253 = 253,
        [EnumItem("254", true)]
        F254 = 254,
        /// <summary>
        /// F255 is the last member, and 255 is the largest value a byte can hold. Because the
        /// underlying type is int, (StringLength)256 still compiles and yields an unnamed value;
        /// Enum.IsDefined returns false for it.
        /// </summary>
        [EnumItem("255", true)]
        F255 = 255
    }

	#endregion
}
