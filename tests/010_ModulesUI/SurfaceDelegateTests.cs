/*
 * Four tests of surface helpers. SurfaceBank equality ignores case in its three names but not the
 * bank number, and equal banks hash alike; GeminiSurface reports whether a stripe bitmap needs
 * sending; the shortcut translator filters by name, argument and mixed stripe flags; a mini
 * surface lookup sets keys per row; and the PTZ helpers list set bits.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Modules.UI;
using Xunit;

namespace Tests
{
    public class SurfaceDelegateTests
    {
        [Fact]
        public void SurfaceBankKeysMatchWithoutCaseAndGeminiStripesResendOnlyChangedBitmaps()
        {
            var a = new SurfaceBank("TC1", "CS450", "main", 1);
            var b = new SurfaceBank("tc1", "cs450", "MAIN", 1);
            Assert.True(a == b);
            // Equal hashes are what let the dictionary lookup below find b under a's key.
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.True(a != new SurfaceBank("tc1", "cs450", "main", 2));
            Assert.True(a != new SurfaceBank("tc1", "cs450", "dsk", 1));
            var lookup = new Dictionary<SurfaceBank, string> { { a, "bank" } };
            Assert.True(lookup.ContainsKey(b));

            var surface = new GeminiSurface("gemini1", "strip1", "strip2");
            Assert.True(surface.SetStripeBitmap("strip1", "main"));
            Assert.False(surface.SetStripeBitmap("strip1", "main"));       // unchanged: not sent again
            Assert.True(surface.SetStripeBitmap("strip1", "v1"));
            surface.SelectedStripe = "strip1";
            Assert.Equal("v1", surface.GetStripeBitmap());
            Assert.True(surface.SetStripeBitmap("strip9", "v1"));           // unknown stripe: nothing kept
            surface.Connected = false;                                       // a disconnect forgets the bitmaps
            Assert.Equal("", surface.GetStripeBitmap());
            // After the disconnect the same bitmap counts as new and returns true again.
            Assert.True(surface.SetStripeBitmap("strip1", "v1"));
        }

        [Fact]
        public void TranslatorDropsFilteredShortcutsAndStripeFlagsMixingTheTwoDelegateGroups()
        {
            var translator = new ShortcutTranslator();
            // A name added through the list matches whatever argument comes with it, here null; a
            // name added with an argument matches only that argument.
            translator.Add2Filter(new List<string> { "main_take" });
            translator.Add2Filter("main_auto", 1);
            Assert.True(translator.FilterShortcut(new ShortcutEventArgs("main_take", null)).Handled);
            Assert.True(translator.FilterShortcut(new ShortcutEventArgs("main_auto", 1)).Handled);
            Assert.False(translator.FilterShortcut(new ShortcutEventArgs("main_auto", 2)).Handled);
            // Removing the name drops its argument filter too, so argument 1 now passes.
            translator.RemoveFromFilter("main_auto");
            Assert.False(translator.FilterShortcut(new ShortcutEventArgs("main_auto", 1)).Handled);

            // x & -x keeps only the lowest set bit in two's complement, e.g. 12 & -12 = 4, so each
            // value is a single flag of its group.
            int main = ProductSurfaceDelegate.GetMaMEsPrevEnums() & -ProductSurfaceDelegate.GetMaMEsPrevEnums();
            int mix = ProductSurfaceDelegate.GetMixEnums() & -ProductSurfaceDelegate.GetMixEnums();
            int output = ProductSurfaceDelegate.GetOutEnums() & -ProductSurfaceDelegate.GetOutEnums();
            // Flags from two groups on one strip are swallowed; one group alone passes, and strip3
            // with mix flags alone passes too.
            Assert.True(translator.FilterShortcut(new ShortcutEventArgs("strip1_delegate_flags", main | mix)).Handled);
            Assert.True(translator.FilterShortcut(new ShortcutEventArgs("strip2_delegate_flags", mix | output)).Handled);
            Assert.False(translator.FilterShortcut(new ShortcutEventArgs("strip2_delegate_flags", main)).Handled);
            Assert.False(translator.FilterShortcut(new ShortcutEventArgs("strip3_delegate_flags", mix)).Handled);
        }

        [Fact]
        public void MiniSurfaceTopRowLightsTheSourcesKeyInItsOwnRow()
        {
            string lookup = Path.GetTempFileName();
            File.WriteAllText(lookup, "<surface_lookup product=\"p\"><surface name=\"minics\"><row type=\"main\">cam1,cam2</row>"
                + "<row type=\"virtualinputs_dskrow\">cam2,cam1</row></surface></surface_lookup>");
            var columns = ColumnList.GetColumnList().Columns;
            // Column id 901 is the value the row states are set to below; it joins the shared
            // column list and is removed in finally.
            var cam1 = new Column("Cam1", 901, ColumnType.Input, new SourceCategory("inputs"));
            columns.Add(cam1);
            try
            {
                // Loads the row lists from the temporary lookup file; the connected shortcut then
                // names the surface.
                new ProductSurfaceDelegate(null).InitLookupDictionary(lookup);
                var shortcuts = Shortcuts.GetShortcuts();
                shortcuts.TriggerShortcut("surface_connected", "minics");
                shortcuts.SetState("minics_toprow", 901);
                Assert.Equal(1, shortcuts.GetState("minics_bank1_toprow"));
                shortcuts.SetState("minics_a_row", 901);
                Assert.Equal(0, shortcuts.GetState("minics_bank1_a_row"));
            }
            finally
            {
                columns.Remove(cam1);
                File.Delete(lookup);
            }
        }

        [Fact]
        public void PtzIndexListsFollowTheSetBits()
        {
            var ptz = new PtzDelegate("ptz");
            var bits = new BitArray(new[] { true, false, true, true });
            // The zero-based indexes of true bits; with false as the second argument the same bits
            // come back one higher.
            Assert.Equal(new List<int> { 0, 2, 3 }, ptz.GetListOfIndexesForBitsSetTrue(bits));
            Assert.Equal(new List<int> { 1, 3, 4 }, ptz.GetListOfIndexesForBitsSetTrue(bits, false));
            // Each index is appended to the prefix in list order.
            Assert.Equal(new List<string> { "ptz_input1", "ptz_input3" }, PtzDelegate.RepeatStringWithListOfIndexesAppended("ptz_input", new List<int> { 1, 3 }));
            // Three false bits give an empty list.
            Assert.Empty(ptz.GetListOfIndexesForBitsSetTrue(new BitArray(3)));
            ptz.Dispose();
        }
    }
}
