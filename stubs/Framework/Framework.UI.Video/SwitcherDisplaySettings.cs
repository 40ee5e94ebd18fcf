// Stand-in for the engine's switcher display settings (outside code): plain state of this process.
namespace Framework.UI.Video
{
    public class SwitcherDisplaySettings : RootViewModel
    {
        /// <summary>The window the engine draws its previews into (0 for none).</summary>
        public long HwndToUse { get; set; }

        /// <summary>The switcher's windows; null until the engine has made them.</summary>
        public SwitcherWindowsData SwitcherWindows { get; set; }

        public class SwitcherWindowsData
        {
            public long HwndPreviews { get; set; }
            public long HwndContainer { get; set; }
        }
    }
}
