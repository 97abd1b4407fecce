using System.Windows;

// Generic.xaml, which holds CustomControl1's default style, lies in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
