// Stand-in for the switcher library's color (matte) input source (outside code).

namespace Components.UI.Switcher
{
    public interface IColorInputSource
    {
    }
}
