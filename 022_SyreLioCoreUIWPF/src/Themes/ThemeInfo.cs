using System.Windows;

// The default styles of the controls here (RowExpander, ShowEditTable, AdditionalHeader,
// TreeControl, TreeItemControl) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
