/*
 * Lists five KeyframeRate entries whose Keyframes run from 1 to 5 in ascending order.
 */
using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    public sealed class KeyframeRateCollection : ObservableCollection<KeyframeRate>
    {
        public KeyframeRateCollection()
        {
            for (int seconds = 1; seconds <= 5; seconds++)
                Add(new KeyframeRate { Keyframes = seconds });
        }
    }
}
