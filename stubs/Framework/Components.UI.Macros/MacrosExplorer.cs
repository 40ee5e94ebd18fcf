// Stand-in for the macros library's macro editor window (outside code).
using System.Windows;

namespace Components.UI.Macros
{
    public class MacrosExplorer : Window
    {
    }
}
