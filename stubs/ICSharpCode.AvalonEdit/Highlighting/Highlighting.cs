// Stand-in for AvalonEdit's syntax highlighting (ICSharpCode.AvalonEdit.Highlighting): definitions
// registered by name and extension, a line highlighter that applies a definition's rules, and the
// builder that turns highlighted text into WPF runs, as the drive programming editor and its
// printing use them.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>How a piece of text is shown; null members keep the surrounding text's look.</summary>
    public class HighlightingColor
    {
        public string Name { get; set; }
        public Brush Foreground { get; set; }
        public FontWeight? FontWeight { get; set; }
        public FontStyle? FontStyle { get; set; }
    }

    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    /// <summary>Finds definitions by name, for the loader's imports.</summary>
    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    /// <summary>A colored range; Offset is document-wide.</summary>
    public class HighlightedSection
    {
        public int Offset { get; set; }
        public int Length { get; set; }
        public HighlightingColor Color { get; set; }
    }

    public class HighlightedLine
    {
        public IList<HighlightedSection> Sections { get; } = new List<HighlightedSection>();
    }

    public interface IHighlighter
    {
        HighlightedLine HighlightLine(int lineNumber);
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> _byName = new Dictionary<string, IHighlightingDefinition>();
        private readonly Dictionary<string, IHighlightingDefinition> _byExtension = new Dictionary<string, IHighlightingDefinition>(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new object();

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting)
        {
            if (highlighting == null) throw new ArgumentNullException(nameof(highlighting));
            lock (_lock)
            {
                if (name != null) _byName[name] = highlighting;
                foreach (var extension in extensions ?? new string[0]) _byExtension[extension] = highlighting;
            }
        }

        public IHighlightingDefinition GetDefinition(string name)
        {
            IHighlightingDefinition definition;
            lock (_lock) return name != null && _byName.TryGetValue(name, out definition) ? definition : null;
        }

        /// <summary>The definition registered for the extension (".ehl"), or null.</summary>
        public IHighlightingDefinition GetDefinitionByExtension(string extension)
        {
            IHighlightingDefinition definition;
            lock (_lock) return extension != null && _byExtension.TryGetValue(extension, out definition) ? definition : null;
        }
    }

    /// <summary>Splits a line's text into runs, each carrying the color last set on its characters.</summary>
    public sealed class HighlightedInlineBuilder
    {
        private readonly string _text;
        private readonly HighlightingColor[] _colors;

        public HighlightedInlineBuilder(string text)
        {
            _text = text ?? throw new ArgumentNullException(nameof(text));
            _colors = new HighlightingColor[_text.Length];
        }

        public void SetHighlighting(int offset, int length, HighlightingColor color)
        {
            if (offset < 0 || length < 0 || offset + length > _text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset), "The range must lie inside the text.");
            for (int i = offset; i < offset + length; i++) _colors[i] = color;
        }

        public Run[] CreateRuns()
        {
            var runs = new List<Run>();
            int start = 0;
            for (int i = 1; i <= _text.Length; i++)
            {
                if (i < _text.Length && _colors[i] == _colors[start]) continue;
                var run = new Run(_text.Substring(start, i - start));
                var color = _colors[start];
                if (color != null)
                {
                    if (color.Foreground != null) run.Foreground = color.Foreground;
                    if (color.FontWeight.HasValue) run.FontWeight = color.FontWeight.Value;
                    if (color.FontStyle.HasValue) run.FontStyle = color.FontStyle.Value;
                }
                runs.Add(run);
                start = i;
            }
            return runs.ToArray();
        }
    }

    /// <summary>A definition read from an xshd file: named colors and the main rule set's rules.</summary>
    internal sealed class HighlightingDefinition : IHighlightingDefinition
    {
        public string Name { get; set; }
        public List<HighlightingRule> Rules { get; } = new List<HighlightingRule>();
    }

    /// <summary>A keyword list, a regex rule or a span (Begin up to End, or to the line's end when End is null).</summary>
    internal sealed class HighlightingRule
    {
        public Regex Begin;
        public Regex End;
        public bool IsSpan;
        public HighlightingColor Color;
    }

    /// <summary>Colors a document's lines with a definition's rules, taking the earliest match first.</summary>
    internal sealed class DocumentHighlighter : IHighlighter
    {
        private readonly TextDocument _document;
        private readonly IHighlightingDefinition _definition;

        public DocumentHighlighter(TextDocument document, IHighlightingDefinition definition)
        {
            _document = document;
            _definition = definition;
        }

        public HighlightedLine HighlightLine(int lineNumber)
        {
            var line = _document.GetLineByNumber(lineNumber);
            var result = new HighlightedLine();
            var rules = (_definition as HighlightingDefinition)?.Rules;
            if (rules == null) return result;

            string text = _document.GetText(line);
            int position = 0;
            while (position < text.Length)
            {
                HighlightingRule best = null;
                Match bestMatch = null;
                foreach (var rule in rules)
                {
                    var match = rule.Begin.Match(text, position);
                    if (match.Success && (bestMatch == null || match.Index < bestMatch.Index))
                    {
                        best = rule;
                        bestMatch = match;
                    }
                }
                if (best == null) break;

                int start = bestMatch.Index;
                int end = start + bestMatch.Length;
                if (best.IsSpan)
                {
                    var endMatch = best.End?.Match(text, end);
                    end = endMatch != null && endMatch.Success ? endMatch.Index + endMatch.Length : text.Length;
                }
                if (best.Color != null && end > start)
                    result.Sections.Add(new HighlightedSection { Offset = line.Offset + start, Length = end - start, Color = best.Color });
                position = Math.Max(end, start + 1);
            }
            return result;
        }
    }
}
