// Stand-in for the switcher library's controller of the top bar menu options (outside code): plain state.
using System;
using System.Collections.Generic;

namespace Components.UI.Switcher
{
    public class MenuController
    {
        private readonly Dictionary<MenuOption, bool> m_Options = new Dictionary<MenuOption, bool>();

        public event EventHandler<TcMenuOptionChangedArgs> TcMenuOptionChanged;

        public bool GetOption(MenuOption option)
        {
            bool on;
            return m_Options.TryGetValue(option, out on) && on;
        }

        /// <summary>Keeps the option and tells the listeners when it changed.</summary>
        public void SetOption(MenuOption option, bool on)
        {
            if (GetOption(option) == on && m_Options.ContainsKey(option))
                return;
            m_Options[option] = on;
            TcMenuOptionChanged?.Invoke(this, new TcMenuOptionChangedArgs(new TcMenuItem(option)));
        }
    }
}
