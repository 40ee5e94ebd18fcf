using System;

namespace Components.UI.VideoControls
{
    public static class AudioUtilities
    {
        public static double RatioToDB(double ratio)
        {
            return 20.0 * Math.Log10(ratio);
        }
    
        /// <summary>The level in decibels as a gain ratio (0 dB gives 1).</summary>
        public static double DBToRatio(double db)
        {
            return System.Math.Pow(10, db / 20);
        }
}
}
