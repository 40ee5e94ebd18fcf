// Stand-in for the audio mixer library's contract of a mixer that delegates drive (outside code).
namespace Components.UI.AudioMixer
{
    public interface IAudioMixer
    {
    }
}
