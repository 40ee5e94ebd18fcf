// Stand-in for the shortcuts library's compact surface DSK source delegate (outside code).
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Shortcuts
{
    public class TcsDskSrcDelegate : Delegate
    {
        public TcsDskSrcDelegate() : base("tcs_dsk_src", "tcs_dsk_src_delegate")
        {
            Init();
        }

        public bool IsDsk1Selected => SelectedOptions.Any(o => o.Prefix == "dsk1");
        public bool IsDsk2Selected => SelectedOptions.Any(o => o.Prefix == "dsk2");

        public override string[] Options => new[] { "dsk1", "dsk2" };
        public override string[] ClientShortcuts => new string[0];

    }
}
