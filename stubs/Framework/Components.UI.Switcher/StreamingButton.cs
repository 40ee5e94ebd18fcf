// Stand-in for the switcher library's streaming button of the top bar (outside code).
using System;

namespace Components.UI.Switcher
{
    public class StreamingButton
    {
        public object AudioMixer { get; set; }

        /// <summary>Raised when the user asks to set up the stream's source.</summary>
        public event EventHandler RequestStreamSourceSetup;
    }
}
