// Stand-in for AvalonEdit's xshd loader (ICSharpCode.AvalonEdit.Highlighting.Xshd): reads a syntax
// definition file's colors and main rule set (Keywords, Rule, Span, Import) into a definition that
// the editor's highlighter applies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            var root = XDocument.Load(reader).Root;
            if (root == null || root.Name.LocalName != "SyntaxDefinition")
                throw new XmlException("Expected a SyntaxDefinition element.");

            var definition = new HighlightingDefinition { Name = (string)root.Attribute("name") };
            var colors = new Dictionary<string, HighlightingColor>();
            foreach (var element in root.Elements().Where(e => e.Name.LocalName == "Color"))
            {
                var color = ReadColor(element);
                if (color.Name != null) colors[color.Name] = color;
            }

            var ruleSet = root.Elements().FirstOrDefault(e => e.Name.LocalName == "RuleSet" && e.Attribute("name") == null);
            if (ruleSet == null) return definition;

            var options = RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture;
            if ((bool?)ruleSet.Attribute("ignoreCase") == true) options |= RegexOptions.IgnoreCase;

            foreach (var element in ruleSet.Elements())
            {
                var color = GetColor(element, colors);
                switch (element.Name.LocalName)
                {
                    case "Keywords":
                        var words = element.Elements().Where(e => e.Name.LocalName == "Word").Select(e => Regex.Escape(e.Value.Trim())).ToArray();
                        if (words.Length > 0)
                            definition.Rules.Add(new HighlightingRule { Begin = new Regex(@"\b(?>" + string.Join("|", words) + @")\b", options), Color = color });
                        break;
                    case "Rule":
                        definition.Rules.Add(new HighlightingRule { Begin = new Regex(element.Value.Trim(), options), Color = color });
                        break;
                    case "Span":
                        string begin = (string)element.Attribute("begin") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "Begin")?.Value;
                        string end = (string)element.Attribute("end") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "End")?.Value;
                        if (!string.IsNullOrEmpty(begin))
                            definition.Rules.Add(new HighlightingRule { Begin = new Regex(begin, options), End = string.IsNullOrEmpty(end) ? null : new Regex(end, options), IsSpan = true, Color = color });
                        break;
                    case "Import":
                        // ruleSet="Name/" takes over the main rules of a definition already registered.
                        string name = ((string)element.Attribute("ruleSet") ?? string.Empty).Split('/')[0];
                        if (resolver?.GetDefinition(name) is HighlightingDefinition imported)
                            definition.Rules.AddRange(imported.Rules);
                        break;
                }
            }
            return definition;
        }

        private static HighlightingColor GetColor(XElement element, Dictionary<string, HighlightingColor> colors)
        {
            string name = (string)element.Attribute("color");
            HighlightingColor named;
            if (name != null && colors.TryGetValue(name, out named)) return named;
            if (element.Attribute("foreground") == null && element.Attribute("fontWeight") == null && element.Attribute("fontStyle") == null)
                return null;
            return ReadColor(element);
        }

        private static HighlightingColor ReadColor(XElement element)
        {
            var color = new HighlightingColor { Name = (string)element.Attribute("name") };
            string foreground = (string)element.Attribute("foreground");
            if (foreground != null)
            {
                var brush = (Brush)new BrushConverter().ConvertFromInvariantString(foreground);
                brush.Freeze();
                color.Foreground = brush;
            }
            string weight = (string)element.Attribute("fontWeight");
            if (weight != null) color.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(weight);
            string style = (string)element.Attribute("fontStyle");
            if (style != null) color.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString(style);
            return color;
        }
    }
}
