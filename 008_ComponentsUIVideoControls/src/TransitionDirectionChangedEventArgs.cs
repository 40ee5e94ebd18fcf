using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// A transition selector's direction changed.
    /// </summary>
    public class TransitionDirectionChangedEventArgs : EventArgs
    {
    }
}
