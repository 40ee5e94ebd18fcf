// Stand-in for the switcher library's color (matte) source (outside code).
using Components.UI.Controls;

namespace Components.UI.Switcher
{
    public class ColorInputSource : IColorInputSource
    {
        public int Index { get; }
        public string AvailableNamedInput { get; }
        public ColorPack Color { get; }

        /// <summary>Raised when the color changes.</summary>
        public event System.EventHandler SourceChanged;
    }
}
