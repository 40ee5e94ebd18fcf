// Stand-in for the engine's generated audio mixer interface configuration types (outside code).
namespace FrameWork.Data.AudioMixer
{
    public class ui_configuration
    {
        public static class Types
        {
            /// <summary>The kind of a mixer input (same values as constants.InputStreamType).</summary>
            public enum input_type
            {
                INPUT_EXTERNAL = 1
            }
        }
    }
}
