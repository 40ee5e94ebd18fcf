using System;
using System.Windows;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Asks for the configuration panel of an audio stream, placed at the element that asked.
    /// </summary>
    public class AudioConfigRequestEventArgs : EventArgs
    {
        public FrameworkElement PlacementTarget { get; set; }
        public InputStream AudioStream { get; set; }
    }
}
