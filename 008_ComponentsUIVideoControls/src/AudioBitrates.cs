/*
 * Fills a bindable list with seven Bitrate entries, 64 through 320, in ascending order.
 */
using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    public sealed class AudioBitrates : ObservableCollection<Bitrate>
    {
        public AudioBitrates()
        {
            foreach (int kbps in new[] { 64, 96, 128, 160, 192, 256, 320 })
                Add(new Bitrate { Value = kbps });
        }
    }
}
