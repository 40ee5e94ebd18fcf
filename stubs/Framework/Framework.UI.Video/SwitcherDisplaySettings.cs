// Stand-in for the engine's switcher display settings as a program holds them (outside code): the switcher
// display settings (with their window handles) plus the window the engine draws its previews into.
namespace Framework.UI.Video
{
    public class SwitcherDisplaySettings : Switcher.DisplaySettings.DisplaySettings
    {
        public SwitcherDisplaySettings() : base("Switcher.display_settings", "Switcher.display_settings.UI")
        {
        }

        /// <summary>The window the engine draws its previews into (0 for none).</summary>
        public long HwndToUse { get; set; }
    }
}
