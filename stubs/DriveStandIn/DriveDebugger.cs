// Stand-in for a servo drive (a device, which is not rebuilt): the debugger of its program, the
// "DB##" commands as 023's debugger sends and parses them. It executes nothing. It knows the code
// addresses of the program's lines from the debug tables of the image it was sent (laid out as
// the drive compiler stand-in writes them: a table of contents of 32-bit values, low word first,
// words high byte first, which the download sends low byte first; the function table gives per
// routine its name, entry, end and per line its source line and address). A program started
// ("XQ##label") stands on the first line of its label's routine and runs on to the first
// breakpoint at or after it, where it halts; without one it keeps running. Step over and step in
// move a halted program to the next line's address (past the last line it has ended); go and step
// out let it run on from the next line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DriveStandIn
{
    public sealed partial class Drive
    {
        private const int HaltedProgram = 4;

        private readonly SortedSet<int> _breakpoints = new SortedSet<int>();
        private int _counter;

        /// <summary>
        /// One "DB##" command: BP=address, BC (all) or BC=address, MS (the machine status: 0 no
        /// program, 1 free, 2 running, 4 halted), PS[n] (a thread's status, error code, program
        /// counter, base and stack pointer, four hex digits each), GS[n]=from,to (stack entries, 16
        /// hex digits each; the stand-in's stack is empty), ES[n] (last error, its program counter
        /// and the error count), GO, SO, SI, SU.
        /// </summary>
        private string Debug(string command)
        {
            if (command.Length < 4 || !command.StartsWith("##", StringComparison.Ordinal))
                throw new Refusal(UnknownCommand);
            string name = command.Substring(2, 2).ToUpperInvariant();
            int equals = command.IndexOf('=');
            string value = equals < 0 ? null : command.Substring(equals + 1);
            switch (name)
            {
                case "MS":
                    return (_program == null ? 0 : _programStatus == 1 ? 2 : _programStatus == HaltedProgram ? 4 : 1).ToString(Invariant);
                case "PS":
                    return string.Format(Invariant, "{0:X4}0000{1:X4}00000000", _programStatus & 0xFFFF, _counter);
                case "ES":
                    return "000000000000";
                case "GS":
                    {
                        string[] range = (value ?? string.Empty).Split(',');
                        int from, to;
                        if (range.Length != 2 || !int.TryParse(range[0], out from) || !int.TryParse(range[1], out to) || to < from)
                            throw new Refusal(OutOfRange);
                        return new string('0', (to - from) * 16);
                    }
                case "BP":
                    {
                        int address;
                        if (_program == null)
                            throw new Refusal(NoProgram);
                        if (!int.TryParse(value, NumberStyles.None, Invariant, out address) || !LineAddresses().Contains(address))
                            throw new Refusal(OutOfRange);
                        _breakpoints.Add(address);
                        RunOn();
                        return string.Empty;
                    }
                case "BC":
                    if (value == null)
                        _breakpoints.Clear();
                    else
                        _breakpoints.Remove((int)Number(value));
                    return string.Empty;
                case "GO":
                case "SU":
                case "SO":
                case "SI":
                    if (_programStatus != HaltedProgram)
                        throw new Refusal(NoProgram);
                    int? next = LineAddresses().Cast<int?>().FirstOrDefault(a => a > _counter);
                    if (next == null)
                    {
                        _programStatus = 0;
                        return string.Empty;
                    }
                    _counter = next.Value;
                    if (name == "GO" || name == "SU")
                    {
                        _programStatus = 1;
                        RunOn();
                    }
                    return string.Empty;
            }
            throw new Refusal(UnknownCommand);
        }

        /// <summary>"XQ##label": the program stands on the first line of the label's routine.</summary>
        private void Start(string label)
        {
            string name = label.TrimStart('#').Replace("()", string.Empty).Trim();
            List<KeyValuePair<string, int>> routines = Routines();
            int entry = routines.Where(r => r.Key == name).Select(r => r.Value).DefaultIfEmpty(0).First();
            _counter = LineAddresses().FirstOrDefault(a => a >= entry);
            RunOn();
        }

        /// <summary>A running program halts at the first breakpoint at or after its line.</summary>
        private void RunOn()
        {
            if (_programStatus != 1)
                return;
            int? breakpoint = _breakpoints.Cast<int?>().FirstOrDefault(a => a >= _counter);
            if (breakpoint == null)
                return;
            _counter = breakpoint.Value;
            _programStatus = HaltedProgram;
        }

        /// <summary>The code addresses where the image's lines start, in order.</summary>
        private List<int> LineAddresses()
        {
            var addresses = new SortedSet<int>();
            ReadFunctionTable((name, entry, line, address) => addresses.Add(address));
            return addresses.ToList();
        }

        /// <summary>Each routine of the image's function table, by name, with its entry.</summary>
        private List<KeyValuePair<string, int>> Routines()
        {
            var routines = new List<KeyValuePair<string, int>>();
            ReadFunctionTable((name, entry, line, address) =>
            {
                if (!routines.Any(r => r.Key == name))
                    routines.Add(new KeyValuePair<string, int>(name, entry));
            });
            return routines;
        }

        private void ReadFunctionTable(Action<string, int, int, int> line)
        {
            if (_program == null || _program.Length < 48)
                return;
            // The download sends each word low byte first; the tables are read in the image's order.
            byte[] image = new byte[_program.Length & ~1];
            for (int i = 0; i < image.Length; i += 2)
            {
                image[i] = _program[i + 1];
                image[i + 1] = _program[i];
            }
            int start = ImageWord(image, 20) | ImageWord(image, 22) << 16;
            int end = start + (ImageWord(image, 24) | ImageWord(image, 26) << 16);
            if (start < 0 || end > image.Length)
                return;
            while (start + 2 <= end)
            {
                int length = ImageWord(image, start);
                string name = Encoding.ASCII.GetString(image, start + 2, Math.Min(length, end - start - 2));
                start += 2 + length + (length & 1);
                if (start + 6 > end)
                    return;
                int entry = ImageWord(image, start), count = ImageWord(image, start + 4);
                start += 6;
                for (int i = 0; i < count && start + 4 <= end; i++, start += 4)
                    line(name, entry, ImageWord(image, start), ImageWord(image, start + 2));
            }
        }

        private static int ImageWord(byte[] image, int offset)
        {
            return image[offset] << 8 | image[offset + 1];
        }
    }
}
