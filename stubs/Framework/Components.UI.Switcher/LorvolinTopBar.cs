// Stand-in for the switcher library's Lorvolin-branded top bar (outside code).
using System;

namespace Components.UI.Switcher
{
    public class LorvolinTopBar : TopBar
    {
        /// <summary>Raised when the bar's default output is changed.</summary>
        public static event EventHandler<DefaultOutputChangedEventArgs> DefaultOutputChanged;
    }
}
