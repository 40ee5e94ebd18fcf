// Stand-in for the engine's recorder muxer states (outside code).
namespace FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types
{
    public enum e_codec_status
    {
        eCS_Uninstalled,
        eCS_Streaming,
        eCS_Terminated
    }
}
