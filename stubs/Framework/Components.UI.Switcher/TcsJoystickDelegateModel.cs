// Stand-in for the switcher library's compact surface joystick delegate bar (outside code): plain state.
namespace Components.UI.Switcher
{
    public class TcsJoystickDelegateModel
    {
        public bool IsActive { get; set; }
    }
}
