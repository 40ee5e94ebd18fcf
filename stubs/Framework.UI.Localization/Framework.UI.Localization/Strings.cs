// Stand-in for the localization assembly that XAML names for the table of UI strings (outside code):
// the table itself stands in stubs/Framework; this assembly forwards XAML's references to it.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(Framework.UI.Localization.Strings))]
