// Stand-in for the remote-capture library's video preview control (outside code): the area the engine draws
// an input's video into, black until the video comes; its Tag names the switcher input ("Input1" is input 0).
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;

namespace Components.UI.RemoteCapture
{
    public class PreviewWindow : UserControl
    {
        public PreviewWindow()
        {
            // Painted, so that the preview gets the mouse (its double click).
            Background = Brushes.Black;
            Content = PreviewArea = new Grid();
        }

        /// <summary>The element the engine's video window covers.</summary>
        public Grid PreviewArea { get; }

        /// <summary>The zero-based switcher input that the tag names by its one-based number; -1 when it names none.</summary>
        public int GetSwitcherPreviewNum(string tag)
        {
            Match number = Regex.Match(tag ?? string.Empty, @"\d+");
            return number.Success ? int.Parse(number.Value) - 1 : -1;
        }
    }
}
