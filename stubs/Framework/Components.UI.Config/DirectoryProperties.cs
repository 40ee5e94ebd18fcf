// Stand-in for the config library's session folders (outside code): the folders come from the settings
// file (/directories/<kind>), else Configuration/<kind> beside the program.
using System;
using System.IO;
using FrameWork.Versions.CLR;

namespace Components.UI.Config
{
    public static class DirectoryProperties
    {
        /// <summary>The kinds of shortcut directories and clip entries.</summary>
        public enum ShortcutType
        {
            NONE,
            Clip,
            Still,
            Audio,
            Shortcut,
            TransitionBoundFile,
            DesktopAppsConfiguration,
            ImportedPlaylists
        }

        /// <summary>The first folder of the kind.</summary>
        public static string GetFirstDirectory(ShortcutType type)
        {
            return GetDirectories(type)[0];
        }

        /// <summary>The folders of the kind, each ending with a separator (callers append file names): the setting
        /// /directories/&lt;kind&gt; (folders separated by '|'), else Configuration/&lt;kind&gt; beside the program.</summary>
        public static System.Collections.Generic.List<string> GetDirectories(ShortcutType type)
        {
            string folders = Access.Setting("/directories/" + type);
            var list = string.IsNullOrEmpty(folders)
                ? new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", type.ToString()) }
                : folders.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            return new System.Collections.Generic.List<string>(System.Linq.Enumerable.Select(list, f => f.TrimEnd('\\', '/') + Path.DirectorySeparatorChar));
        }

        /// <summary>The shared folder of the kind (the setting /share_directories/&lt;kind&gt;, else Share/&lt;kind&gt; beside the program).</summary>
        public static string GetShareDirectory(ShortcutType type)
        {
            string folder = Access.Setting("/share_directories/" + type);
            return string.IsNullOrEmpty(folder) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Share", type.ToString()) + Path.DirectorySeparatorChar : folder;
        }

        /// <summary>The kind named in a configuration ("clip", "shortcut", ...); NONE for an unknown name.</summary>
        public static ShortcutType GetShortcutType(string name)
        {
            ShortcutType type;
            return Enum.TryParse(name, true, out type) ? type : ShortcutType.NONE;
        }

        /// <summary>Raised when the engine's configuration has set the folders.</summary>
        public static event EventHandler DirectoriesSet;

        public static void InvokeDirectoriesSet(object sender)
        {
            DirectoriesSet?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>Where imported media of the kind goes: its first folder, ending with a separator.</summary>
        public static string GetImportDirectory(ShortcutType type)
        {
            string folder = GetFirstDirectory(type);
            return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
        }

        public static string GetSavedStreamsDirectory()
        {
            string folder = Access.Setting("/directories/saved_streams");
            return string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Streams") : folder;
        }
    }
}
