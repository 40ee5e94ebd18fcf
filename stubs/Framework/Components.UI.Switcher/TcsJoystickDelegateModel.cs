// Stand-in for the switcher library's compact surface joystick delegate bar (outside code).

namespace Components.UI.Switcher
{
    public class TcsJoystickDelegateModel
    {
    }
}
