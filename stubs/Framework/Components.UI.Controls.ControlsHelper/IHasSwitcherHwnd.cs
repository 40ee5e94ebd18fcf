// Stand-in for the controls library's interface of a main window that owns a switcher window (outside code).
using System;

namespace Components.UI.Controls.ControlsHelper
{
    public interface IHasSwitcherHwnd
    {
        IntPtr GetSwitcherHandle();
    }
}
