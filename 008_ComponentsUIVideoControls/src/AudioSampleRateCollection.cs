/*
 * Builds a bindable list of two sample rates in this order: 48000 first, then 44100.
 */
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
