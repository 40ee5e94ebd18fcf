/*
 * Lists the color groups, with NONE as the default value.
 */
namespace Components.UI.VideoControls.AppDesktop
{
    public enum ColorGroup
    {
        NONE,
        RED,
        GOLD,
        BLUE,
        GREEN,
    }
}
