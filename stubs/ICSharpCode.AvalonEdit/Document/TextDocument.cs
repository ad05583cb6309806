// Stand-in for AvalonEdit's document model (ICSharpCode.AvalonEdit.Document): a text buffer with
// its lines, offset/line/column conversion and an undo stack, as the drive programming editor uses it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A range of a document's text.</summary>
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    /// <summary>One line of a document; Length excludes the line break, which DelimiterLength counts.</summary>
    public sealed class DocumentLine : ISegment
    {
        internal DocumentLine(int lineNumber, int offset, int length, int delimiterLength)
        {
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
            DelimiterLength = delimiterLength;
        }

        public int LineNumber { get; }
        public int Offset { get; }
        public int Length { get; }
        public int DelimiterLength { get; }
        public int EndOffset => Offset + Length;
    }

    /// <summary>The text, split into lines again after every change. Lines are numbered from 1, columns from 1.</summary>
    public sealed class TextDocument
    {
        private string _text = string.Empty;
        private List<DocumentLine> _lines;

        public TextDocument() : this(string.Empty) { }

        public TextDocument(string text)
        {
            UndoStack = new UndoStack(this);
            SetTextCore(text ?? string.Empty);
        }

        /// <summary>Raised after each change with (offset, removed text, inserted text).</summary>
        internal event Action<int, string, string> Changed;

        public event EventHandler TextChanged;

        public UndoStack UndoStack { get; }

        public string Text
        {
            get { return _text; }
            set { Replace(0, _text.Length, value ?? string.Empty); }
        }

        public int TextLength => _text.Length;

        public int LineCount => _lines.Count;

        public IList<DocumentLine> Lines => new ReadOnlyCollection<DocumentLine>(_lines);

        public DocumentLine GetLineByNumber(int number)
        {
            if (number < 1 || number > _lines.Count)
                throw new ArgumentOutOfRangeException(nameof(number), number, "Value must be between 1 and " + _lines.Count);
            return _lines[number - 1];
        }

        public DocumentLine GetLineByOffset(int offset)
        {
            CheckOffset(offset);
            int lo = 0, hi = _lines.Count - 1;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (_lines[mid].Offset <= offset) lo = mid; else hi = mid - 1;
            }
            return _lines[lo];
        }

        /// <summary>Column 1 is the line start; a column below 1 gives the start, one past the end gives the end.</summary>
        public int GetOffset(int line, int column)
        {
            var docLine = GetLineByNumber(line);
            if (column <= 0) return docLine.Offset;
            if (column > docLine.Length) return docLine.EndOffset;
            return docLine.Offset + column - 1;
        }

        public string GetText(int offset, int length)
        {
            CheckRange(offset, length);
            return _text.Substring(offset, length);
        }

        public string GetText(ISegment segment)
        {
            if (segment == null) throw new ArgumentNullException(nameof(segment));
            return GetText(segment.Offset, segment.Length);
        }

        public void Insert(int offset, string text)
        {
            Replace(offset, 0, text);
        }

        public void Replace(int offset, int length, string text)
        {
            CheckRange(offset, length);
            text = text ?? string.Empty;
            if (length == 0 && text.Length == 0) return;
            string removed = _text.Substring(offset, length);
            UndoStack.Push(offset, removed, text);
            ApplyChange(offset, removed, text);
        }

        internal void ApplyChange(int offset, string removed, string inserted)
        {
            SetTextCore(_text.Substring(0, offset) + inserted + _text.Substring(offset + removed.Length));
            Changed?.Invoke(offset, removed, inserted);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetTextCore(string text)
        {
            _text = text;
            var lines = new List<DocumentLine>();
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c != '\r' && c != '\n') continue;
                int delimiter = (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ? 2 : 1;
                lines.Add(new DocumentLine(lines.Count + 1, start, i - start, delimiter));
                i += delimiter - 1;
                start = i + 1;
            }
            lines.Add(new DocumentLine(lines.Count + 1, start, text.Length - start, 0));
            _lines = lines;
        }

        private void CheckOffset(int offset)
        {
            if (offset < 0 || offset > _text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset), offset, "0 <= offset <= " + _text.Length);
        }

        private void CheckRange(int offset, int length)
        {
            CheckOffset(offset);
            if (length < 0 || offset + length > _text.Length)
                throw new ArgumentOutOfRangeException(nameof(length), length, "0 <= length, offset + length <= " + _text.Length);
        }
    }

    /// <summary>Keeps the document's changes so they can be undone and redone.</summary>
    public sealed class UndoStack
    {
        private sealed class Change
        {
            public int Offset;
            public string Removed;
            public string Inserted;
        }

        private readonly TextDocument _document;
        private readonly List<Change> _changes = new List<Change>();
        private int _position;          // changes before this index are applied
        private int _originalPosition;  // position at which the text equals the loaded file, -1 if lost

        internal UndoStack(TextDocument document)
        {
            _document = document;
        }

        public bool CanUndo => _position > 0;
        public bool CanRedo => _position < _changes.Count;
        public bool IsOriginalFile => _position == _originalPosition;

        public bool Undo()
        {
            if (!CanUndo) return false;
            var c = _changes[--_position];
            _document.ApplyChange(c.Offset, c.Inserted, c.Removed);
            return true;
        }

        public bool Redo()
        {
            if (!CanRedo) return false;
            var c = _changes[_position++];
            _document.ApplyChange(c.Offset, c.Removed, c.Inserted);
            return true;
        }

        public void ClearAll()
        {
            _changes.Clear();
            _position = 0;
            _originalPosition = 0;
        }

        internal void Push(int offset, string removed, string inserted)
        {
            if (_position < _changes.Count)
            {
                _changes.RemoveRange(_position, _changes.Count - _position);
                if (_originalPosition > _position) _originalPosition = -1;
            }
            _changes.Add(new Change { Offset = offset, Removed = removed, Inserted = inserted });
            _position++;
        }
    }
}
