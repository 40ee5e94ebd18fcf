// Stand-in for the switcher library's request to set up a stream's source (outside code).
using System;

namespace Components.UI.Switcher
{
    public class StreamSourceSetupEventArgs : EventArgs
    {
        /// <summary>The output settings tab to show.</summary>
        public string TabTypeName { get; }
    }
}
