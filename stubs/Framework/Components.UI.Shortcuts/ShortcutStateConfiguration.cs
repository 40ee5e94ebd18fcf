// Stand-in for the engine's shortcut state configuration (outside code): its entries are plain state of this
// process, under the configuration's name.
using System;
using System.Collections.Generic;
using Framework.UI.Video;

namespace Components.UI.Shortcuts
{
    public class ShortcutStateConfiguration : RootViewModel
    {
        public ShortcutStateConfiguration(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public List<ShortcutEntry> Entries { get; } = new List<ShortcutEntry>();

        public object AddDefaultItemToList(string listName)
        {
            if (listName != "Entries")
                throw new ArgumentException("No list " + listName, nameof(listName));
            var entry = new ShortcutEntry();
            Entries.Add(entry);
            return entry;
        }
    }
}
