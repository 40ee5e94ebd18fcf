// Stand-in for the shortcuts library's delegate selection change (outside code).
using System;
using System.Collections.Generic;

namespace Components.UI.Shortcuts
{
    public class DelegateSelectionChangedArgs : EventArgs
    {
        public DelegateSelectionChangedArgs(IEnumerable<DelegateOption> oldSelection, IEnumerable<DelegateOption> newSelection)
        {
            OldSelection = oldSelection;
            NewSelection = newSelection;
        }

        public IEnumerable<DelegateOption> OldSelection { get; }
        public IEnumerable<DelegateOption> NewSelection { get; }
    }
}
