using System;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Asks to clear the solos of every input but the sender.
    /// </summary>
    public class ClearSoloEventArgs : EventArgs
    {
        public enum ClearSoloType
        {
            All,
            Audio
        }

        public ClearSoloType ClearType { get; set; }
    }
}
