/*
 * Holds a sample rate; Equals and GetHashCode use only that number, so equal rates match.
 */
namespace Components.UI.VideoControls
{
    public sealed class AudioSampleRate
    {
        public int SampleRate { get; set; }

        public override bool Equals(object obj) { return obj is AudioSampleRate other && other.SampleRate == SampleRate; }

        public override int GetHashCode() { return SampleRate; }
    }
}
