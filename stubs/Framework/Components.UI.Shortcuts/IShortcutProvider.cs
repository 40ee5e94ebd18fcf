// Stand-in for the shortcuts library's provider of shortcuts (outside code).
namespace Components.UI.Shortcuts
{
    public interface IShortcutProvider
    {
    }
}
