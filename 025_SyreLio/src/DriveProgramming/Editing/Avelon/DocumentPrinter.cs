/*
 * Turns the contents of an AvalonEdit editor into a WPF FlowDocument for printing. Syntax colors
 * are kept where a highlighter is available. CreateFlowDocumentForEditor looks up the editor's
 * highlighter and passes it, with the document, to ConvertTextDocumentToBlock. That method builds
 * one paragraph of colored runs, line by line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace SyreLio.DriveProgramming.Editing.Avelon
{
    using ICSharpCode.AvalonEdit.Document;
    using ICSharpCode.AvalonEdit.Highlighting;

    public static class DocumentPrinter
    {
        public static FlowDocument CreateFlowDocumentForEditor(ICSharpCode.AvalonEdit.TextEditor editor)
        {
           // The as-cast yields null when no IHighlighter service is found; the converter then
           // emits plain text.
           var highlighter = editor.TextArea.GetService(typeof(IHighlighter)) as IHighlighter;

           var fd = new FlowDocument(ConvertTextDocumentToBlock(editor.Document, highlighter));
           
            return fd;
        }

        public static Block ConvertTextDocumentToBlock(TextDocument document, IHighlighter highlighter)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            var p = new Paragraph();
             
            foreach (var line in document.Lines)
            {
                int lineNumber = line.LineNumber;

                var builder = new HighlightedInlineBuilder(document.GetText(line));
                if (highlighter != null)
                {
                    var lineHighlighting = highlighter.HighlightLine(lineNumber);
                    int lineStart = line.Offset;
                    foreach (var section in lineHighlighting.Sections)
                    {
                        // Sections carry document offsets, but the builder works on this line's
                        // text, so the line start is subtracted. A section at offset 104 on a line
                        // starting at 100 colors from index 4.
                        builder.SetHighlighting(section.Offset - lineStart, section.Length, section.Color);
                    }
                }
                p.Inlines.AddRange(builder.CreateRuns());
                // Every line, the last included, ends with an explicit break so the paragraph
                // keeps the source's line layout.
                p.Inlines.Add(new LineBreak());
            }

            return p;
        }
    }
}
