// Stand-in for the switcher library's switcher view model contract (outside code).
namespace Components.UI.Switcher
{
    public interface ISwitcherViewModel
    {
        SwitcherPaneData TheSwitcherPaneData { get; }
    }
}
