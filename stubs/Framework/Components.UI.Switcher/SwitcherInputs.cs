// Stand-in for the switcher library's button order of the switcher rows per bank (outside code): plain state.
using System.Collections.Generic;

namespace Components.UI.Switcher
{
    public static class SwitcherInputs
    {
        /// <summary>The input ids on each bank's buttons, in button order.</summary>
        public static Dictionary<int, List<string>> ListOfInputSwitcherBtnOrder { get; } = new Dictionary<int, List<string>>();
    }
}
