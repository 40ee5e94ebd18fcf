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
    }
}
