/*
 * Shows that strip1 flags with bit 10 set beside bit 0 are marked handled before the attached
 * counter, while bit 0 alone reaches it.
 */
using Components.UI.Shortcuts;
using Modules.UI;
using Xunit;

namespace Tests
{
    public class ShortcutFilterTests
    {
        [Fact]
        public void AStripsFlagsTheSurfaceFilterMarksHandledNeverReachTheirHandler()
        {
            XDDelegateManager.InitXDDelegateManager();
            int reached = 0;
            Shortcuts.GetShortcuts().AttachToShortcut("strip1_delegate_flags", (s, e) => reached++);

            // Shift binds tighter than |, so this is 1 | 1024 = 1025.
            Shortcuts.GetShortcuts().TriggerShortcut("strip1_delegate_flags", 1 | 1 << 10);   // main|mix1
            Assert.Equal(0, reached);
            Shortcuts.GetShortcuts().TriggerShortcut("strip1_delegate_flags", 1);             // main
            Assert.Equal(1, reached);
        }
    }
}
