// Stand-in for the windowed-controls library's window around a customizable dialog (outside code).
using System.Windows;

namespace Components.UI.WindowedControls
{
    public class WinCustomDialog : Window
    {
        /// <summary>The dialog the window shows.</summary>
        public CustomizableDialog cd { get; } = new CustomizableDialog();
    }
}
