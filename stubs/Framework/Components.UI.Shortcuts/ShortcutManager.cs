// Stand-in for the shortcuts library's window shortcut manager (outside code): the window's keyboard
// shortcuts are outside work; it records that the window set it up.
using System.Windows;

namespace Components.UI.Shortcuts
{
    public class ShortcutManager
    {
        public ShortcutManager(Window window)
        {
            Window = window;
        }

        public Window Window { get; }
        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            IsInitialized = true;
        }
    }
}
