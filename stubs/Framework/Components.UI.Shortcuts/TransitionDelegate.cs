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

        /// <summary>The T-bar position last applied to the transition without a mix effect.</summary>
        public double TbarPosition { get; private set; }

        public void ProcessTbarChangedWithoutMe(double position)
        {
            TbarPosition = position;
        }

        public override string[] Options => new[] { "background", "dsk1", "dsk2", "dsk3", "dsk4", "ftb" };
        public override string[] ClientShortcuts => new string[0];

    }
}
