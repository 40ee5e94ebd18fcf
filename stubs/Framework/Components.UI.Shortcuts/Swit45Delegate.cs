// Stand-in for the shortcuts library's delegate of the 45 panel (outside code).
using System.Collections.Generic;

namespace Components.UI.Shortcuts
{
    public class Swit45Delegate : Delegate
    {
        public Swit45Delegate() : base("swit45", "swit45_delegate")
        {
            Init();
        }

        public override string[] Options => new[] { "main", "v1", "v2", "v3", "v4" };
        public override string[] ClientShortcuts => new string[0];

    }
}
