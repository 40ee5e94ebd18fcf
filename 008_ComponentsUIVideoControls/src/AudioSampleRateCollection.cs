// Stand-in for the video controls' list of audio sample rates (outside work in Components.UI.VideoControls).
using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    public sealed class AudioSampleRateCollection : ObservableCollection<AudioSampleRate>
    {
        public AudioSampleRateCollection()
        {
            Add(new AudioSampleRate { SampleRate = 48000 });
            Add(new AudioSampleRate { SampleRate = 44100 });
        }
    }
}
