// Stand-in for the drive compiler: reads a drive program line by line. Comments are // to the end
// of the line and /* ... */ over lines; ';' separates statements on a line. It knows labels
// (##name, #@name), "function [outs =] name(args)" closed by a "return" outside any block,
// if/elseif/else, while, for v = a : b [: c], switch/case/otherwise, each closed by "end",
// break, continue, until, wait, goto, return, [global] int/float declarations, assignments
// (name, name[i], [a, b] = ...) and calls (name, name(args)). Anything else is an error on its
// line. The code it emits is its own: per statement a word for the kind, a word for the token
// count and a word per token.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DriveCompilerStandIn
{
    public enum ErrorCode
    {
        Syntax = 1,
        Block = 2,
        Function = 3,
        Declaration = 4,
        File = 5,
        Size = 6
    }

    public sealed class CompileError
    {
        public int Line;
        public ErrorCode Code;
        public string Message;
    }

    /// <summary>A function, or a label routine (a label up to its return).</summary>
    public sealed class Routine
    {
        public string Name;
        public int Index;
        public int HeaderLine;
        public bool IsFunction;
        public int Entry;
        public int End;
        public int LocalSlots;
        public readonly List<KeyValuePair<int, int>> Lines = new List<KeyValuePair<int, int>>();
    }

    public sealed class Variable
    {
        public string Name;
        public int Context;
        public int ArrLen;
        public int DataAdr;
        public int Type;
    }

    public sealed class Compiler
    {
        /// <summary>The code starts after the image's 48-byte table of contents.</summary>
        public const int CodeStart = 48;

        private enum Op : ushort
        {
            Assign = 1, Call, If, ElseIf, Else, End, While, For, Switch, Case, Otherwise, Break, Continue,
            Until, Wait, Goto, Return, Label, Function
        }

        private sealed class Block
        {
            public string Kind;
            public int Line;
        }

        private static readonly string[] Operators =
        {
            "==", "!=", "<=", ">=", "&&", "||", "<<", ">>",
            "+", "-", "*", "/", "%", "&", "|", "^", "~", "!", "<", ">", "=", "(", ")", "[", "]", ",", ":"
        };

        private static readonly HashSet<string> BinaryOperators = new HashSet<string>
        {
            "==", "!=", "<=", ">=", "&&", "||", "<<", ">>", "+", "-", "*", "/", "%", "&", "|", "^", "<", ">"
        };

        public readonly List<CompileError> Errors = new List<CompileError>();
        public readonly List<Routine> Routines = new List<Routine>();
        public readonly List<Variable> Globals = new List<Variable>();
        public readonly List<Variable> Locals = new List<Variable>();
        public readonly List<ushort> Code = new List<ushort>();

        /// <summary>Source lines that produced code.</summary>
        public int CodeLines { get; private set; }

        private readonly List<Block> _blocks = new List<Block>();
        private Routine _routine;
        private int _globalWords;
        private int _line;
        private int _recordedLine = -1;

        private int Address
        {
            get { return CodeStart + Code.Count * 2; }
        }

        public void Compile(string[] lines)
        {
            bool inComment = false;
            for (int i = 0; i < lines.Length; i++)
            {
                _line = i + 1;
                string text = StripComments(lines[i], ref inComment).Trim();
                if (text.Length == 0)
                    continue;
                if (text.StartsWith("##", StringComparison.Ordinal) || text.StartsWith("#@", StringComparison.Ordinal))
                {
                    Label(text.Substring(2).Trim());
                    continue;
                }
                foreach (string statement in text.Split(';'))
                {
                    string s = statement.Trim();
                    if (s.Length > 0 && !Statement(s))
                        break;
                }
            }

            if (_routine != null && _routine.IsFunction)
            {
                AddError(_routine.HeaderLine, ErrorCode.Function, string.Format("Function '{0}' has no return", _routine.Name));
            }
            CloseRoutine();
            foreach (Block block in _blocks)
            {
                AddError(block.Line, ErrorCode.Block, string.Format("'{0}' has no end", block.Kind));
            }
            if (Address > ushort.MaxValue)
            {
                AddError(lines.Length, ErrorCode.Size, "The program is too large");
            }
            Errors.Sort((a, b) => a.Line.CompareTo(b.Line));
        }

        private static string StripComments(string line, ref bool inComment)
        {
            var result = new StringBuilder();
            int i = 0;
            while (i < line.Length)
            {
                if (inComment)
                {
                    int close = line.IndexOf("*/", i, StringComparison.Ordinal);
                    if (close < 0)
                        break;
                    inComment = false;
                    i = close + 2;
                    continue;
                }
                int lineComment = line.IndexOf("//", i, StringComparison.Ordinal);
                int open = line.IndexOf("/*", i, StringComparison.Ordinal);
                if (open >= 0 && (lineComment < 0 || open < lineComment))
                {
                    result.Append(line, i, open - i).Append(' ');
                    inComment = true;
                    i = open + 2;
                    continue;
                }
                result.Append(line, i, (lineComment < 0 ? line.Length : lineComment) - i);
                break;
            }
            return result.ToString();
        }

        private void AddError(int line, ErrorCode code, string message)
        {
            Errors.Add(new CompileError() { Line = line, Code = code, Message = message });
        }

        private void Label(string name)
        {
            if (!IsIdentifier(name))
            {
                AddError(_line, ErrorCode.Syntax, string.Format("Invalid label '{0}'", name));
                return;
            }
            // A label outside a function starts a routine of its own; inside one it is a jump target.
            if (_routine == null || !_routine.IsFunction)
            {
                CloseRoutine();
                if (Routines.Any(r => r.Name == name))
                    AddError(_line, ErrorCode.Declaration, string.Format("'{0}' is defined twice", name));
                OpenRoutine(name, false);
            }
            Emit(Op.Label, new List<string> { name });
        }

        private void OpenRoutine(string name, bool isFunction)
        {
            foreach (Block block in _blocks)
            {
                AddError(block.Line, ErrorCode.Block, string.Format("'{0}' has no end", block.Kind));
            }
            _routine = new Routine() { Name = name, Index = Routines.Count + 1, HeaderLine = _line, IsFunction = isFunction, Entry = Address };
            Routines.Add(_routine);
            _blocks.Clear();
        }

        private void CloseRoutine()
        {
            if (_routine != null)
                _routine.End = Address;
            _routine = null;
        }

        private void Emit(Op op, List<string> tokens)
        {
            if (_recordedLine != _line)
            {
                _recordedLine = _line;
                CodeLines++;
                if (_routine != null)
                    _routine.Lines.Add(new KeyValuePair<int, int>(_line - 1, Address));
            }
            Code.Add((ushort)op);
            Code.Add((ushort)tokens.Count);
            foreach (string token in tokens)
            {
                int hash = 0;
                foreach (char c in token)
                    hash = (hash * 31 + c) & 0xFFFF;
                Code.Add((ushort)hash);
            }
        }

        #region Statements

        /// <summary>Reads one statement; false (after adding the error) when it can't be read.</summary>
        private bool Statement(string text)
        {
            // A goto names a label, which may keep its ## prefix.
            bool isGoto = text.StartsWith("goto", StringComparison.Ordinal) && text.Length > 4 && char.IsWhiteSpace(text[4]);
            List<string> tokens = isGoto ? new List<string> { "goto" } : Tokenize(text);
            bool ok = tokens != null && tokens.Count > 0 && Parse(text, tokens);
            if (!ok && (tokens == null || !_errorAdded))
                AddError(_line, ErrorCode.Syntax, string.Format("Cannot read '{0}'", text));
            _errorAdded = false;
            return ok;
        }

        private bool _errorAdded;

        private bool Fail(ErrorCode code, string message)
        {
            AddError(_line, code, message);
            _errorAdded = true;
            return false;
        }

        private bool Parse(string text, List<string> t)
        {
            switch (t[0])
            {
                case "function":
                    return Function(t);
                case "return":
                    if (t.Count > 1 && !Expression(t, 1, t.Count))
                        return false;
                    if (_routine == null)
                        return Fail(ErrorCode.Function, "return outside a function or label");
                    Emit(Op.Return, t);
                    if (_blocks.Count == 0)
                        CloseRoutine();
                    return true;
                case "end":
                    if (t.Count != 1)
                        return false;
                    if (_blocks.Count == 0)
                        return Fail(ErrorCode.Block, "end without if, while, for or switch");
                    _blocks.RemoveAt(_blocks.Count - 1);
                    Emit(Op.End, t);
                    return true;
                case "if":
                case "while":
                case "switch":
                    if (!Expression(t, 1, t.Count))
                        return false;
                    _blocks.Add(new Block() { Kind = t[0], Line = _line });
                    Emit(t[0] == "if" ? Op.If : t[0] == "while" ? Op.While : Op.Switch, t);
                    return true;
                case "elseif":
                case "else":
                    if (t[0] == "else" ? t.Count != 1 : !Expression(t, 1, t.Count))
                        return false;
                    if (!Inside("if"))
                        return Fail(ErrorCode.Block, t[0] + " without if");
                    Emit(t[0] == "else" ? Op.Else : Op.ElseIf, t);
                    return true;
                case "case":
                case "otherwise":
                    if (t[0] == "otherwise" ? t.Count != 1 : !Expression(t, 1, t.Count))
                        return false;
                    if (!Inside("switch"))
                        return Fail(ErrorCode.Block, t[0] + " without switch");
                    Emit(t[0] == "case" ? Op.Case : Op.Otherwise, t);
                    return true;
                case "for":
                    return For(t);
                case "break":
                case "continue":
                    if (t.Count != 1)
                        return false;
                    if (!_blocks.Any(b => b.Kind == "while" || b.Kind == "for" || (t[0] == "break" && b.Kind == "switch")))
                        return Fail(ErrorCode.Block, t[0] + " outside a loop");
                    Emit(t[0] == "break" ? Op.Break : Op.Continue, t);
                    return true;
                case "until":
                case "wait":
                    if (!Expression(t, 1, t.Count))
                        return false;
                    Emit(t[0] == "until" ? Op.Until : Op.Wait, t);
                    return true;
                case "goto":
                    string label = text.Substring(4).Trim();
                    if (label.StartsWith("##", StringComparison.Ordinal))
                        label = label.Substring(2);
                    if (!IsIdentifier(label))
                        return false;
                    Emit(Op.Goto, new List<string> { t[0], label });
                    return true;
                case "global":
                    return t.Count > 1 && (t[1] == "int" || t[1] == "float") && Declaration(t, 1, true);
                case "int":
                case "float":
                    return Declaration(t, 0, _routine == null || !_routine.IsFunction);
            }
            return Assignment(t);
        }

        private bool Inside(string kind)
        {
            return _blocks.Count > 0 && _blocks[_blocks.Count - 1].Kind == kind;
        }

        /// <summary>function name | function name(a, b) | function out = name(...) | function [o1, o2] = name(...)</summary>
        private bool Function(List<string> t)
        {
            int i = 1;
            var outs = new List<string>();
            if (t.Count > 1 && t[1] == "[")
            {
                if (!IdentifierList(t, 2, "]", outs, out i) || i >= t.Count || t[i] != "=")
                    return false;
                i++;
            }
            else if (t.Count > 2 && t[2] == "=" && IsIdentifier(t[1]))
            {
                outs.Add(t[1]);
                i = 3;
            }
            if (i >= t.Count || !IsIdentifier(t[i]))
                return false;
            string name = t[i++];
            var args = new List<string>();
            if (i < t.Count)
            {
                if (t[i] != "(")
                    return false;
                if (!IdentifierList(t, i + 1, ")", args, out i) || i != t.Count)
                    return false;
            }

            if (_routine != null && _routine.IsFunction)
                Fail(ErrorCode.Function, string.Format("Function '{0}' inside function '{1}'", name, _routine.Name));
            if (Routines.Any(r => r.Name == name))
                Fail(ErrorCode.Declaration, string.Format("'{0}' is defined twice", name));
            CloseRoutine();
            OpenRoutine(name, true);
            foreach (string local in args.Concat(outs).Distinct())
            {
                Locals.Add(new Variable() { Name = local, Context = _routine.Index, DataAdr = ++_routine.LocalSlots });
            }
            Emit(Op.Function, t);
            return !_errorAdded;
        }

        /// <summary>Identifiers separated by commas up to the closing token; next is the index after it.</summary>
        private static bool IdentifierList(List<string> t, int start, string close, List<string> names, out int next)
        {
            next = start;
            if (next < t.Count && t[next] == close)
            {
                next++;
                return true;
            }
            while (next < t.Count && IsIdentifier(t[next]))
            {
                names.Add(t[next++]);
                if (next < t.Count && t[next] == close)
                {
                    next++;
                    return true;
                }
                if (next >= t.Count || t[next] != ",")
                    return false;
                next++;
            }
            return false;
        }

        /// <summary>for v = a : b [: c]</summary>
        private bool For(List<string> t)
        {
            if (t.Count < 6 || !IsIdentifier(t[1]) || t[2] != "=")
                return false;
            int colon = t.IndexOf(":", 3);
            if (colon < 0 || !Expression(t, 3, colon))
                return false;
            int second = t.IndexOf(":", colon + 1);
            if (second < 0 ? !Expression(t, colon + 1, t.Count) : !Expression(t, colon + 1, second) || !Expression(t, second + 1, t.Count))
                return false;
            _blocks.Add(new Block() { Kind = "for", Line = _line });
            Emit(Op.For, t);
            return true;
        }

        /// <summary>int|float name [ '[' size ']' ] (, name [ '[' size ']' ])*</summary>
        private bool Declaration(List<string> t, int typeIndex, bool global)
        {
            int type = t[typeIndex] == "float" ? 1 : 0;
            int i = typeIndex + 1;
            while (true)
            {
                if (i >= t.Count || !IsIdentifier(t[i]))
                    return false;
                string name = t[i++];
                int size = 0;
                if (i < t.Count && t[i] == "[")
                {
                    if (i + 2 >= t.Count || t[i + 2] != "]" || !int.TryParse(t[i + 1], NumberStyles.None, CultureInfo.InvariantCulture, out size) || size < 1)
                        return Fail(ErrorCode.Declaration, string.Format("Invalid array size of '{0}'", name));
                    i += 3;
                }
                if (global)
                {
                    if (Globals.Any(v => v.Name == name))
                        return Fail(ErrorCode.Declaration, string.Format("'{0}' is declared twice", name));
                    Globals.Add(new Variable() { Name = name, ArrLen = size, DataAdr = _globalWords, Type = type });
                    _globalWords += Math.Max(size, 1) * 2;
                }
                else
                {
                    if (Locals.Any(v => v.Context == _routine.Index && v.Name == name))
                        return Fail(ErrorCode.Declaration, string.Format("'{0}' is declared twice", name));
                    Locals.Add(new Variable() { Name = name, Context = _routine.Index, ArrLen = size, DataAdr = _routine.LocalSlots + 1, Type = type });
                    _routine.LocalSlots += Math.Max(size, 1);
                }
                if (i == t.Count)
                    return true;
                if (t[i++] != ",")
                    return false;
            }
        }

        /// <summary>target = expression, [a, b] = expression, name(args) or name.</summary>
        private bool Assignment(List<string> t)
        {
            int equals;
            if (t[0] == "[")
            {
                var names = new List<string>();
                if (!IdentifierList(t, 1, "]", names, out equals) || names.Count == 0)
                    return false;
            }
            else
            {
                if (!IsIdentifier(t[0]))
                    return false;
                equals = 1;
                if (t.Count > 1 && t[1] == "[")
                {
                    int close = Matching(t, 1);
                    if (close < 0 || !Expression(t, 2, close))
                        return false;
                    equals = close + 1;
                }
            }

            if (equals < t.Count && t[equals] == "=")
            {
                if (!Expression(t, equals + 1, t.Count))
                    return false;
                Emit(Op.Assign, t);
                return true;
            }
            // A call: a bare name, or a name with its arguments.
            if (t[0] != "[" && (t.Count == 1 || (t[1] == "(" && Expression(t, 0, t.Count))))
            {
                Emit(Op.Call, t);
                return true;
            }
            return false;
        }

        #endregion

        #region Expressions

        /// <summary>True when tokens [start, end) form one expression.</summary>
        private static bool Expression(List<string> t, int start, int end)
        {
            int i = start;
            return end > start && Binary(t, ref i, end) && i == end;
        }

        private static bool Binary(List<string> t, ref int i, int end)
        {
            if (!Unary(t, ref i, end))
                return false;
            while (i < end && BinaryOperators.Contains(t[i]))
            {
                i++;
                if (!Unary(t, ref i, end))
                    return false;
            }
            return true;
        }

        private static bool Unary(List<string> t, ref int i, int end)
        {
            while (i < end && (t[i] == "-" || t[i] == "+" || t[i] == "!" || t[i] == "~"))
                i++;
            if (i >= end)
                return false;
            string token = t[i++];
            if (IsNumber(token))
                return true;
            if (token == "(")
                return Binary(t, ref i, end) && i < end && t[i++] == ")";
            if (!IsIdentifier(token))
                return false;
            if (i < end && (t[i] == "[" || t[i] == "("))
            {
                string close = t[i] == "[" ? "]" : ")";
                i++;
                if (i < end && t[i] == close && close == ")")
                {
                    i++;
                    return true;
                }
                while (true)
                {
                    if (!Binary(t, ref i, end) || i >= end)
                        return false;
                    if (t[i] == close)
                    {
                        i++;
                        return true;
                    }
                    if (t[i++] != ",")
                        return false;
                }
            }
            return true;
        }

        private static int Matching(List<string> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i] == "[" || t[i] == "(")
                    depth++;
                else if ((t[i] == "]" || t[i] == ")") && --depth == 0)
                    return i;
            }
            return -1;
        }

        #endregion

        #region Tokens

        /// <summary>Identifiers, numbers (decimal, with fraction or exponent, or 0x hexadecimal) and operators; null on any other character.</summary>
        private static List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                int start = i;
                if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                        i++;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    if (c == '0' && i + 1 < text.Length && (text[i + 1] == 'x' || text[i + 1] == 'X'))
                    {
                        i += 2;
                        while (i < text.Length && Uri.IsHexDigit(text[i]))
                            i++;
                    }
                    else
                    {
                        while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                            i++;
                        if (i < text.Length && (text[i] == 'e' || text[i] == 'E'))
                        {
                            i++;
                            if (i < text.Length && (text[i] == '-' || text[i] == '+'))
                                i++;
                            while (i < text.Length && char.IsDigit(text[i]))
                                i++;
                        }
                    }
                    if (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_') || !IsNumber(text.Substring(start, i - start)))
                        return null;
                }
                else
                {
                    string op = Operators.FirstOrDefault(o => string.CompareOrdinal(text, i, o, 0, o.Length) == 0);
                    if (op == null)
                        return null;
                    i += op.Length;
                }
                tokens.Add(text.Substring(start, i - start));
            }
            return tokens;
        }

        private static bool IsNumber(string token)
        {
            int hex;
            double value;
            if (token.Length > 2 && (token.StartsWith("0x", StringComparison.OrdinalIgnoreCase)))
                return int.TryParse(token.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex);
            return token.Length > 0 && (char.IsDigit(token[0]) || token[0] == '.')
                && double.TryParse(token, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out value);
        }

        private static bool IsIdentifier(string token)
        {
            return token.Length > 0 && (char.IsLetter(token[0]) || token[0] == '_') && token.All(ch => char.IsLetterOrDigit(ch) || ch == '_')
                && !Keywords.Contains(token);
        }

        private static readonly HashSet<string> Keywords = new HashSet<string>
        {
            "function", "return", "end", "if", "elseif", "else", "while", "for", "switch", "case", "otherwise",
            "break", "continue", "until", "wait", "goto", "global", "int", "float"
        };

        #endregion
    }
}
