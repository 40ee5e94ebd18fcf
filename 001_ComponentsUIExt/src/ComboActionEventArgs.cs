using System;

namespace Components.UI.Ext
{
    /// <summary>
    /// The action picked from the extra entries of a source menu.
    /// </summary>
    public class ComboActionEventArgs : EventArgs
    {
        public ComboAction Action { get; set; }
    }
}
