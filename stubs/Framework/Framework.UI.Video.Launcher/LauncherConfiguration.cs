// Stand-in for the launcher's configuration (outside code): read from the product's launcher file
// (&lt;launcher session_name=".." session_tag=".."&gt;&lt;directory tag=".."&gt;&lt;path&gt;..&lt;/path&gt;&lt;/directory&gt;&lt;/launcher&gt;).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Framework.UI.Video.Launcher
{
    public class LauncherConfiguration
    {
        public string SessionName { get; set; }
        public string SessionTag { get; set; }
        public List<Directory> Directories { get; } = new List<Directory>();

        /// <summary>
        /// The configuration in the file (a relative name is beside the program; relative folders in it are
        /// beside the file); an empty one when there is no such file.
        /// </summary>
        public static LauncherConfiguration Load(string path)
        {
            var configuration = new LauncherConfiguration();
            if (string.IsNullOrEmpty(path))
                return configuration;
            path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, path);
            if (!File.Exists(path))
                return configuration;
            var root = XElement.Load(path);
            configuration.SessionName = (string)root.Attribute("session_name");
            configuration.SessionTag = (string)root.Attribute("session_tag");
            foreach (var directory in root.Elements("directory"))
                configuration.Directories.Add(new Directory((string)directory.Attribute("tag"), directory.Elements("path").Select(p => Path.Combine(Path.GetDirectoryName(path), p.Value))));
            return configuration;
        }

        public class Directory
        {
            public Directory(string tag, IEnumerable<string> paths)
            {
                Tag = tag;
                Paths = paths.ToList();
            }

            public string Tag { get; }
            public List<string> Paths { get; }
        }
    }
}
