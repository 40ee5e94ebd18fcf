// Stand-in for the shortcuts library's shortcut filter (outside code): sees each shortcut before its handlers.
namespace Components.UI.Shortcuts
{
    public abstract class Filter
    {
        /// <summary>Returns the shortcut, marked Handled when it must not reach its handlers.</summary>
        public abstract ShortcutEventArgs FilterShortcut(ShortcutEventArgs args);
    }
}
