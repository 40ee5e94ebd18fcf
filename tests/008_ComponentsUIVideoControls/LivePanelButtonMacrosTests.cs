/*
 * Subscribes a recorder to the static macro-run event, then checks that on and off events holding
 * macro GUID strings run those macros in order, that "[none]" and the defaults run nothing and
 * report false, and that text that is not a GUID is refused with FormatException.
 */
using System;
using System.Collections.Generic;
using Components.UI.VideoControls.LivePanel;
using Framework.UI.Video.Macros;
using Xunit;

namespace Tests
{
    public class LivePanelButtonMacrosTests
    {
        [Fact]
        public void MacroIdRunsItsMacroAndNoneRunsNothing()
        {
            var run = new List<Guid>();
            EventHandler<Guid> handler = (s, id) => run.Add(id);
            MacrosComponentManager.MacroRunRequested += handler;
            try
            {
                var on = Guid.NewGuid();
                var off = Guid.NewGuid();
                var macros = new LivePanelButtonMacros { SelectedOnEvent = on.ToString(), SelectedOffEvent = off.ToString() };
                Assert.True(macros.TriggerOnEvent());
                Assert.True(macros.TriggerOffEvent());
                Assert.Equal(new[] { on, off }, run);

                macros.SelectedOnEvent = "[none]";
                Assert.False(macros.TriggerOnEvent());
                Assert.Equal("[none]", macros.SelectedOnEvent);
                macros.RestoreDefaults();
                Assert.False(macros.TriggerOffEvent());
                Assert.Equal(2, run.Count);
                Assert.Throws<FormatException>(() => macros.SelectedOnEvent = "not a macro");
            }
            finally
            {
                // The event is static, so the handler is removed even when an assertion fails.
                MacrosComponentManager.MacroRunRequested -= handler;
            }
        }
    }
}
