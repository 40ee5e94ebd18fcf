using System;

namespace Components.UI.AudioMixer
{
    public static class AudioUtilities
    {
        /// <summary>The gain ratio in decibels (1 gives 0 dB); a ratio of 0 or less gives negative infinity.</summary>
        public static double RatioToDB(double ratio)
        {
            return ratio <= 0 ? double.NegativeInfinity : 20 * Math.Log10(ratio);
        }
    }
}
