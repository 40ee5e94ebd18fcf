// Stand-in for the switcher library's record settings of the top bar (outside code): plain state.
namespace Components.UI.Switcher
{
    public class RecordConfig
    {
        public object AudioMixer { get; set; }
        public Components.UI.Services.Interfaces.Entities.IOutputConfigPanel OutputConfigPanel { get; set; }
        public bool HandlersAttached { get; private set; }

        public void AttachHandlersToShortcuts()
        {
            HandlersAttached = true;
        }
    }
}
