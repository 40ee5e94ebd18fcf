// Stand-in for the engine's timecode configuration message types (outside code).
namespace FrameWork.Data.Timecode.Input
{
    public class configuration
    {
        public static class Types
        {
            public enum e_timecode_source
            {
                DEFAULT = 0,
                SERVER = 1,
                NTP = 2
            }
        }
    }
}
