// Stand-in for the engine's external audio input entry (outside code).
namespace Framework.UI.Video.External
{
    public class AudioInput
    {
        public string Name { get; set; }
        public bool Available { get; set; }
        public int WindowsDeviceLevel { get; set; }
        public int WindowsDeviceMicGain { get; set; }
        public double ClippingLevelOverride { get; set; } = -1;
        public double AudioGainDbLeft { get; set; }
        public double AudioGainDbRight { get; set; }

        /// <summary>Both trims back to 0 dB.</summary>
        public void RestoreGainDefaults()
        {
            AudioGainDbLeft = 0;
            AudioGainDbRight = 0;
        }
    }
}
