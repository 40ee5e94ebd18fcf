// Stand-in for the switcher library's feature switches (outside code): read from the settings.
using FrameWork.Versions.CLR;

namespace Components.UI.Switcher.Entities
{
    public static class Versioning
    {
        public static bool Supports_FrameBuffers
        {
            get { return Access.Setting("/features/framebuffers") == "true"; }
        }
    }
}
