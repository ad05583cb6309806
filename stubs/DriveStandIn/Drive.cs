// Stand-in for a servo drive (a device, which is not rebuilt): the drive's state and its answers in
// the text command language as parts 011 and 095 send and parse it. A command is "XX" (read or
// execute), "XX=value" (write), "XX[n]" / "XX[n]=value" (array element); the answer is the echo,
// a carriage return, the value and ';' -- or the echo, one byte holding the error code and "?;"
// when refused ("EC" then reads that code). Only the commands the program's callers send are
// known. What the jobs read back is computed from what the drive was told: the position moves
// towards its target at SP counts/s after "BG" (no ramps), the status register follows "MO", the
// recorder samples the signals it is told to (the motor's current and feedback in DriveMotor.cs) from the trigger it is given, a program downloaded after "DL" can be run ("XQ"), halted
// and killed, and the output-compare tables GV and GW are the arrays their table select names
// (NT, the cogging table, among them). The auxiliary position PY reads as the position: the
// stand-in's load follows its motor. The error codes are the stand-in's own.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace DriveStandIn
{
    public sealed partial class Drive
    {
        public const int UnknownCommand = 1;
        public const int MotorMustBeOn = 2;
        public const int NoProgram = 3;
        public const int NoRecording = 4;
        public const int OutOfRange = 5;

        /// <summary>The commands the program sends to a drive.</summary>
        private static readonly HashSet<string> Known = new HashSet<string>((
            "AA AC BG BH BU BZ CA CC CL CP CW DC DF DL DV EC EE EI EM ER ET FF FP FS FT GO GS GV GW HM HP HT ID IL IP JV KG KI " +
            "KL KP KR KV LD LP LS MC MF MO MR MS NF NT OB OC OL OP OV PA PB PC PE PL PO PR PS PU PX PY RA RC RG RH RL RM RP RR RS RV SD " +
            "SE SF SN SP SR ST SV SW TC TS TT TW UI UL UM VH VL VP VR VU VX WI WS XA XM XP XQ ZF ZI ZX").Split(' '));

        /// <summary>The tables an output compare's virtual array (GV, GW) can stand for, by its table select value.</summary>
        private static readonly string[] CompareTables = { null, "ZX", "NT", "ET", "UI", "BH" };

        /// <summary>
        /// Values a drive holds before anything is written: a Gold product word, a current version
        /// (the newest the program compares with), 50 us sample time, a maximum current of 20 A.
        /// </summary>
        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { "WS[30]", "268698624" }, { "AA[1]", "A" }, { "VR", "Gold 1.1.12.0" }, { "TS", "50" }, { "UM", "5" },
            { "SP", "10000" }, { "RG", "1" }, { "RL", "1000" }, { "MC", "20" },
        };

        private const ushort ProgramDownload = 6;
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private readonly object _sync = new object();
        private Dictionary<string, string> _values = new Dictionary<string, string>();
        private Dictionary<string, string> _saved;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly List<Segment> _path = new List<Segment> { new Segment() };
        private bool _motorOn;
        private int _lastError;
        private string _motionMode = "PA";
        private double _recordStart = -1, _recordStep, _armedAt = -1;
        private int _recordLength, _recordValue;
        private byte[] _program;
        private int _programStatus;
        private List<byte> _download;
        private long _downloadLength = -1;
        private ushort _downloadType;

        public Drive(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; private set; }

        /// <summary>True between "DL" and the last packet of a binary download.</summary>
        public bool Downloading { get { return _download != null; } }

        /// <summary>The whole answer to one text command (without its carriage return).</summary>
        public string Answer(string command)
        {
            lock (_sync)
            {
                try
                {
                    return command + "\r" + Execute(command) + ";";
                }
                catch (Refusal refusal)
                {
                    _lastError = refusal.Code;
                    return command + "\r" + (char)refusal.Code + "?;";
                }
            }
        }

        /// <summary>
        /// One packet of a binary download: the 24-byte header first (file length at 8, download
        /// type at 18), then data packets (number, size, data, checksum, 0x1234); number 0xFFFF ends it.
        /// </summary>
        public string AnswerPacket(byte[] packet)
        {
            lock (_sync)
            {
                if (_downloadLength < 0)
                {
                    _downloadLength = BitConverter.ToUInt32(packet, 8);
                    _downloadType = BitConverter.ToUInt16(packet, 18);
                    return "ACK_DATA;";
                }
                int size = BitConverter.ToUInt16(packet, 2);
                _download.AddRange(packet.Skip(4).Take(size - 8));
                if (BitConverter.ToUInt16(packet, 0) != 0xFFFF)
                    return "ACK_DATA;";
                if (_downloadType == ProgramDownload)
                {
                    _program = _download.Take((int)_downloadLength).ToArray();
                    _programStatus = 0;
                }
                _download = null;
                _downloadLength = -1;
                return "ACK_CMPL;";
            }
        }

        private string Execute(string command)
        {
            if (command.StartsWith("DB##", StringComparison.OrdinalIgnoreCase))
                return Debug(command.Substring(2));
            if (command.Length < 2 || !char.IsLetter(command[0]) || !char.IsLetter(command[1]))
                throw new Refusal(UnknownCommand);
            string name = command.Substring(0, 2).ToUpperInvariant();
            string rest = command.Substring(2);
            if (!Known.Contains(name) && !MotorCommands.Contains(name))
                throw new Refusal(UnknownCommand);
            CheckTrigger(_clock.Elapsed.TotalSeconds);
            if (name == "XQ")
                return Run(rest);

            string key = name;
            if (rest.StartsWith("[", StringComparison.Ordinal))
            {
                int close = rest.IndexOf(']');
                int index;
                if (close < 2 || !int.TryParse(rest.Substring(1, close - 1), NumberStyles.None, Invariant, out index))
                    throw new Refusal(UnknownCommand);
                key = name + "[" + index + "]";
                rest = rest.Substring(close + 1);
                if (name == "OB")
                    return Output(index, rest);
                if (name == "GV" || name == "GW")
                    key = VirtualArrayElement(name, index, key);
            }
            if (rest.Length == 0)
                return Read(key, _clock.Elapsed.TotalSeconds);
            if (rest[0] != '=')
                throw new Refusal(UnknownCommand);
            return Write(key, rest.Substring(1).Trim(), _clock.Elapsed.TotalSeconds);
        }

        private string Read(string key, double now)
        {
            switch (key)
            {
                case "MO":
                    return _motorOn ? "1" : "0";
                case "PX":
                case "PU":
                case "PY":
                    return Whole(Position(now));
                case "VX":
                case "VU":
                    return Whole(Velocity(now));
                case "IQ":
                    return ActiveCurrent(now).ToString(Invariant);
                case "SR":
                    return StatusRegister(now).ToString(Invariant);
                // The status word: bit 4 motor on, bit 14 moving; the motion status: 3 motor off, 2 moving, 0 at rest.
                case "SW":
                    return ((_motorOn ? 1 << 4 : 0) | (Velocity(now) != 0 ? 1 << 14 : 0)).ToString(Invariant);
                case "OV[2]":
                    return OperationMode().ToString(Invariant);
                case "MS":
                    return !_motorOn ? "3" : Velocity(now) != 0 ? "2" : "0";
                case "EC":
                    return _lastError.ToString(Invariant);
                case "PS":
                    return (_program == null ? -2 : _programStatus).ToString(Invariant);
                case "RR":
                    return Recording(now) ? _recordValue.ToString(Invariant) : "0";
                case "BG":
                    Begin(now);
                    return string.Empty;
                case "ST":
                    Move(now, 0, null);
                    return string.Empty;
                case "SV":
                    _saved = new Dictionary<string, string>(_values);
                    return string.Empty;
                case "LD":
                    _values = _saved == null ? new Dictionary<string, string>() : new Dictionary<string, string>(_saved);
                    return string.Empty;
                case "RS":
                    Move(now, 0, null);
                    _motorOn = false;
                    _programStatus = 0;
                    // Its factory values: those it holds before anything is written.
                    _values = new Dictionary<string, string>();
                    return string.Empty;
                case "HP":
                    if (_programStatus == 1)
                        _programStatus = 4;
                    return string.Empty;
                case "KL":
                case "KL[2]":
                    _programStatus = 0;
                    return string.Empty;
                case "CP":
                    _program = null;
                    _programStatus = 0;
                    return string.Empty;
                case "DL":
                    _download = new List<byte>();
                    _downloadLength = -1;
                    return string.Empty;
                case "SN[4]":
                    return SerialNumber;
            }
            string value;
            if (_values.TryGetValue(key, out value) || Defaults.TryGetValue(key, out value))
                return value;
            return "0";
        }

        private string Write(string key, string value, double now)
        {
            switch (key)
            {
                case "MO":
                    if (value == "0")
                    {
                        Move(now, 0, null);
                        _motorOn = false;
                    }
                    else
                    {
                        _motorOn = true;
                    }
                    return string.Empty;
                case "PX":
                    {
                        double position = Position(now), velocity = Velocity(now);
                        double shift = Number(value) - position;
                        Segment current = At(now);
                        _path.Add(new Segment { T0 = now, P0 = position + shift, V = velocity, Target = current.Target + shift });
                        return string.Empty;
                    }
                case "PA":
                case "PR":
                case "JV":
                    _motionMode = key;
                    break;
                case "RR":
                    _recordValue = (int)Number(value);
                    _recordStart = _recordValue > 0 ? now : -1;
                    _recordLength = (int)Value("RL");
                    _recordStep = Value("TS") * Math.Max(1, Value("RG")) / 1e6;
                    Arm(now);
                    break;
                case "BH":
                    return RecordedSamples((int)Number(value));
                case "UL":
                    return Upload((int)Number(value));
                case "TC":
                    TorqueCommand(now, Number(value));
                    break;
            }
            double[] limits;
            if (Limits.TryGetValue(key, out limits) && (Number(value) < limits[0] || Number(value) > limits[1]))
                throw new Refusal(OutOfRange);
            _values[key] = value;
            return string.Empty;
        }

        /// <summary>"OB[n]": output n, bit n-1 of its outputs "OP"; "OB[n]=v" sets or clears that bit.</summary>
        private string Output(int index, string rest)
        {
            int outputs = (int)Value("OP"), bit = 1 << (index - 1);
            if (rest.Length == 0)
                return (outputs & bit) != 0 ? "1" : "0";
            if (rest[0] != '=')
                throw new Refusal(UnknownCommand);
            _values["OP"] = (Number(rest.Substring(1)) != 0 ? outputs | bit : outputs & ~bit).ToString(Invariant);
            return string.Empty;
        }

        /// <summary>
        /// "GV[n]" and "GW[n]", the tables of output compare 1 and 2, are element n of the table
        /// that OC[7] and OC[27] select (1 ZX, 2 NT, 3 ET, 4 UI, 5 BH); with none selected they are
        /// arrays of their own.
        /// </summary>
        private string VirtualArrayElement(string name, int index, string key)
        {
            int table = (int)Value(name == "GV" ? "OC[7]" : "OC[27]");
            return table > 0 && table < CompareTables.Length ? CompareTables[table] + "[" + index + "]" : key;
        }

        /// <summary>"XQ" (or "XQ##label"): runs the downloaded program (from the label's line, DriveDebugger.cs).</summary>
        private string Run(string label)
        {
            if (_program == null)
                throw new Refusal(NoProgram);
            _programStatus = 1;
            Start(label);
            return string.Empty;
        }

        #region Motion

        /// <summary>From T0 the position goes from P0 at V counts/s, up to Target when there is one.</summary>
        private sealed class Segment
        {
            public double T0, P0, V;
            public double? Target;
        }

        private Segment At(double t)
        {
            return _path.LastOrDefault(s => s.T0 <= t) ?? _path[0];
        }

        private double Position(double t)
        {
            Segment s = At(t);
            double p = s.P0 + s.V * (t - s.T0);
            if (s.Target.HasValue && (s.V > 0 ? p > s.Target.Value : p < s.Target.Value))
                p = s.Target.Value;
            return p;
        }

        private double Velocity(double t)
        {
            Segment s = At(t);
            return s.Target.HasValue && Position(t) == s.Target.Value ? 0 : s.V;
        }

        private void Move(double now, double velocity, double? target)
        {
            _path.Add(new Segment { T0 = now, P0 = Position(now), V = velocity, Target = target });
            if (_path.Count > 1000)
                _path.RemoveAt(0);
        }

        /// <summary>"BG": jogs at JV, or moves to PA (absolute) or by PR (relative) at SP.</summary>
        private void Begin(double now)
        {
            if (!_motorOn)
                throw new Refusal(MotorMustBeOn);
            if (_motionMode == "JV")
            {
                Move(now, Value("JV"), null);
                return;
            }
            double position = Position(now);
            double target = _motionMode == "PA" ? Value("PA") : position + Value("PR");
            double speed = Math.Abs(Value("SP"));
            Move(now, target > position ? speed : target < position ? -speed : 0, target);
        }

        /// <summary>Bit 4 motor on, bit 12 a program running (halted by its debugger too), bit 14 moving, bits 16-17 recorder (both: recording, 17 alone: done, 16 alone: waiting for its trigger).</summary>
        private int StatusRegister(double now)
        {
            int status = 0;
            if (_motorOn)
                status |= 1 << 4;
            if (Velocity(now) != 0)
                status |= 1 << 14;
            if (_programStatus == 1 || _programStatus == HaltedProgram)
                status |= 1 << 12;
            if (_recordStart >= 0)
                status |= Recording(now) ? 3 << 16 : 2 << 16;
            else if (_armedAt >= 0)
                status |= 1 << 16;
            return status;
        }

        /// <summary>
        /// "OV[2]", the mode of operation of the unit mode UM: torque (4) in the current loop (1),
        /// profile velocity (3) in the velocity loop (2), point to point (1) in the position and
        /// stepper modes.
        /// </summary>
        private int OperationMode()
        {
            switch ((int)Value("UM"))
            {
                case 1:
                    return 4;
                case 2:
                    return 3;
                default:
                    return 1;
            }
        }

        #endregion

        #region Recorder

        private bool Recording(double now)
        {
            return _recordStart >= 0 && now < _recordStart + _recordLength * _recordStep;
        }

        /// <summary>
        /// "BH=mask": samples RP[8] to RP[9] of the recorded signal that the mask's bit n picks
        /// (the signal RV[n+1] names), taken at every TS * RG: a 20-hex-digit header (the signal's
        /// type, 8 digits a sample, count, RG, factor 1.0) and each sample as 8 hex digits.
        /// </summary>
        private string RecordedSamples(int mask)
        {
            int bit = 0;
            while (bit < 31 && mask >> bit > 1)
                bit++;
            int signal = (int)Value("RV[" + (bit + 1) + "]") & 0xFFFF;
            if (_recordStart < 0)
                throw new Refusal(NoRecording);
            int first = (int)Value("RP[8]");
            int last = Math.Min((int)Value("RP[9]"), _recordLength - 1);
            int count = Math.Max(0, last - first + 1);
            var text = new System.Text.StringBuilder();
            text.Append(SampleType(signal).ToString("X2", Invariant)).Append("08").Append(count.ToString("X4", Invariant)).Append(((int)Value("RG")).ToString("X4", Invariant)).Append("3F800000");
            for (int k = first; k <= last; k++)
                text.Append(SampleText(signal, Sample(signal, _recordStart + k * _recordStep)));
            return text.ToString();
        }

        /// <summary>
        /// "RR=3" with a slope in RP[3] (2 rising to a level, 3 falling to it, 4 leaving the window
        /// between two) waits for the trigger on the signal RV[16] names: its levels are FT[1] and
        /// FT[2] for a floating-point signal, RP[4] and RP[5] for another. Any other start records
        /// at once.
        /// </summary>
        private void Arm(double now)
        {
            int slope = (int)Value("RP[3]");
            _armedAt = _recordValue == 3 && slope >= 2 && slope <= 4 && _recordStep > 0 ? now : -1;
            if (_armedAt >= 0)
                _recordStart = -1;
        }

        /// <summary>
        /// The armed recorder checks its trigger signal at each sample step since it was armed; the
        /// recording starts RP[2] percent of its length before the sample that fires it.
        /// </summary>
        private void CheckTrigger(double now)
        {
            if (_armedAt < 0)
                return;
            int signal = (int)Value("RV[16]") & 0xFFFF, slope = (int)Value("RP[3]");
            bool floating = SampleType(signal) == 1;
            double level = Value(floating ? "FT[1]" : "RP[4]"), low = Value(floating ? "FT[2]" : "RP[5]");
            for (; _armedAt + _recordStep <= now; _armedAt += _recordStep)
            {
                double before = TriggerSample(signal, _armedAt), after = TriggerSample(signal, _armedAt + _recordStep);
                bool rises = before < level && after >= level, falls = before > level && after <= level;
                if (slope == 2 ? rises : slope == 3 ? falls : (before <= level && after > level) || (before >= low && after < low))
                {
                    _recordStart = _armedAt + _recordStep - Math.Round(Value("RP[2]") / 100 * _recordLength) * _recordStep;
                    _armedAt = -1;
                    return;
                }
            }
        }

        /// <summary>A sample as the recorder takes it: a signal that is not floating-point is a whole number.</summary>
        private double TriggerSample(int signal, double t)
        {
            return SampleType(signal) == 1 ? Sample(signal, t) : Math.Round(Sample(signal, t));
        }

        /// <summary>
        /// Signal 4 is the velocity, the motor's current and feedback signals are in DriveMotor.cs,
        /// any other is the position. The stand-in's motor changes speed at once (it has no
        /// inertia), so its current only holds the speed against a friction that grows with it: 1
        /// for every 1000 counts/s.
        /// </summary>
        private double Sample(int signal, double t)
        {
            double sample;
            if (signal == 4)
                return Velocity(t);
            return MotorSample(signal, t, out sample) ? sample : Position(t);
        }

        #endregion

        private double Value(string key)
        {
            return Number(Read(key, _clock.Elapsed.TotalSeconds));
        }

        private static double Number(string text)
        {
            double number;
            return double.TryParse(text, NumberStyles.Float, Invariant, out number) ? number : 0;
        }

        private static string Whole(double value)
        {
            return ((long)Math.Round(value)).ToString(Invariant);
        }

        private sealed class Refusal : Exception
        {
            public readonly int Code;

            public Refusal(int code)
            {
                Code = code;
            }
        }
    }
}
