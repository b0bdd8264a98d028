using System.Windows;

// Themes/Generic.xaml of this assembly holds the default styles of its controls.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
