// Stand-in for the switcher library's change of the top bar's default output (outside code).
using System;

namespace Components.UI.Switcher
{
    public class DefaultOutputChangedEventArgs : EventArgs
    {
        public object DefaultOutput { get; }
    }
}
