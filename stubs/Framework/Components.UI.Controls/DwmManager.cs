// Stand-in for the controls library's switch of desktop composition (outside code): plain state.
namespace Components.UI.Controls
{
    public class DwmManager
    {
        public bool IsDwmEnabled { get; private set; }

        public void SetDwm(bool enabled)
        {
            IsDwmEnabled = enabled;
        }
    }
}
