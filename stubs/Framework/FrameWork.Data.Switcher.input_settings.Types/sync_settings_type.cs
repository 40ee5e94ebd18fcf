// Stand-in for the engine's generated switcher sync settings message (outside code).
namespace FrameWork.Data.Switcher.input_settings.Types
{
    public sealed class sync_settings_type
    {
        public static class Types
        {
            public enum clock_type
            {
                internal_video_clock,
                internal_system_clock,
                internal_gpu_clock,
                external_video_clock,
                external_ndi_genlock
            }
        }
    }
}
