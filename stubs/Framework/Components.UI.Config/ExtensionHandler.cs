// Stand-in for the config library's handler of the product's extensions file (outside code).
using System.Xml.Linq;

namespace Components.UI.Config
{
    public class ExtensionHandler
    {
        private static readonly ExtensionHandler s_Instance = new ExtensionHandler();

        public static ExtensionHandler GetExtensionHandler()
        {
            return s_Instance;
        }

        /// <summary>The extensions file read last; null before any.</summary>
        public XElement Extensions { get; private set; }

        public void ParseExtensionsXML(string path)
        {
            Extensions = XElement.Load(path);
        }
    }
}
