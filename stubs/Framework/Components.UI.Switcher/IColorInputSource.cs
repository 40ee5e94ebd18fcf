// Stand-in for the switcher library's color (matte) input source (outside code).
namespace Components.UI.Switcher
{
    public interface IColorInputSource
    {
        int Index { get; }
        /// <summary>The named input the color source shows on.</summary>
        string AvailableNamedInput { get; }
        /// <summary>Raised when the color changes.</summary>
        event System.EventHandler SourceChanged;
    }
}
