// Stand-in for the video controls' audio level helpers (outside work in Components.UI.VideoControls).
using System;

namespace Components.UI.VideoControls
{
    public static class AudioUtilities
    {
        public static double RatioToDB(double ratio)
        {
            return 20.0 * Math.Log10(ratio);
        }
    }
}
