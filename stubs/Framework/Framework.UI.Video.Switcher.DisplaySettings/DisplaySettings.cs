// Stand-in for the engine's switcher display settings (outside code): the switcher's window handles, plain state.
using System;

namespace Framework.UI.Video.Switcher.DisplaySettings
{
    public class DisplaySettings : RootViewModel
    {
        /// <summary>The handles of the switcher's windows.</summary>
        public class SwitcherWindowsType
        {
            private long m_HwndContainer;

            public long HwndPreviews { get; set; }

            /// <summary>The window holding the switcher's windows; setting it raises HwndContainerUpdated.</summary>
            public long HwndContainer
            {
                get { return m_HwndContainer; }
                set { m_HwndContainer = value; HwndContainerUpdated?.Invoke(this, new IntPtr(value)); }
            }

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
