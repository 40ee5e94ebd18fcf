// Stand-in for the switcher library's color (matte) sources (outside code): plain state.
namespace Components.UI.Switcher
{
    public class ColorGroupInputs
    {
        public static ColorGroupInputs Instance { get; } = new ColorGroupInputs();

        public IColorInputSource[] ColorSources { get; set; } = new IColorInputSource[0];
    }
}
