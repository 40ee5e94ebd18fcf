// Stand-in for the framework's ways a dialog reacts to a click outside it (outside code).
namespace Framework.UI
{
    public enum ClickAwayMode
    {
        Default,
        Close
    }
}
