using System.Windows;

// The default style of ToolsetView (its four tool slots laid out by LayoutType) is in
// Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
