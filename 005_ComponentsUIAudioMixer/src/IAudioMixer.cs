namespace Components.UI.AudioMixer
{
    public interface IAudioMixer
    {
    }
}
