// The assembly's generic theme dictionary (Themes/Generic.xaml) holds the views of its dialog models.
[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]
