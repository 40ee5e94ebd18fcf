// Stand-in for the shortcuts library's virtual inputs (mix-effect) delegate (outside code).
using System.Collections.Generic;

namespace Components.UI.Shortcuts
{
    public class VirtualInputsDelegate : Delegate
    {
        public static readonly string[] VirtualInputsOptions = { "v1", "v2", "v3", "v4", "v5", "v6", "v7", "v8" };

        public VirtualInputsDelegate() : base("virtualinputs", "virtualinputs_delegate")
        {
            Init();
        }

        public override string[] Options => VirtualInputsOptions;
        public override string[] ClientShortcuts => new string[0];

    }
}
