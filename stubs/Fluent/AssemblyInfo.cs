// Stand-in for the Fluent ribbon library: maps its XAML namespace to the stand-in's types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]
[assembly: XmlnsPrefix("urn:fluent-ribbon", "Fluent")]
