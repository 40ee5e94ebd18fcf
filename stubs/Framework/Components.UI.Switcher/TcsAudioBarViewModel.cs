// Stand-in for the switcher library's compact surface audio bar (outside code): plain state.
namespace Components.UI.Switcher
{
    public class TcsAudioBarViewModel
    {
        public TcsAudioBarViewModel(object audioMixer)
        {
            AudioMixer = audioMixer;
        }

        public object AudioMixer { get; }
        public bool IsActive { get; set; }
    }
}
