using System.Windows;

// The default style of the layer tree (MultiSelectableTreeView) is in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
