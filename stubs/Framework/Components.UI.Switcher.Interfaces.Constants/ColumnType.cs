// Stand-in for the switcher library's column kinds (outside code).
namespace Components.UI.Switcher.Interfaces.Constants
{
    public enum ColumnType
    {
        kColumnType_UmdFramebuffer = 1,
        kColumnType_FencedFramebuffer,
        Input,
        Network,
        MediaPlayer,
        HyperDeck,
        MixEffect,
        FrameBuffer,
        Other,
        VerticalConfiguration,
        Image,
        MaskLuminance,
        VirtualDevice,
        SIMPLE,
        ME,
        MACRO,
        PtzInput,
        srcMeRow,
        srcFb,
        srcUserCategory
    }
}
