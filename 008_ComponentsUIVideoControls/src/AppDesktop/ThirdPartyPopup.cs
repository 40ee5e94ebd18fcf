using System;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// A popup window of an app that is moved with it, checked once for its location.
    /// </summary>
    public class ThirdPartyPopup
    {
        public ThirdPartyPopup(IntPtr hwnd)
        {
            Hwnd = hwnd;
        }

        public IntPtr Hwnd { get; }

        public bool LocationChecked { get; set; }
    }
}
