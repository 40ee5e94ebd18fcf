/*
 * Holds a channel count; Equals and GetHashCode use only that count, so separate instances with
 * equal counts are equal.
 */
namespace Components.UI.VideoControls
{
    public sealed class AudioChannelFormat
    {
        public int NumberOfChannels { get; set; }

        public override bool Equals(object obj) { return obj is AudioChannelFormat other && other.NumberOfChannels == NumberOfChannels; }

        public override int GetHashCode() { return NumberOfChannels; }
    }
}
