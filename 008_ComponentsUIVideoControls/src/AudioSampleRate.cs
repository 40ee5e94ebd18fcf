// Stand-in for the video controls' audio sample rate option, in Hz (outside work in Components.UI.VideoControls).
namespace Components.UI.VideoControls
{
    public sealed class AudioSampleRate
    {
        public int SampleRate { get; set; }

        public override bool Equals(object obj) { return obj is AudioSampleRate other && other.SampleRate == SampleRate; }

        public override int GetHashCode() { return SampleRate; }
    }
}
