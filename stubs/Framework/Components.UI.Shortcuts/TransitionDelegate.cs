// Stand-in for the shortcuts library's transition delegate of a switcher's main or mix-effect transition (outside code).
using System.Collections.Generic;

namespace Components.UI.Shortcuts
{
    public class TransitionDelegate : Delegate
    {
        public TransitionDelegate(string prefix) : base(prefix, prefix + "_transition_delegate")
        {
            Init();
        }

        public override string[] Options => new[] { "background", "dsk1", "dsk2", "dsk3", "dsk4", "ftb" };
        public override string[] ClientShortcuts => new string[0];

    }
}
