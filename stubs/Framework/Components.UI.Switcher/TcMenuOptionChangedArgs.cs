// Stand-in for the switcher library's top bar menu option change (outside code).
using System;

namespace Components.UI.Switcher
{
    public class TcMenuOptionChangedArgs : EventArgs
    {
        public TcMenuOptionChangedArgs(TcMenuItem item)
        {
            Item = item;
        }

        public TcMenuItem Item { get; }
    }
}
