using System.Windows;

// Themes/Generic.xaml holds the default template of ScreenshotPanel.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
