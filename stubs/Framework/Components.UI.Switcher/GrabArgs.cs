// Stand-in for the switcher library's request to grab a still (outside code).
using System;

namespace Components.UI.Switcher
{
    public class GrabArgs : EventArgs
    {
        /// <summary>Whether the grab is kept out of the requested media player.</summary>
        public bool IsDontAddToRequested { get; set; }
    }
}
