// Stand-in for the switcher library's manager of the mix-effect previews (outside code).

namespace Components.UI.Switcher
{
    public class MePreviewManager
    {
    }
}
