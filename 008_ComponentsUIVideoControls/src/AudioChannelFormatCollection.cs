/*
 * Builds a bindable list of two channel formats in this order: 2 channels first, then 1.
 */
using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    public sealed class AudioChannelFormatCollection : ObservableCollection<AudioChannelFormat>
    {
        public AudioChannelFormatCollection()
        {
            Add(new AudioChannelFormat { NumberOfChannels = 2 });
            Add(new AudioChannelFormat { NumberOfChannels = 1 });
        }
    }
}
