// Stand-in for the engine's switcher display settings (outside code): the switcher's window handles, plain state.
using System;

namespace Framework.UI.Video.Switcher.DisplaySettings
{
    public class DisplaySettings : RootViewModel
    {
        /// <summary>The handles of the switcher's windows.</summary>
        public class SwitcherWindowsType
        {
            public long HwndPreviews { get; set; }
            public long HwndContainer { get; set; }

            public event EventHandler<IntPtr> HwndContainerUpdated;
        }

        public Scopes Scopes { get; } = new Scopes();

        public DisplaySettings(string name, string uiName)
        {
            Name = name;
            UIName = uiName;
        }

        public string Name { get; }

        public string UIName { get; }

        public SwitcherWindowsType SwitcherWindows { get; } = new SwitcherWindowsType();
    }
}
