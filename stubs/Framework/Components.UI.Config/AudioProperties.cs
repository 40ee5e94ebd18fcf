// Stand-in for the config library's audio format properties (outside code): what the engine last reported.
namespace Components.UI.Config
{
    public static class AudioProperties
    {
        public static int SampleRate { get; private set; } = 48000;
        /// <summary>Audio channels per input.</summary>
        public static int NoChannels { get; private set; } = 2;

        public static void SetProperties(int sampleRate, int noChannels)
        {
            SampleRate = sampleRate;
            NoChannels = noChannels;
        }
    }
}
