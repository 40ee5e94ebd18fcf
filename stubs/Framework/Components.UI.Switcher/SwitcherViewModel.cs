// Stand-in for the switcher library's view model of one switcher (main or previz) (outside code): plain state.
namespace Components.UI.Switcher
{
    public class SwitcherViewModel : ISwitcherViewModel
    {
        public SwitcherViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public SwitcherPaneData TheSwitcherPaneData { get; } = new SwitcherPaneData();
        /// <summary>Whether the mix-effect ghost buttons are shown.</summary>
        public bool GhostButtonsEnabled { get; set; }
    }
}
