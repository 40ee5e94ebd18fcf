// Stand-in for the engine's H.264/HEVC encoder profile values (outside code).
namespace FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types
{
    public enum e_codec_profile
    {
        eCP_Baseline,
        eCP_Main,
        eCP_High,
        eCP_Hevcmain
    }
}
