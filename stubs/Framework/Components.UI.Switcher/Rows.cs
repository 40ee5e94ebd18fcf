// Stand-in for the switcher library's switcher rows (outside code).
namespace Components.UI.Switcher
{
    public enum Rows
    {
        program,
        preview,
        raw_key,
        me_preview
    }
}
