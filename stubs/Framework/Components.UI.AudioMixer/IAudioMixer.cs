// Stand-in for the audio mixer library's interface of a mixer (outside code).

namespace Components.UI.AudioMixer
{
    public interface IAudioMixer
    {
    }
}
