using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// A crosspoint row changed its current input.
    /// </summary>
    public class CrosspointRowChangedSourceEventArgs : EventArgs
    {
    }
}
