// Stand-in for the switcher library's top bar menu options (outside code).
namespace Components.UI.Switcher
{
    public enum MenuOption
    {
        EnableMeAutoplayOut,
        TallyWatermarkSwitching,
        ViewportBkgdSwitching
    }
}
