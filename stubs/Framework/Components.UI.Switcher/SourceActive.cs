// Stand-in for the switcher library's flags of where a source is active (outside code).
namespace Components.UI.Switcher
{
    [System.Flags]
    public enum SourceActive
    {
        None = 0,
        Program = 1,
        Preview = 2
    }
}
