// Stand-in for the switcher library's autoplay processing (outside code): plain state.
namespace Components.UI.Switcher
{
    public class ProcessAutoPlay
    {
        public ProcessAutoPlay(Components.UI.Shortcuts.DelegateManager delegateManager)
        {
            DelegateManager = delegateManager;
        }

        public Components.UI.Shortcuts.DelegateManager DelegateManager { get; }
        public bool IsOptionEnableAutoplayOutOnMEsDisabled { get; set; }
    }
}
