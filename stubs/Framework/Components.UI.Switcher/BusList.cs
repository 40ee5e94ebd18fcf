// Stand-in for the switcher library's list of buses (outside code): plain state of this process.
using System.Collections.Generic;

namespace Components.UI.Switcher
{
    public class BusList : List<Bus>
    {
        private static readonly BusList s_Instance = new BusList();

        public static BusList GetBusList()
        {
            return s_Instance;
        }
    }
}
