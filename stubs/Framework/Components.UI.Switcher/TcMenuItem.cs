// Stand-in for the switcher library's top bar menu item (outside code).
namespace Components.UI.Switcher
{
    public class TcMenuItem
    {
        public TcMenuItem(MenuOption option)
        {
            Option = option;
        }

        public MenuOption Option { get; }
    }
}
