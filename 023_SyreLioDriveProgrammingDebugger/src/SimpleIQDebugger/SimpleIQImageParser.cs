using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Common.Logging;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    /// <summary>
    /// Reads the debug tables of a compiled drive program. The .pdb beside the image holds the
    /// image's 48-byte table of contents as twelve little-endian 32-bit values (the drive
    /// compiler writes it so); the tables themselves are read from the image, whose 16-bit words
    /// are stored high byte first.
    /// Function table (FuncSymTab), one record per function, in the order that numbers them from 1:
    /// name, entry address, end address (first address past it), line count, then per line its
    /// zero-based source line and the code address where that line starts.
    /// Variable tables (VarSymTab for globals, AutoFuncSymTab for locals), one record per
    /// variable: name, context (0 global, else the number of its function), array length, data
    /// address (a local's is its offset from the base pointer) and type (0 integer, 1 float).
    /// A name is a word giving its length in bytes, then its ASCII bytes, padded to an even count.
    /// Init reads everything and closes both files, so the image can be rebuilt meanwhile.
    /// </summary>
    public class SimpleIQImageParser : BaseImageParser
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SimpleIQImageParser));

        private class Function
        {
            public string Name;
            public int Index;
            public ushort Entry;
            public ushort End;
        }

        private class Line
        {
            public int SourceLine;
            public ushort Address;
        }

        internal class Variable
        {
            public string Name;
            public short Context;
            public short ArrLen;
            public short DataAdr;
            public short Type;
        }

        private readonly List<Function> _functions = new List<Function>();
        private readonly List<Line> _lines = new List<Line>();
        private readonly List<Variable> _globals = new List<Variable>();
        private readonly List<Variable> _locals = new List<Variable>();

        /// <summary>
        /// True when the image holds any line, so that breakpoints and break lines can be mapped.
        /// </summary>
        public bool HasDebugInformation
        {
            get { return _lines.Count > 0; }
        }

        public override bool Init()
        {
            _functions.Clear();
            _lines.Clear();
            _globals.Clear();
            _locals.Clear();
            try
            {
                if (!base.Init())
                    return false;
                return Parse(ReadAll(_imageFile), ReadAll(_pdbFile));
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Cannot read image '{0}': {1}", ImageFile, ex.Message));
                return false;
            }
            finally
            {
                // Closed, not deleted: with the streams gone, ImgClear leaves the files in place.
                if (_imageFile != null)
                    _imageFile.Close();
                if (_pdbFile != null)
                    _pdbFile.Close();
                _imageFile = null;
                _pdbFile = null;
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            MemoryStream mem = new MemoryStream();
            stream.CopyTo(mem);
            return mem.ToArray();
        }

        private bool Parse(byte[] img, byte[] pdb)
        {
            if (pdb.Length < 48)
                return false;
            // Table of contents: 0x14 FuncSymTab, 0x1C VarSymTab, 0x24 AutoFuncSymTab (address, length).
            int start, end;
            if (!Table(img, pdb, 0x14, out start, out end))
                return false;
            while (start < end)
            {
                Function f = new Function() { Index = _functions.Count + 1 };
                f.Name = ReadName(img, ref start, end);
                if (f.Name == null || start + 6 > end)
                    return false;
                f.Entry = Word(img, start);
                f.End = Word(img, start + 2);
                int count = Word(img, start + 4);
                start += 6;
                if (start + count * 4 > end)
                    return false;
                for (int i = 0; i < count; i++, start += 4)
                    _lines.Add(new Line() { SourceLine = Word(img, start), Address = Word(img, start + 2) });
                _functions.Add(f);
            }
            return Table(img, pdb, 0x1C, out start, out end) && ReadVariables(img, start, end, _globals)
                && Table(img, pdb, 0x24, out start, out end) && ReadVariables(img, start, end, _locals);
        }

        /// <summary>
        /// Bounds of one table; a length of 0 or all ones (no debug information) gives an empty one.
        /// </summary>
        private static bool Table(byte[] img, byte[] pdb, int tocOffset, out int start, out int end)
        {
            uint addr = BitConverter.ToUInt32(pdb, tocOffset);
            uint len = BitConverter.ToUInt32(pdb, tocOffset + 4);
            start = end = 0;
            if (len == 0 || len == uint.MaxValue)
                return true;
            if ((ulong)addr + len > (ulong)img.Length)
                return false;
            start = (int)addr;
            end = (int)(addr + len);
            return true;
        }

        private static bool ReadVariables(byte[] img, int start, int end, List<Variable> list)
        {
            while (start < end)
            {
                string name = ReadName(img, ref start, end);
                if (name == null || start + 8 > end)
                    return false;
                list.Add(new Variable()
                {
                    Name = name,
                    Context = (short)Word(img, start),
                    ArrLen = (short)Word(img, start + 2),
                    DataAdr = (short)Word(img, start + 4),
                    Type = (short)Word(img, start + 6)
                });
                start += 8;
            }
            return true;
        }

        private static ushort Word(byte[] img, int pos)
        {
            return (ushort)((img[pos] << 8) | img[pos + 1]);
        }

        private static string ReadName(byte[] img, ref int pos, int end)
        {
            if (pos + 2 > end)
                return null;
            int len = Word(img, pos);
            pos += 2;
            if (len == 0 || pos + len > end)
                return null;
            string name = Encoding.ASCII.GetString(img, pos, len).TrimEnd('\0');
            pos += len + (len & 1);
            return name;
        }

        #region Lookups

        /// <summary>
        /// A local of the function numbered funcIndex, else a global of that name; null if neither.
        /// </summary>
        internal Variable FindVariable(string name, int funcIndex)
        {
            return _locals.FirstOrDefault(v => v.Context == funcIndex && v.Name == name)
                ?? _globals.FirstOrDefault(v => v.Name == name);
        }

        /// <summary>
        /// Number of the function whose code holds the address, or 0.
        /// </summary>
        public int GetFunctionIndex(uint address)
        {
            Function f = _functions.FirstOrDefault(x => address >= x.Entry && address < x.End);
            return f == null ? 0 : f.Index;
        }

        public override bool ImgIsItGlobalVariable(string VarName, out short shType)
        {
            Variable v = _globals.FirstOrDefault(x => x.Name == VarName);
            shType = v == null ? (short)STACK_ENTRY_TYPE.UNDEFINED : v.Type;
            return v != null;
        }

        public override bool GetGlobalVariableList(ref List<String> globalVars)
        {
            if (globalVars == null)
                globalVars = new List<string>();
            globalVars.AddRange(_globals.Select(v => v.Name));
            return _globals.Count > 0;
        }

        /// <summary>
        /// Offset from the base pointer of a local of the function numbered funcIndex, or -1.
        /// </summary>
        public override int ImgGetAddrLocalVar(string Name, int funcIndex)
        {
            Variable v = _locals.FirstOrDefault(x => x.Context == funcIndex && x.Name == Name);
            return v == null ? -1 : v.DataAdr;
        }

        /// <summary>
        /// The zero-based source line whose code holds the given code address (such as the
        /// program counter of a halted program), or -1 when the address is before every line.
        /// </summary>
        public override int ImgGetActualLine(uint ln)
        {
            Line best = null;
            foreach (Line l in _lines)
            {
                if (l.Address <= ln && (best == null || l.Address > best.Address))
                    best = l;
            }
            return best == null ? -1 : best.SourceLine;
        }

        /// <summary>
        /// Globals are searched before locals; the first match gives the description.
        /// </summary>
        public override bool GetVarDescription(string szVarName, out short pContext, out short pArrLen, out short pDataAdr, out short pType)
        {
            Variable v = _globals.Concat(_locals).FirstOrDefault(x => x.Name == szVarName);
            pContext = v == null ? (short)0 : v.Context;
            pArrLen = v == null ? (short)0 : v.ArrLen;
            pDataAdr = v == null ? (short)0 : v.DataAdr;
            pType = v == null ? (short)STACK_ENTRY_TYPE.UNDEFINED : v.Type;
            return v != null;
        }

        /// <summary>
        /// Finds the first line at or after the zero-based line that has code, and its address.
        /// Example: with code on lines 3 and 7, line 4 gives line 7. False when none follows.
        /// </summary>
        public bool ImgGetNextValidBP(int line, ref int validLine, ref uint address)
        {
            Line best = null;
            foreach (Line l in _lines)
            {
                if (l.SourceLine >= line && (best == null || l.SourceLine < best.SourceLine
                    || (l.SourceLine == best.SourceLine && l.Address < best.Address)))
                    best = l;
            }
            if (best == null)
                return false;
            validLine = best.SourceLine;
            address = best.Address;
            return true;
        }

        /// <summary>
        /// Globals then locals, as a new list each call.
        /// </summary>
        public List<SymbolInfo> GetVariableList()
        {
            return _globals.Select(v => ToSymbol(v, SymbolType.GlobalVariable))
                .Concat(_locals.Select(v => ToSymbol(v, SymbolType.LocalVariable))).ToList();
        }

        private static SymbolInfo ToSymbol(Variable v, SymbolType type)
        {
            return new SymbolInfo() { Name = v.Name, SymbolType = type, ArraySize = v.ArrLen };
        }

        #endregion
    }
}
