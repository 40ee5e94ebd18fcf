/*
 * An event trigger type whose instances are all built on one static MacrosComponentManager, so
 * SetGloballyEnabled sets the flag on the manager they share.
 */
using Framework.UI.Video.Events;
using Framework.UI.Video.Macros;

namespace Components.UI.VideoControls.LivePanel
{
    public sealed class LivePanelButtonsEventTrigger : BaseEventTrigger
    {

        static MacrosComponentManager gInstance = new MacrosComponentManager("LivePanelButtons: State Changes");

        public LivePanelButtonsEventTrigger() : base(gInstance)
        {
        }

        public static void SetGloballyEnabled(bool value)
        {
            gInstance.GloballyEnabled = value;
        }
    }
}
