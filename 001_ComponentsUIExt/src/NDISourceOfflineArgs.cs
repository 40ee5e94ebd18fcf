using System;

namespace Components.UI.Ext
{
    /// <summary>
    /// An NDI source has gone offline.
    /// </summary>
    public class NDISourceOfflineArgs : EventArgs
    {
    }
}
