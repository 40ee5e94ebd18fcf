// Stand-in for the shortcuts library's ways of processing a shortcut (outside code).
namespace Components.UI.Shortcuts
{
    public enum ShortcutProcessing
    {
        Normal,
        Async,
        NonQueuable,
        BypassValidation,
        TriggerOverrideEnabledShortcut
    }
}
