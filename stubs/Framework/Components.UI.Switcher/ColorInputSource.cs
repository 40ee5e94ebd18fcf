// Stand-in for the switcher library's color (matte) source (outside code).
using Components.UI.Controls;

namespace Components.UI.Switcher
{
    public class ColorInputSource : IColorInputSource
    {
        public ColorInputSource(int index, string availableNamedInput, ColorPack color)
        {
            Index = index;
            AvailableNamedInput = availableNamedInput;
            Color = color;
        }

        public int Index { get; }
        public string AvailableNamedInput { get; }
        public ColorPack Color { get; }

        /// <summary>Raised when the color changes.</summary>
        public event System.EventHandler SourceChanged;

        public void OnSourceChanged()
        {
            SourceChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
