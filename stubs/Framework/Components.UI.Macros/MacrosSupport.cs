// Stand-in for the macro library's editor host (outside code): the editor window is outside work, its state is plain.
using System;

namespace Components.UI.Macros
{
    public class MacrosSupport
    {
        public bool OwnerHadleIsSet { get; private set; }
        public long OwnerHandle { get; private set; }
        public bool IsEditorShown { get; private set; }

        public void SetOwnerHandle(long hwnd)
        {
            OwnerHandle = hwnd;
            OwnerHadleIsSet = hwnd != 0;
        }

        public void ShowEditor()
        {
            IsEditorShown = true;
        }
    }
}
