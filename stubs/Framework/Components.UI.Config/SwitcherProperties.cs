// Stand-in for the config library's session video properties (outside code): what the program last set
// for the running session's frame rate, size and aspect ratio; nothing is set until then.
namespace Components.UI.Config
{
    public static class SwitcherProperties
    {
        public static bool PropertiesSet { get; set; }
        public static int XRes { get; set; }
        public static int YRes { get; set; }
        public static int FramerateNumerator { get; set; }
        public static int FramerateDenominator { get; set; }
        public static int AspectRatioX { get; set; }
        public static int AspectRatioY { get; set; }

        public static double Framerate
        {
            get { return FramerateDenominator == 0 ? 0 : (double)FramerateNumerator / FramerateDenominator; }
        }

        public static double AspectRatioDouble
        {
            get { return AspectRatioY == 0 ? 0 : (double)AspectRatioX / AspectRatioY; }
        }
    
        public static bool Interlaced { get; set; }
        public static bool PAL { get; set; }
        public static int NumberOfHardwareInputs { get; set; }
        public static int AudioDelay { get; set; }
        public static bool WaveformPedestalIsEnabled { get; set; }
        public static bool Vectorscope75SatIsEnabled { get; set; }

        /// <summary>Keeps the session's video format (from the engine's &lt;output_format&gt;).</summary>
        public static void SetProperties(int framerateNumerator, int framerateDenominator, int xres, int yres, bool interlaced,
            int aspectRatioX, int aspectRatioY, int audioDelay, bool pal, bool waveformPedestal, bool vectorscope75Sat)
        {
            FramerateNumerator = framerateNumerator;
            FramerateDenominator = framerateDenominator;
            XRes = xres;
            YRes = yres;
            Interlaced = interlaced;
            AspectRatioX = aspectRatioX;
            AspectRatioY = aspectRatioY;
            AudioDelay = audioDelay;
            PAL = pal;
            WaveformPedestalIsEnabled = waveformPedestal;
            Vectorscope75SatIsEnabled = vectorscope75Sat;
            PropertiesSet = true;
        }
}
}
