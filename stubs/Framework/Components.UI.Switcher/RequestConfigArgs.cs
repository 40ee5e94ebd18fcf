// Stand-in for the switcher library's request to configure a column (outside code).
using System;

namespace Components.UI.Switcher
{
    public class RequestConfigArgs : EventArgs
    {
        public Column Column { get; }
    }
}
