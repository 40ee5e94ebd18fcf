// Stand-in for the config library's handler of the file browser's configuration file (outside code).
using System.Xml.Linq;

namespace Components.UI.Config
{
    public class FileBrowserHandler
    {
        private static readonly FileBrowserHandler s_Instance = new FileBrowserHandler();

        public static FileBrowserHandler GetFileBrowserHandler()
        {
            return s_Instance;
        }

        /// <summary>The configuration read last; null before any.</summary>
        public XElement Configuration { get; private set; }

        public void ParseExtensionsXML(string path)
        {
            Configuration = XElement.Load(path);
        }
    }
}
