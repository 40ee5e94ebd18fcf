// Stand-in for the services library's change of a control surface modifier key (outside code).
using System;

namespace Components.UI.Services.Interfaces.Services
{
    public class ModifierKeyChangedEventArgs : EventArgs
    {
        public ModifierKeyChangedEventArgs(string modifierKey)
        {
            ModifierKey = modifierKey;
        }

        /// <summary>"shift", "ctrl", "alt", "select_input" or "dlgt_stripe".</summary>
        public string ModifierKey { get; }
    }
}
