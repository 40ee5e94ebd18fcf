// Stand-in for the engine's muxer container formats (outside code).
namespace FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types
{
    public enum e_container_format
    {
        eCF_FLV,
        eCF_MP4,
        eCF_SRT
    }
}
