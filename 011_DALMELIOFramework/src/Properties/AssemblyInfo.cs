using System.Windows;

// The controls that override DefaultStyleKey (Page, ComponentBase, Input, RadioGroup, ...) take their template from
// Themes/Generic.xaml of this assembly; there are no theme-specific dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
