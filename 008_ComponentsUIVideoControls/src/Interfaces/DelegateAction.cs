/*
 * Lists four actions: Select, Add, Remove and ToggleAdd.
 */
namespace Components.UI.VideoControls.Interfaces
{
    public enum DelegateAction
    {
        Select,
        Add,
        Remove,
        ToggleAdd
    }
}
