// Stand-in for the controls library's color of a color source, for menus (outside code).
using System.Windows.Media;

namespace Components.UI.Controls
{
    public class ColorPack
    {
        public Color Color { get; }
    }
}
