// Stand-in for AvalonEdit's text view (ICSharpCode.AvalonEdit.Rendering): lays out the visible
// document lines with WPF's TextFormatter, draws them as plain text and tells margins when the
// visual lines change, as the drive programming editor's indicator margin uses it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public enum VisualYPosition
    {
        /// <summary>Top of the text of a line, below any extra line spacing.</summary>
        TextTop
    }

    /// <summary>One document line as laid out on screen (no wrapping: one TextLine each).</summary>
    public sealed class VisualLine
    {
        internal VisualLine(DocumentLine documentLine, TextLine textLine, double visualTop)
        {
            FirstDocumentLine = documentLine;
            TextLines = new ReadOnlyCollection<TextLine>(new[] { textLine });
            VisualTop = visualTop;
        }

        public DocumentLine FirstDocumentLine { get; }

        public ReadOnlyCollection<TextLine> TextLines { get; }

        /// <summary>Distance from the document top, in device-independent pixels.</summary>
        public double VisualTop { get; }

        public double Height
        {
            get
            {
                double h = 0;
                foreach (var t in TextLines) h += t.Height;
                return h;
            }
        }

        public double GetTextLineVisualYPosition(TextLine textLine, VisualYPosition yPositionMode)
        {
            double top = VisualTop;
            foreach (var t in TextLines)
            {
                if (t == textLine)
                    return top + t.Baseline - t.TextBaseline;
                top += t.Height;
            }
            throw new ArgumentException("textLine is not a line of this visual line", nameof(textLine));
        }

        /// <summary>1-based column nearest to the horizontal position x.</summary>
        internal int GetColumn(double x)
        {
            var hit = TextLines[0].GetCharacterHitFromDistance(x);
            int column = hit.FirstCharacterIndex + hit.TrailingLength + 1;
            return Math.Min(column, FirstDocumentLine.Length + 1);
        }
    }

    public class TextView : FrameworkElement
    {
        private readonly List<VisualLine> _visualLines = new List<VisualLine>();
        private readonly TextFormatter _formatter = TextFormatter.Create();
        private TextDocument _document;
        private double _verticalOffset;
        private bool _visualLinesValid;

        public event EventHandler VisualLinesChanged;

        public TextDocument Document
        {
            get { return _document; }
            set
            {
                if (_document == value) return;
                if (_document != null) _document.Changed -= Document_Changed;
                _document = value;
                if (_document != null) _document.Changed += Document_Changed;
                InvalidateVisualLines();
            }
        }

        /// <summary>Scroll position: the document-relative y shown at the view's top.</summary>
        public double VerticalOffset => _verticalOffset;

        public bool VisualLinesValid => _visualLinesValid;

        public ReadOnlyCollection<VisualLine> VisualLines => _visualLines.AsReadOnly();

        /// <summary>Height of one line in the current font.</summary>
        public double DefaultLineHeight
        {
            get
            {
                using (var line = FormatLine(string.Empty)) return line.Height;
            }
        }

        /// <summary>The visual line whose extent holds the document-relative y, or null.</summary>
        public VisualLine GetVisualLineFromVisualTop(double visualTop)
        {
            foreach (var line in _visualLines)
            {
                if (visualTop >= line.VisualTop && visualTop < line.VisualTop + line.Height)
                    return line;
            }
            return null;
        }

        public void InvalidateVisualLines()
        {
            _visualLinesValid = false;
            InvalidateArrange();
            InvalidateVisual();
        }

        internal void ScrollToVerticalOffset(double offset)
        {
            double max = _document == null ? 0 : Math.Max(0, (_document.LineCount - 1) * DefaultLineHeight);
            offset = Math.Max(0, Math.Min(offset, max));
            if (offset == _verticalOffset) return;
            _verticalOffset = offset;
            InvalidateVisualLines();
        }

        /// <summary>Scrolls just enough for the line to be inside the view.</summary>
        internal void MakeLineVisible(int lineNumber)
        {
            double h = DefaultLineHeight;
            double top = (lineNumber - 1) * h;
            if (top < _verticalOffset)
                ScrollToVerticalOffset(top);
            else if (top + h > _verticalOffset + ActualHeight)
                ScrollToVerticalOffset(top + h - ActualHeight);
        }

        /// <summary>Line and column at a point given in this view's coordinates, or null outside the text.</summary>
        internal TextViewPosition? GetPosition(Point point)
        {
            if (!_visualLinesValid) return null;
            var line = GetVisualLineFromVisualTop(point.Y + _verticalOffset);
            if (line == null) return null;
            return new TextViewPosition(line.FirstDocumentLine.LineNumber, line.GetColumn(point.X));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            BuildVisualLines(finalSize.Height);
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A transparent fill makes the whole view take mouse clicks, not only its glyphs.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (!_visualLinesValid) return;
            foreach (var line in _visualLines)
            {
                line.TextLines[0].Draw(drawingContext, new Point(0, line.VisualTop - _verticalOffset), InvertAxes.None);
            }
        }

        private void BuildVisualLines(double viewHeight)
        {
            foreach (var old in _visualLines) old.TextLines[0].Dispose();
            _visualLines.Clear();
            if (_document != null)
            {
                double h = DefaultLineHeight;
                int first = (int)(_verticalOffset / h) + 1;
                for (int number = first; number <= _document.LineCount; number++)
                {
                    double top = (number - 1) * h;
                    if (top >= _verticalOffset + viewHeight) break;
                    var docLine = _document.GetLineByNumber(number);
                    _visualLines.Add(new VisualLine(docLine, FormatLine(_document.GetText(docLine)), top));
                }
            }
            _visualLinesValid = true;
            VisualLinesChanged?.Invoke(this, EventArgs.Empty);
        }

        private TextLine FormatLine(string text)
        {
            var runProperties = new RunProperties(
                new Typeface((FontFamily)GetValue(TextElement.FontFamilyProperty), (FontStyle)GetValue(TextElement.FontStyleProperty),
                             (FontWeight)GetValue(TextElement.FontWeightProperty), (FontStretch)GetValue(TextElement.FontStretchProperty)),
                (double)GetValue(TextElement.FontSizeProperty),
                (Brush)GetValue(TextElement.ForegroundProperty));
            return _formatter.FormatLine(new LineSource(text, runProperties), 0, 1e6, new ParagraphProperties(runProperties), null);
        }

        private void Document_Changed(int offset, string removed, string inserted)
        {
            InvalidateVisualLines();
        }

        private sealed class LineSource : TextSource
        {
            private readonly string _text;
            private readonly TextRunProperties _properties;

            public LineSource(string text, TextRunProperties properties)
            {
                _text = text;
                _properties = properties;
            }

            public override TextRun GetTextRun(int textSourceCharacterIndex)
            {
                if (textSourceCharacterIndex < _text.Length)
                    return new TextCharacters(_text, textSourceCharacterIndex, _text.Length - textSourceCharacterIndex, _properties);
                return new TextEndOfParagraph(1);
            }

            public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
            {
                var range = new CharacterBufferRange(_text, 0, Math.Min(textSourceCharacterIndexLimit, _text.Length));
                return new TextSpan<CultureSpecificCharacterBufferRange>(range.Length, new CultureSpecificCharacterBufferRange(CultureInfo.CurrentUICulture, range));
            }

            public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
            {
                return textSourceCharacterIndex;
            }
        }

        private sealed class RunProperties : TextRunProperties
        {
            public RunProperties(Typeface typeface, double size, Brush foreground)
            {
                Typeface = typeface;
                FontRenderingEmSize = size;
                ForegroundBrush = foreground;
            }

            public override Typeface Typeface { get; }
            public override double FontRenderingEmSize { get; }
            public override double FontHintingEmSize => FontRenderingEmSize;
            public override TextDecorationCollection TextDecorations => null;
            public override Brush ForegroundBrush { get; }
            public override Brush BackgroundBrush => null;
            public override CultureInfo CultureInfo => CultureInfo.CurrentUICulture;
            public override TextEffectCollection TextEffects => null;
        }

        private sealed class ParagraphProperties : TextParagraphProperties
        {
            public ParagraphProperties(TextRunProperties runProperties)
            {
                DefaultTextRunProperties = runProperties;
            }

            public override FlowDirection FlowDirection => FlowDirection.LeftToRight;
            public override TextAlignment TextAlignment => TextAlignment.Left;
            public override double LineHeight => 0;
            public override bool FirstLineInParagraph => true;
            public override TextRunProperties DefaultTextRunProperties { get; }
            public override TextWrapping TextWrapping => TextWrapping.NoWrap;
            public override TextMarkerProperties TextMarkerProperties => null;
            public override double Indent => 0;
        }
    }
}
