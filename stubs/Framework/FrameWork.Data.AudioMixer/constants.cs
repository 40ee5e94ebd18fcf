// Stand-in for the engine's generated audio mixer constants (outside code).
namespace FrameWork.Data.AudioMixer
{
    public static class constants
    {
        public enum InputStreamType
        {
            INPUT_EXTERNAL = 1,
            INPUT_TRICASTER
        }
    }
}
