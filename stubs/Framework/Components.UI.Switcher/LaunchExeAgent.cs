// Stand-in for the switcher library's launcher of programs by shortcut (outside code): "launch_exe" starts the
// program named by its value.
using System.Diagnostics;
using Components.UI.Shortcuts;

namespace Components.UI.Switcher
{
    public class LaunchExeAgent
    {
        public LaunchExeAgent()
        {
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("launch_exe", (s, e) =>
            {
                var path = e.Value as string;
                if (!string.IsNullOrEmpty(path))
                    Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            });
        }
    }
}
