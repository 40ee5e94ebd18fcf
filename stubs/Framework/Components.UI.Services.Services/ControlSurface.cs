// Stand-in for the services library's state of a control surface's modifier keys (outside code): the
// surface's "cs_<key>_changed" shortcuts keep it, and each change is raised as ModifierKeyChanged.
using System;
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;

namespace Components.UI.Services.Services
{
    public class ControlSurface
    {
        private static readonly string[] Keys = { "shift", "ctrl", "alt", "select_input", "dlgt_stripe" };
        private readonly Dictionary<string, bool> m_Down = new Dictionary<string, bool>();

        public ControlSurface()
        {
            foreach (var key in Keys)
            {
                var name = key;
                Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("cs_" + name + "_changed", (s, e) =>
                {
                    m_Down[name] = e.Value != null && Convert.ToBoolean(e.Value);
                    ModifierKeyChanged?.Invoke(this, new ModifierKeyChangedEventArgs(name));
                });
            }
        }

        public event EventHandler<ModifierKeyChangedEventArgs> ModifierKeyChanged;

        public bool Shift => IsDown("shift");
        public bool Ctrl => IsDown("ctrl");
        public bool Alt => IsDown("alt");
        public bool SelectInput => IsDown("select_input");
        public bool DlgtStripe => IsDown("dlgt_stripe");

        private bool IsDown(string key)
        {
            bool down;
            return m_Down.TryGetValue(key, out down) && down;
        }
    }
}
