using System;

namespace Components.UI.Ext
{
    /// <summary>
    /// An NDI source has gone offline.
    /// </summary>
    public class NDISourceOfflineArgs : EventArgs
    {
        public NDISourceOfflineArgs(NDISourceModel source = null)
        {
            Source = source;
        }

        /// <summary>
        /// The source that left the list (null when none is named).
        /// </summary>
        public NDISourceModel Source { get; }
    }
}
