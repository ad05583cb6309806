// Stand-in for a servo drive (a device): its memory as the upload command "UL" reads it, which is
// how the program takes the drive's personality and the flash copy of its parameters (095's
// GoldUploadWorker). At 0x010000 the table of contents (NG_TOC: start and length of each text and
// binary section, counted from the first text; erased, 0xFF, where a section is absent), from
// 0x010100 the personality's texts, each ending in a zero byte: version.h (the parameters the drive
// keeps), Vectors.ini (the signals its recorder samples) and its error texts (the eighth text,
// which the personality file names Text_10); the first binary section follows them. Each signal
// of Vectors.ini is a user's (not a developer's) signal, listed under a group. At 0x090000 the
// flash copy of the parameters, as "SV" last saved them: a 6-byte header (length in 16-bit
// words, 0x55AA, checksum) and, for each parameter of version.h in its order, a field of its type
// left empty and one holding its value, or, for an array, a field for each of its elements (0 to
// its size less one). Anything else reads as erased flash.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DriveStandIn
{
    public sealed partial class Drive
    {
        private const int TableOfContents = 0x010000, TableOfContentsLength = 0x100;
        private const int ParametersStart = 0x090000, ParametersEnd = 0x09FFFF;
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>
        /// The parameters the drive keeps as plain values, in the order of its flash copy: type,
        /// name, description and, for an array, its size.
        /// </summary>
        private static readonly string[][] UserParameters =
        {
            new[] { "int32", "AC", "Acceleration" },
            new[] { "int32", "DC", "Deceleration" },
            new[] { "int32", "SP", "Speed of a point-to-point motion" },
            new[] { "int32", "CA", "Commutation and feedback", "71" },
            new[] { "float", "CL", "Current limits", "3" },
            new[] { "int32", "SD", "Stop deceleration" },
            new[] { "int32", "UM", "Unit mode" },
            new[] { "int32", "SF", "Smoothing factor" },
            new[] { "float", "SE", "Sine excitation", "9" },
            new[] { "float", "FF", "Current feed forward", "6" },
            new[] { "int32", "RM", "Reference mode" },
            new[] { "int32", "MR", "Repetitive motion", "5" },
            new[] { "float", "SC", "Commutation search", "14" },
            new[] { "int32", "IL", "Input logic", "7" },
            new[] { "float", "ZF", "Motor data and user floats", "18" },
            new[] { "int32", "TT", "Motor and brake settings", "7" },
            new[] { "int32", "VL", "Low limits", "4" },
            new[] { "int32", "VH", "High limits", "4" },
            new[] { "int32", "XM", "Modulo range", "3" },
            new[] { "int32", "ZI", "User units", "25" },
            new[] { "float", "MC", "Maximum current" },
            new[] { "int32", "OP", "Output port" },
        };

        /// <summary>
        /// The ranges of the parameters whose writes the drive checks (a value outside is refused):
        /// its accelerations and decelerations.
        /// </summary>
        private static readonly Dictionary<string, double[]> Limits = new Dictionary<string, double[]>
        {
            { "AC", new[] { 0, 1e9 } }, { "DC", new[] { 0, 1e9 } }, { "SD", new[] { 0, 1e9 } },
        };

        /// <summary>The signals the recorder samples (see Sample), by number.</summary>
        private static readonly Dictionary<int, string> RecorderSignals = new Dictionary<int, string>
        {
            { 1, "Position" }, { 4, "Velocity" }, { CurrentCommandSignal, "Current command" }, { ActiveCurrentSignal, "Active current" },
            { FieldAngleSignal, "Field angle" }, { HallsSignal, "Digital halls" }, { SinSignal, "Encoder sine" }, { CosSignal, "Encoder cosine" },
        };

        /// <summary>The group a recorder signal is listed under (Vectors.ini: index, type, size, name, user, group).</summary>
        private static string SignalGroup(int signal)
        {
            return signal <= 4 ? "Motion" : SampleType(signal) == 1 ? "Current" : "Feedback";
        }

        private static readonly Dictionary<int, string> ErrorTexts = new Dictionary<int, string>
        {
            { UnknownCommand, "Unknown command" }, { MotorMustBeOn, "Motor must be on" },
            { NoProgram, "No program" }, { NoRecording, "No recording" }, { OutOfRange, "Out of range" },
        };

        private static byte[] _personalityFlash;

        /// <summary>
        /// "UL=n": (n >> 20) &amp; 0xFF bytes of memory from address n &amp; 0xFFFFF, after a 2-byte
        /// count, padded to whole 16-bit words, each word with its bytes swapped, as hex digits.
        /// </summary>
        private string Upload(int request)
        {
            int address = request & 0xFFFFF, size = (request >> 20) & 0xFF;
            byte[] parameters = address >= ParametersStart && address <= ParametersEnd ? ParametersFlash() : null;
            var bytes = new List<byte> { (byte)size, (byte)(size >> 8) };
            for (int k = 0; k < size + size % 2; k++)
                bytes.Add(parameters != null ? At(parameters, address + k - ParametersStart) : At(PersonalityFlash(), address + k - TableOfContents));
            var text = new StringBuilder();
            for (int k = 0; k < bytes.Count; k += 2)
                text.Append(bytes[k + 1].ToString("X2", Invariant)).Append(bytes[k].ToString("X2", Invariant));
            return text.ToString();
        }

        private static byte At(byte[] memory, int offset)
        {
            return offset >= 0 && offset < memory.Length ? memory[offset] : (byte)0xFF;
        }

        /// <summary>The table of contents followed by the personality's texts.</summary>
        private static byte[] PersonalityFlash()
        {
            if (_personalityFlash != null)
                return _personalityFlash;
            var versionH = new StringBuilder("struct CUserParameters\n{\n");
            foreach (var parameter in UserParameters)
            {
                string value;
                versionH.AppendFormat("{0} {1}{2}; // Code={1}, Help={3}, Group=User parameters, Edit=Yes, View=Yes{4}\n", parameter[0], parameter[1],
                    parameter.Length > 3 ? "[" + parameter[3] + "]" : string.Empty, parameter[2],
                    Defaults.TryGetValue(parameter[1], out value) ? ", Default=" + value : string.Empty);
            }
            versionH.Append("};\n");
            var texts = new Dictionary<int, string>
            {
                { 1, versionH.ToString() },
                { 6, string.Join("\n", RecorderSignals.Select(s => "{" + s.Key + "," + SampleType(s.Key) + ",4," + s.Value + ",User," + SignalGroup(s.Key) + "}")) },
                { 8, string.Join("\n", ErrorTexts.Select(e => e.Key + ", " + e.Value)) },
            };

            var toc = new List<byte>();
            var data = new List<byte>();
            for (int section = 1; section <= 15; section++)
            {
                string text;
                if (!texts.TryGetValue(section, out text))
                {
                    toc.AddRange(BitConverter.GetBytes(uint.MaxValue));
                    toc.AddRange(BitConverter.GetBytes(ushort.MaxValue));
                    continue;
                }
                toc.AddRange(BitConverter.GetBytes((uint)data.Count));
                toc.AddRange(BitConverter.GetBytes((ushort)text.Length));
                data.AddRange(Latin1.GetBytes(text));
                data.Add(0);
            }
            // The first binary section (empty) starts where the texts end; the others are absent.
            toc.AddRange(BitConverter.GetBytes((uint)data.Count));
            toc.AddRange(BitConverter.GetBytes((ushort)0));
            for (int section = 2; section <= 10; section++)
            {
                toc.AddRange(BitConverter.GetBytes(uint.MaxValue));
                toc.AddRange(BitConverter.GetBytes(ushort.MaxValue));
            }
            while (toc.Count < TableOfContentsLength)
                toc.Add(0xFF);
            _personalityFlash = toc.Concat(data).ToArray();
            return _personalityFlash;
        }

        /// <summary>The flash copy of the parameters with its header.</summary>
        private byte[] ParametersFlash()
        {
            var data = new List<byte>();
            foreach (var parameter in UserParameters)
            {
                if (parameter.Length > 3)
                {
                    for (int element = 0; element < int.Parse(parameter[3], Invariant); element++)
                        data.AddRange(SavedField(parameter[0], parameter[1] + "[" + element + "]"));
                    continue;
                }
                data.AddRange(new byte[4]);
                data.AddRange(SavedField(parameter[0], parameter[1]));
            }
            ushort sum = 0;
            for (int k = 0; k < data.Count; k += 2)
                sum += (ushort)(data[k] | data[k + 1] << 8);
            var header = new List<byte>();
            header.AddRange(BitConverter.GetBytes((ushort)(data.Count / 2)));
            header.AddRange(BitConverter.GetBytes((ushort)0x55AA));
            header.AddRange(BitConverter.GetBytes((ushort)(~sum + 1)));
            return header.Concat(data).ToArray();
        }

        /// <summary>The saved value of a parameter (or its default, or 0) as a field of its type.</summary>
        private byte[] SavedField(string type, string key)
        {
            string value;
            if (_saved == null || !_saved.TryGetValue(key, out value))
                value = Defaults.TryGetValue(key, out value) ? value : "0";
            return type == "float" ? BitConverter.GetBytes((float)Number(value)) : BitConverter.GetBytes((int)Number(value));
        }
    }
}
