/*
 * Tests macro helpers and change notifications. It checks which names count as macro variables,
 * how global variables raise changes and are written into the session, how
 * RemoveNotificationHandler honours IgnoreRemoveHandlers, and where AddRangeAtIndex inserts.
 * GlobalVars is static, so its test clears and re-serializes it in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Components.UI.Config;
using Components.UI.Macros;
using Xunit;

namespace Tests
{
    public class ComponentsMacrosTests
    {
        /// <summary>
        /// Exposes the protected NotifyPropertyChanged so the test can raise events.
        /// </summary>
        private class Notifier : BaseNotifier
        {
            public void Raise(string name) { NotifyPropertyChanged(name); }
        }

        [Fact]
        public void MacroVariableNamesAreIdentifiers()
        {
            Assert.True(MacroVariables.IsVariableNameValid("Score_1"));
            Assert.True(MacroVariables.IsVariableNameValid("_home"));
            // Null, empty, a leading digit, a space, braces and a hyphen are each rejected;
            // letters, digits and underscores pass, with a digit allowed only after the first
            // character.
            foreach (var bad in new[] { null, "", "1st", "two words", "{x}", "a-b" })
                Assert.False(MacroVariables.IsVariableNameValid(bad));
        }

        [Fact]
        public void GlobalsAreSerializedIntoTheSession()
        {
            int changes = 0;
            EventHandler onChange = (s, e) => changes++;
            MacroVariables.GlobalVariablesChanged += onChange;
            try
            {
                MacroVariables.GlobalVars.Clear();
                MacroVariables.GlobalVars["title"] = "Line <2>";
                MacroVariables.GlobalVars["score"] = "3";
                // Three events: one from Clear and one for each assignment.
                Assert.Equal(3, changes);
                MacroVariables.SerializeGlobals();

                var saved = SessionHandler.GetSessionHandler().GetXmlElement("GlobalVariables").Elements("Variable");
                // Variables are expected in insertion order, with the value kept as element text,
                // so "<2>" survives as written.
                Assert.Equal(new[] { "title=Line <2>", "score=3" }, saved.Select(v => (string)v.Attribute("Name") + "=" + v.Value));
            }
            finally
            {
                MacroVariables.GlobalVariablesChanged -= onChange;
                MacroVariables.GlobalVars.Clear();
                MacroVariables.SerializeGlobals();
            }
        }

        [Fact]
        public void RemoveNotificationHandlerDetachesEverySubscriber()
        {
            var notifier = new Notifier();
            var seen = new List<string>();
            ((INotifyPropertyChanged)notifier).PropertyChanged += (s, e) => seen.Add("a:" + e.PropertyName);
            ((INotifyPropertyChanged)notifier).PropertyChanged += (s, e) => seen.Add("b:" + e.PropertyName);
            notifier.Raise("X");
            Assert.Equal(new[] { "a:X", "b:X" }, seen);

            // While IgnoreRemoveHandlers is set, RemoveNotificationHandler leaves both subscribers
            // attached, so "Y" reaches both and the count goes from 2 to 4.
            notifier.IgnoreRemoveHandlers = true;
            notifier.RemoveNotificationHandler();
            notifier.Raise("Y");
            Assert.Equal(4, seen.Count);

            notifier.IgnoreRemoveHandlers = false;
            notifier.RemoveNotificationHandler();
            notifier.Raise("Z");
            Assert.Equal(4, seen.Count);
        }

        [Fact]
        public void AddRangeAtIndexKeepsTheItemsOrder()
        {
            var list = new List<string> { "x", "y" };
            list.AddRangeAtIndex(new[] { "a", "b" }, 1);
            Assert.Equal(new[] { "x", "a", "b", "y" }, list);
            // An index past the end appends, so "c" and "d" land after "y".
            list.AddRangeAtIndex(new[] { "c", "d" }, 99);
            Assert.Equal(new[] { "x", "a", "b", "y", "c", "d" }, list);
        }
    }
}
